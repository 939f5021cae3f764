/*
 * Defines the CMS content type for a translation project and the result model it reports. The
 * project holds settings that editors fill in: pages, source and target languages, and a due date.
 * It also keeps hidden tracking state such as Status, PercentageCompleted, the error fields and
 * ClayTabletID. ToResult and ToJsonModel turn that state into transport models. The JSON model
 * pairs each page in the Content area with the progress of a matching TranslationProjectAsset
 * child, and it marks the project editable only before it starts. GetAllContentProperties flattens
 * any content's properties into nested dictionaries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.DataAbstraction;
using EPiServer.PlugIn;
using EPiServer.SpecializedProperties;
using EPiServer.Shell.ObjectEditing;
using FenbeRio.Common.Enums;

namespace Garveno.Translate {
    [ContentType(Description = "A project (collection of pages) that is sent for translation to Garveno"), AdministrationSettings(GroupName = "Garveno", Order = 1000, Visible = true)]
    public class TranslationProject : IContent {
        public string Name { get; set; }
        public ContentReference ContentLink { get; set; }
        public ContentReference ParentLink { get; set; }

        [EditorDescriptor(EditorDescriptorType = typeof(MultiSelectEditorDescriptor)), Display(Name = "Pages to translate", Description = "Pages to translate", Order = 1)]
        public virtual int Pages { get; set; }

        [ScaffoldColumn(false)]
        public Guid ContentGuid {
            get; set;
        }

        [ScaffoldColumn(false)]
        public virtual ContentArea Assets { get; set; }
        [ScaffoldColumn(false), BackingType(typeof(PropertyLongString))]
        public virtual string DownloadedTranslations { get; set; }
        [Editable(false), ScaffoldColumn(false)]
        public virtual string ClayTabletID { get; set; }

        [BackingType(typeof(PropertyLanguage)), Required, Display(Name = "Source Language", Description = "Language to translate from", Order = 10)]
        public virtual string SourceLanguage { get; set; }

        /// <summary>
        /// The choices come from LanguageSelectionFactory, so only enabled language branches are
        /// offered, and SelectMany lets several be chosen.
        /// </summary>
        [SelectMany(SelectionFactoryType = typeof(LanguageSelectionFactory)), Display(Name = "Translate to", Description = "Language to translate to", Order = 11)]
        public virtual string TargetLanguages { get; set; }

        [Display(Name = "Due date", Description = "Needs to be translated by this date", Order = 12)]
        public virtual DateTime EndDate { get; set; }

        [ScaffoldColumn(false)]
        public virtual int Status { get; set; }
        [ScaffoldColumn(false)]
        public virtual int PercentageCompleted { get; set; }

        #region Implementation of IReadOnly<IContentData>

        [ScaffoldColumn(false)]
        public int ContentTypeID {
            get;
            set;
        }

        [ScaffoldColumn(false)]
        public bool IsDeleted {
            get;
            set;
        }

        [ScaffoldColumn(false)]
        public virtual string EPiServerSourceLanguage { get; set; }

        [ScaffoldColumn(false)]
        public virtual ContentArea Content { get; set; }

        #endregion

        #region Implementation of IPropertyAccessor

        /// <summary>
        /// Each instance starts with its own empty collection. Property and Properties both expose
        /// it, and IsNull stays true until something is added.
        /// </summary>
        PropertyDataCollection _properties = new PropertyDataCollection();

        public PropertyDataCollection Property => _properties;
        public PropertyDataCollection Properties => _properties;
        public bool IsNull => _properties.Count == 0;

        #endregion


        [ScaffoldColumn(false)]
        public virtual DateTime? DoImport { get; set; }
        [ScaffoldColumn(false)]
        public virtual DateTime? DoPublish { get; set; }
        [ScaffoldColumn(false)]
        public virtual bool Error { get; set; }
        [Editable(false), Display(Name = "Status", Description = "", GroupName = "Information", Order = 20), UIHint("textarea")]
        public virtual string ErrorMessage { get; set; }

        /// <summary>
        /// Block properties, meaning PropertyBlock&lt;&gt; of any type, get a nested dictionary
        /// filled by recursing into the block. Other properties are stored as their ToString text,
        /// and null values are skipped. Dictionary.Add throws on a repeated name. Example: a block
        /// Teaser containing Heading = "Hi" yields result["Teaser"] = { "Heading": "Hi" }.
        /// </summary>
        public static Dictionary<string, object> GetAllContentProperties(IContentData content, Dictionary<string, object> result) {
            foreach (var property in content.Property) {

                if (property.GetType().IsGenericType &&
                    property.GetType().GetGenericTypeDefinition() == typeof(PropertyBlock<>)) {
                    var blockProps = new Dictionary<string, object>();
                    result.Add(property.Name, blockProps);
                    GetAllContentProperties((IContentData)property, blockProps);
                }
                else {
                    if (property.Value != null) {
                        result.Add(property.Name, property.Value.ToString());
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Copies the tracked state into a TranslationProjectResult, with Id set to ContentLink.ID
        /// as text. The two content flags are worked out by the caller and passed through
        /// unchanged.
        /// </summary>
        public TranslationProjectResult ToResult(bool anyUnImportedContent, bool anyUnPublishedContent) {
            return new TranslationProjectResult() {
                Id = ContentLink.ID.ToString(),
                Status = this.Status,
                Error = Error,
                ErrorMessage = ErrorMessage,
                PercentageCompleted = PercentageCompleted,
                UnimportedContent = anyUnImportedContent,
                UnpublishedContent = anyUnPublishedContent
            };
        }

        public TranslationProjectJson ToJsonModel(IContentRepository cr)
        {
            // Get the assets' status
            var assetsData = cr.GetChildren<TranslationProjectAsset>(ContentLink);
            
            var result = new TranslationProjectJson();
            result.ID = ContentLink.ID;
            // A project with no Content area yields no assets. Otherwise every item is loaded as
            // PageData, in the area's order.
            var pages = Content == null ? new List<PageData>() : Content.Items.Select(x => cr.Get<PageData>(x.ContentLink));
            foreach (var page in pages)
            {
                var asset = new TranslationProjectAssetJson()
                {
                    ID = page.ContentLink.ID,
                    Name = page.Name
                };
                // Matches a child asset by the page's numeric ID alone and takes the first match.
                // A stored 75 shows as "75%", and a page with no asset gets an empty status.
                var stat = assetsData.FirstOrDefault(x => x.Item.ID == page.ContentLink.ID);
                asset.Status = stat == null ? "" : $"{stat.PercentageComplete}%";
                result.Assets.Add(asset);
            }
            // Editing is allowed only while Status equals ProjectStatus.NotStarted cast to int.
            result.Editable = Status == (int)ProjectStatus.NotStarted;
            return result;
        }
    }

    /// <summary>
    /// Adds progress fields to ResultModel, which supplies the Id, Error and ErrorMessage that
    /// ToResult sets.
    /// </summary>
    public class TranslationProjectResult : ResultModel
    {
        public int Status { get; set; }
        public int PercentageCompleted { get; set; }
        public bool UnimportedContent { get; set; }
        public bool UnpublishedContent { get; set; }
    }
}
