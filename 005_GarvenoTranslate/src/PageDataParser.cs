/*
 * Turns the pages of a translation project into serialized XML assets, one pass per target
 * language. For each page it collects the translatable properties and referenced blocks, builds
 * the block assets first (recursing into nested blocks), then the page asset, each with a new
 * lowercase GUID asset ID. Each asset is also saved as a TranslationProjectAsset item under the
 * project and added to the project's Assets content area, together with a comma-joined list of the
 * asset IDs it refers to. A per-language dictionary from content ID to asset ID means a block
 * shared by several pages yields one asset per language.
 */
using EPiServer;
using EPiServer.Core;
using FenbeRio.Common.Helpers;
using Garveno.Translate.Helpers;
using Garveno.Translate.Xml;
using FenbeRio.EPiServer75.Workspace.Helpers;
using ClayTablet.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using ClayTablet;
using Block = Garveno.Translate.Xml.Block;
using Link = Garveno.Translate.Xml.Link;
using System.Xml;

namespace Garveno.Translate
{
    public class PageDataParser
    {
        private readonly IContentRepository _contentRepository;
        private readonly BuildHelper _buildHelper;
        private readonly string _languageMappingXml;
        private readonly IMyLogger _logger;
        private XmlSerializer _pageSerializer;
        private XmlSerializer _blockSerializer;

        public PageDataParser(IContentRepository contentRepository, BuildHelper buildHelper, string languageMappingXml, IMyLogger logger)
        {
            _contentRepository = contentRepository;
            _buildHelper = buildHelper;
            _languageMappingXml = languageMappingXml;
            _logger = logger;
            // The extra types let the serializers write Block and Link values and arrays, plus
            // CDATA sections, nested inside properties. Building both once here avoids generating
            // serialization code again for every asset.
            _pageSerializer = new XmlSerializer(typeof(Page), new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]), typeof(XmlCDataSection) });
            _blockSerializer = new XmlSerializer(typeof(Block), new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]), typeof(XmlCDataSection) });
        }

        public List<SendProjectAssetModel> GetAssetsFromProject(TranslationProject translationProject)
        {
            var allAssets = new List<SendProjectAssetModel>();

            LanguageSelector sourceLanguageSelector = new LanguageSelector(translationProject.SourceLanguage);
            // This query is deferred, so Get runs again for every page in each pass of the
            // target-language loop.
            var allPageDatas = (from c in translationProject.Content.Items
                                select _contentRepository.Get<PageData>(c.ContentLink, sourceLanguageSelector))
                               ;
            // Entries are used exactly as split, without trimming, so "de, fr" gives " fr" as the
            // second language.
            foreach (string targetLanguage in translationProject.TargetLanguages.Split(','))
            {
                // A new map per language, so each language gets its own asset IDs and blocks are
                // shared only between pages of the same language.
                var contentRefToAssetIdDictionary = new Dictionary<int, string>();

                foreach (PageData pageData in allPageDatas)
                {
                    List<ContentReference> blocksToBeTranslated = new List<ContentReference>();
                    // Fills blocksToBeTranslated as a side effect; a null result skips the page
                    // and all of its blocks.
                    List<PagePropertiesProperty> propertiesList = ConnectorHelper.GetPropertiesList(pageData, sourceLanguageSelector, blocksToBeTranslated);
                    if (propertiesList != null)
                    {
                        // Blocks go first so their asset IDs are already in the dictionary when
                        // the page's references are listed below.
                        var blockAssets = GetAssetsFromBlocks(translationProject, sourceLanguageSelector, targetLanguage, contentRefToAssetIdDictionary, blocksToBeTranslated);
                        allAssets.AddRange(blockAssets);

                        // Includes blocks mapped while handling earlier pages, but only the page's
                        // direct blocks, not blocks nested inside them.
                        var referredAssets = (from c in contentRefToAssetIdDictionary where blocksToBeTranslated.Any(b => b.ID == c.Key) select c.Value).ToList();

                        string assetID = Guid.NewGuid().ToString().ToLower();
                        // The asset record is saved before serialization, so a serialization
                        // failure below leaves the stored record in place.
                        StoreAssetMap(translationProject, pageData.ContentLink, targetLanguage, assetID, referredAssets);
                        // Add throws if this content ID is already mapped in this language, for
                        // example when the same page is listed twice in the project.
                        contentRefToAssetIdDictionary.Add(pageData.ContentLink.ID, assetID);

                        try
                        {
                            var projectAssetModel = GetProjectAssetModel(translationProject, pageData.ContentLink, pageData.Name, targetLanguage, propertiesList, assetID);
                            allAssets.Add(projectAssetModel);
                        }
                        catch (Exception ex)
                        {
		                    string msg = "Could not serialize asset: " + pageData.Name + "(" + pageData.ContentLink.ID + ")";
                            _logger.LogError(msg);
                            // Wrapping and rethrowing aborts the whole call, so assets built for
                            // earlier pages and languages are not returned.
                            throw new Exception(msg, ex);
                        }
                    }
                }
            }
            return allAssets;
        }

        /// <summary>
        /// Works depth-first and fills the shared dictionary as it goes; the returned list puts
        /// each block's asset before the assets of its nested blocks.
        /// </summary>
        private IEnumerable<SendProjectAssetModel> GetAssetsFromBlocks(TranslationProject translationProject, LanguageSelector sourceLanguage, string targetLanguage, Dictionary<int, string> contentRefToAssetIdDictionary, List<ContentReference> blocksToBeTranslated)
        {
            List<SendProjectAssetModel> assets = new List<SendProjectAssetModel>();
            foreach (ContentReference blockContentReference in blocksToBeTranslated)
            {
                // The ID is added to the map before the recursive call, so this check also stops a
                // block that refers to itself or to an ancestor from recursing endlessly.
                if (!contentRefToAssetIdDictionary.ContainsKey(blockContentReference.ID))
                {
                    BlockData block;
                    // If the block can't be loaded it stays null and is skipped without being
                    // mapped. It is then left out of the referring asset's references and is tried
                    // again at each later reference.
                    _contentRepository.TryGet(blockContentReference, sourceLanguage, out block);
                    if (block != null)
                    {
                        List<ContentReference> referencedBlocksToBeTranslated = new List<ContentReference>();
                        List<PagePropertiesProperty> propertiesList = ConnectorHelper.GetPropertiesList(block, sourceLanguage, referencedBlocksToBeTranslated);
                        if (propertiesList != null)
                        {
                            // Nested blocks are mapped before the references are listed, so they
                            // are included in this block's referenced assets.
                            string assetID = Guid.NewGuid().ToString().ToLower();
                            contentRefToAssetIdDictionary.Add(blockContentReference.ID, assetID);
                            var nestedAssets = GetAssetsFromBlocks(translationProject, sourceLanguage, targetLanguage, contentRefToAssetIdDictionary, referencedBlocksToBeTranslated);
                            // Excludes the block's own ID so a self-reference does not list the
                            // block as its own referenced asset.
                            var referredAssets = (from c in contentRefToAssetIdDictionary where c.Key != blockContentReference.ID && referencedBlocksToBeTranslated.Any(b => b.ID == c.Key) select c.Value).ToList();
                            StoreAssetMap(translationProject, blockContentReference, targetLanguage, assetID, referredAssets);

                            try
                            {
                                // The name is built from the ID, so block 42 is sent as
                                // "block:42".
                                var projectAssetModel = GetProjectAssetModel(translationProject, blockContentReference, "block:" + blockContentReference.ID, targetLanguage, propertiesList, assetID, true);
                                assets.Add(projectAssetModel);
                            }
                            catch (Exception ex)
                            {
                                string msg = "Could not serialize asset: block:" + blockContentReference.ID;
                                _logger.LogError(msg);
                                throw new Exception(msg, ex);
                            }

                            // Nested assets are appended after this block's asset, so parents come
                            // before their children in the result.
                            assets.AddRange(nestedAssets);
                        }
                    }
                }
            }
            return assets;
        }

        /// <summary>
        /// Wraps the properties in a Block or a Page element, with source and target languages
        /// converted by LanguageMapping using the mapping XML, and returns the UTF-8 bytes with the
        /// mapped target language.
        /// </summary>
        private SendProjectAssetModel GetProjectAssetModel(TranslationProject translationProject, ContentReference contentReference, string contentName, string targetLanguage, List<PagePropertiesProperty> pageProperties, string assetId, bool isBlock = false)
        {
            Utf8StringWriter sw = new Utf8StringWriter();
            if (isBlock)
            {
                Block block = new Block()
                {
                    Id = contentReference.ID,
                    Name = contentName,
                    Properties = new PageProperties()
                    {
                        Information = new PagePropertiesInformation()
                        {
                            SourceLanguage = LanguageMapping.Get(translationProject.SourceLanguage, _languageMappingXml),
                            TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml)
                        },
                        Property = pageProperties.ToArray()
                    }
                };
                _blockSerializer.Serialize(sw, block);
            }
            else
            {
                Page page = new Page()
                {
                    Id = contentReference.ID,
                    Name = contentName,
                    Properties = new PageProperties()
                    {
                        Information = new PagePropertiesInformation()
                        {
                            SourceLanguage = LanguageMapping.Get(translationProject.SourceLanguage, _languageMappingXml),
                            TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml)
                        },
                        Property = pageProperties.ToArray()
                    }
                };

                _pageSerializer.Serialize(sw, page);
            }
            // Encodes without a byte-order mark, so the bytes start directly with the XML text.
            byte[] strBytes = new UTF8Encoding(false).GetBytes(sw.ToString());
            return new SendProjectAssetModel()

            {

                FileBytes = strBytes,
                EPiServerPageID = contentReference.ID.ToString(),
                Name = contentName,
                AssetID = assetId,
                TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml),
            };
        }

        /// <summary>
        /// Creates a new TranslationProjectAsset under the project in the master language, saves
        /// it, then links it from the project's Assets area. The project itself is not saved here.
        /// </summary>
        private void StoreAssetMap(TranslationProject translationProject, ContentReference contentReference, string targetLanguage, string assetId, IList<string> referredAssets)
        {
            var projAsset = _contentRepository.GetDefault<TranslationProjectAsset>(translationProject.ContentLink, _buildHelper.GetMasterLanguage());
            projAsset.Item = contentReference;
            projAsset.TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml);
            // Keeps both the mapped code used by the translation service and the raw EPiServer
            // language code.
            projAsset.EPiServerTargetLanguage = targetLanguage;
            projAsset.AssetID = assetId;
            // The item's name is simply its asset ID.
            projAsset.Name = projAsset.AssetID;
            projAsset.ReferencedAssets = string.Join(",", referredAssets);
            _logger.LogDebug("Store translation asset: " + assetId + ", contentId: " + contentReference.ID);
            // Saved with SaveAction.Save rather than published, and AccessLevel.NoAccess means no
            // access level is required of the current user.
            _contentRepository.Save(projAsset, EPiServer.DataAccess.SaveAction.Save, EPiServer.Security.AccessLevel.NoAccess);

            // The Assets area is created on first use, when the project has no assets yet.
            if (translationProject.Assets == null)
            {
                translationProject.Assets = new ContentArea();
            }

            var assetContentAreaItems = translationProject.Assets.Items;
            // Only the content link is set, so each entry points at the saved asset item just
            // created.
            assetContentAreaItems.Add(new ContentAreaItem
            {
                ContentLink = projAsset.ContentLink
            });

        }
    }
}
