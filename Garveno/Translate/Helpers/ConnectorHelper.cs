/*
 * Static helpers that turn EPiServer content into lists of translatable properties, track the
 * status of translation projects and their assets, work out which actions each status allows, and
 * call the content API over OAuth to fetch translation providers. GetPropertiesList walks the
 * properties of a content item and recurses into local blocks. It also fills a list supplied by
 * the caller with referenced blocks. GetPropertyType, ResolveBackingType and GetCustomValue decide
 * the label and value of each property. UpdateAssetStatus and UpdateTranslationProjectStatus write
 * statuses back through IContentRepository, while the GetAllow methods read the shared
 * TranslationActions table. The three provider methods each get a client-credentials token from
 * the workspace's OAuth URL and then switch to its REST URL.
 */
namespace Garveno.Translate.Helpers
{
    using ClayTablet;
    using com.garnonex.Event_API;
    using com.garnonex.model;
    using com.garnonex.model.Event;
    using EPiServer;
    using EPiServer.Core;
    using EPiServer.Core.PropertySettings;
    using EPiServer.DataAccess;
    using EPiServer.DataAnnotations;
    using EPiServer.Security;
    using EPiServer.ServiceLocation;
    using EPiServer.Web;
    using Extensions;
    using SyneRex.ContentApi.Models;
    using SyneRex.ContentApi.Services;
    using FenbeRio.Common.Domain;
    using FenbeRio.Common.Services;
    using FenbeRio.EPiServer.Workspace.EPiServerExtensions;
    using FenbeRio.EPiServer.Workspace.Models;
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Serialization;
    using Xml;
    using TranslationProject = Garveno.Translate.TranslationProject;

    internal static class ConnectorHelper
    {
        /// <summary>
        /// Resolved through the service locator once, when the class is first initialized, so the
        /// locator must already be configured before any member of this class is touched.
        /// </summary>
        private static IGarvenoLogService _garvenoLogService = GetGarvenoLogService();

        /// <summary>
        /// Maps a CLR type to the label sent with a property, matching on the simple type name
        /// only, so namespaces are ignored; both String and String[] become "text", and any name
        /// not listed gives null, which makes GetPropertiesList drop the property.
        /// </summary>
        public static string GetPropertyType(Type type)
        {
            string propertyType = "";
            switch (type.Name)
            {
                case "PropertyLongString":
                    propertyType = "PropertyLongString";
                    break;

                case "String[]":
                    propertyType = "text";
                    break;

                case "PropertyString":
                    propertyType = "PropertyString";
                    break;

                case "String":
                    propertyType = "text";
                    break;

                case "XhtmlString":
                    propertyType = "XhtmlString";
                    break;

                case "html":
                    propertyType = "html";
                    break;

                case "ContentArea":
                    propertyType = "ContentArea";
                    break;

                case "ContentReference":
                    propertyType = "ContentReference";
                    break;

                case "LinkItemCollection":
                    propertyType = "LinkItemCollection";
                    break;

                case "ContentReferenceList":
                    propertyType = "ContentReferenceList";
                    break;

                default:
                    propertyType = null;
                    break;
            }

            // The generic fallback matches only when the type is the IList<T> or IEnumerable<T>
            // interface itself; a concrete List<T> has a different generic definition and stays
            // null.
            if (propertyType == null && type.IsGenericType)
            {
                if (type.GetGenericTypeDefinition() == typeof(IList<>) ||
                    type.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    propertyType = "GenericList";
                }
            }

            return propertyType;
        }

        /// <summary>
        /// Returns true only when the simple type name equals one of the listed names; any other
        /// type returns false.
        /// </summary>
        public static bool PropertyTypeValueShouldBeCopied(Type type)
        {
            bool copyProperty = false;
            switch (type.Name)
            {
                case "ContentReference":
                    copyProperty = true;
                    break;

                case "ContentArea":
                    copyProperty = true;
                    break;

                case "Boolean":
                    copyProperty = true;
                    break;

                case "Int32":
                    copyProperty = true;
                    break;

                case "Double":
                    copyProperty = true;
                    break;

                case "Url":
                    copyProperty = true;
                    break;

                case "DateTime":
                    copyProperty = true;
                    break;
                case "IList<ContentReference>":
                    copyProperty = true;
                    break;
            }
            if (type == typeof(IList<ContentReference>))
            {
                copyProperty = true;
            }
            return copyProperty;
        }

        /// <summary>
        /// Recursively collects the translatable properties of one content item, with Id holding
        /// the dotted path from the top item, for example "Teaser.Heading" for a Heading property
        /// inside a local block named Teaser. The blocksToBeTranslated list belongs to the caller,
        /// must not be null, and is added to as a side effect with blocks found in XHTML markup and
        /// in referenced content. Returns null rather than an empty list when nothing qualifies,
        /// when content is null, or when any exception is thrown. parentContentId is used only in
        /// log messages.
        /// </summary>
        public static List<PagePropertiesProperty> GetPropertiesList(ContentData content, int parentContentId, LanguageSelector langID, List<ContentReference> blocksToBeTranslated, string parentPropertyName = "", bool logPropertyExcludeReason = true)
        {
            if (content == null)
            {
                return null;
            }
            // Only entries flagged IsPropertyData are walked, which skips the built-in metadata
            // properties of the content item.
            IEnumerable<PropertyData> propertyList = content.Property.Where(x => x.IsPropertyData);
            EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<PropertySettingsResolver>();

            var logger = LogHelper.GetLogger();
            IContentRepository contentRepository = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>();
            var pagePropertiesProperties = new List<PagePropertiesProperty>();
            try
            {
                foreach (var p in propertyList)
                {
                    var propertySettings = p.SettingsContainer?.Settings?.Values;
                    if (propertySettings != null)
                    {
                        // A property is skipped silently, without a debug log, when any of its
                        // settings is a FenbeRioPropertySettings with
                        // DisallowSyneRexTranslate set.
                        if (propertySettings.Select(setting => setting.PropertySettings).Where(settingProperty => settingProperty is FenbeRioPropertySettings).Select(settingProperty => (FenbeRioPropertySettings)settingProperty).Any(s => s.DisallowSyneRexTranslate))
                        {
                            continue;
                        }
                    }

                    bool customValue = false;
                    var propertyType = p.PropertyValueType;
                    // Check for in memory models
                    var backingTypeAttribute = Attribute.GetCustomAttributes(p.PropertyValueType).FirstOrDefault(x => x is BackingTypeAttribute) as BackingTypeAttribute;
                    if (backingTypeAttribute != null)
                    {
                        customValue = true;
                        // Only string-backed types resolve; any other backing type gives null and
                        // the property is skipped with an "Unknown property type" log.
                        propertyType = ResolveBackingType(backingTypeAttribute.BackingType);
                        if (propertyType == null)
                        {
                            if (logPropertyExcludeReason)
                            {
                                logger.LogDebug(String.Format("Excluding property {0} on content {1}. Unknown property type.", parentPropertyName + p.Name, parentContentId));
                            }
                            continue;
                        }
                    }

                    // Local blocks are not emitted as properties themselves; their inner
                    // properties are flattened into this list under the prefix "BlockName.".
                    if (typeof(BlockData).IsAssignableFrom(propertyType) || propertyType.IsSubclassOf(typeof(BlockData)))
                    {
                        // The parent content ID is passed down unchanged, so log messages for
                        // nested properties still name the top-level item.
                        var pagePropertiesPropertyList = GetPropertiesList(content[p.Name] as ContentData, parentContentId, langID, blocksToBeTranslated, parentPropertyName + p.Name + ".", logPropertyExcludeReason);
                        if (pagePropertiesPropertyList != null && pagePropertiesPropertyList.Count > 0)
                        {
                            pagePropertiesProperties.AddRange(pagePropertiesPropertyList);
                        }
                    }
                    else
                    {
                        // A property is included when it is language specific, or is named
                        // ContentReference or ContentArea, and it is present on the content; the
                        // else-if chain below only decides which reason is logged for an
                        // exclusion.
                        if ((p.IsLanguageSpecific || p.Name == "ContentReference" || p.Name == "ContentArea") && content.Property[p.Name] != null)
                        {
                            // Custom backed properties use the resolved backing type here, so they
                            // get the label PropertyString or PropertyLongString.
                            string propertyTypeName = GetPropertyType(propertyType);
                            if (!string.IsNullOrEmpty(propertyTypeName))
                            {
                                var pagePropertiesProperty = new PagePropertiesProperty
                                {
                                    Id = parentPropertyName + p.Name,
                                    Translate = true,
                                    Type = propertyTypeName,
                                    Data = customValue ? GetCustomValue(content, p, propertyTypeName) : content.GetPropertyValue(p.Name, langID),
                                };
                                // A null value drops the property: for example, a custom property
                                // labelled something other than PropertyString or
                                // PropertyLongString gets null from GetCustomValue and is never
                                // added.
                                if (pagePropertiesProperty.Data != null)
                                {
                                    pagePropertiesProperties.Add(pagePropertiesProperty);

                                    // build block list
                                    var propertyList1 = pagePropertiesProperty.Data as XmlNode[];
                                    if (propertyList1 != null)
                                    {
                                        var input = propertyList1[0].Value;
                                        // Captures lower-case hex GUIDs with hyphens from
                                        // data-contentguid attributes, the way inline blocks are
                                        // tagged in the markup.
                                        var reg = "data-contentguid=\"([0-9a-z-]+)\"";
                                        var matches = Regex.Matches(input, reg);
                                        if (matches.Count > 0)
                                            foreach (Match m in matches)
                                            {
                                                //match data-contentguid and get all block guids
                                                if (m.Success)
                                                {
                                                    var cGuid = m.Groups[1].Value;
                                                    // Each inline block is loaded by GUID, then its
                                                    // latest version in the requested language branch is
                                                    // used, so the reference added may point to an
                                                    // unpublished draft.
                                                    var blockContentReference = contentRepository.Get<IContent>(new Guid(cGuid));
                                                    var block = blockContentReference.GetContentDataLastVersion<IContent>(langID.LanguageBranch);
                                                    if (block != null)
                                                    {
                                                        // Duplicates are checked here, so a block embedded
                                                        // twice in the same markup is queued once.
                                                        if (!blocksToBeTranslated.Contains(block.ContentLink))
                                                        {
                                                            blocksToBeTranslated.Add(block.ContentLink);
                                                        }
                                                    }
                                                }
                                            }
                                    }
                                }
                            }
                        }
                        else if (!Attribute.GetCustomAttributes(p.PropertyValueType).Contains(new CultureSpecificAttribute()))
                        {
                            // Reached only when the property was not included; the following
                            // branches just pick the reason written to the debug log.
                            if (logPropertyExcludeReason)
                            {
                                logger.LogDebug(String.Format("Excluding property {0} on content {1}. Not culture specific.", parentPropertyName + p.Name, parentContentId));
                            }
                        }
                        else if ((p.Name != "ContentReference") && (p.Name != "ContentArea"))
                        {
                            if (logPropertyExcludeReason)
                            {
                                logger.LogDebug(String.Format("Excluding property {0} on content {1}. Not ContentReference nor ContentArea.", parentPropertyName + p.Name, parentContentId));
                            }
                        }
                        else if (content.Property[p.Name] == null)
                        {
                            if (logPropertyExcludeReason)
                            {
                                logger.LogDebug(String.Format("Excluding property {0} on content {1}. Empty property - no text to translate.", parentPropertyName + p.Name, parentContentId));
                            }
                        }
                        else if (logPropertyExcludeReason)
                        {
                            logger.LogDebug(String.Format("Excluding property {0} on content {1}.", parentPropertyName + p.Name, parentContentId));
                        }
                        // Runs for every non-block property, included or not, and appends what
                        // GetReferencedContent returns with AddRange, which does no duplicate
                        // check of its own.
                        var referencedBlocks = content.GetReferencedContent(p.Name, langID, blocksToBeTranslated);
                        blocksToBeTranslated.AddRange(referencedBlocks);
                    }
                }
                // Return the properties or nothing
                return pagePropertiesProperties.Count > 0 ? pagePropertiesProperties : null;
            }
            catch (Exception ex)
            {
                // The line number comes from the first frame of the exception's stack trace and is
                // 0 when no debugging symbols are available.
                var st = new StackTrace(ex, true);
                var frame = st.GetFrame(0);
                var currentLine = frame.GetFileLineNumber();
                logger.LogError(String.Format("GetPropertiesList: error line: {0}: ", currentLine), ex);
                return null;
            }
        }

        /// <summary>
        /// Sets the status of one child asset, matched by AssetID, under the project, then saves it
        /// while ignoring access rights. Nothing happens when the project has no ContentLink, and
        /// no error is raised when no child asset matches.
        /// </summary>
        public static void UpdateAssetStatus(TranslationProject project, string assetId, AssetEnum assetStatus, bool retry = false)
        {
            IContentRepository contentRepository = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>();
            var logger = LogHelper.GetLogger();
            if (project.ContentLink != null)
            {
                // The project is reloaded from the repository in the master language, so the
                // status check below uses the stored status, not the one on the object passed in.
                var mtProject = contentRepository.Get<TranslationProject>(new ContentReference(project.ContentLink.ID), LanguageSelector.MasterLanguage());
                // Children are read-only instances from the repository, so a writable clone is
                // needed before changing the status.
                var projectAsset = contentRepository.GetChildren<TranslationProjectAsset>(project.ContentLink).FirstOrDefault(x => x.AssetID == assetId)?.CreateWritableClone() as TranslationProjectAsset;
                try
                {
                    //Update Asset status
                    if (projectAsset != null)
                    {
                        // When the stored project is cancelled, the asset is set to Cancelled
                        // whatever status was requested.
                        if (mtProject.Status == (int)ProjectEnum.Cancelled)
                        {
                            projectAsset.AssetStatus = AssetEnum.Cancelled;

                        }
                        else
                        {
                            projectAsset.AssetStatus = assetStatus;
                        }

                        logger.LogError($"Update asset status from {projectAsset.AssetStatus} to {assetStatus}");
                        contentRepository.Save(projectAsset, SaveAction.Default, AccessLevel.NoAccess);
                    }
                }
                catch (SqlException ex) when (ex.Number == 1205)
                {
                    // SQL error 1205 means the session was chosen as a deadlock victim; the call
                    // is retried once, and the retry flag stops any further recursion.
                    if (!retry)
                    {
                        UpdateAssetStatus(project, assetId, assetStatus, retry: true);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError($"Can not update asset status from {projectAsset.AssetStatus} to {assetStatus} due to {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Action table for each asset status; the in-progress states Importing and Publishing
        /// allow only viewing, and removing is offered only in Draft, InSendingForTranslation,
        /// Imported, Published and Cancelled.
        /// </summary>
        private static readonly Dictionary<AssetEnum, TranslationActionEnum[]> TranslationActions = new Dictionary<AssetEnum, TranslationActionEnum[]>
        {
            { AssetEnum.Draft,                  new[]{TranslationActionEnum.EditProject, TranslationActionEnum.SendToTranslation, TranslationActionEnum.RemoveProject} },
            { AssetEnum.InSendingForTranslation,new []{TranslationActionEnum.ViewProject, TranslationActionEnum.CancelProject, TranslationActionEnum.RemoveProject} },
            { AssetEnum.InTranslation,          new []{TranslationActionEnum.ViewProject, TranslationActionEnum.CancelProject, TranslationActionEnum.ArchiveProject} },
            { AssetEnum.ReadyForImport,         new []{TranslationActionEnum.ViewProject, TranslationActionEnum.ImportProject, TranslationActionEnum.CancelProject, TranslationActionEnum.ArchiveProject} },
            { AssetEnum.Importing,              new []{TranslationActionEnum.ViewProject} },
            { AssetEnum.Imported,               new []{TranslationActionEnum.ViewProject, TranslationActionEnum.PublishProject, TranslationActionEnum.ArchiveProject, TranslationActionEnum.RemoveProject} },
            { AssetEnum.Publishing,             new []{TranslationActionEnum.ViewProject} },
            { AssetEnum.Published,              new []{TranslationActionEnum.ViewProject, TranslationActionEnum.ArchiveProject, TranslationActionEnum.RemoveProject} },
            { AssetEnum.Cancelled,              new []{TranslationActionEnum.ViewProject, TranslationActionEnum.ArchiveProject, TranslationActionEnum.RemoveProject} }
        };

        /// <summary>
        /// Rolls the project status up to the lowest AssetEnum value among its assets. Archived
        /// projects, projects without a ContentLink and empty asset lists leave the project
        /// unchanged and unsaved.
        /// </summary>
        public static void UpdateTranslationProjectStatus(IContentRepository contentRepository, TranslationProject project, List<TranslationProjectAsset> translationProjectAsset)
        {
            if (project.ContentLink != null && !project.Archive)
            {
                var logger = LogHelper.GetLogger();
                if (translationProjectAsset.Any())
                {
                    // Min uses the enum's numeric order: with one asset at value 3 and another at
                    // 6 the project gets status 3.
                    var assetStatus = translationProjectAsset.Min(x => x.AssetStatus);
                    project.Status = (int)assetStatus;
                    contentRepository.Save(project, SaveAction.Default, AccessLevel.NoAccess);
                }
            }
        }

        /// <summary>
        /// Returns the description of whichever is greater, the project status or the lowest asset
        /// status: for statusValue 2 and minAssetsStatus 4 the result is the description of 4.
        /// </summary>
        public static string GetTranslationProjectStatus(int statusValue, AssetEnum minAssetsStatus)
        {
            if (statusValue < (int)minAssetsStatus)
            {
                return ((AssetEnum)minAssetsStatus).GetEnumDescription();
            }
            else
            {
                return ((AssetEnum)statusValue).GetEnumDescription();
            }
        }

        /// <summary>
        /// Both flags together give the full import-and-publish action list; otherwise the actions
        /// come from the status table.
        /// </summary>
        public static List<TranslationActionEnum> GetAllowParentActions(AssetEnum status, bool canImport, bool canPublish)
        {
            if (canImport && canPublish)
            {
                return new List<TranslationActionEnum> {TranslationActionEnum.ViewProject, TranslationActionEnum.ImportProject, TranslationActionEnum.PublishProject, TranslationActionEnum.ArchiveProject, TranslationActionEnum.RemoveProject
            };
            }
            return GetAllowAssetActions(status);
        }

        /// <summary>
        /// Works from the greater of the project status and the lowest asset status, matching
        /// GetTranslationProjectStatus: a project at 2 with assets at least 4 is treated as 4.
        /// </summary>
        public static List<TranslationActionEnum> GetAllowActions(TranslationProject project, AssetEnum minAssetsStatus)
        {
            // show actions based on project status
            var currentStatus = project.Status <= (int)minAssetsStatus ? (int)minAssetsStatus : project.Status;
            // A publishable project gets the full action list unless the effective status is 5 or
            // 7, which fall back to the table lookup.
            if (project.CanPublish && currentStatus != 5 && currentStatus != 7)
            {
                return new List<TranslationActionEnum> {TranslationActionEnum.ViewProject, TranslationActionEnum.ImportProject, TranslationActionEnum.PublishProject, TranslationActionEnum.ArchiveProject, TranslationActionEnum.RemoveProject
            };
            }
            return GetAllowAssetActions((AssetEnum)currentStatus);
        }

        /// <summary>
        /// Returns null when the status has no entry in TranslationActions.
        /// </summary>
        public static List<TranslationActionEnum> GetAllowAssetActions(AssetEnum status)
        {
            // For a missing key, FirstOrDefault yields a default pair whose Value is null, which
            // the check below turns into a null result.
            var actions = TranslationActions.FirstOrDefault(t => t.Key.Equals(status)).Value;
            if (actions == null)
            {
                return null;
            }
            // A new list is returned so callers can change it without altering the shared table.
            return actions.ToList();
        }

        /// <summary>
        /// Only the PropertyString and PropertyLongString labels produce a value, taken from the
        /// stored string form of the property; every other label gives null.
        /// </summary>
        private static string GetCustomValue(ContentData page, PropertyData property, string propertyType)
        {
            if (propertyType == "PropertyLongString" || propertyType == "PropertyString")
                return (string)page.Property[property.Name].SaveData(page.Property) ;

            return null;
            
        }

        /// <summary>
        /// PropertyLongString is tested before PropertyString, so a backing type matching both
        /// resolves to PropertyLongString.
        /// </summary>
        private static Type ResolveBackingType(Type backingType)
        {
            if (typeof(PropertyLongString).IsAssignableFrom(backingType) || backingType.IsSubclassOf(typeof(PropertyLongString)))
            {
                return typeof(PropertyLongString);
            }
            if (typeof(PropertyString).IsAssignableFrom(backingType) || backingType.IsSubclassOf(typeof(PropertyString)))
            {
                return typeof(PropertyString);
            }
            return null;
        }

        /// <summary>
        /// Builds a slash-separated path by walking ParentLink up to the top item and caching each
        /// loaded item in dict by ID. For Root &gt; Start &gt; About, Root contributes an empty
        /// name, so the result is "/Start/About"; an item named "Content Assets" appears as "For
        /// this page".
        /// </summary>
        public static string FindLocation(IContentRepository contentRepository, Dictionary<int, IContent> dict, int id)
        {
            var location = string.Empty;
            IContent content;
            // On a cache miss the item is read from the repository and added to dict; the shared
            // dict saves repository reads when many paths are built in one pass.
            if (!dict.ContainsKey(id))
            {
                var reference = new ContentReference(id);
                content = contentRepository.Get<IContent>(reference);
                if (content != null)
                    dict.Add(content.ContentLink.ID, content);
            }
            else
            {
                content = dict[id];
            }
            if (content != null)
            {
                string name = content.Name != "Root" ? (content.Name != "Content Assets") ? content.Name : "For this page" : string.Empty;
                if (!ContentReference.IsNullOrEmpty(content.ParentLink))
                {
                    // Recursion stops at the first item whose ParentLink is null or empty, which
                    // provides the leading segment.
                    location = FindLocation(contentRepository, dict, content.ParentLink.ID) + "/" + name;
                }
                else
                {
                    location = name;
                }
            }
            return location;
        }

        /// <summary>
        /// Gets a client-credentials token from the workspace's OAuth URL, then points RestUrl at
        /// the workspace's REST URL and fetches providers as a check. Failures at either step are
        /// only logged. The returned settings carry the token in AuthProvider.
        /// </summary>
        public static async Task<ApiSetting> GetApiAccessSetting(Workspace workspace)
        {
            var logger = LogHelper.GetLogger();

            var apiSetting = new ApiSetting
            {
                Client_Id = workspace.ClientId,
                Client_Secret = workspace.ClientSecret,
                RestUrl = workspace.OAuthRestUrl,
                OAuthRestUrl = workspace.OAuthRestUrl,
                Grant_Type = "client_credentials"
            };

            IContentApiService token = new ContentApiService(apiSetting);
            // RestUrl starts out as the OAuth URL because the token request is sent through the
            // same service settings.
            var accessTokenResponse = await token.GetAccessTokenAuthor2(apiSetting).ConfigureAwait(false);
            if (accessTokenResponse == null || string.IsNullOrEmpty(accessTokenResponse.AccessToken))
            {
                logger.LogError("GetApiAccessSetting:: Error: Could not get access token");
                return apiSetting;
            }
            // The switch to the REST URL must happen after the token call and before a new service
            // is built, since the service is created from these settings.
            apiSetting.RestUrl = workspace.RestUrl;

            var providers = await ((IContentApiService)new ContentApiService(apiSetting)).GetTranslationProviders(accessTokenResponse.AccessToken).ConfigureAwait(false);
            if (providers?.Embedded?.Providers == null || providers.Embedded.Providers.Count == 0)
            {
                logger.LogError("GetApiAccessSetting:: Error: Could not get provides");
            }
            // The provider list is not returned; the call above only confirms the token works
            // against the REST endpoint.
            apiSetting.AuthProvider = accessTokenResponse.AccessToken;
            return apiSetting;
        }

        /// <summary>
        /// Follows the same token-then-REST sequence as GetApiAccessSetting but returns the
        /// provider list from the embedded response, and a missing list is only logged.
        /// </summary>
        public static async Task<List<Provider>> GetTranslationProviders(Workspace workspace)
        {
            var logger = LogHelper.GetLogger();

            var apiSetting = new ApiSetting
            {
                Client_Id = workspace.ClientId,
                Client_Secret = workspace.ClientSecret,
                RestUrl = workspace.OAuthRestUrl,
                OAuthRestUrl = workspace.OAuthRestUrl,
                Grant_Type = "client_credentials"
            };

            IContentApiService token = new ContentApiService(apiSetting);
            var accessTokenResponse = await token.GetAccessTokenAuthor2(apiSetting).ConfigureAwait(false);
            if (accessTokenResponse == null || string.IsNullOrEmpty(accessTokenResponse.AccessToken))
            {
                logger.LogError("GetTranslationProviders:: Error: Could not get access token");
                return null;
            }
            apiSetting.RestUrl = workspace.RestUrl;

            var providers = await ((IContentApiService)new ContentApiService(apiSetting))
                .GetTranslationProviders(accessTokenResponse.AccessToken).ConfigureAwait(false);
            if (providers?.Embedded?.Providers == null || providers.Embedded.Providers.Count == 0)
            {
                logger.LogError("GetTranslationProviders:: Error: Could not get provides");
            }

            // The provider list is read with null-conditional access on providers and Embedded, and
            // the log calls above do not stop execution.
            var providerList = providers?.Embedded?.Providers;
            if (providerList == null)
            {
                logger.LogError("GetTranslationProviders:: Error: provides is null");
            }

            return providerList;
        }

        /// <summary>
        /// Fetches one provider by ID after the same token sequence; a null token response returns
        /// null, and a provider that is not found is logged and returned as null.
        /// </summary>
        public static async Task<Provider> GetTranslationProviderById(Workspace workspace, string providerId)
        {
            var logger = LogHelper.GetLogger();

            var apiSetting = new ApiSetting
            {
                Client_Id = workspace.ClientId,
                Client_Secret = workspace.ClientSecret,
                RestUrl = workspace.OAuthRestUrl,
                OAuthRestUrl = workspace.OAuthRestUrl,
                Grant_Type = "client_credentials"
            };

            IContentApiService token = new ContentApiService(apiSetting);
            var accessTokenResponse = await token.GetAccessTokenAuthor2(apiSetting).ConfigureAwait(false);
            if (accessTokenResponse == null || string.IsNullOrEmpty(accessTokenResponse.AccessToken))
            {
                logger.LogError("GetTranslationProviders:: Error: Could not get access token");
            }
            apiSetting.RestUrl = workspace.RestUrl;

            token = new ContentApiService(apiSetting);

            //Get Provider
            if (accessTokenResponse == null)
            {
                return null;
            }
            Provider provider = await token.GetProvider(accessTokenResponse.AccessToken, providerId).ConfigureAwait(false);
            if (provider == null)
            {
                logger.LogError("GetTranslationProviderById:: Error: Could not get provide " + providerId);
            }

            return provider;
        }

        /// <summary>
        /// The connector name joins the current site's name and this assembly's title with a
        /// hyphen, and the version is the assembly's file version.
        /// </summary>
        public static ConnectorInfo GetConnectorInfo()
        {
            var assembly = Assembly.GetExecutingAssembly();

            return new ConnectorInfo()
            {
                ConnectorName = $"{SiteDefinition.Current.Name}-{GetAssemblyAttribute<AssemblyTitleAttribute>(assembly).Title}",
                ConnectorVersion = GetAssemblyAttribute<AssemblyFileVersionAttribute>(assembly).Version
            };
        }

        /// <summary>
        /// Each call asks the service locator for the concrete GarvenoLogService.
        /// </summary>
        public static GarvenoLogService GetGarvenoLogService()
        {
            return EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<GarvenoLogService>();
        }

        /// <summary>
        /// Records an event for a whole project, using its content ID as ProjectId and its
        /// ErrorMessage as the log text; AssetId is not set. ContentLink must not be null.
        /// </summary>
        public static void SaveGarveNoLog(TranslationProject translationProject, string methodName, string logType)
        {
            var garvenoLogService = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<GarvenoLogService>();
            var log = new GarvenoLog
            {
                Id = Guid.NewGuid(),
                ProjectId = translationProject.ContentLink.ID.ToString(),
                ProjectName = translationProject.Name,
                Procedure = methodName,
                EventType = logType,
                LogMessage = translationProject.ErrorMessage
            };
            garvenoLogService.SaveGarvenoLog(log);
        }

        /// <summary>
        /// Same record as the overload above, but every field is supplied by the caller, including
        /// the asset ID.
        /// </summary>
        public static void SaveGarveNoLog(string projectId, string projectName, string assetId, string methodName, string eventType, string logMessage)
        {
            var garvenoLogService = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<GarvenoLogService>();
            var log = new GarvenoLog
            {
                Id = Guid.NewGuid(),
                ProjectId = projectId,
                ProjectName = projectName,
                AssetId = assetId,
                Procedure = methodName,
                EventType = eventType,
                LogMessage = logMessage
            };
            garvenoLogService.SaveGarvenoLog(log);
        }

        /// <summary>
        /// A fresh GUID in its default hyphenated string form.
        /// </summary>
        public static string CreateId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Reads the whole stream into an exact-size array. A seekable stream is read from position
        /// 0 and then put back at its original position, whatever that was; a forward-only stream
        /// is read from where it stands.
        /// </summary>
        public static byte[] ReadToEnd(Stream stream)
        {
            long originalPosition = 0;

            if (stream.CanSeek)
            {
                originalPosition = stream.Position;
                stream.Position = 0;
            }

            try
            {
                // Starts with 4096 bytes and doubles only when the buffer is full and at least one
                // more byte exists.
                byte[] readBuffer = new byte[4096];

                int totalBytesRead = 0;
                int bytesRead;

                // Each read fills the space left in the buffer; when the buffer is full and
                // nothing follows, the count is 0, Read returns 0 and the loop ends.
                while ((bytesRead = stream.Read(readBuffer, totalBytesRead, readBuffer.Length - totalBytesRead)) > 0)
                {
                    totalBytesRead += bytesRead;

                    // A single ReadByte probes for more data before growing: for a 5000-byte
                    // stream the first 4096 bytes fill the buffer, the probe reads byte 4097 into
                    // a new 8192-byte buffer, and the remaining 903 bytes bring the total to 5000.
                    if (totalBytesRead == readBuffer.Length)
                    {
                        int nextByte = stream.ReadByte();
                        if (nextByte != -1)
                        {
                            byte[] temp = new byte[readBuffer.Length * 2];
                            System.Buffer.BlockCopy(readBuffer, 0, temp, 0, readBuffer.Length);
                            System.Buffer.SetByte(temp, totalBytesRead, (byte)nextByte);
                            readBuffer = temp;
                            totalBytesRead++;
                        }
                    }
                }

                // The array is trimmed to the bytes actually read; a stream of exactly 4096 bytes
                // returns the original buffer with no copy.
                byte[] buffer = readBuffer;
                if (readBuffer.Length != totalBytesRead)
                {
                    buffer = new byte[totalBytesRead];
                    System.Buffer.BlockCopy(readBuffer, 0, buffer, 0, totalBytesRead);
                }
                return buffer;
            }
            finally
            {
                // Restoring the position in finally keeps the caller's stream position even when a
                // read throws.
                if (stream.CanSeek)
                {
                    stream.Position = originalPosition;
                }
            }
        }

        /// <summary>
        /// Returns the first matching attribute on the assembly, or null when it has none.
        /// </summary>
        private static T GetAssemblyAttribute<T>(Assembly assembly) where T : Attribute
        {
            object[] attributes = assembly.GetCustomAttributes(typeof(T), true);
            if (attributes.Length == 0)
                return null;

            return (T)attributes[0];
        }
    }
}
