/*
 * Builds the files sent for translation from a translation project. For each comma-separated
 * target language it loads each top-level content item in the source language, reads its
 * properties and the blocks it references, walks those blocks recursively, and serializes each
 * item to UTF-8 XML in a SendProjectAssetModel. Every asset gets a new lowercase GUID.
 * StoreAssetMap saves a TranslationProjectAsset linking that id to the content and to the asset
 * ids it directly references, then adds it to the project's Assets area. A content-id-to-asset-id
 * dictionary, rebuilt per language and shared through the recursion, keeps each block to one asset
 * per language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Cms.Shell;
using FenbeRio.EPiServer75.Helpers;
using Garveno.Translate.Helpers;
using Garveno.Translate.Xml;
using FenbeRio.EPiServer75.Workspace.Helpers;
using ClayTablet;
using ClayTablet.Model;
using EPiServer.Security;
using EPiServer.DataAccess;

namespace Garveno.Translate
{
	public class PageDataParser
	{
		private readonly IContentRepository _contentRepository;
		private readonly BuildHelper _buildHelper;
		/// <summary>
		/// Passed with every language code to LanguageMapping.Get; the mapped codes, not the CMS
		/// codes, are written into assets and asset maps.
		/// </summary>
		private readonly string _languageMappingXml;
		private readonly IMyLogger _logger;

		/// <summary>
		/// Created once in the constructor and reused. Each also knows the Block, Link, array and
		/// CDATA types, so nested elements of those types can be serialized.
		/// </summary>
		private XmlSerializer _pageSerializer;
		private XmlSerializer _blockSerializer;
		private XmlSerializer _commerceNodeSerializer;

		public PageDataParser(IContentRepository contentRepository, BuildHelper buildHelper, string languageMappingXml, IMyLogger logger)
		{
			_contentRepository = contentRepository;
			_buildHelper = buildHelper;
			_languageMappingXml = languageMappingXml;
			_logger = logger;

			// Initialize serializer objects
			_pageSerializer = new XmlSerializer(typeof(Garveno.Translate.Xml.Page), new Type[] { typeof(Garveno.Translate.Xml.Block), typeof(Garveno.Translate.Xml.Block[]), typeof(Garveno.Translate.Xml.Link), typeof(Garveno.Translate.Xml.Link[]), typeof(System.Xml.XmlCDataSection) });
			_commerceNodeSerializer = new XmlSerializer(typeof(Garveno.Translate.Xml.CommerceNode), new Type[] { typeof(Garveno.Translate.Xml.Block), typeof(Garveno.Translate.Xml.Block[]), typeof(Garveno.Translate.Xml.Link), typeof(Garveno.Translate.Xml.Link[]), typeof(System.Xml.XmlCDataSection) });
			_blockSerializer = new XmlSerializer(typeof(Garveno.Translate.Xml.Block), new Type[] { typeof(Garveno.Translate.Xml.Block), typeof(Garveno.Translate.Xml.Block[]), typeof(Garveno.Translate.Xml.Link), typeof(Garveno.Translate.Xml.Link[]), typeof(System.Xml.XmlCDataSection) });
		}
        
		/// <summary>
		/// Returns, for each target language and each top-level item, the assets of its newly found
		/// blocks followed by the item's own asset. The split does no trimming, so "de,fr" gives
		/// two passes but "de, fr" passes " fr" on as written.
		/// </summary>
		public List<SendProjectAssetModel> GetAssetsFromProject(TranslationProject translationProject)
		{
			var assets = new List<SendProjectAssetModel>();
			
			LanguageSelector sourceLanguageSelector = new LanguageSelector(translationProject.SourceLanguage);
			// Select is deferred, so the repository loads are repeated in every target-language
			// pass.
			IEnumerable<IContent> pages = translationProject.Content.Items.Select(x => _contentRepository.Get<IContent>(x.ContentLink, sourceLanguageSelector));

			foreach (var targetLanguage in translationProject.TargetLanguages.Split(','))
			{
				// Stores the content reference -> asset id mapping for all processed pages
				var contentRefToAssetIdDictionary = new Dictionary<int, string>();
				var contentVersionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();

				// Use top level page(s) stored in translation project (may consist of more than one page, if project is initiated
				// by an editor in a language branch other than the projects master language
				foreach (var page in pages)
				{
					// Get content reference of the most recently saved version in the page's language branch
					var pageContentRef = contentVersionRepository.List(page.ContentLink).OrderByDescending(y => y.Saved).First(x => x.LanguageBranch == page.LanguageBranch()).ContentLink;
					var pageFromSourceLanguage = _contentRepository.Get<IContent>(pageContentRef);

					// Start collection blocks to be translated
					var blocksToBeTranslated = new List<ContentReference>();

					// Get simple properties and content areas from top-level page
					var pageProperties = pageFromSourceLanguage.GetPropertiesList(sourceLanguageSelector, blocksToBeTranslated);

					// Get models for all referenced blocks, and add blocks referenced by those blocks
					var newAssets = GetAssetsFromBlocks(translationProject, sourceLanguageSelector, targetLanguage, contentRefToAssetIdDictionary, blocksToBeTranslated);
					assets.AddRange(newAssets);

					// Create asset id for page
					var referredAssets = contentRefToAssetIdDictionary.Where(c => blocksToBeTranslated.Any(b => b.ID == c.Key)).Select(c => c.Value).ToList();
					var assetId = Guid.NewGuid().ToString().ToLower();
					// The map entry is saved before serialization, so it remains even if
					// serialization below throws.
					StoreAssetMap(translationProject, pageFromSourceLanguage.ContentLink, targetLanguage, assetId, referredAssets);
					// Dictionary.Add throws if this id is already mapped in this language, for
					// example when the same item appears twice or was already reached as a block.
					contentRefToAssetIdDictionary.Add(pageFromSourceLanguage.ContentLink.ID, assetId);

					try
					{
						// Create asset for top level page
						var newAsset = GetProjectAssetModel(translationProject, pageFromSourceLanguage.ContentLink, pageFromSourceLanguage.Name, targetLanguage, pageProperties, assetId);
						assets.Add(newAsset);
					}
					catch (Exception ex)
					{
						var exMessage = "Could not serialize asset: " + pageFromSourceLanguage.Name + "(" + pageFromSourceLanguage.ContentLink.ID + ")";
						_logger.LogError(exMessage);
						// Wraps and rethrows, so one failed asset aborts the whole call. Assets
						// collected so far are not returned.
						throw new Exception(exMessage, ex);
					}
				}
			}

			return assets;
		}

		/// <summary>
		/// Only blocks for now
		/// </summary>
		private IEnumerable<SendProjectAssetModel> GetAssetsFromBlocks(TranslationProject translationProject, LanguageSelector sourceLanguage, string targetLanguage, Dictionary<int, string> contentRefToAssetIdDictionary, List<ContentReference> blocksToBeTranslated)
		{
			// Model list for blocks referenced (recursively)
			var assets = new List<SendProjectAssetModel>();

			// Loop to load blocks referenced by page
			foreach (var blockContentRef in blocksToBeTranslated)
			{
				// Skips ids already mapped in this language. This stops repeats across pages and
				// endless loops through blocks that reference each other.
				if (!contentRefToAssetIdDictionary.ContainsKey(blockContentRef.ID))
				{
					// Get block from EPiServer
					IContent block;
					// If the load fails, block stays null and the reference is silently dropped,
					// with no asset and no map entry.
					_contentRepository.TryGet<IContent>(blockContentRef, sourceLanguage, out block);

					if (block != null)
					{
						// Get blocks from all content areas
						var blocksOfBlockreferenced = new List<ContentReference>();
						// Fills blocksOfBlockreferenced with this block's own block references,
						// which become the input of the recursive call below.
						var blockProperties = block.GetPropertiesList(sourceLanguage, blocksOfBlockreferenced);

						// Create and add block model
						if (blockProperties != null)
						{
							// Create asset id for block; nested blocks are mapped before the references
							// are listed, so they are included in this block's referenced assets
							var assetId = Guid.NewGuid().ToString().ToLower();
							// Mapped before recursing, so a cycle back to this block stops at the
							// ContainsKey check.
							contentRefToAssetIdDictionary.Add(blockContentRef.ID, assetId);
							var nestedAssets = GetAssetsFromBlocks(translationProject, sourceLanguage, targetLanguage, contentRefToAssetIdDictionary, blocksOfBlockreferenced);
							// Excludes the block's own id. Example: block 7 referencing blocks 7
							// and 9 lists only the asset id of 9, and only if 9 was mapped.
							var referredAssets = contentRefToAssetIdDictionary.Where(c => c.Key != blockContentRef.ID && blocksOfBlockreferenced.Any(b => b.ID == c.Key)).Select(c => c.Value).ToList();
							StoreAssetMap(translationProject, blockContentRef, targetLanguage, assetId, referredAssets);

							try
							{
								// Serialize and store asset
								var asset = GetProjectAssetModel(translationProject, blockContentRef, "block:" + blockContentRef.ID, targetLanguage, blockProperties, assetId, true);

								assets.Add(asset);
							}
							catch (Exception ex)
							{
								var exMessage = "Could not serialize asset: block:" + blockContentRef.ID;
								_logger.LogError(exMessage);
								throw new Exception(exMessage, ex);
							}

							// Nested assets follow their parent's asset in the returned order.
							assets.AddRange(nestedAssets);
						}
					}
				}
			}

			return assets;
		}

		/// <summary>
		/// Gets the project asset model.
		/// </summary>
		/// <param name="translationProject">The translation project.</param>
		/// <param name="targetLanguage">The target language.</param>
		/// <returns>SendProjectAssetModel</returns>
		private SendProjectAssetModel GetProjectAssetModel(TranslationProject translationProject, ContentReference contentReference, string contentName, string targetLanguage, List<PagePropertiesProperty> pageProperties, string assetId, bool isBlock = false)
		{
			// Serialize properties to a stream
			var stringWriter = new Utf8StringWriter();
			// Writes the XML through a Utf8StringWriter; SerializeAsset picks the root element
			// from isBlock and the provider name.
			SerializeAsset(translationProject, contentReference, contentName, targetLanguage, pageProperties, isBlock, stringWriter);
			_logger.LogDebug("Serialized asset:\n" + stringWriter.ToString());
			// UTF8Encoding(false) produces the bytes without a byte-order mark. The same XML has
			// just been logged in full at debug level.
			var utf8Bytes = new UTF8Encoding(false).GetBytes(stringWriter.ToString());

			var ret = new SendProjectAssetModel()
			{
				FileBytes = utf8Bytes,
				EPiServerPageID = contentReference.ID.ToString(),
				Name = contentName,
				AssetID = assetId,
				TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml),
			};

			return ret;
		}

		/// <summary>
		/// Serializes the asset.
		/// </summary>
		/// <param name="translationProject">The translation project.</param>
		/// <param name="contentReference">The content reference.</param>
		/// <param name="contentName">Name of the content.</param>
		/// <param name="targetLanguage">The target language.</param>
		/// <param name="pageProperties">The page properties.</param>
		/// <param name="isBlock">if set to <c>true</c> [is block].</param>
		/// <param name="stringWriter">The string writer.</param>
		private void SerializeAsset(TranslationProject translationProject, ContentReference contentReference, string contentName, string targetLanguage, List<PagePropertiesProperty> pageProperties, bool isBlock, Utf8StringWriter stringWriter)
		{
			// Chooses one of three root types with the same inner shape: a Block when isBlock is
			// set, a Page for content with no provider name, and a CommerceNode for content from
			// any named provider.
			if (isBlock)
			{
				var xmlSerializableBlock = new Garveno.Translate.Xml.Block()
				{
					Id = contentReference.ID,
					Name = contentName,
					Properties = new Garveno.Translate.Xml.PageProperties()
					{
						Information = new Garveno.Translate.Xml.PagePropertiesInformation()
						{
							SourceLanguage = LanguageMapping.Get(translationProject.SourceLanguage, _languageMappingXml),
							TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml),
							SEOTranslation = translationProject.SEOTranslation ? "Yes" : "No"
						},
						Property = pageProperties != null ? pageProperties.ToArray() : null
					}
				};

				_blockSerializer.Serialize(stringWriter, xmlSerializableBlock);
			}
			else if (string.IsNullOrEmpty(contentReference.ProviderName))
			{
				var xmlSerializablePage = new Garveno.Translate.Xml.Page()
				{
					Id = contentReference.ID,
					Name = contentName,
					Properties = new Garveno.Translate.Xml.PageProperties()
					{
						Information = new Garveno.Translate.Xml.PagePropertiesInformation()
						{
							SourceLanguage = LanguageMapping.Get(translationProject.SourceLanguage, _languageMappingXml),
							TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml),
							SEOTranslation = translationProject.SEOTranslation ? "Yes" : "No"
						},
						Property = pageProperties != null ? pageProperties.ToArray() : null
					}
				};

				_pageSerializer.Serialize(stringWriter, xmlSerializablePage);
			}
			else
			{
				var xmlSerializableCommerceNode = new Garveno.Translate.Xml.CommerceNode()
				{
					Id = contentReference.ID,
					Name = contentName,
					Properties = new Garveno.Translate.Xml.PageProperties()
					{
						Information = new Garveno.Translate.Xml.PagePropertiesInformation()
						{
							SourceLanguage = LanguageMapping.Get(translationProject.SourceLanguage, _languageMappingXml),
							TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml),
							SEOTranslation = translationProject.SEOTranslation ? "Yes" : "No"
						},
						Property = pageProperties.ToArray()
					}
				};

				_commerceNodeSerializer.Serialize(stringWriter, xmlSerializableCommerceNode);
			}
		}

		/// <summary>
		/// Persists the link between one content item, one target language and its asset id. It
		/// also adds the saved asset to the in-memory project, which is not saved here.
		/// </summary>
		private void StoreAssetMap(TranslationProject translationProject, ContentReference contentReference, string targetLanguage, string assetId, IList<string> referredAssets)
		{
			// The asset is created under the project in the master language. dynamic lets the
			// properties below be set without a compile-time cast.
			dynamic trAsset = _contentRepository.GetDefault<TranslationProjectAsset>(translationProject.ContentLink, _buildHelper.GetMasterLanguage());
			trAsset.Item = contentReference;
			trAsset.TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml);
			// Stores both the mapped code for the translation service and the unmapped CMS
			// language code.
			trAsset.EPiServerTargetLanguage = targetLanguage;
			trAsset.AssetID = assetId;
			trAsset.Name = trAsset.AssetID;
			// Comma-joined asset ids; an empty list gives an empty string.
			trAsset.ReferencedAssets = string.Join(",", referredAssets);

			_logger.LogDebug("Store translation asset: " + assetId + ", contentId: " + contentReference.ID);

			// AccessLevel.NoAccess saves without an access-rights check for the current user.
			_contentRepository.Save(trAsset, EPiServer.DataAccess.SaveAction.Save, AccessLevel.NoAccess);

			if (translationProject.Assets == null)
			{
				translationProject.Assets = new ContentArea();
			}

			// Items is changed in place, so the new asset appears in the project's Assets area
			// held in memory.
			var items = translationProject.Assets.Items;
			items.Add(new ContentAreaItem() { ContentLink = trAsset.ContentLink });
		}
	}
}
