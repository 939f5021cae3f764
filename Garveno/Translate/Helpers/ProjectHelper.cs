/*
 * Derives a translation project's display status and its import and publish eligibility from the
 * project's status code and its per-language assets. It also carries out user actions on the
 * project content item. Import and Publish store a timestamp and a language list on a writable
 * clone, save it, then start the matching service job; if that fails, they clear both fields and
 * save again. Cancel and delete first check that the project exists and isn't already cancelled,
 * and delete also removes the job through the content API. The static fields keep the API settings
 * and service created by the last DeleteAsync call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ClayTablet;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using FenbeRio.EPiServer.Constants;
using SyneRex.ContentApi.Models;
using SyneRex.ContentApi.Repositories;
using SyneRex.ContentApi.Services;
using Constants = FenbeRio.EPiServer.Constants;

namespace Garveno.Translate.Helpers
{
    public static class ProjectHelper
    {
        /// <summary>
        /// Created once when the class is first used and handed to every ContentApiService built in
        /// DeleteAsync.
        /// </summary>
        private static FenbeRio.Common.Services.GarvenoLogService _garvenoLogService =
            ConnectorHelper.GetGarvenoLogService();
        /// <summary>
        /// Overwritten on every DeleteAsync call and kept between calls because the field is
        /// static.
        /// </summary>
        private static ApiSetting _apiSetting;
        private static IContentApiService _instanceContentApiService;
        private static IContentApiRepository _instanceContentApiRepository;

        /// <summary>
        /// Works in two passes: the project's status code gives a first value, and the asset
        /// statuses may then replace it. Draft and Cancelled return at once. The project checks are
        /// separate ifs, so a later match wins. For example, a project that is Translated with
        /// CanPublish set gives Imported. If that project also has an asset ReadyForImport and
        /// CanImport set, the result becomes ReadyToImport.
        /// </summary>
        public static string GetStatus(TranslationProject project, IEnumerable<TranslationProjectAsset> translationProjectAsset)
        {
            var status = string.Empty;
            if (project != null)
            {
                if (project.Status == (int)ProjectEnum.Draft)
                {
                    status = Constants.ProjectStatus.Draft;
                    return status;
                }
                if (project.Status == (int)ProjectEnum.Cancelled)
                {
                    status = Constants.ProjectStatus.Cancelled;
                    return status;
                }

                if (project.Status == (int)ProjectEnum.InTranslation)
                {
                    status = Constants.ProjectStatus.TranslationInProgress;
                }

                if (project.Status == (int)ProjectEnum.InTranslationAndLastUpdate)
                {
                    status = Constants.ProjectStatus.TranslationInProgress;
                }

                // Sending is shown only while this id is empty. Once it is set, the project-level
                // value stays empty and only the asset checks can give a status.
                if (project.Status == (int)ProjectEnum.Sending && string.IsNullOrEmpty(project.FreewayID))
                {
                    status = Constants.ProjectStatus.Sending;
                }
                if (project.Status == (int)ProjectEnum.SendingAndLastUpdate && string.IsNullOrEmpty(project.FreewayID))
                {
                    status = Constants.ProjectStatus.Sending;
                }
                if (project.Status == (int)ProjectEnum.Translated && project.CanPublish)
                {
                    status = Constants.ProjectStatus.Imported;
                }
                // The stored Imported code is shown to users as Published.
                if (project.Status == (int)ProjectEnum.Imported)
                {
                    status = Constants.ProjectStatus.Published;
                }
            }

            // The asset checks form an else-if chain in priority order: InTranslation, then
            // ReadyForImport (needs CanImport), then Imported (needs CanPublish), then Published.
            // If any asset is InTranslation, the later checks are skipped even when the project
            // isn't in translation, so the first-pass value stands.
            if (translationProjectAsset != null)
            {
                if (translationProjectAsset.Any(c => c.Status == AssetEnum.InTranslation))
                {
                    if (project != null && (project.Status == (int)ProjectEnum.InTranslation || project.Status == (int)ProjectEnum.InTranslationAndLastUpdate))
                        status = Constants.ProjectStatus.InTranslation;
                }
                else if (translationProjectAsset.Any(c => c.Status == AssetEnum.ReadyForImport) && project != null && project.CanImport)
                {
                    status = Constants.ProjectStatus.ReadyToImport;
                }
                else if (translationProjectAsset.Any(c => c.Status == AssetEnum.Imported) && project != null && project.CanPublish)
                {
                    status = Constants.ProjectStatus.Imported;
                }
                else if (translationProjectAsset.Any(c => c.Status == AssetEnum.Published))
                    status = Constants.ProjectStatus.Published;
            }

            // Empty when the project is null and no asset check matched.
            return status;
        }

        /// <summary>
        /// True when every asset, across all languages, has the same AssetStatus. Draft and
        /// CancelledAndLastUpdate projects count as true, and so does an empty asset list. The
        /// statuses of all languages go into one list: for example, en [2,2] with de [2] gives
        /// true, while en [2] with de [3] gives false.
        /// </summary>
        public static bool HasSameStatusAtLanguageLevel(TranslationProject project,
            IEnumerable<TranslationProjectAsset> translationProjectAsset)
        {
            if (project != null)
            {
                if (project.Status == (int)ProjectEnum.Draft || project.Status == (int)ProjectEnum.CancelledAndLastUpdate)
                {
                    return true;
                }
            }

            if (!translationProjectAsset.Any())
            {
                return true;
            }
            var lstTranslationAsset =
                translationProjectAsset.GroupBy(c => c.EPiServerTargetLanguage)
                    .ToDictionary(c => c.Key, c => c);

            var statusLst = new List<int>();
            foreach (var keyValuePair in lstTranslationAsset)
            {
                statusLst.AddRange(keyValuePair.Value.Select(asset => (int) asset.AssetStatus));
            }
            return statusLst.Distinct().Count() == 1;
        }

        /// <summary>
        /// True only when every asset is at 100 percent and at least one has no import date yet.
        /// Two complete assets with one imported give true, and any asset at 90 gives false. An
        /// empty list gives false because Any is false on it. The project must not be null, since
        /// its status is read once the asset list is non-null.
        /// </summary>
        public static bool CanImport(TranslationProject project, IEnumerable<TranslationProjectAsset> translationProjectAsset)
        {
            if (translationProjectAsset == null)
            {
                return false;
            }

            if (project.Status == (int) ProjectEnum.Cancelled)
            {
                return false;
            }

            if (translationProjectAsset.Any(asset => asset.PercentageComplete != 100))
            {
                return false;
            }

            return translationProjectAsset.Any(
                asset => asset.PercentageComplete == 100 && !asset.ImportedDate.HasValue);
        }

        /// <summary>
        /// True only when every asset has an import date and at least one is not yet published. An
        /// empty list gives false. The project must not be null once the asset list is non-null.
        /// </summary>
        public static bool CanPublish(TranslationProject project, IEnumerable<TranslationProjectAsset> translationProjectAsset)
        {
            if (translationProjectAsset == null)
            {
                return false;
            }

            if (project.Status == (int)ProjectEnum.Cancelled)
            {
                return false;
            }

            if (translationProjectAsset.Any(asset => !asset.ImportedDate.HasValue))
            {
                return false;
            }

            return
                translationProjectAsset.Any(
                    asset => asset.ImportedDate.HasValue && !asset.PublishedDate.HasValue);
        }

        /// <summary>
        /// Same 100-percent rule as CanImport, but without the project or null checks, so the asset
        /// list must not be null.
        /// </summary>
        public static bool HasDeliveryAvailable(IEnumerable<TranslationProjectAsset> translationProjectAsset)
        {
            if (translationProjectAsset.Any(asset => asset.PercentageComplete != 100))
            {
                return false;
            }

            return
                translationProjectAsset.Any(
                    asset => asset.PercentageComplete == 100 && !asset.ImportedDate.HasValue);
        }

        /// <summary>
        /// A set difference that yields each distinct language of the first list that is missing
        /// from the second. For example, [en, de, fr] minus [de] yields en and fr. The result is
        /// evaluated lazily.
        /// </summary>
        public static IEnumerable<string> LanguageNotRun(IList<string> currentLanguages, IList<string> executeLanguages)
        {
            return currentLanguages.Except(executeLanguages);
        }

        /// <summary>
        /// Applies CanImport to each target language on its own and returns true if any language
        /// qualifies. So a fully translated language allows import while another is at 50 percent,
        /// although CanImport over the whole list would be false.
        /// </summary>
        public static bool CanImportAll(TranslationProject project, IEnumerable<TranslationProjectAsset> translationProjectAsset)
        {
            if (translationProjectAsset == null)
            {
                return false;
            }

            var lstTranslationAsset =
                translationProjectAsset.GroupBy(c => c.EPiServerTargetLanguage)
                    .ToDictionary(c => c.Key, c => c);

            foreach (var keyValuePair in lstTranslationAsset)
            {
                if (CanImport(project, keyValuePair.Value))
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Same per-language rule as CanImportAll, using CanPublish: one language that is fully
        /// imported and not yet published is enough.
        /// </summary>
        public static bool CanPublishAll(TranslationProject project, IEnumerable<TranslationProjectAsset> translationProjectAsset)
        {
            if (translationProjectAsset == null)
            {
                return false;
            }

            var lstTranslationAsset =
                translationProjectAsset.GroupBy(c => c.EPiServerTargetLanguage)
                    .ToDictionary(c => c.Key, c => c);

            foreach (var keyValuePair in lstTranslationAsset)
            {
                if (CanPublish(project, keyValuePair.Value))
                {
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Queues an import for one language or for all of the project's target languages. The id
        /// string is parsed as an integer content id; this happens outside the try, so a
        /// non-numeric id throws to the caller. Validation failures return the result model that
        /// the validator filled in.
        /// </summary>
        public static ResultModel Import(ImportParam result, IContentRepository repository)
        {
            var id = result.id;
            var resultModel = new ResultModel { Result = "Post" };
            var translationProject = repository.Get<TranslationProject>(new ContentReference(int.Parse(id)), LanguageSelector.MasterLanguage());
            if (ValidateHelper.ProjectNotExists(translationProject, resultModel))
            {
                return resultModel;
            }

            if (ValidateHelper.ProjectHasCancelled(translationProject, resultModel))
            {
                return resultModel;
            }

            // Loaded content is read-only, so fields can only be changed on a writable clone.
            var project = translationProject.CreateWritableClone() as TranslationProject;
            if (project == null)
            {
                resultModel.Error = true;
                resultModel.ErrorMessage = "Can not clone project item";
                return resultModel;
            }

            var logger = LogHelper.GetLogger();
            try
            {
                var targetLanguage = result.language;

                // The first Workspace under the root supplies the language mapping. A missing
                // workspace throws inside the try and comes back as an error result.
                var workspace = repository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
                // Starts from languages the project already lists for import, so a new request
                // adds to them rather than replacing them.
                var importLanguages = project.GetImportLanguages(workspace.LanguageMappingXML);
                var targetLanguages = project.TargetLanguages.Split(',');
                if (string.IsNullOrEmpty(targetLanguage))
                {
                    foreach (var c in targetLanguages)
                    {
                        var mappingLanguage = LanguageMapping.Get(c, workspace.LanguageMappingXML);
                        // Target languages whose mapping is empty are skipped, and so are mapped
                        // codes already in the list. For example, an existing list [x] plus a
                        // newly mapped y gives "x,y".
                        if (!string.IsNullOrEmpty(mappingLanguage) && importLanguages.All(z => z != mappingLanguage))
                        {
                            importLanguages.Add(mappingLanguage);
                        }
                    }
                }
                else
                {
                    targetLanguage = targetLanguage.Trim();
                    // A whitespace-only language trims to "" and adds nothing.
                    if (targetLanguage.Length > 0 && importLanguages.All(c => c != targetLanguage))
                    {
                        importLanguages.Add(targetLanguage);
                    }
                }

                // The timestamp and language list are saved before the service is started. The
                // catch below resets them so the project isn't left marked for import after a
                // failed start.
                project.DoImport = DateTime.UtcNow;
                project.DoImportLanguage = string.Join(",", importLanguages);
                // AccessLevel.NoAccess makes EPiServer skip the access check, and
                // ForceCurrentVersion overwrites the current version instead of creating a new
                // one.
                repository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);

                ServiceHelper.StartImportItem(project);
            }
            catch (Exception exc)
            {

                project.DoImport = null;
                project.DoImportLanguage = string.Empty;
                repository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                resultModel.Error = true;
                resultModel.ErrorMessage = exc.Message;
                logger.LogDebug("Error importing project " + project.Name + ": " + exc.Message);
            }

            return resultModel;
        }

        /// <summary>
        /// Marks a project cancelled locally, which is allowed only while it has no JobId. Once a
        /// job id exists, an error is returned and nothing is saved. Any exception becomes an error
        /// result instead of propagating.
        /// </summary>
        public static async Task<ResultModel> CancelAsync(ContentReference id, IContentRepository repository)
        {
            var resultmodel = new ResultModel { Result = "Cancel" };
            var logger = LogHelper.GetLogger();
            try
            {
                var translationProject = repository.Get<TranslationProject>(id, LanguageSelector.MasterLanguage());
                if (ValidateHelper.ProjectNotExists(translationProject, resultmodel))
                {
                    return resultmodel;
                }

                if (ValidateHelper.ProjectHasCancelled(translationProject, resultmodel))
                {
                    return resultmodel;
                }

                var projectItem = repository.Get<TranslationProject>(id, LanguageSelector.MasterLanguage());
                if(!string.IsNullOrEmpty(projectItem?.JobId))
                {
                    resultmodel.Error = true;
                    resultmodel.ErrorMessage = "Can not do the cancellation because the job is sending or sent already to translation provider. Please contact with Garveno to request for the cancellation!";
                    logger.LogDebug("CancelAsync: Can not do the cancellation because the job is sending or sent already to translation provider. Please contact with Garveno to request for the cancellation!");
                    return resultmodel;
                }

                var projectItemWritable = (TranslationProject)translationProject.CreateWritableClone();
                // CancelledAndLastUpdate is the code ProjectHasCancelled checks, so later cancel,
                // delete, import and publish calls on this project stop early.
                projectItemWritable.Status = (int)ProjectEnum.CancelledAndLastUpdate;
                projectItemWritable.CanImport = false;
                projectItemWritable.IsSending = false;
                // Progress is reset along with the import and sending flags, so the project no
                // longer shows as importable or in flight.
                projectItemWritable.PercentageCompleted = 0;
                repository.Save(projectItemWritable, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
            }
            catch (Exception ex) {

                resultmodel.Error = true;
                resultmodel.ErrorMessage = ex.Message;
                logger.LogDebug("CancelAsync: Error cancel project " + ex.Message);
            }
            return resultmodel;
        }

        /// <summary>
        /// Deletes the project's job through the content API and marks the project Cancelled.
        /// </summary>
        public static async Task<ResultModel> DeleteAsync(ContentReference id, IContentRepository repository)
        {
            var resultmodel = new ResultModel { Result = "Delete" };
            var logger = LogHelper.GetLogger();
            try
            {
                var translationProject = repository.Get<TranslationProject>(id, LanguageSelector.MasterLanguage());
                if (ValidateHelper.ProjectNotExists(translationProject, resultmodel))
                {
                    return resultmodel;
                }

                if (ValidateHelper.ProjectHasCancelled(translationProject, resultmodel))
                {
                    return resultmodel;
                }

                var project = (TranslationProject)translationProject.CreateWritableClone();
                // Reads the API access settings of the first workspace under the root and stores
                // them in the shared static field.
                _apiSetting = await ConnectorHelper.GetApiAccessSetting(repository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault()).ConfigureAwait(false);

                if (_apiSetting == null || string.IsNullOrEmpty(_apiSetting.AuthProvider))
                {
                    // Returns null rather than a result model when there are no settings or no
                    // auth provider, so callers must handle null.
                    return null;
                }

                _instanceContentApiService = new ContentApiService(_apiSetting, _garvenoLogService);
                ServiceHelper.SetApiSetting(_apiSetting);
                var statusUpdates = await ServiceHelper.GetProjectStatues();

                // Picks the newest status update for this project's JobId by UpdateTime. It is
                // null when no update has arrived yet.
                var statusUpdatesLatest = statusUpdates.Where(x => x.JobId == project.JobId).OrderByDescending(x => x.UpdateTime).FirstOrDefault();

                // With no update yet and IsSending set, the error is returned and the project is
                // left as it is.
                if (statusUpdatesLatest == null && project.IsSending)
                {
                    resultmodel.Error = true;
                    resultmodel.ErrorMessage = "Can not delete the translation job because the it is being send to translation provider. Please try soon!";
                    logger.LogDebug("CancelAsync: Can not delete the translation job " + project.JobId + " because the it is being sent to translation provider. Please try soon!");
                    return resultmodel;
                }
                else
                    await _instanceContentApiService.DeleteTransactionJob(_apiSetting.AuthProvider, project.JobId).ConfigureAwait(false);

                logger.LogDebug("Deleted project " + project.Name + " - projectId: " + project.JobId);
                // GetStatus shows Cancelled and returns at once; ProjectHasCancelled stops later calls.
                project.Status = (int)ProjectEnum.Cancelled;
                project.StatusStr = Constants.ProjectStatus.Cancelled;
                project.PercentageCompleted = 0;
                repository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
            }
            catch (Exception ex)
            {

                resultmodel.Error = true;
                resultmodel.ErrorMessage = ex.Message;
                logger.LogDebug("DeleteAsync: Error delete project " + ex.Message);
            }
            return resultmodel;
        }

        /// <summary>
        /// Queues a publish the same way Import queues an import, but refuses while an earlier
        /// publish request is less than 24 hours old. The id is parsed outside the try, so a
        /// non-numeric id throws to the caller.
        /// </summary>
        public static async Task<ResultModel> Publish(ImportParam result, IContentRepository repository)
        {
            var projectId = result.id;
            var resultModel = new ResultModel { Result = "Post" };

            var translationProject = repository.Get<TranslationProject>(new ContentReference(int.Parse(projectId)), LanguageSelector.MasterLanguage());
            if (ValidateHelper.ProjectNotExists(translationProject, resultModel))
            {
                return resultModel;
            }

            if (ValidateHelper.ProjectHasCancelled(translationProject, resultModel))
            {
                return resultModel;
            }

            var project = translationProject.CreateWritableClone() as TranslationProject;
            if (project == null)
            {
                resultModel.Error = true;
                resultModel.ErrorMessage = "Can not clone project item";
                return resultModel;
            }

            // For example, a DoPublish from 10 hours ago is rejected as in progress. One from 25
            // hours ago lets the request go ahead and overwrite the timestamp.
            if (project.DoPublish != null && DateTime.UtcNow.Subtract(project.DoPublish.Value).TotalHours < 24)
            {
                resultModel.Error = true;
                resultModel.ErrorMessage = "Publish is already in progress.";
                return resultModel;
            }

            var logger = LogHelper.GetLogger();
            try
            {
                var workspace = repository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();

                // Starts from languages already pending for publish. When no language is given, it
                // adds every mapped target language that isn't already listed.
                var publishLanguages = project.GetPublishLanguages(workspace.LanguageMappingXML);
                var targetLanguages = project.TargetLanguages.Split(',');
                var targetLanguage = result.language;
                if (string.IsNullOrEmpty(targetLanguage)) {
                    foreach (var c in targetLanguages)
                    {
                        var mappingLanguage = LanguageMapping.Get(c, workspace.LanguageMappingXML);
                        if (!string.IsNullOrEmpty(mappingLanguage) && publishLanguages.All(z => z != mappingLanguage))
                        {
                            publishLanguages.Add(mappingLanguage);
                        }
                    }
                }
                else
                {
                    targetLanguage = targetLanguage.Trim();
                    if (targetLanguage.Length > 0 && publishLanguages.All(c => c != targetLanguage))
                    {
                        publishLanguages.Add(targetLanguage);
                    }
                }

                // Saved before the publish is started. The start is awaited, so its failure
                // reaches the catch below, which clears both fields again.
                project.DoPublish = DateTime.UtcNow;
                project.DoPublishLanguage = String.Join(",", publishLanguages);
                repository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);

                await ServiceHelper.StartPublishItem(project);
            }
            catch (Exception exc)
            {

                project.DoPublish = null;
                project.DoPublishLanguage = string.Empty;
                repository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);

                resultModel.Error = true;
                resultModel.ErrorMessage = exc.Message;
                logger.LogDebug("Error publishing project " + project.Name + ": " + exc.Message);
            }

            return resultModel;
        }

        /// <summary>
        /// Maps a request status code to a fixed progress percentage: Submitted 5, Accepted 10,
        /// AcceptedWithQuote 20, RequiresApproval 30, Completed and Rejected 100.
        /// CompletedWithWarnings, Cancelled and any other code give 0.
        /// </summary>
        public static int GetCompletePercentageOfRequest(RequestStatusCodeEnum statusCode)
        {
            switch (statusCode)
            {
                case RequestStatusCodeEnum.Submitted:
                    return 5;
                case RequestStatusCodeEnum.Accepted:
                    return 10;
                case RequestStatusCodeEnum.AcceptedWithQuote:
                    return 20;
                case RequestStatusCodeEnum.RequiresApproval:
                    return 30;
                case RequestStatusCodeEnum.Completed:
                    return 100;
                case RequestStatusCodeEnum.CompletedWithWarnings:
                    return 0;
                case RequestStatusCodeEnum.Rejected:
                    return 100;
                case RequestStatusCodeEnum.Cancelled:
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Maps a job status code to a fixed progress percentage: New 5, Submitted 10, Approved 20,
        /// InProgress 30, Completed 100. Discarded, Cancelled and any other code give 0.
        /// </summary>
        public static int GetCompletePercentageOfTranslation(JobStatusCodeEnum statusCode)
        {
            switch (statusCode)
            {
                case JobStatusCodeEnum.New:
                    return 5;
                case JobStatusCodeEnum.Submitted:
                    return 10;
                case JobStatusCodeEnum.Approved:
                    return 20;
                case JobStatusCodeEnum.InProgress:
                    return 30;
                case JobStatusCodeEnum.Completed:
                    return 100;
                case JobStatusCodeEnum.Discarded:
                case JobStatusCodeEnum.Cancelled:
                    return 0;
                default:
                    return 0;
            }
        }
    }
}
