/*
 * Builds the language-level view of one translation project. Get groups the project's child assets
 * by target language and turns each group into a row with status, error text, import and publish
 * flags and allowed actions. It then builds a parent summary with overall status, dates,
 * completion, overdue flag and allowed actions. UpdateProjectLanguageAssetByAsset fills each row's
 * status and flags. For a cancelled project it writes Cancelled to every asset of a group whose
 * lowest status is not already Cancelled, so a GET can change stored asset status. At both levels
 * the lowest AssetStatus governs, replaced by the project's own status while it is sending.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using EPiServer;
using EPiServer.Core;
using EPiServer.Framework.Localization;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate.Extensions;
using Garveno.Translate.Helpers;
using FenbeRio.EPiServer;
using FenbeRio.EPiServer.Constants;
using FenbeRio.EPiServer.Workspace.RestStores.Models;

namespace Garveno.Translate
{
    [RestStore("projecttranslationlanguageliststore")]
    public class ProjectTranslationLanguageListStore : RestControllerBase
    {
        /// <summary>
        /// Resolved from the service locator when the store is created; used for every read in Get
        /// and for the item link.
        /// </summary>
        private IContentRepository _contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

        /// <summary>
        /// Method accept get request for project translation language list store
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public JsonResult Get(string id)
        {
            // id is parsed as a content reference, and the same string is echoed as each row's
            // ProjectId.
            var contentLink = new ContentReference(id);
            var translationProject = _contentRepository.Get<TranslationProject>(contentLink, LanguageSelector.MasterLanguage());
            var model = new ProjectTranslationLanguageListModel();
            model.data = new List<ProjectTranslationLanguageModel>();
            // Supplies the language mapping XML, FreewayLink and the link helper's workspace;
            // FirstOrDefault gives null when the root page has no Workspace child.
            var workspace = _contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
            if (translationProject?.Assets != null)
            {
                // Materialised once because it is grouped, scanned for minimum status and checked
                // with Any several times below.
                List<TranslationProjectAsset> assets = _contentRepository.GetChildren<TranslationProjectAsset>(translationProject.ContentLink, LanguageSelector.MasterLanguage()).ToList();

                try
                {
                    // One entry per distinct TargetLanguage. For example, assets targeting de, de
                    // and fr give key de with 2 assets and fr with 1.
                    var listLanguage = assets.ToList().GroupBy(c => c.TargetLanguage).ToDictionary(c => c.Key, c => c.AsEnumerable());

                    foreach (var asset in listLanguage)
                    {
                        // TargetLanguages comes from the group's first asset, so it equals the
                        // group key.
                        var translationProjectModel = new ProjectTranslationLanguageModel
                        {
                            Assets = ProjectLanguage.Assets,
                            SourceLanguages = translationProject.SourceLanguage,
                            TargetLanguages = asset.Value.FirstOrDefault()?.TargetLanguage,
                            ProjectId = id
                        };
                        // A row gets the unsupported-language text when the project's Error flag
                        // is set and its ErrorMessage contains the target code, ignoring case. For
                        // example, "Failed for FR-ca" matches target fr-ca; a code found inside a
                        // longer one, such as fr in fr-ca, also matches.
                        translationProjectModel.ServiceErrorMessage = translationProject.Error && translationProjectModel.TargetLanguages != null &&
                            !string.IsNullOrEmpty(translationProject.ErrorMessage) && translationProject.ErrorMessage.ToLower().Contains(translationProjectModel.TargetLanguages.ToLower()) ?
                            $"The target language {translationProjectModel.TargetLanguages} is not supported translation!" : string.Empty;
                        // May write Cancelled to the group's stored assets; it also dereferences
                        // workspace, so a missing workspace throws into the catch below.
                        UpdateProjectLanguageAssetByAsset(translationProjectModel, workspace, translationProject, asset);
                        // Row actions come from the group's lowest AssetStatus as loaded, not from
                        // the status the helper just displayed.
                        translationProjectModel.AllowActions =
                            ConnectorHelper.GetAllowAssetActions(asset.Value.Min(x => x.AssetStatus));
                        model.data.Add(translationProjectModel);
                    }

                    // An empty or missing workspace FreewayLink falls back to the constant default
                    // URL.
                    string freewayURL = string.IsNullOrEmpty(workspace?.FreewayLink) ? FenbeRio.EPiServer.Constants.Workspace.FreewayURL : workspace.FreewayLink;

                    // Today's local date at midnight, the cutoff for the overdue check.
                    var localtimezone = DateTime.Now.Date;

                    // canimport and canpublish turn true once any language group qualifies;
                    // samestatus stays true when the project has no assets.
                    bool canimport = false;
                    bool canpublish = false;
                    bool samestatus = true;

                    // PercentageCompleted is forced to 100 once the project can import or publish,
                    // or has a DoImport or DoPublish value. An EndDate of DateTime.MinValue means
                    // no deadline and displays empty. The "/" in dd/MM/yyyy is replaced by the
                    // current culture's date separator.
                    TranslationProjectModel projectModel = new TranslationProjectModel
                    {
                        ProjectName = translationProject.Name,
                        ProjectStatus = translationProject.Status,
                        Id = translationProject.Pages.ToString(),
                        FreewayID = translationProject.FreewayID ?? string.Empty,
                        Creator = translationProject.CreatedBy,
                        Created = new TypeDateTime()
                        {
                            Timestamp = translationProject.Created.ToUnixTimestamp(),
                            Display = translationProject.Created.ToString("dd/MM/yyyy")
                        },
                        Deadline = new TypeDateTime()
                        {
                            Timestamp = translationProject.EndDate.ToUnixTimestamp(),
                            Display = translationProject.EndDate == DateTime.MinValue ? string.Empty : translationProject.EndDate.ToString("dd/MM/yyyy")
                        },
                        PercentageCompleted = translationProject.CanImport || translationProject.CanPublish || translationProject.DoImport.HasValue || translationProject.DoPublish.HasValue ? 100 : translationProject.PercentageCompleted,
                        Error = translationProject.Error,
                        ErrorMessage = translationProject.ErrorMessage,
                        Archive = translationProject.Archive,
                        FreewayLink = freewayURL,
                        ItemLink = ContentReferenceHelper.GetAbsoluteContentLink(_contentRepository, workspace, translationProject.ContentGuid, LanguageSelector.MasterLanguage().LanguageBranch)
                    };

                    // Default used when there are no assets: Cancelled for a cancelled project,
                    // otherwise Draft.
                    var minimalstatus = translationProject.Status == (int)AssetEnum.Cancelled ? AssetEnum.Cancelled : AssetEnum.Draft;
                    if (assets.Any())
                    {
                        // Min compares the enum's underlying values, so the project follows
                        // whichever asset status has the smallest value across all languages.
                        minimalstatus = assets.Min(x => x.AssetStatus);
                        List<int> language = new List<int>();
                        foreach (var asset in listLanguage)
                        {
                            // Import is offered when some asset is ReadyForImport and its target
                            // language is not among the project's import languages for the
                            // workspace mapping XML; a null workspace prevents it.
                            if (asset.Value.Any(x => workspace != null && x.AssetStatus == AssetEnum.ReadyForImport && !translationProject.GetImportLanguages(workspace.LanguageMappingXML).Contains(x.TargetLanguage)) && !canimport)
                            {
                                canimport = true;
                            }
                            if (asset.Value.Any(x => workspace != null && x.AssetStatus == AssetEnum.Imported && !translationProject.GetPublishLanguages(workspace.LanguageMappingXML).Contains(x.TargetLanguage)) && !canpublish)
                            {
                                canpublish = true;
                            }
                            // Statuses from every group are pooled. For example, Imported,
                            // Imported and Published give two distinct values, so samestatus is
                            // false.
                            language.AddRange(asset.Value.Select(x => (int)x.AssetStatus));
                        }
                        samestatus = language.Distinct().Count() == 1;
                    }
                    // While sending, the project's stored status, cast to AssetEnum, overrides the
                    // asset minimum.
                    if (translationProject.IsSending)
                    {
                        minimalstatus = (AssetEnum)translationProject.Status;
                    }
                    var status = ConnectorHelper.GetTranslationProjectStatus(translationProject.Status, minimalstatus);
                    var allowActions = ConnectorHelper.GetAllowParentActions(minimalstatus, canimport, canpublish);
                    // When the status text equals Cancelled's description, actions are recomputed
                    // as if the minimum were Cancelled, whatever the assets hold.
                    if (status == EnumExtension.GetEnumDescription(AssetEnum.Cancelled))
                    {
                        allowActions = ConnectorHelper.GetAllowParentActions(AssetEnum.Cancelled, canimport, canpublish);
                    }
                    projectModel.Status = status;
                    projectModel.AllowActions = allowActions;
                    projectModel.HasSameStatusAtLanguageLevel = samestatus;
                    projectModel.IsSending = translationProject.IsSending;
                    projectModel.TranslationServiceStatus = translationProject.TranslationServiceStatus;
                    projectModel.Assets = translationProject.AssetCount;
                    projectModel.Languages = translationProject.Languages;
                    projectModel.DeliveryAvailable = translationProject.DeliveryAvailable;
                    projectModel.CanImport = canimport;
                    projectModel.CanPublish = canpublish;
                    // Overdue needs a real deadline strictly before today's midnight and no
                    // delivery available, so a deadline falling today is not overdue.
                    projectModel.OverDue = (translationProject.EndDate != DateTime.MinValue && translationProject.EndDate < localtimezone && !translationProject.DeliveryAvailable);
                    // Archiving is allowed for every project status except Draft.
                    projectModel.CanArchive = translationProject.Status != (int)AssetEnum.Draft;
                    projectModel.AssetLogs = TranslationProjectListStore.GetAssetErrorLog(translationProject, _contentRepository);
                    model.parent = projectModel;

                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed. Rows added before the failure are still
                    // returned, and parent stays unset if the failure comes before its assignment.
                    LogHelper.GetLogger().LogError("projecttranslationlanguageliststore", ex);
                }
            }

            return new JsonResult
            {
                Data = model,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        private void UpdateProjectLanguageAssetByAsset(ProjectTranslationLanguageModel model,
            Workspace workspace, TranslationProject translationProject,
            KeyValuePair<string, IEnumerable<TranslationProjectAsset>> asset)
        {
            model.DeliveryAvailable = ProjectHelper.HasDeliveryAvailable(asset.Value);
            var language = AssetEnum.Draft;
            // A null or empty group keeps Draft as its displayed status.
            if (asset.Value != null && asset.Value.Any())
            {
                // For a cancelled project, a group whose lowest status is not Cancelled has each
                // asset set to Cancelled through ConnectorHelper and is shown as Cancelled;
                // otherwise its minimum is shown.
                if (translationProject.Status == (int)AssetEnum.Cancelled)
                {
                    var minimalstatus = asset.Value.Min(x => x.AssetStatus);
                    if (minimalstatus != AssetEnum.Cancelled)
                    {
                        foreach (var assetRow in asset.Value)
                        {
                            ConnectorHelper.UpdateAssetStatus(translationProject, assetRow.AssetID, AssetEnum.Cancelled, false);
                        }
                        language = AssetEnum.Cancelled;
                    }
                    else
                    {
                        language = minimalstatus;
                    }
                }
                else
                {
                    language = asset.Value.Min(x => x.AssetStatus);
                }
            }
            // Sending overrides the group status with the project status, as at project level.
            if (translationProject.IsSending)
            {
                language = (AssetEnum)translationProject.Status;
            }
            // Row status is mapped with Draft as the second argument, whereas the project level
            // passes its computed minimum.
            model.Status = ConnectorHelper.GetTranslationProjectStatus((int)language, AssetEnum.Draft);
            // Import and publish also require the row's language to be absent from the lists
            // GetImportLanguages and GetPublishLanguages return for the workspace mapping.
            model.CanImport = ProjectHelper.CanImport(translationProject, asset.Value) && !translationProject.GetImportLanguages(workspace.LanguageMappingXML).Contains(model.TargetLanguages);
            model.CanPublish = ProjectHelper.CanPublish(translationProject, asset.Value) && !translationProject.GetPublishLanguages(workspace.LanguageMappingXML).Contains(model.TargetLanguages);
        }

        /// <summary>
        /// Method accept post request for project translation language list store
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public RestResult Post(string entity)
        {
            return null;
        }

        /// <summary>
        /// Method accept put request for project translation language list store
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public RestResult Put(string entity)
        {
            return null;
        }

        /// <summary>
        /// Method accept delete request for project translation language list store
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public RestResult Delete(ContentReference id)
        {
            return null;
        }
    }
}
