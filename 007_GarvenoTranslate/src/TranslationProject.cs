/*
 * Content type for a translation project. Editors choose pages, source and target languages, a due
 * date and SEO inclusion, while hidden fields hold progress, errors, import and publish times and
 * the ClayTablet project id. Property values live in an in-memory PropertyDataCollection exposed
 * through both Property and Properties. ToResult copies progress state into a
 * TranslationProjectResult, and ToJsonModel lists the items of the Content area, pairing each with
 * the child TranslationProjectAsset that refers to it. GetAllContentProperties flattens any
 * content's properties into nested dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAnnotations;
using EPiServer.SpecializedProperties;
using System.ComponentModel.DataAnnotations;
using EPiServer.Shell.ObjectEditing;
using EPiServer.ServiceLocation;
using EPiServer.DataAbstraction;
using System.Security.AccessControl;

namespace Garveno.Translate
{
    /// <summary>
    /// Represents a project being sent for translation
    /// </summary>
    [AdministrationSettings(GroupName = "Garveno", Order = 1000, Visible = true)]
    [ContentType(Description = "A project (collection of pages) that is sent for translation to Garveno")]
    public class TranslationProject : IContent
    {
        /// <summary>
        /// Represents the pages to be translated
        /// </summary>
        [EditorDescriptor(EditorDescriptorType = typeof(MultiSelectEditorDescriptor))]
        [Display(
            Name = "Pages to translate",
            Description = "Pages to translate",
            Order = 1)]
        public virtual int Pages { get; set; }

        /// <summary>
        /// Id for the project in this system
        /// </summary>
        [ScaffoldColumn(false)]
        public Guid ContentGuid { get; set; }

        public string Name { get; set; }

        public ContentReference ContentLink { get; set; }

        public ContentReference ParentLink { get; set; }

        [ScaffoldColumn(false)]
        public virtual ContentArea Assets { get; set; }

        /// <summary>
        /// Backed by PropertyLongString, so the text is stored as a long string rather than as a
        /// short string property.
        /// </summary>
        [ScaffoldColumn(false)]
        [BackingType(typeof(PropertyLongString))]
        public virtual string DownloadedTranslations { get; set; }

        /// <summary>
        /// Id of the ClayTablet project that was created
        /// </summary>
        [Editable(false)]
        [ScaffoldColumn(false)]
        public virtual string ClayTabletID { get; set; }

        /// <summary>
        /// Language to be translated
        /// </summary>
        [BackingType(typeof(PropertyLanguage))]
        [Required]           
        [Display(Name = "Source Language",
            Description = "Language to translate from",
            Order = 10)]
        public virtual string SourceLanguage { get; set; }

        /// <summary>
        /// Languages to translate to
        /// </summary>
        [SelectMany(SelectionFactoryType = typeof(LanguageSelectionFactory))]
        [Display(Name = "Translate to",
            Description = "Language to translate to",
            Order = 11)]
        public virtual string TargetLanguages { get; set; }

        /// <summary>
        /// The end date for the Job
        /// </summary>
        [Display(Name = "Due date",
            Description = "Needs to be translated by this date",
            Order = 12)]
        public virtual DateTime EndDate { get; set; }

        /// <summary>
        /// Flag to determine if the SEO translation is to be included in this project 
        /// </summary>
        [Editable(true)]
        [Display(Name = "SEO Translation",
            Description = "Include SEO translation in this project",
            Order = 13)]
        public virtual bool SEOTranslation { get; set; }

        /// <summary>
        /// Status of the project
        /// </summary>
        [ScaffoldColumn(false)]
        public virtual int Status { get; set; }

        [ScaffoldColumn(false)]
        public virtual int PercentageCompleted { get; set; }

        [ScaffoldColumn(false)]
        public int ContentTypeID { get; set; }

        [ScaffoldColumn(false)]
        public bool IsDeleted { get; set; }

        [ScaffoldColumn(false)]
        public virtual string EPiServerSourceLanguage { get; set; }

        /// <summary>
        /// Its items are the assets that ToJsonModel lists; a null area is treated as no assets.
        /// </summary>
        [ScaffoldColumn(false)]
        public virtual ContentArea Content { get; set; }

        public PropertyDataCollection Property
        {
            get { return _properties; }
        }

        public PropertyDataCollection Properties
        {
            get { return _properties; }
        }

        public bool IsNull
        {
            get { return _properties.Count == 0; }
        }

        /// <summary>
        /// Created with the instance and never replaced, so Property and Properties always return
        /// the same collection.
        /// </summary>
        readonly PropertyDataCollection _properties = new PropertyDataCollection();

        [ScaffoldColumn(false)]
        public virtual DateTime? DoImport { get; set; }

        [ScaffoldColumn(false)]
        public virtual DateTime? DoPublish { get; set; }

        [ScaffoldColumn(false)]
        public virtual bool Error { get; set; }

        /// <summary>
        /// Shown read-only under the label Status in the Information group, and copied into
        /// ToResult.
        /// </summary>
        [Editable(false)]
        [Display(
        Name = "Status",
        Description = "",
        GroupName = "Information",
        Order = 20)]
        [UIHint("textarea")]
        public virtual string ErrorMessage { get; set; }

        #region "Serialization" Methods 

        /// <summary>
        /// Walks content.Property recursively. A block property adds a nested dictionary under its
        /// name, filled from the block's own properties. Any other property with a non-null value
        /// adds its ToString text, and properties with null values are skipped. Dictionary.Add
        /// throws if a name is already present, so result should not already hold any of the names.
        /// The same dictionary that was passed in is returned.
        /// </summary>
        public static Dictionary<string, object> GetAllContentProperties(IContentData content, Dictionary<string, object> result)
        {
            foreach (var prop in content.Property)
            {
                // Matches PropertyBlock<T> for any block type T by comparing the open generic
                // definition.
                if (prop.GetType().IsGenericType &&
                    prop.GetType().GetGenericTypeDefinition() == typeof(PropertyBlock<>))
                {
                    var dic = new Dictionary<string, object>();
                    result.Add(prop.Name, dic);
                    GetAllContentProperties((IContentData)prop.Value, dic);
                }
                else
                    if (prop.Value != null)
                    {
                        // For example, an int property holding 3 is stored as the string "3".
                        result.Add(prop.Name, prop.Value.ToString());
                    }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Id is the numeric ID of ContentLink as text, so ContentLink must be set; the two flags
        /// come from the caller, not from this project.
        /// </summary>
        public TranslationProjectResult ToResult(bool anyUnImportedContent, bool anyUnPublishedContent)
        {
            return new TranslationProjectResult()
            {
                Id = ContentLink.ID.ToString(),
                Status = Status,
                Error = Error,
                ErrorMessage = ErrorMessage,
                PercentageCompleted = PercentageCompleted,
                UnimportedContent = anyUnImportedContent,
                UnpublishedContent = anyUnPublishedContent
            };
        }

        public TranslationProjectJson ToJsonModel(IContentRepository cr)
        {
            // Project assets are stored as children of the project itself.
            IEnumerable<TranslationProjectAsset> projectAssets = cr.GetChildren<TranslationProjectAsset>(ContentLink);

            //Get summary information for the job
            TranslationProjectJson tpj = new TranslationProjectJson();

            tpj.ID = this.ContentLink.ID;

            //Get the assets
            IEnumerable<IContent> assets = (this.Content != null) ? this.Content.Items.Select(x => cr.Get<IContent>(x.ContentLink)) : new List<IContent>();
            foreach (var asset in assets)
            {
                TranslationProjectAssetJson toJson = new TranslationProjectAssetJson();
                toJson.ID = asset.ContentLink.ID;
                toJson.Name = asset.Name;

                // Matches on the numeric ID only. If several child assets refer to the same item,
                // the first one found supplies the status; for example, PercentageComplete 40
                // gives "40%", and no match gives an empty status.
                TranslationProjectAsset tpa = projectAssets.FirstOrDefault(x => x.Item.ID == asset.ContentLink.ID);
                toJson.Status = tpa == null ? "" : tpa.PercentageComplete + "%";
                tpj.Assets.Add(toJson);
            }

            //Only editable when this job has been saved but hasn't been sent through for translation
            tpj.Editable = (this.Status == 0);

            return tpj;
        }
    }
}
