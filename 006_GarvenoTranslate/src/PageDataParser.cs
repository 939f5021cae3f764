/*
 * Turns the items of a translation project into per-language XML assets, each carried as UTF-8
 * bytes in a SendProjectAssetModel. GetAssetsFromProject loads every project item in the source
 * language and, for each comma-separated target language, collects the translatable properties of
 * each item. For each item that has them, it saves a TranslationProjectAsset record through
 * StoreAssetMap and then serializes the item through GetProjectAssetModel. Asset records are saved
 * and added to the project's Assets area before serialization, but the project itself is never
 * saved here. The two XmlSerializers are built once in the constructor and reused for every asset.
 */
using ClayTablet;
using ClayTablet.Model;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Security;
using
    FenbeRio.EPiServer75.Workspace.Helpers;
using Garveno.Translate.Helpers;
using Garveno.Translate.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Garveno.Translate
{
    /*
     * Class holds methods to convert page data from EPiServer to Garveno XML.
     */
    public class PageDataParser
    {
        private readonly IContentRepository _contentRepository;
        private readonly BuildHelper _buildHelper;
        /// <summary>
        /// Mapping XML handed to LanguageMapping.Get, which turns an EPiServer language code into
        /// the code written into the XML and the asset records.
        /// </summary>
        private readonly string _languageMappingXml;
        private readonly IMyLogger _logger;

        //XML serializer for serializing pages as XML
        private XmlSerializer _pageSerializer;

        //XML serializer for serializing blocks as XML
        private XmlSerializer _blockSerializer;

        public PageDataParser(
            IContentRepository contentRepository,
            BuildHelper buildHelper,
            string languageMappingXml,
            IMyLogger logger)
        {
            _contentRepository = contentRepository;
            _buildHelper = buildHelper;
            _languageMappingXml = languageMappingXml;
            _logger = logger;

            // Both serializers get the same extra types, so nested Block and Link arrays and
            // XmlCDataSection values inside properties can be written; only the root type differs.
            _pageSerializer = new XmlSerializer(typeof(Page),
                new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]), typeof(XmlCDataSection) });

            _blockSerializer = new XmlSerializer(typeof(Block),
                new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]), typeof(XmlCDataSection) });
        }

        /*
            * Parses an EPiServer page/block into Garveno XML
            */

        public List<SendProjectAssetModel> GetAssetsFromProject(TranslationProject translationProject)
        {
            var assets = new List<SendProjectAssetModel>();

            // Used both to load each item and to read its properties and references, so every
            // asset is built from source-language content.
            LanguageSelector sourceLanguageSelector = new LanguageSelector(translationProject.SourceLanguage);

            // Select is lazy, so the items are fetched again from the repository on every pass of
            // the target-language loop below.
            var pages = translationProject.Content.Items.Select(
                x => _contentRepository.Get<IContent>(x.ContentLink, sourceLanguageSelector));

            // loop thru each target language, we need to create separate translation XMLs for each language
            // since EPiServer stores translations per language, we have to mimic that behaviour
            foreach (var targetLanguage in
                translationProject.TargetLanguages.Split(new[] { ',' }))
            {
                // Rebuilt for each target language; Add throws if the same content ID turns up
                // twice for one language.
                Dictionary<int, string> assetIdsMap = new Dictionary<int, string>();
                // loop thru page in project/selectionlist (can be of any kind, but must be in the right culture)
                foreach (var item in
                    pages)
                {
                    var referencedContent = new List<ContentReference>();

                    // get properties marked as translatable
                    // this method also fills referencedContent list with content references
                    // from page ReferenceProperty (e.g. PageReference, ContentReference or List of content references)
                    List<PagePropertiesProperty> propertiesList = ConnectorHelper.GetPropertiesList(item, sourceLanguageSelector,
                        referencedContent);

                    // Items for which no property list comes back are skipped entirely: no asset
                    // record, no XML.
                    if (propertiesList != null)
                    {
                        // A fresh GUID per item and language, so the same content sent in two
                        // languages gets two asset IDs.
                        string assetId = Guid.NewGuid().ToString().ToLower();
                        int[] referencingContent = new int[] { };
                        int[] referencedContentIds = new int[] { };

                        // Blocks record who uses them (the owner IDs of references pointing at the
                        // block); pages record what they use. Only one of the two arrays is
                        // filled, and the other stays empty.
                        if (item is BlockData)
                        {
                            referencingContent =
                                _contentRepository.GetReferencesToContent(item.ContentLink, false)
                                    .ToList()
                                    .Select(rc => rc.OwnerID.ID)
                                    .ToArray();
                        }
                        else
                        {
                            // Starts from an empty reference list, not the referencedContent list
                            // filled above.
                            referencedContentIds = TreeStoreHelper
                                    .GetReferencedContent(item, _contentRepository, sourceLanguageSelector, new List<ContentReference>())
                                    .Select(cr => cr.ID).ToArray();
                        }

                        // map page/block id to unique trans asset id - store in array used when parsing XML,
                        // so EPiServer content id can be replaced with asset id
                        // also map to EPiServer page/block - so we can update it asynchronously when translation arrives.

                Garveno.Translate.TranslationProjectAsset translationProjectAsset =
                    StoreAssetMap(translationProject, item.ContentLink, targetLanguage, assetId, new List<string>(), referencingContent, referencedContentIds);

                        // build map for xml tag replacement
                        assetIdsMap.Add(item.ContentLink.ID, assetId);

                        // By this point StoreAssetMap has already saved the asset record and added
                        // it to the project, so a serialization failure leaves that record in
                        // place.
                        try
                        {
                            SendProjectAssetModel assetModel = GetProjectAssetModel(translationProject,
                                item.ContentLink,
                                item.Name,
                                targetLanguage,
                                propertiesList, assetId, translationProjectAsset, item is BlockData);

                            assets.Add(assetModel);
                        }
                        catch (Exception ex)
                        {
                            string error = "Could not serialize asset: " + item.Name + "(" + item.ContentLink.ID + ")";
                            _logger.LogError(error);

                            // Wraps the original exception after logging, so one failing item
                            // aborts the whole call and no partial asset list is returned.
                            throw new Exception(error, ex);
                        }
                    }
                }
            }

            return assets;
        }

        /// <summary>
        /// Serializes one item either as a Block root (with IncludedInPages) or as a Page root
        /// (with IncludedBlocks), depending on isBlock. The rest of the envelope is identical in
        /// both cases.
        /// </summary>
        private SendProjectAssetModel GetProjectAssetModel(TranslationProject translationProject,
            ContentReference contentReference,
            string contentName,
            string targetLanguage,
            List<PagePropertiesProperty> pageProperties,
            string assetId, Garveno.Translate.TranslationProjectAsset assetMap, bool isBlock = false)
        {
            // Serialization goes to a string first and is encoded to bytes afterwards.
            Utf8StringWriter stringWriter = new Utf8StringWriter();

            if (isBlock)
            {
                // IncludedInPages is read back from the comma-joined string saved on the asset
                // record, e.g. referencing owners 12 and 45 are stored as "12,45" and split back
                // into "12" and "45".
                Block pageBlock = new Block()
                {
                    Id = contentReference.ID,
                    Name = contentName,
                    Properties = new PageProperties
                    {
                        Information = new PagePropertiesInformation
                        {
                            SourceLanguage = LanguageMapping.Get(translationProject.SourceLanguage,
                                _languageMappingXml),
                            TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml),
                            SEOTranslation = translationProject.SEOTranslation ? "Yes" : "No"
                        },
                        Property = pageProperties != null ? pageProperties.ToArray() : null
                    },
                    IncludedInPages = assetMap.ReferencingContent != null ? assetMap.ReferencingContent.Split(new[] { ',' }) : null
                };

                _blockSerializer.Serialize(stringWriter, pageBlock);
            }
            else
            {
                Page page = new Page()
                {
                    Id = contentReference.ID,
                    Name = contentName,
                    Properties = new PageProperties
                    {
                        Information = new PagePropertiesInformation
                        {
                            SourceLanguage = LanguageMapping.Get(translationProject.SourceLanguage,
                                _languageMappingXml),
                            TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml),
                            SEOTranslation = translationProject.SEOTranslation ? "Yes" : "No"
                        },
                        Property = pageProperties != null ? pageProperties.ToArray() : null
                    },
                    IncludedBlocks = assetMap.ReferencedContent != null ? assetMap.ReferencedContent.Split(new[] { ',' }) : null
                };

                _pageSerializer.Serialize(stringWriter, page);
            }

            // UTF8Encoding(false) emits no byte-order mark, so the bytes begin directly with the
            // XML text.
            byte[] bytes = new UTF8Encoding(false).GetBytes(stringWriter.ToString());

            // EPiServerPageID is the plain content ID, while TargetLanguage is the mapped code
            // rather than the EPiServer one.
            return new SendProjectAssetModel()
            {
                FileBytes = bytes,
                EPiServerPageID = contentReference.ID.ToString(),
                Name = contentName,
                AssetID = assetId,
                TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml)
            };
        }

        /*
         * Stores a mapping from episerver page id to unit asset id
         */
        private TranslationProjectAsset StoreAssetMap(TranslationProject translationProject,
            ContentReference contentReference,
            string targetLanguage,
            string assetId, IList<string> referredAssets, int[] referringContent, int[] referencedContent)
        {
            // GetDefault creates a new, unsaved TranslationProjectAsset whose parent is the
            // project, in the master language given by BuildHelper.
            TranslationProjectAsset assetMap = _contentRepository.GetDefault<TranslationProjectAsset>(translationProject.ContentLink, _buildHelper.GetMasterLanguage());

            assetMap.Item = contentReference;
            assetMap.TargetLanguage = LanguageMapping.Get(targetLanguage, _languageMappingXml);
            // Keeps the raw EPiServer language next to the mapped one, since the mapped code alone
            // may not be enough to find the EPiServer language again.
            assetMap.EPiServerTargetLanguage = targetLanguage;
            assetMap.AssetID = assetId;
            // The asset record is named after its GUID, so the name says nothing about the content
            // it maps.
            assetMap.Name = assetMap.AssetID;
            // The only caller passes an empty list, so this is always stored as the join of no
            // elements.
            assetMap.ReferencedAssets = String.Join(",", referredAssets);
            assetMap.ReferencingContent = String.Join(",", referringContent);
            assetMap.ReferencedContent = String.Join(",", referencedContent);

            _logger.LogDebug("Store translation asset: " + assetId + ", contentId: " + contentReference.ID);
            // AccessLevel.NoAccess means the save demands no access rights from the current user.
            _contentRepository.Save(assetMap, SaveAction.Save, AccessLevel.NoAccess);

            // Creates the content area on first use so the Add below has a collection to add to.
            if (translationProject.Assets == null)
            {
                translationProject.Assets = new ContentArea();
            }

            // Changes only the in-memory project; the caller has to save translationProject for
            // this link to persist.
            translationProject.Assets.Items.Add(new ContentAreaItem() { ContentLink = assetMap.ContentLink });
            return assetMap;
        }
    }
}
