/*
 * Defines the connector's settings as a CMS content item, grouped into editor tabs by the
 * GroupName on each property. Defaults come in layers: DefaultValue attributes found by
 * reflection, then the base defaults, then fixed values written last. The other types plug into
 * the editor UI. A selection factory fills the storage dropdown with enum values, and editor
 * descriptors map UI hints to client widgets. A UI descriptor limits the all-properties view to
 * administrators, and a component registers a widget in the assets pane.
 */
using EPiServer;
using EPiServer.Cms.Shell.UI.ObjectEditing.EditorDescriptors;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAnnotations;
using EPiServer.Security;
using EPiServer.Shell;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;
using EPiServer.Shell.ViewComposition;
using FenbeRio.EPiServer.Workspace.EPiServerExtensions;
using FenbeRio.EPiServer.Workspace.Helpers;
using FenbeRio.EPiServer.Workspace.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Castle.Core.Internal;


namespace Garveno.Translate
{
    /// <summary>
    /// Settings content type. Properties marked ScaffoldColumn(false) are stored but hidden from
    /// editors; the others appear on the tab named by their GroupName.
    /// </summary>
    [ContentType(
    GUID = "1056C095-8B50-4A8D-A38A-E46AC83B577E",
    Description = "Settings for the Garveno translation addon")]
    [AdministrationSettings(
        GroupName = "Garveno",
        Order = 1000,
        Visible = true)]
    public class Workspace : BasicContent
    {
        /// <summary>
        /// Used both as the attribute default on LimitNumberOfAssets and as the value
        /// SetDefaultValues writes, so the two stay equal.
        /// </summary>
        private const int _limitNumberOfAssets = 1000;
        /// <summary>
        /// Kept as a string because StorageOption is a string holding an enum's integer value, the
        /// same form the selection factory produces.
        /// </summary>
        private const string StorageOptionDefaultValue = "0";

        /// <summary>
        /// Uses a null-conditional, so a null Property collection compares as null == 0, which is
        /// false, not true.
        /// </summary>
        public bool IsNull
        {
            get { return this.Property?.Count == 0; }
        }

        /// <summary>
        /// Hidden from the editor UI.
        /// </summary>
        [ScaffoldColumn(false)]
        public virtual ContentArea Content { get; set; }

        #region Workspace Settings

        [UIHint("textarea")]
        [Display(
        Name = "Target XML",
        Description = "Contents of target.xml",
        GroupName = "Workspace settings",
        Order = 10)]
        public virtual string TargetXML { get; set; }

        [UIHint("textarea")]
        [Display(
         Name = "Source XML",
         Description = "Contents of system.xml",
         GroupName = "Workspace settings",
         Order = 20)]
        public virtual string SourceXML { get; set; }

        [Display(
         Name = "OAuth Rest url",
         GroupName = "Workspace settings",
         Order = 30)]
        public virtual string OAuthRestUrl { get; set; }

        [Display(
         Name = "API url",
         GroupName = "Workspace settings",
         Order = 30)]
        public virtual string RestUrl { get; set; }

        [Display(
         Name = "Client Id",
         GroupName = "Workspace settings",
         Order = 40)]
        public virtual string ClientId { get; set; }

        [Display(
         Name = "Client Secret",
         GroupName = "Workspace settings",
         Order = 50)]
        public virtual string ClientSecret { get; set; }

        /// <summary>
        /// Stores the chosen StorageSetting as its integer converted to text, for example "1",
        /// matching the Value of the item picked in the dropdown.
        /// </summary>
        [SelectOne(SelectionFactoryType = typeof(TranslationStorageSelectionFactory))]
        [DefaultValue(StorageOptionDefaultValue)]
        [Display(
         Name = "Storage option",
         Description = "1. The recommended one, that is using FMS in combination with TUS client. \n" +
                "2. Direct Multipart File Upload: limited to 200 MB maz size files and it doesn't support resuming upload/download operations \n",
         GroupName = "Workspace settings",
         Order = 60)]
        public virtual string StorageOption { get; set; }

        /// <summary>
        /// Kept in storage but hidden from editors.
        /// </summary>
        [Display(
        Name = "Brivarix network share path",
        GroupName = "Workspace settings",
        Order = 61)]
        [ScaffoldColumn(false)]
        public virtual string BrivarixNetworkSharePath { get; set; }

        /// <summary>Content shown in the Workspace channel in place of the content it refers to.</summary>
        [ScaffoldColumn(false)]
        public virtual List<ContentReference> References { get; set; }

        [UIHint("textarea")]
        [Display(
         Name = "Language Mapping XML",
         Description = "Mapping between EPiServer and ClayTablet",
         GroupName = "Workspace settings",
         Order = 80)]
        public virtual string LanguageMappingXML { get; set; }

        [Display(
         Name = "Use grouped asset handling",
         Description = "If checked - the connector sends all assets of a project as a single xml-file.",
         GroupName = "Workspace settings",
         Order = 90)]
        [Editable(true)]
        public virtual bool UseGroupedAssetHandling { get; set; }
        #endregion

        #region Other settings

        [Display(
          Name = "Connector Name",
          GroupName = "Other settings",
          Order = 100)]
        public virtual string ConnectorName { get; set; }


        /// <summary>
        /// Edited through a collection editor, so editors add and remove ProjectConfiguration rows
        /// in a list widget.
        /// </summary>
        [Display(
          Name = "Project Configuration",
          GroupName = "Other settings",
          Order = 100)]
        [EditorDescriptor(EditorDescriptorType = typeof(CollectionEditorDescriptor<ProjectConfiguration>))]
        public virtual IList<ProjectConfiguration> ProjectConfiguration { get; set; }

        /// <summary>
        /// Edited as a list, with MaxAnalysisCodeItems given the argument 3.
        /// </summary>
        [Display(
        Name = "Analysis Codes",
        GroupName = "Other settings",
        Order = 120)]
        [EditorDescriptor(EditorDescriptorType = typeof(CollectionEditorDescriptor<AnalysisCode>))]
        [MaxAnalysisCodeItems(3)]
        public virtual IList<AnalysisCode> AnalysisCodes { get; set; }

        [Display(
        Name = "Freeway Link",
        GroupName = "Other settings",
        Order = 130)]
        public virtual string FreewayLink { get; set; }

        [Display(
        Name = "Asset Link",
        GroupName = "Other settings",
        Order = 140)]
        public virtual string AssetLink { get; set; }

        [Display(
        Name = "CMS Name",
        GroupName = "Other settings",
        Order = 141)]
        public virtual string CMSName { get; set; }

        /// <summary>
        /// Required, so the field cannot be left empty on save; it starts from the shared constant.
        /// </summary>
        [Display(
            Name = "Limit number of assets",
            GroupName = "Other settings",
            Order = 150)]    
        [DefaultValue(_limitNumberOfAssets)]
        [Required]
        public virtual int LimitNumberOfAssets { get; set; }

        [Display(
        Name = "GrayLog Url",
        GroupName = "Other settings",
        Order = 170)]
        public virtual string GrayLogUrl { get; set; }

        [Display(
        Name = "GrayLog Port",
        GroupName = "Other settings",
        Order = 180)]
        public virtual int GrayLogPort { get; set; }

        /// <summary>
        /// Sits in the "Other settings" region of the code but is shown on the "Workspace settings"
        /// tab, because the tab follows GroupName, not the region.
        /// </summary>
        [Display(
        Name = "Send job completed confirmation",
        Description = "If checked - the connector send completed confirmation to CAPIV2 after job is published",
        GroupName = "Workspace settings",
        Order = 190)]
        [Editable(true)]
        public virtual bool SendCompletedJob { get; set; }

        #endregion

        #region Advanced settings

        /// <summary>
        /// The advanced flags and values from here down are all hidden from the editor and are set
        /// only through code.
        /// </summary>
        [Display(
         Name = "Is revert job status for old version",
         GroupName = "Advanced",
         Order = 80)]
        [ScaffoldColumn(false)]
        public virtual bool IsRevertToOldVersion { get; set; }

        [Display(
         Name = "Is migrated",
         GroupName = "Advanced",
         Order = 90)]
        [ScaffoldColumn(false)]
        public virtual bool IsMigrationRan { get; set; }

        [Display(
         Name = "Finger Print Value",
         GroupName = "Advanced",
         Order = 100)]
        [ScaffoldColumn(false)]
        public virtual string FingerPrintValue { get; set; }

        [Display(
         Name = "Is Delete All",
         GroupName = "Advanced",
         Order = 110)]
        [ScaffoldColumn(false)]
        public virtual bool IsDelete { get; set; }

        [Display(
        Name = "Small than or equals Delete Date",
        GroupName = "Advanced",
        Order = 111)]
        [ScaffoldColumn(false)]
        public virtual DateTime? DeleteDate { get; set; }

        #endregion

        /// <summary>
        /// Runs when a new settings item is created, and works in three steps in a fixed order.
        /// </summary>
        public override void SetDefaultValues(ContentType contentType)
        {
            // Reads attributes from the base type of the runtime type, not from the runtime type
            // itself, so only properties declared on that base type are scanned.
            Type baseType = this.GetType().BaseType;
            if (baseType != null)
            {
                PropertyInfo[] allProperties = baseType.GetProperties();
                foreach (var property in allProperties)
                {
                    DefaultValueAttribute attribute = property.GetAttribute<DefaultValueAttribute>();
                    if (attribute != null)
                    {
                        // Writes the attribute's value through the content indexer by property
                        // name. For StorageOption this stores "0".
                        this[property.Name] = attribute.Value;
                    }
                }
            }
           
            // Called after the reflection loop, so base defaults can overwrite values the
            // attributes supplied.
            base.SetDefaultValues(contentType);

            // These assignments come last, so they win over both the attribute defaults and the
            // base defaults. Grouped asset handling starts switched on.
            this.FreewayLink = "https://orders.staging.vendor.example/Bundles/Details/";
            this.ConnectorName = "FenbeRio";
            this.RestUrl = "https://content-api.staging.vendor.example/v2/";
            this.OAuthRestUrl = "https://login.vendor.example/connect/";
            this.LimitNumberOfAssets = _limitNumberOfAssets;
            this.UseGroupedAssetHandling = true;
        }
    }


    /// <summary>
    /// Supplies the two storage choices. Each item's Text comes from the enum's description and its
    /// Value is the enum's integer as a string, which is what StorageOption stores.
    /// </summary>
    public class TranslationStorageSelectionFactory : ISelectionFactory
    {
        public IEnumerable<ISelectItem> GetSelections(ExtendedMetadata metadata)
        {
            return new ISelectItem[]
            {
            new SelectItem
            {
                Text = StorageSetting.TusClient.GetEnumDescription(),
                Value = ((int)StorageSetting.TusClient).ToString()
            },
            new SelectItem
            {
                Text = StorageSetting.FmsUpload.GetEnumDescription(),
                Value = ((int)StorageSetting.FmsUpload).ToString()
            }
            };
        }
    }

    /// <summary>
    /// Maps any string property carrying this UI hint to the named client-side widget. The
    /// dashboard descriptor below works the same way.
    /// </summary>
    [EditorDescriptorRegistration(
     TargetType = typeof(string),
     UIHint = "garvenoasseterrologs")]
    public class AssetErrorLogsEditorDescriptor : EditorDescriptor
    {
        public AssetErrorLogsEditorDescriptor()
        {
            this.ClientEditingClass = "workspace/asseterrorlogs";
        }
    }

    [EditorDescriptorRegistration(
     TargetType = typeof(string),
     UIHint = "garvenodashboard")]
    public class DashboardEditorDescriptor : EditorDescriptor
    {
        public DashboardEditorDescriptor()
        {
            this.ClientEditingClass = "workspace/dashboard";
        }
    }

    /// <summary>
    /// Reads the UI hint from its own constant, so the registration and any property using
    /// MultiSelectEditorDescriptor.UIHint share one string.
    /// </summary>
    [EditorDescriptorRegistration(TargetType = typeof(string), UIHint = MultiSelectEditorDescriptor.UIHint)]
    public class MultiSelectEditorDescriptor : EditorDescriptor
    {
        public const string UIHint = "MultiSelectEditor";

        /// <summary>
        /// Always returns true; no value is ever configured.
        /// </summary>
        public bool EnableContextualContent
        {
            get { return true; }
        }

        public MultiSelectEditorDescriptor()
        {
            ClientEditingClass = "workspace/editors/MultiSelectEditor";
        }
    }


    /// <summary>
    /// Chooses the editor views for settings items by the current user's admin rights.
    /// </summary>
    [UIDescriptorRegistration]
    public class RestrictAllPropertiesViewUIDescriptor : UIDescriptor<Workspace>
    {
        public override string DefaultView
        {
            get
            {
                // Administrators open in the all-properties view; everyone else opens in on-page
                // edit.
                return PrincipalInfo.HasAdminAccess ? CmsViewNames.AllPropertiesView : CmsViewNames.OnPageEditView;
            }
        }

        public override IEnumerable<string> DisabledViews
        {
            get
            {
                // Returning null disables no views for administrators. Non-administrators have the
                // all-properties view disabled, so they cannot switch to the full property list.
                return PrincipalInfo.HasAdminAccess
                    ? null
                    : new string[] { CmsViewNames.AllPropertiesView };
            }
        }
    }

    /// <summary>
    /// The attribute does all the work, and the class body stays empty. It places the bulk
    /// publisher widget in the CMS assets area, and the SortOrder of int.MaxValue sorts it after
    /// any entry with a lower value.
    /// </summary>
    [Component(
    Categories = "cms",
    PlugInAreas = "/episerver/cms/assets",
    Title = "FenbeRio",
    WidgetType = "workspace/bulkpublisher",
    SortOrder = int.MaxValue,
    Description = "Manage Garveno translation projects")]
    public class WorkspaceComponent
    {
    }
}
