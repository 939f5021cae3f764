/*
 * Builds translation packages for the items of a TranslationProject. For each comma-separated
 * target language it loads each item's newest saved version, collects its properties and reference
 * ids, and stores a published TranslationProjectAsset record under the project. It then wraps the
 * item in one of two forms: a typed Block, Page or CommerceNode object, or that same shape
 * serialized as UTF-8 XML bytes. The kind of wrapper is chosen in a fixed order: block content
 * first, then content with no provider name as a page, and anything else as a commerce node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Framework.DataAnnotations;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using Garveno.Translate.Extensions;
using Garveno.Translate.Helpers;
using FenbeRio.Workspace.Helpers;
using System.Xml.Serialization;
using Garveno.Translate.Xml;
using EPiServer.DataAbstraction;
using EPiServer.Editor;
using EPiServer.Web;
using EPiServer.Cms.Shell;
using ClayTablet;
using FenbeRio.EPiServer.Workspace.Models;

namespace Garveno.Translate
{
    public class PageDataParser
    {
        private readonly IContentRepository _contentRepository;
        private readonly BuildHelper _buildHelper;
        private readonly string _languageMappingXml;
        private readonly IMyLogger _logger;

        /// <summary>
        /// The three serializers are built once per parser and reused for every package. Each
        /// serializer matches one root type, so the root element follows the wrapper chosen for the
        /// content.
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

            // The extra types let the serializer write nested blocks, links, their arrays and
            // CDATA sections that can appear inside the root object.
            _pageSerializer = new XmlSerializer(typeof(Page), new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]), typeof(XmlCDataSection) });
            _commerceNodeSerializer = new XmlSerializer(typeof(CommerceNode), new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]), typeof(XmlCDataSection) });
            _blockSerializer = new XmlSerializer(typeof(Block), new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]), typeof(XmlCDataSection) });

        }

        /// <summary>
        /// Returns one package per content item per target language. Each item's asset record is
        /// saved before its package is built, so records from earlier items stay stored if a later
        /// item throws.
        /// </summary>
        public List<SendProjectAssetModel> GetAssetsFromProject(TranslationProject translationProject, bool UseIndividualAssetHandling)
        {
            var returnedSendProjectAssetModels = new List<SendProjectAssetModel>();
            var sourceLanguageSelector = new LanguageSelector(translationProject.SourceLanguage);
            // Select is deferred, so this query runs again on each pass of the language loop and
            // reloads the source-language content for every target language.
            var list = translationProject.Content.Items.Select(x => _contentRepository.Get<IContent>(x.ContentLink, sourceLanguageSelector));
            var versionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();

            // Entries are used exactly as split and are not trimmed. For example, "sv,de" gives
            // two passes, each producing its own asset ids and records.
            foreach (var targetLanguage in translationProject.TargetLanguages.Split(','))
            {
                // This is reset per language, so the same content is packaged once for each
                // language, but a duplicate entry in the project's content list is skipped within
                // one language.
                var handledAssetIDs = new Dictionary<int, string>();
                foreach (var content in list)
                {
                    if (handledAssetIDs.Keys.Contains(content.ContentLink.ID))
                    {
                        continue;
                    }

                    // Picks the version with the latest Saved time in the item's own language
                    // branch, not necessarily the published one. First throws if that branch has
                    // no version, and this happens outside the try, so the error is not wrapped.
                    var latestVersion = versionRepository.List(content.ContentLink).OrderByDescending(y => y.Saved).First(x => x.LanguageBranch == content.LanguageBranch()).ContentLink;
                    var latestContent = _contentRepository.Get<IContent>(latestVersion);

                    var referredAssetIDList = new List<ContentReference>();
                    // Properties are read from the newest version, while the source-language
                    // selector and the item's id are passed alongside.
                    var assetProperties = ConnectorHelper.GetPropertiesList(latestContent as ContentData, content.ContentLink.ID, sourceLanguageSelector, referredAssetIDList, string.Empty, true);


                    // A fresh lowercase GUID is made for each item and language, so repeated runs
                    // never reuse an asset id.
                    var assetId = Guid.NewGuid().ToString().ToLower();
                    // Pages keep this empty array, so their stored ReferencingContent becomes an
                    // empty string.
                    var referencingContent = new int[] { };
                    var referencedContent = new int[] { };
                    if (latestContent is BlockData)
                    {
                        // Only blocks record their referrers, taken as the owner ids of the
                        // references pointing at them, without descendants.
                        var referringContentReferences = _contentRepository.GetReferencesToContent(latestContent.ContentLink, false).ToList();
                        referencingContent = referringContentReferences.Select(rc => rc.OwnerID.ID).ToArray();
                    }
                    var referencedContentReferences = latestContent.GetReferencedContent(_contentRepository, sourceLanguageSelector, new List<ContentReference>());
                    referencedContent = referencedContentReferences.Select(cr => cr.ID).ToArray();

                    // The record is published before packaging, because both wrapper forms read
                    // its joined reference strings back out of it.
                    var assetMap = StoreAssetMap(translationProject, latestContent.ContentLink, targetLanguage, assetId, new List<string>(), referencingContent, referencedContent);

                    // The key is the content id, which matches the id checked above because a
                    // version reference keeps the content's id.
                    handledAssetIDs.Add(latestContent.ContentLink.ID, assetId);
                    // Only packaging is guarded. A failure is logged with the item's name and id,
                    // then rethrown with the original as its inner exception, which stops the
                    // whole run.
                    try
                    {
                        SendProjectAssetModel projectAssetModel = null;
                        // When true, each package carries the serialized XML bytes. Otherwise it
                        // carries the typed object in Asset.
                        if (UseIndividualAssetHandling)
                        {
                            projectAssetModel = GetLegacyProjectAssetModel(translationProject, latestContent, latestContent.Name, targetLanguage, assetProperties, assetId, assetMap, latestContent is BlockData);
                        }else
                        {
                            projectAssetModel = GetProjectAssetModel(translationProject, latestContent, latestContent.Name, targetLanguage, assetProperties, assetId, assetMap, latestContent is BlockData);
                        }
                        returnedSendProjectAssetModels.Add(projectAssetModel);
                    }
                    catch (Exception exception)
                    {
                        // mitigate caught exceptions from being silently swallowed and provide use case debugging information
                        var message = "Could not process asset: " + content.Name + "(" + content.ContentLink.ID + ")";
                        _logger.LogError(message);
                        throw new Exception(message, exception);
                    }
                }
            }

            return returnedSendProjectAssetModels;
        }

        /// <summary>
        /// Typed form: the wrapper object goes in Asset, and the mapped target language is put in a
        /// one-element TargetLanguages array.
        /// </summary>
        private SendProjectAssetModel GetProjectAssetModel(
            TranslationProject translationProject,
            IContent content,
            string contentName,
            string targetLanguage,
            List<PagePropertiesProperty> pageProperties,
            string assetId,
            TranslationProjectAsset assetMap,
            bool isBlock = false)
        {
            var sendProjectAssetModel = new SendProjectAssetModel();
            sendProjectAssetModel.Asset = ProcessAsset(content, contentName, pageProperties, isBlock, assetMap);
            sendProjectAssetModel.EPiServerPageID = content.ContentLink.ID.ToString();
            sendProjectAssetModel.Name = contentName;
            sendProjectAssetModel.AssetID = assetId;
            sendProjectAssetModel.TargetLanguages = new[] { LanguageMapping.Get(targetLanguage, _languageMappingXml) };
            return sendProjectAssetModel;
        }

        /// <summary>
        /// Checks run in this order: block, then page when the reference has no provider name, then
        /// commerce node. A provider-backed block therefore still becomes a Block.
        /// </summary>
        private IAssetDtoType ProcessAsset(IContent content, string contentName, List<PagePropertiesProperty> pageProperties, bool isBlock, TranslationProjectAsset assetMap)
        {
            if (isBlock)
            {
                var block = new Block();
                block.Id = content.ContentLink.ID;
                block.Name = contentName;
                block.Properties = new PageProperties()
                {
                    Property = pageProperties != null ? pageProperties.ToArray() : null,
                };
                // This split keeps empty entries, so "12,15" gives ["12","15"], while
                // IncludedInPages below drops them.
                block.IncludedBlockIds = assetMap.ReferencedContent != null ? assetMap.ReferencedContent.Split(',') : null;
                block.IncludedInPages = assetMap.ReferencingContent != null ? assetMap.ReferencingContent.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : null;
                // The edit-mode URL is made absolute by prefixing the current site's URL.
                block.InternalUrl = string.Format("{0}{1}", SiteDefinition.Current.SiteUrl, PageEditing.GetEditUrl(content.ContentLink));
                return block;
            }

            if (string.IsNullOrEmpty(content.ContentLink.ProviderName))
            {
                var page = new Page();
                page.Id = content.ContentLink.ID;
                page.Name = contentName;
                // Only PageData has a URL segment. Other content sent down this branch gets an
                // empty string.
                page.UrlSegment = content is PageData ? (content as PageData).URLSegment : string.Empty;
                page.Properties = new PageProperties()
                {
                    Property = pageProperties != null ? pageProperties.ToArray() : null,
                };
                page.IncludedBlockIds = assetMap.ReferencedContent != null ? assetMap.ReferencedContent.Split(',') : null;
                page.InternalUrl = string.Format("{0}{1}", SiteDefinition.Current.SiteUrl, PageEditing.GetEditUrl(content.ContentLink));
                // Pages alone get a public URL, resolved by the UrlResolver service located at
                // call time.
                page.ExternalUrl = ServiceLocator.Current.GetInstance<UrlResolver>().GetUrl(content.ContentLink);
                return page;
            }

            // This branch is reached only by non-block content whose reference names a content
            // provider.
            var node = new CommerceNode();
            node.Id = content.ContentLink.ID;
            node.Name = contentName;
            node.Properties = new PageProperties()
            {
                Property = pageProperties.ToArray(),
            };
            node.IncludedBlockIds = assetMap.ReferencedContent != null ? assetMap.ReferencedContent.Split(',') : null;
            node.InternalUrl = string.Format("{0}{1}", SiteDefinition.Current.SiteUrl, PageEditing.GetEditUrl(content.ContentLink));
            return node;
        }

        /// <summary>
        /// Legacy form: the same content is serialized to XML, and the text is sent as bytes with a
        /// singular TargetLanguage.
        /// </summary>
        private SendProjectAssetModel GetLegacyProjectAssetModel(
            TranslationProject translationProject,
            IContent content, 
            string contentName,
            string targetLanguage, 
            List<PagePropertiesProperty> pageProperties,
            string assetId,
            TranslationProjectAsset assetMap,
            bool isBlock = false)
        {
            var stringWriter = new Utf8StringWriter();
            SerializeIndividualAsset(
                translationProject, 
                content,
                contentName, 
                targetLanguage, 
                pageProperties, 
                isBlock, 
                stringWriter,
                assetMap);
            // The encoder is created with false, so the bytes carry no byte-order mark before the
            // XML text.
            var utf8EncodingWithoutBOM = new System.Text.UTF8Encoding(false);
            var individualAsset = utf8EncodingWithoutBOM.GetBytes(stringWriter.ToString());
            return new SendProjectAssetModel
            {
                FileBytes = individualAsset,
                EPiServerPageID = content.ContentLink.ID.ToString(),
                Name = contentName,
                AssetID = assetId,
                TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml)
            };
        }        

        #region Indvidual mode
        /// <summary>
        /// Unlike the typed objects, each package here also carries an Information header with the
        /// mapped source and target languages and the SEO flag. No internal or external URLs are
        /// written.
        /// </summary>
        private void SerializeIndividualAsset(
            TranslationProject translationProject,
            IContent content,
            string contentName,
            string targetLanguage,
            List<PagePropertiesProperty> pageProperties,
            bool isBlock,
            Utf8StringWriter stringWriter,
            TranslationProjectAsset assetMap
            )
        {
            if (isBlock)
            {
                var block = new Block();
                block.Id = content.ContentLink.ID;
                block.Name = contentName;
                block.Properties = new PageProperties()
                {
                    Information = new PagePropertiesInformation()
                    {
                        SourceLanguage = LanguageMapping.Get(translationProject.SourceLanguage, _languageMappingXml),
                        TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml),
                        SEOTranslation = translationProject.SEOTranslation ? "Yes" : "No"
                    },
                    Property = pageProperties != null ? pageProperties.ToArray() : null,
                };
                // In this mode a block records only the pages that include it, not the blocks it
                // refers to.
                block.IncludedInPages = assetMap.ReferencingContent != null ? assetMap.ReferencingContent.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : null;
                var blockXml = block;
                // Each branch returns right after serializing, so the writer gets exactly one root
                // element.
                _blockSerializer.Serialize(stringWriter, blockXml);
                return;
            }

            // If it is a page, fill in properties accordingly
            if (string.IsNullOrEmpty(content.ContentLink.ProviderName))
            {
                var page = new Page();
                page.Id = content.ContentLink.ID;
                page.Name = contentName;
                page.UrlSegment = content is PageData ? (content as PageData).URLSegment : string.Empty;
                page.Properties = new PageProperties()
                {
                    Information = new PagePropertiesInformation()
                    {
                        SourceLanguage = LanguageMapping.Get(translationProject.SourceLanguage, _languageMappingXml),
                        TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml),
                        SEOTranslation = translationProject.SEOTranslation ? "Yes" : "No"
                    },
                    Property = pageProperties != null ? pageProperties.ToArray() : null,
                };
                // Here empty entries are dropped, so a page with no referenced content gets an
                // empty array.
                page.IncludedBlockIds = assetMap.ReferencedContent != null ? assetMap.ReferencedContent.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : null;
                var xml = page;
                _pageSerializer.Serialize(stringWriter, xml);
                return;
            }

            // Built only when the content is neither a block nor a page.
            var commerce = new CommerceNode();
            commerce.Id = content.ContentLink.ID;
            commerce.Name = contentName;
            commerce.Properties = new PageProperties()
            {
                Information = new PagePropertiesInformation()
                {
                    SourceLanguage = LanguageMapping.Get(translationProject.SourceLanguage, _languageMappingXml),
                    TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml),
                    SEOTranslation = translationProject.SEOTranslation ? "Yes" : "No"
                },
                Property = pageProperties.ToArray(),
            };
            commerce.IncludedBlockIds = assetMap.ReferencedContent != null ? assetMap.ReferencedContent.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : null;
            var commerceXml = commerce;
            _commerceNodeSerializer.Serialize(stringWriter, commerceXml);
        }
        #endregion

        /// <summary>
        /// Creates and publishes the per-asset record that ties an asset id to its content and
        /// language, then links it from the project.
        /// </summary>
        private TranslationProjectAsset StoreAssetMap(TranslationProject translationProject, ContentReference contentReference, string targetLanguage, string assetId, IList<string> referredAssets, int[] referringContent, int[] referencedContent)
        {
            // The record is created as a child of the project, in the master language given by
            // BuildHelper.
            TranslationProjectAsset assetMap = _contentRepository.GetDefault<TranslationProjectAsset>(translationProject.ContentLink, _buildHelper.GetMasterLanguage());
            // The stored reference has no version part, so it names the content item rather than
            // the version chosen for packaging.
            assetMap.ItemRef = contentReference.ToReferenceWithoutVersion();
            // Both the mapped code and the site's own language name are kept, the first for the
            // package and the second for the site.
            assetMap.TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml);
            assetMap.EPiServerTargetLanguage = targetLanguage;
            assetMap.AssetID = assetId;
            // The asset id doubles as the record's name.
            assetMap.Name = assetMap.AssetID;
            assetMap.ReferencedAssets = string.Join(",", referredAssets);
            // string.Join on an empty array gives an empty string, never null, so the null checks
            // on these fields in the packaging methods always pass. The individual packages and
            // IncludedInPages drop empty entries when splitting, so an empty value yields an empty
            // array; for the grouped file an empty value splits into one empty id, which
            // InjectBlockNodes needs to give the block an IncludedBlocks list and then removes.
            assetMap.ReferencingContent = string.Join(",", referringContent);
            assetMap.ReferencedContent = string.Join(",", referencedContent);
            
            _logger.LogDebug("Store translation asset: " + assetId + ", contentId: " + contentReference.ID);
            // Publishes immediately. AccessLevel.NoAccess means no access rights are demanded of
            // the current user for this save.
            _contentRepository.Save(assetMap, SaveAction.Publish, AccessLevel.NoAccess);

            // The project's Assets area may not exist yet, so it is created on first use.
            if (translationProject.Assets == null)
            {
                translationProject.Assets = new ContentArea();
            }
            // This comes after Save, because Save assigns the record the reference linked here.
            // The project object is changed in memory only, since this method does not save it.
            translationProject.Assets.Items.Add(new ContentAreaItem() { ContentLink = assetMap.ContentLink });
            return assetMap;
        }
    }
}
