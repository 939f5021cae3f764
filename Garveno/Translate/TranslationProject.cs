/*
 * Defines the translation project content type, with its editor fields and hidden fields that
 * track sending, progress, import and publish state. SetDefaultValues fills attribute defaults and
 * picks a default provider from the first Workspace under the root page, the same lookup the
 * selection factories use to fill the editor's dropdowns. ToResult and ToJsonModel turn a stored
 * project into the progress and asset shapes returned for the dashboard, and GetImportLanguages
 * and GetPublishLanguages expand the stored language lists through a mapping XML. Provider lookups
 * run synchronously and log failures instead of throwing.
 */
using EPiServer.Core;
using EPiServer.DataAnnotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.ComponentModel.DataAnnotations;
using EPiServer;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;
using EPiServer.SpecializedProperties;
using EPiServer.Web;
using FenbeRio.Common;
using FenbeRio.EPiServer.Workspace.EPiServerExtensions;
using FenbeRio.EPiServer.Workspace.Models;
using FenbeRio.EPiServer.Workspace.Models.Enum;
using Castle.Core.Internal;
using System.ComponentModel;
using EPiServer.DataAbstraction;
using EPiServer.Shell;
using SyneRex.ContentApi.Models;
using Garveno.Translate.Helpers;

namespace Garveno.Translate
{
    [AdministrationSettings(GroupName = "Garveno", Order = 1000, Visible = true)]
    [ContentType(GUID = "6F5D440C-7418-464C-8739-FED5EF63580F", Description = "A project (collection of pages) that is sent for translation to Garveno")]
    public class TranslationProject : BasicContent
    {
        /// <summary>
        /// Kept as the string "0" because ImportOption and Publishable are strings whose option
        /// values are enum ints rendered with ToString, so the default has to equal one of those
        /// value strings exactly.
        /// </summary>
        private const string importOptionDefaultValue = "0";
        private const string publishOptionDefaultValue = "0";
        /// <summary>
        /// Format for the timestamp prefix in the provider lookup error log below;
        /// ClientProviderSelectionFactory keeps its own copy.
        /// </summary>
        private const string FormatDate = "dd/MM/yyyy HH:mm";

        #region old Property
        [EditorDescriptor(EditorDescriptorType = typeof(MultiSelectEditorDescriptor))]
        [Display(Name = "Pages to translate", Description = "Pages to translate", GroupName = "Information", Order = 10)]
        public virtual int Pages { get; set; }

        /// <summary>
        /// PropertyLanguage backing stores a single language code; Required makes the editor refuse
        /// to save without one.
        /// </summary>
        [BackingType(typeof(PropertyLanguage))]
        [Required]
        [Display(Name = "Source Language", Description = "Language to translate from", GroupName = "Information", Order = 20)]
        public virtual string SourceLanguage { get; set; }

        /// <summary>
        /// SelectMany keeps every chosen LanguageID from LanguageSelectionFactory in one
        /// comma-separated string, which is why this is a string rather than a list.
        /// </summary>
        [SelectMany(SelectionFactoryType = typeof(LanguageSelectionFactory))]
        [Display(Name = "Translate to", Description = "Language to translate to", GroupName = "Information", Order = 30)]
        public virtual string TargetLanguages { get; set; }

        /// <summary>
        /// Holds a ProviderId offered by ClientProviderSelectionFactory; SetDefaultValues seeds it
        /// with the first provider returned.
        /// </summary>
        [Display(Name = "Translation providers", Description = "", GroupName = "Information", Order = 40)]
        [SelectOneEx(SelectionFactoryType = typeof(ClientProviderSelectionFactory))]
        public virtual string ProviderId { get; set; }

        [Display(Name = "Due date", Description = "Needs to be translated by this date", GroupName = "Information", Order = 50)]
        public virtual DateTime EndDate { get; set; }

        [Editable(true)]
        [Display(Name = "SEO Translation", Description = "Include SEO translation in this project", Order = 60)]
        public virtual bool SEOTranslation { get; set; }

        /// <summary>
        /// CultureSpecific lets each language version keep its own reference material; AllowedTypes
        /// limits picks to images and other media.
        /// </summary>
        [Display(GroupName = SystemTabNames.Content, Name = "Support Asset", Description = "Reference material for aiding translation.", Order = 61)]
        [CultureSpecific]
        [UIHint(UIHint.MediaFile)]
        [AllowedTypes(typeof(ImageData), typeof(MediaData))]
        public virtual IList<ContentReference> SupportAsset { get; set; }

        /// <summary>
        /// Stores the full configuration name; ClientSelectionFactory shortens only the displayed
        /// text.
        /// </summary>
        [Display(Name = "Project Configuration", Description = "", GroupName = "Information", Order = 70)]
        [SelectOneEx(SelectionFactoryType = typeof(ClientSelectionFactory))]
        public virtual string JobClient { get; set; }

        [Display(Name = "Invoice Information", Description = "", GroupName = "Information", Order = 80)]
        [MaxLength(255, ErrorMessage = "Max length of PoReference is 255 characters")]
        public virtual string PoReference { get; set; }

        [Display(Name = "Instructions", Description = "", GroupName = "Information", Order = 90)]
        [UIHint("textarea")]
        [MaxLength(2000, ErrorMessage = "Max length of Special Instruction is 2000 characters")]
        public virtual string SpecialInstruction { get; set; }

        /// <summary>
        /// The chosen value is an analysis code Value taken from the Workspace's AnalysisCodes by
        /// AnalysisCodeSelectionFactory.
        /// </summary>
        [SelectRadioGroup(SelectionFactoryType = typeof(AnalysisCodeSelectionFactory))]
        [Display(Name = "Analysis Codes", Description = "Analysis Codes to translate", GroupName = "Information", Order = 100)]
        public virtual IList<AnalysisCode> AnalysisCode { get; set; }

        [Editable(false)]
        [Display(Name = "Status", Description = "", GroupName = "Information", Order = 110)]
        [UIHint("textarea")]
        public virtual string ErrorMessage { get; set; }

        [Display(Name = "Job Id", Description = "", GroupName = "Information", Order = 120)]
        [Editable(false)]
        public virtual string JobId { get; set; }

        [Display(Name = "Translation services status", Description = "", GroupName = "Information", Order = 130)]
        [Editable(false)]
        public virtual string TranslationServiceStatus { get; set; }

        [Display(Name = "Log", Description = "", GroupName = "Information", Order = 130)]
        [UIHint("textarea")]
        public virtual string Log { get; set; }

        /// <summary>
        /// PropertyLongString backing lets this hidden field hold text longer than a short string
        /// property allows.
        /// </summary>
        [ScaffoldColumn(false)]
        [BackingType(typeof(PropertyLongString))]
        public virtual string DownloadedTranslations { get; set; }

        [Editable(false)]
        [ScaffoldColumn(false)]
        public virtual string ClayTabletID { get; set; }

        [ScaffoldColumn(false)]
        public virtual int PercentageCompleted { get; set; }

        [ScaffoldColumn(false)]
        public virtual string EPiServerSourceLanguage { get; set; }

        [ScaffoldColumn(false)]
        public virtual ContentArea Content { get; set; }

        /// <summary>
        /// True only when the Property collection exists and is empty; when Property is null, null
        /// == 0 is false, so IsNull is false too.
        /// </summary>
        public bool IsNull
        {
            get { return Property?.Count == 0; }
        }

        [ScaffoldColumn(false)]
        public virtual bool Error { get; set; }

        [ScaffoldColumn(false)]
        public virtual string ErrorCode { get; set; }

        [ScaffoldColumn(false)]
        public virtual string JobCreator { get; set; }

        [ScaffoldColumn(false)]
        public virtual string FreewayID { get; set; }

        [ScaffoldColumn(false)]
        public virtual bool Archive { get; set; }

        [ScaffoldColumn(false)]
        public virtual string GlobalTrackingId { get; set; }

        #endregion

        [ScaffoldColumn(false)]
        public virtual string ProcessingStatus { get; set; }

        [ScaffoldColumn(false)]
        public virtual string StatusStr { get; set; }

        [ScaffoldColumn(false)]
        public virtual ContentArea Assets { get; set; }

        [ScaffoldColumn(false)]
        public virtual bool HasSameStatusAtLanguageLevel { get; set; }

        [ScaffoldColumn(false)]
        public virtual bool IsSending { get; set; }

        [ScaffoldColumn(false)]
        public virtual DateTime? SendDate { get; set; }

        [ScaffoldColumn(false)]
        public virtual int AssetCount { get; set; }

        [ScaffoldColumn(false)]
        public virtual int Languages { get; set; }

        /// <summary>
        /// DoImport and DoPublish are nullable; ToResult treats either one having a value as a
        /// reason to report 100 percent.
        /// </summary>
        [ScaffoldColumn(false)]
        public virtual DateTime? DoImport { get; set; }

        /// <summary>
        /// Comma-separated language codes read by GetImportLanguages; DoPublishLanguage below feeds
        /// GetPublishLanguages the same way.
        /// </summary>
        [ScaffoldColumn(false)]
        public virtual string DoImportLanguage { get; set; }

        [ScaffoldColumn(false)]
        public virtual DateTime? DoPublish { get; set; }

        [ScaffoldColumn(false)]
        public virtual string DoPublishLanguage { get; set; }

        /// <summary>
        /// ToJsonModel marks the project editable only while this is 0.
        /// </summary>
        [ScaffoldColumn(false)]
        public virtual int Status { get; set; }

        [ScaffoldColumn(false)]
        public virtual int OldVersionStatus { get; set; }

        /// <summary>
        /// Provide all the information if the connector can communicate with
        /// delivery provider API, it will use if to display option to receive
        /// translated data from delivery provider or not
        /// </summary>
        [ScaffoldColumn(false)]
        public virtual bool DeliveryAvailable { get; set; }

        [ScaffoldColumn(false)]
        public virtual bool CanImport { get; set; }

        [ScaffoldColumn(false)]
        public virtual bool CanPublish { get; set; }

        [ScaffoldColumn(false)]
        public virtual bool IsRunStatictis { get; set; }

        /// <summary>
        /// Stored value is one of the numeric strings from ImportSettingSelectionFactory, set to
        /// "0" when SetDefaultValues reads the DefaultValue attribute.
        /// </summary>
        [SelectOne(SelectionFactoryType = typeof(ImportSettingSelectionFactory))]
        [DefaultValue(importOptionDefaultValue)]
        [Display(Name = "Import option", 
            Description = "- Keep all from source translation: If this is selected, when importing translation project, all data from the translated version will overwrite the current version \n" +
            "- Merge source translation and target: If this is selected, when importing translation project, system will: \n" +
            "\t+ Overwrite the blocks that has same ID from the translated version to current version. \n" +
            "\t+ Keep all blocks that available on current version but not in translated version. \n" +
            "\t+ Keep all blocks that available on translated version but not in current version.", GroupName = "Advanced", Order = 80)]
        public virtual string ImportOption { get; set; }

        [SelectOne(SelectionFactoryType = typeof(PublishableSettingSelectionFactory))]
        [DefaultValue(publishOptionDefaultValue)]
        [Display(Name = "Publish option", 
            Description = "- Publish if source is Published: If this is selected then the target assets can only be published if the source assets are published. \n" +
            "- Publish if source is not Published: If this is selected then the target assets will publish even if the source assets are not yet published.", GroupName = "Advanced", Order = 81)]
        public virtual string Publishable { get; set; }

        /// <summary>
        /// Copies each DefaultValue attribute onto its property, then seeds ProviderId, then lets
        /// the base class apply its own defaults.
        /// </summary>
        public override void SetDefaultValues(ContentType contentType)
        {
            // BaseType is read so the attributes declared on TranslationProject are found when the
            // running instance is a generated subclass of it; if the instance were exactly
            // TranslationProject, BaseType would be BasicContent and ImportOption and Publishable
            // would get no default.
            var type = GetType().BaseType;
            var logger = LogHelper.GetLogger();
            // A null base type skips both the attribute defaults and the provider default, but
            // base.SetDefaultValues still runs.
            if (type != null)
            {
                foreach (var propertyInfo in type.GetProperties())
                {
                    var defaultValueAttribute = propertyInfo.GetAttribute<DefaultValueAttribute>();
                    if (defaultValueAttribute != null)
                    {
                        // The indexer sets the stored property by name, so ImportOption and
                        // Publishable both become "0".
                        this[propertyInfo.Name] = defaultValueAttribute.Value;
                    }
                }

                // The first Workspace under the root page supplies the provider settings; it may
                // be null and is still passed on.
                var workspace = ServiceLocator.Current.GetInstance<IContentRepository>()
                    .GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();

                try
                {
                    // Blocks on the async lookup because this override is synchronous. An empty
                    // list gives a null ProviderId; a null list makes FirstOrDefault throw, which
                    // lands in the catch, is logged and leaves ProviderId unchanged.
                    var providers = ConnectorHelper.GetTranslationProviders(workspace).GetAwaiter().GetResult();
                    this["ProviderId"] = providers.FirstOrDefault()?.ProviderId;
                }
                catch (Exception ex)
                {
                    logger.LogError($"{DateTime.UtcNow.ToString(FormatDate)}:Error get providers", ex);
                }
            }

            base.SetDefaultValues(contentType);
        }

        /// <summary>
        /// Flattens a content item's properties into name/value pairs, recursing so each block
        /// property becomes a nested dictionary. Null values are left out; others are stored as
        /// their ToString text. Example: a Title of "Home" and a block property Teaser whose
        /// Heading is "Hi" give {"Title": "Home", "Teaser": {"Heading": "Hi"}}. Add throws if a
        /// name is already in result, so pass a fresh dictionary; the same dictionary is returned.
        /// </summary>
        public static Dictionary<string, object> GetAllContentProperties(IContentData content, Dictionary<string, object> result)
        {
            foreach (var property in content.Property)
            {
                // Matches only property classes constructed directly from PropertyBlock<>, so a
                // non-generic subclass of it falls to the plain-value branch.
                if (property.GetType().IsGenericType && property.GetType().GetGenericTypeDefinition() == typeof(PropertyBlock<>))
                {
                    var subContent = new Dictionary<string, object>();
                    result.Add(property.Name, subContent);
                    GetAllContentProperties((IContentData)property.Value, subContent);
                }
                else if (property.Value != null)
                {
                    result.Add(property.Name, property.Value.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// Reports the stored percentage only while nothing is ready or scheduled for import or
        /// publish. Example: PercentageCompleted 40 with CanImport true gives 100; with all four
        /// checks clear it gives 40.
        /// </summary>
        public TranslationProjectResult ToResult(bool anyUnImportedContent, bool anyUnPublishedContent)
        {
            return new TranslationProjectResult()
            {
                Id = ContentLink.ID.ToString(),
                Status = Status,
                PercentageCompleted = (!this.CanImport && !this.CanPublish && !this.DoImport.HasValue && !this.DoPublish.HasValue) ? this.PercentageCompleted : 100,
                Error = Error,
                ErrorMessage = ErrorMessage,
                UnimportedContent = anyUnImportedContent,
                UnpublishedContent = anyUnPublishedContent,
                isSending = IsSending
            };
        }

        public TranslationProjectJson ToJsonModel(IContentRepository cr)
        {
            // These asset children carry the per-item progress and are matched to content below by
            // ItemRef.ID.
            var assets = cr.GetChildren<TranslationProjectAsset>(this.ContentLink);
            var result = new TranslationProjectJson()
            {
                ID = this.ContentLink.ID,
            };

            // Select is lazy, so each item is loaded from the repository as the loop reaches it; a
            // null Content area yields no assets at all.
            IEnumerable<IContent> list = (this.Content != null) ? this.Content.Items.Select(x => cr.Get<IContent>(x.ContentLink)) : new List<IContent>();
            foreach (var content in list)
            {
                var asset = new TranslationProjectAssetJson
                {
                    ID = content.ContentLink.ID,
                    Name = content.Name
                };

                // Matching uses the content ID alone, so the first asset with that ID supplies the
                // status, e.g. PercentageComplete 75 gives "75%"; no match gives an empty string.
                var translationProject = assets.FirstOrDefault(x => x.ItemRef.ID == content.ContentLink.ID);
                asset.Status = translationProject == null ? "" : translationProject.PercentageComplete + "%";
                // Blocks go into BlockAssets and always carry their deleted flag; everything else
                // goes into Assets.
                if (content is BlockData)
                {
                    if (content is IContent deletedPage)
                    {
                        asset.IsDeleted = deletedPage.IsDeleted;
                    }

                    result.BlockAssets.Add(asset);
                }
                else
                {
                    // Only deleted pages set the flag; other non-block content keeps the default.
                    if (content is PageData deletedPage && deletedPage.IsDeleted)
                    {
                        asset.IsDeleted = deletedPage.IsDeleted;
                    }
                    result.Assets.Add(asset);
                }
            }

            result.Editable = this.Status == 0;

            return result;
        }

        public IList<string> GetImportLanguages(string languageMappingXml)
        {
            return MappingLanguage(DoImportLanguage, languageMappingXml);
        }

        public IList<string> GetPublishLanguages(string languageMappingXml)
        {
            return MappingLanguage(DoPublishLanguage, languageMappingXml);
        }

        /// <summary>
        /// Splits the comma-separated list and maps each code through LanguageMapping.Get in the
        /// same order. Null or empty input gives an empty list. Entries are not trimmed, so "en,
        /// sv" passes " sv" with its leading space, and duplicates are kept.
        /// </summary>
        private IList<string> MappingLanguage(string languages, string languageMappingXml)
        {
            var results = new List<string>();
            if (string.IsNullOrEmpty(languages))
            {
                return results;
            }

            var listLanguage = languages.Split(',');

            results.AddRange(listLanguage.Select(language => LanguageMapping.Get(language, languageMappingXml)));

            return results;
        }
    }

    /// <summary>
    /// Lists the Workspace's analysis codes by name, storing each code's Value; no Workspace or no
    /// codes gives an empty list.
    /// </summary>
    public class AnalysisCodeSelectionFactory : ISelectionFactory
    {
        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            var list = new List<SelectItem>();

            // Unlike the other Workspace lookups in this file, this one asks for the master
            // language version.
            var workspace = ServiceLocator.Current.GetInstance<IContentRepository>()
                .GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();

            if (workspace != null && workspace.AnalysisCodes != null)
            {
                foreach (var analysisCode in workspace.AnalysisCodes)
                {
                    list.Add(new SelectItem
                    {
                        Text = analysisCode.Name,
                        Value = analysisCode.Value
                    });
                }
            }

            return list;
        }
    }

    public class LanguageSelectionFactory : ISelectionFactory
    {
        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            var languages = ServiceLocator.Current.GetInstance<ILanguageBranchRepository>();
            // Offers every enabled language branch, showing its Name and storing its LanguageID.
            return languages.ListEnabled().Select(x => new SelectItem { Text = x.Name, Value = x.LanguageID });
        }
    }

    /// <summary>
    /// Title carries the full name while Text may be the shortened form from GetMaskText.
    /// </summary>
    public class SelectItemExtend : SelectItem
    {
        public string Title { get; set; }
    }

    public class ClientSelectionFactory : ISelectionFactory
    {
        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            var list = new List<SelectItemExtend>();

            var workspace = ServiceLocator.Current.GetInstance<IContentRepository>()
                .GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();

            // Each project configuration becomes an option whose value and title are the full name
            // and whose text is cut near 20 characters.
            if (workspace != null && workspace.ProjectConfiguration != null && workspace.ProjectConfiguration.Any())
            {
                list = workspace.ProjectConfiguration.Select(x => new SelectItemExtend
                {
                    Text = GetMaskText(x.Name, 20),
                    Value = x.Name,
                    Title = x.Name
                }).ToList();
            }

            return list;
        }

        /// <summary>
        /// Shortens name to about position characters, preferring to end on a word. Names no longer
        /// than position, or whose character at position - 1 is a space, come back whole. Otherwise
        /// the search for a space starts at position - 1; if none is found or it lies beyond
        /// position + 10, the name is cut at position, else at that space, and "..." is appended.
        /// Example with 20: "International Marketing Team Europe" has its next space at index 23,
        /// giving "International Marketing...".
        /// </summary>
        private string GetMaskText(string name, int position)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }

            if (name.Length <= position)
            {
                return name;
            }

            if (name[position - 1] == ' ')
            {
                return name;
            }

            var nextSpace = name.IndexOf(' ', position - 1);
            // With position 20 a space at index 31 or later counts as too far, so a long unbroken
            // word is cut mid-word.
            if (nextSpace < 0 || nextSpace > position + 10)
            {
                return name.Substring(0, position) + "...";
            }

            return name.Substring(0, nextSpace) + "...";
        }
    }

    /// <summary>
    /// Extended model to store translation project status, if it is saving or fetching translated asset, and error message if any
    /// </summary>
    public class TranslationProjectResult : ResultModel
    {
        /// <summary>
        /// Status of translation project, use to display progress percentage
        /// <see cref="TranslationProjectStatus"/>
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// ToResult fills this, forcing 100 once import or publish is possible or scheduled.
        /// </summary>
        public int PercentageCompleted { get; set; }

        /// <summary>
        /// Indicate if the translated tenant cloud is saving translated asset, or fetching the translated asset, delay the auto refresh if true
        /// </summary>
        public bool isSending { get; set; }

        /// <summary>
        /// This field is used to store Status translation project if job not yet closed by integration
        /// </summary>
        public bool UnimportedContent { get; set; }

        /// <summary>
        /// This field used to store status translation project if job not yet publish by integration
        /// </summary>
        public bool UnpublishedContent { get; set; }
    }

    /// <summary>
    /// Use to return all value of Import setting enum (0: KeepAllFromDestination, 1: MergeDestinationAndSource) as selective item
    /// </summary>
    public class ImportSettingSelectionFactory : ISelectionFactory
    {
        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            return new List<SelectItem>()
            {
                new SelectItem
                {
                    Text = ImportSettingEnum.KeepAllFromDestination.GetEnumDescription(),
                    Value = ((int)ImportSettingEnum.KeepAllFromDestination).ToString()
                },
                new SelectItem
                {
                    Text = ImportSettingEnum.MergeDestinationAndSource.GetEnumDescription(),
                    Value = ((int)ImportSettingEnum.MergeDestinationAndSource).ToString()
                }
            };
        }
    }

    /// <summary>
    /// Use to return all value of Publish setting enum (0: Non-Publishable, 1: Publishable) as selective item
    /// </summary>
    public class PublishableSettingSelectionFactory : ISelectionFactory
    {
        /// <summary>
        /// Values are enum ints as strings, matching the "0" that SetDefaultValues stores in
        /// Publishable.
        /// </summary>
        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            return new List<SelectItem>()
            {
                new SelectItem
                {
                    Text = PublishSettingEnum.NonPublishable.GetEnumDescription(),
                    Value = ((int)PublishSettingEnum.NonPublishable).ToString()
                },
                new SelectItem
                {
                    Text = PublishSettingEnum.Publishable.GetEnumDescription(),
                    Value = ((int)PublishSettingEnum.Publishable).ToString()
                }
            };
        }
    }

    public class ClientProviderSelectionFactory : ISelectionFactory
    {
        private const string FormatDate = "dd/MM/yyyy HH:mm";

        /// <summary>
        /// Offers each provider with ProviderName as title and shortened text, storing ProviderId.
        /// Any failure, including one from the blocking async call, is logged and yields an empty
        /// list, since list is replaced only after ToList finishes.
        /// </summary>
        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            var logger = LogHelper.GetLogger();
            var list = new List<SelectItemExtend>();

            var workspace = ServiceLocator.Current.GetInstance<IContentRepository>()
                .GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();

            try
            {
                var providers = ConnectorHelper.GetTranslationProviders(workspace).GetAwaiter().GetResult();
                if (providers != null && providers.Any())
                {
                    list = providers.Select(x => new SelectItemExtend
                    {
                        Text = GetMaskText(x.ProviderName, 100),
                        Value = x.ProviderId,
                        Title = x.ProviderName
                    }).ToList();
                }

                return list;
            }
            catch (Exception ex)
            {
                logger.LogError($"{DateTime.UtcNow.ToString(FormatDate)}:Error get providers", ex);

                return list;
            }
        }

        /// <summary>
        /// Same shortening rule as ClientSelectionFactory's helper; called with 100 here, so names
        /// up to 100 characters show whole and a word break may extend the cut to index 110.
        /// </summary>
        private string GetMaskText(string name, int position)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }

            if (name.Length <= position)
            {
                return name;
            }

            if (name[position - 1] == ' ')
            {
                return name;
            }

            var nextSpace = name.IndexOf(' ', position - 1);
            if (nextSpace < 0 || nextSpace > position + 10)
            {
                return name.Substring(0, position) + "...";
            }

            return name.Substring(0, nextSpace) + "...";
        }
    }
}
