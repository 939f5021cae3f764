/*
 * Runs as a scheduled job that reads the pending status updates for translation jobs from the
 * translation API and matches each one to a TranslationProject under the site's first Workspace.
 * For each match it writes back cancellation, error and provider-reference state. For updates that
 * are neither cancelled nor flagged as errors, it downloads each awarded request's translated
 * file. A grouped project file is split into per-item XML across the project's assets, while any
 * other file is stored whole on the single asset it targets. Each matched update is then
 * acknowledged to the API, and if any update matched, UpdateProjects recalculates progress for
 * projects still in translation. Install and Uninstall register or remove the static Execute
 * method with the scheduled job repository.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Garveno.Translate.Helpers;
using Garveno.Translate.Xml;
using SyneRex.ContentApi.Helper;
using SyneRex.ContentApi.Models;
using SyneRex.ContentApi.Services;
using FenbeRio.EPiServer.Constants;
using FenbeRio.Workspace.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Castle.Core.Internal;
using ClayTablet;
using FenbeRio.Common.Services;

namespace Garveno.Translate
{
    /// <summary>
    /// Has no instance state: every member is static, and the scheduler calls Execute directly
    /// because the registration sets IsStaticMethod.
    /// </summary>
    [ScheduledPlugIn(DisplayName = "Translation projects updater", Description = "Updates translation projects")]
    public class TranslationProjectsJob
    {
        /// <summary>
        /// Used to timestamp the re-delivery entries written to asset and project logs.
        /// </summary>
        private const string FormatDate = "dd/MM/yyyy HH:mm";

        /// <summary>
        /// Registered in its dotted form; GetInstalledJob tries both forms, so a registration
        /// saved with either separator is found.
        /// </summary>
        private static string _typeName = "Garveno/Translate/TranslationProjectsJob";
        private static string _assemblyName = null;
        /// <summary>
        /// Created once when the type initializes, then handed to each ContentApiService that
        /// Execute creates.
        /// </summary>
        private static GarvenoLogService _garvenoLogService = ConnectorHelper.GetGarvenoLogService();
        /// <summary>
        /// Caches the executing assembly's simple name on first use; job registration and lookup
        /// both need it to match the scheduler entry.
        /// </summary>
        private static string AssemblyName
        {
            get
            {
                if (!string.IsNullOrEmpty(_assemblyName))
                {
                    return _assemblyName;
                }
                _assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                return _assemblyName;
            }
        }

        /// <summary>
        /// Deletes the registration that GetInstalledJob finds, and does nothing when none exists,
        /// so calling it twice does no harm.
        /// </summary>
        public static void Uninstall()
        {
            IScheduledJobRepository repo = ServiceLocator.Current.GetInstance<IScheduledJobRepository>();
            ScheduledJob job = GetInstalledJob(repo);
            if (job != null)
            {
                repo.Delete(job.ID);
            }
        }

        /// <summary>
        /// Returns early when a registration exists under either type-name form, so repeated
        /// installs do not add duplicate jobs.
        /// </summary>
        public static void Install()
        {
            IScheduledJobRepository repo = ServiceLocator.Current.GetInstance<IScheduledJobRepository>();
            ScheduledJob existing = GetInstalledJob(repo);
            if (existing != null)
            {
                return;
            }
            // First run is due at midnight today (DateTime.Today), and the job then repeats every
            // 10 weeks.
            ScheduledJob job = new ScheduledJob {
                Name = "Translation projects updater",
                MethodName = "Execute",
                TypeName = _typeName.Replace("/", "."),
                AssemblyName = AssemblyName,
                IsStaticMethod = true,
                NextExecution = DateTime.Today,
                IntervalType = ScheduledIntervalType.Weeks,
                IntervalLength = 10,
                IsEnabled = true
            };
            repo.Save(job);
        }

        /// <summary>
        /// Gathers the blocks nested inside translated assets, so that embedded blocks can be
        /// matched by Id just like top-level assets.
        /// </summary>
        private static List<IAssetDtoType> ExtractIncludedBlocks(List<IAssetDtoType> list)
        {
            List<IAssetDtoType> extractedBlocks = new List<IAssetDtoType>();
            foreach (IAssetDtoType asset in (from asset in list
                where asset.IncludedBlocks != null && asset.IncludedBlocks.Any()
                select asset).ToList())
            {
                // Takes only the blocks whose Id is not already collected, so a block that two
                // assets share is added once at this level.
                List<Block> series = (from inc in asset.IncludedBlocks
                    where extractedBlocks.All(x => x.Id != inc.Id)
                    select inc).ToList();
                if (series.Any())
                {
                    extractedBlocks.AddRange(series);
                    // Recurses over everything collected so far to pick up blocks nested inside
                    // blocks. The recursive call starts with its own empty list, so its Id check
                    // applies only within that call's results. Example: if A includes B1 and B2,
                    // and B1 includes C, then B1 and B2 are added and the recursion adds C.
                    extractedBlocks.AddRange(ExtractIncludedBlocks(extractedBlocks));
                }
            }
            return extractedBlocks;
        }

        /// <summary>
        /// Returns a one-line summary that becomes the scheduled job's result text. Every API call
        /// blocks on its task with GetAwaiter().GetResult().
        /// </summary>
        public static string Execute()
        {
            // Exits unless the repository lists at least one job whose assembly name starts with
            // the checked prefix, compared case-insensitively. A null list makes the lifted
            // comparison false, so the job exits in that case too.
            if (!(ServiceLocator.Current.GetInstance<IScheduledJobRepository>().List()?.Where(x => x.AssemblyName.StartsWith("FenbeRio.EPiServer", StringComparison.OrdinalIgnoreCase))?.Count() > 0))
            {
                return "No job available";
            }
            IMyLogger logger = LogHelper.GetLogger();
            IContentRepository repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            // Only the first Workspace under the root page, in the master language, is used;
            // without one nothing is processed.
            Workspace workspace = (from p in repo.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()) select p).FirstOrDefault();
            if (workspace == null)
            {
                return "No workspace configured";
            }
            // Language mapping XML, used below to convert a request's target language code for the
            // debug log.
            string languageXml = workspace.LanguageMappingXML;
            ApiSetting apiSetting;
            try
            {
                // Any exception, a null setting or an empty AuthProvider all end the run with the
                // same credentials message.
                apiSetting = ConnectorHelper.GetApiAccessSetting(workspace).GetAwaiter().GetResult();
                if (apiSetting == null || string.IsNullOrEmpty(apiSetting.AuthProvider))
                {
                    return "Login failed wrong user credentials!";
                }
            }
            catch (Exception)
            {
                return "Login failed wrong user credentials!";
            }

            // Passed to every later API call.
            string authProvider = apiSetting.AuthProvider;

            // These counters feed only the summary string. grouped collects the content IDs of
            // projects whose assets were saved, each ID once.
            int jobsSucceeded = 0;
            int filesProcessed = 0;
            int assetsUnwrapped = 0;
            int errors = 0;
            int jobsWithErrors = 0;
            int freewayIdUpdates = 0;
            int fixedErrors = 0;
            int cancelled = 0;
            List<int> grouped = new List<int>();

            // Looks up projects and assets beneath the workspace for the download step.
            AssetsFinderService assetsFinder = new AssetsFinderService(repo, workspace.ContentLink);
            ContentApiService apiService = new ContentApiService(apiSetting, _garvenoLogService);
            // A null response ends the run with the same message as having no jobs.
            TranslationStatusUpdate jobStatus = apiService.GetJobsStatusUpdates(authProvider).GetAwaiter().GetResult();
            if (jobStatus == null)
            {
                return "No job available";
            }

            // Skips jobs whose projects are already Processed, which includes projects cancelled
            // on earlier runs, because cancellation sets Processed below. The query is deferred,
            // so the filter is evaluated again over the fetched children each time Contains is
            // called.
            IEnumerable<string> notImportJobIds = repo.GetChildren<TranslationProject>(workspace.ContentLink, LanguageSelector.MasterLanguage())
                .Where(x => x.Status == (int)ProjectStatus.Processed)
                .Select(x => x.JobId);
            // Sorted by UpdateTime so that older updates are applied first, and a later update for
            // the same job overwrites the earlier state within this run.
            var jobs = jobStatus.Embedded.StatusUpdates.Where(x => !notImportJobIds.Contains(x.JobId))?.OrderBy(x => x.UpdateTime)?.ToList();

            // Each update is rendered as the anonymous object's ToString, for example "{ JobId =
            // ..., StatusCode = ..., UpdateId = ... }", and the updates are joined with "|". An
            // empty list is logged as "nothing".
            var jobsMessage = string.Join("|", jobs.Select(x => string.Join(",", new { x.JobId, x.StatusCode, x.UpdateId })));
            jobsMessage = !string.IsNullOrEmpty(jobsMessage) ? jobsMessage : "nothing";

            logger.LogInfo($"Run  Translation projects updater job:: there are {jobs?.Count} jobs in queue, Job Ids: {jobsMessage}");
            foreach (StatusUpdate updateInfo in jobs)
            {
                string jobId = updateInfo.JobId;
                logger.LogInfo("Read project: " + jobId + ", update id " + updateInfo.UpdateId + " with status code " + updateInfo.StatusCode);
                // Returns a writable clone or null. Updates with no matching project are skipped
                // without being counted and without being acknowledged.
                TranslationProject translationProject = GetTranslationByJobId(workspace, jobId);
                if (translationProject == null)
                {
                    logger.LogInfo("Read project: " + jobId + ", but the job doesn't exist in the site.");
                    continue;
                }
                // Counts matched updates, not successful downloads, and decides whether
                // UpdateProjects runs at the end.
                jobsSucceeded++;
                string freewayId = translationProject.FreewayID;
                // Cleared for cancelled or errored updates so that no request files are fetched
                // for them.
                bool checkDownloadLoadXml = true;

                // Changes go onto this further clone. translationProject itself keeps the values
                // it had before this update and is cloned again for re-delivery below.
                var writableTranslationProject = translationProject.CreateWritableClone() as TranslationProject;
                if (writableTranslationProject != null)
                {
                    // The API status string is compared with the EnumMember attribute value of the
                    // Cancelled member.
                    if (updateInfo.StatusCode == SyneRex.ContentApi.Helper.EnumExtension.ToEnumMemberAttrValue(JobStatusCodeEnum.Cancelled))
                    {
                        // Only each asset's AssetID is used, to mark the asset cancelled through
                        // ConnectorHelper.
                        IEnumerable<TranslationProjectAsset> assets = repo.GetChildren<TranslationProjectAsset>(translationProject.ContentLink)?.Select(a => a.CreateWritableClone() as TranslationProjectAsset).ToList();

                        // Setting Processed makes the filter above skip this job's later updates.
                        // Import is disabled and progress is reset to 0.
                        writableTranslationProject.Status = (int)ProjectStatus.Processed;
                        writableTranslationProject.CanImport = false;
                        writableTranslationProject.StatusStr = ProjectStatus.Cancelled;
                        writableTranslationProject.PercentageCompleted = 0;
                        writableTranslationProject.ErrorMessage = "The translation project has been cancelled by Garveno, Please contact with Lanlavia's supports for more details!";

                        if (assets.Any())
                        {
                            foreach (TranslationProjectAsset a in assets)
                            {
                                ConnectorHelper.UpdateAssetStatus(translationProject, a.AssetID, AssetEnum.Cancelled, false);
                            }
                        }

                        cancelled++;
                        checkDownloadLoadXml = false;
                        logger.LogInfo($"JobId {updateInfo.JobId} is cancelled by Garveno");
                    }
                    else
                    {
                        // When no provider reference is stored yet, it is fetched from the
                        // transaction job. Once saved, later runs do not fetch it again.
                        if (string.IsNullOrEmpty(freewayId))
                        {
                            freewayId = apiService.GetTransactionJob(authProvider, jobId).GetAwaiter().GetResult()?.ProviderReference;
                            if (!string.IsNullOrEmpty(freewayId))
                            {
                                freewayIdUpdates++;
                                logger.LogInfo($"Translation projects updater:: Update FreewayId {freewayId} for JobId {updateInfo.JobId}, status code {updateInfo.StatusCode}");
                            }
                        }
                        writableTranslationProject.FreewayID = freewayId;

                        writableTranslationProject.TranslationServiceStatus = updateInfo.StatusCode;
                        // The status code string is parsed to JobStatusCodeEnum and mapped to a
                        // percentage by ProjectHelper.
                        writableTranslationProject.PercentageCompleted = ProjectHelper.GetCompletePercentageOfTranslation(updateInfo.StatusCode.ToEnum<JobStatusCodeEnum>());

                        // A null or false HasError leaves the stored error state unchanged at this
                        // step.
                        if (updateInfo.HasError != null)
                        {
                            if (updateInfo.HasError.Value)
                            {
                                // Appends the new message on a new line after any existing one, so
                                // "A" followed by "B" becomes "A\nB".
                                writableTranslationProject.ErrorMessage = !string.IsNullOrEmpty(writableTranslationProject.ErrorMessage) ? $"{writableTranslationProject.ErrorMessage}\n{updateInfo.ErrorMessage}" : updateInfo.ErrorMessage;
                                writableTranslationProject.Error = true;
                                checkDownloadLoadXml = false;

                                jobsWithErrors++;
                                logger.LogInfo($"Translation projects updater:: JobId {updateInfo.JobId}, status code {updateInfo.StatusCode} has error: {writableTranslationProject.ErrorMessage}");
                            }
                        }

                        // A non-empty provider reference clears the message and the flag,
                        // including an error just recorded above. checkDownloadLoadXml still stays
                        // false in that case, so the downloads are still skipped.
                        if (!string.IsNullOrEmpty(freewayId))
                        {
                            // Counted as fixed only when a message was stored and this update
                            // carries none.
                            if (!string.IsNullOrEmpty(writableTranslationProject.ErrorMessage) && string.IsNullOrEmpty(updateInfo.ErrorMessage))
                            {
                                ++fixedErrors;
                                logger.LogInfo($"Translation projects updater:: JobId {updateInfo.JobId}, status code {updateInfo.StatusCode} has a fixed error: {writableTranslationProject.ErrorMessage}");
                            }

                            writableTranslationProject.ErrorMessage = string.Empty;
                            writableTranslationProject.Error = false;
                        }
                    }

                    // AccessLevel.NoAccess saves without requiring any access rights from the
                    // job's context.
                    repo.Save(writableTranslationProject, SaveAction.Save, AccessLevel.NoAccess);
                }

                // Set only in the single-asset branch and used in the catch log, so for a
                // grouped-file failure it holds null or an earlier request's value.
                string assetId = null;

                int numOfDwonloadXml = 0;
                int numAssets = 0;

                // Becomes false once any request takes the single-asset branch; it only chooses
                // the wording of the summary log below.
                bool isUnGroupAssets = true;
                bool isRedeliveryByTranslationService = false;
                if (checkDownloadLoadXml)
                {
                    // Each entry is one request. A failure is logged and counted in errors, and
                    // the loop moves on to the next request.
                    foreach (string assetTaskId in updateInfo.RequestIds)
                    {

                        try
                        {
                            Request requestInfo = apiService.GetRequest(authProvider, jobId, assetTaskId).GetAwaiter().GetResult();
                            // Requests that are not awarded are skipped before anything is
                            // downloaded.
                            if (requestInfo.StatusCode != SyneRex.ContentApi.Helper.EnumExtension.ToEnumMemberAttrValue(RequestStatusCodeEnum.Awarded))
                            {
                                continue;
                            }

                            byte[] content = apiService.GetTranslatedFileAsBytes(authProvider, updateInfo.JobId, assetTaskId).GetAwaiter().GetResult();
                            // UTF8Encoding(false).GetString does not strip a byte order mark,
                            // which is why the grouped branch removes a leading U+FEFF itself.
                            string responseContent = new UTF8Encoding(false).GetString(content);

                            // A project found by SourceNativeId means the file holds the whole
                            // grouped project. Otherwise the request targets one asset, identified
                            // by TargetNativeId.
                            TranslationProject project = assetsFinder.ProjectExists(requestInfo.SourceNativeId);
                            if (project != null)
                            {
                                int projectId = project.ContentLink.ID;
                                // Deferred: writable clones are created when the loop below
                                // enumerates the assets.
                                IEnumerable<TranslationProjectAsset> assets = repo.GetChildren<TranslationProjectAsset>(project.ContentLink)
                                    .Select(a => a.CreateWritableClone() as TranslationProjectAsset);
                                string languageName = String.Empty;
                                if (!String.IsNullOrEmpty(requestInfo.TargetNativeLanguageCode))
                                {
                                    //Convert from CT to EPi Language code, this also test that the language being returned is properly set
                                    languageName = LanguageMapping.GetEpiCode(requestInfo.TargetNativeLanguageCode, languageXml);
                                    // Filters assets by the raw request language code, not the
                                    // converted one; languageName is used only for logging.
                                    assets = assets.Where(ta => ta.TargetLanguage == requestInfo.TargetNativeLanguageCode);
                                }
                                if (!responseContent.IsNullOrEmpty())
                                {
                                    // Removes a leading byte order mark so that XmlReader sees the
                                    // root element first.
                                    if (responseContent[0] == 0xfeff)
                                    {
                                        responseContent = responseContent.Substring(1);
                                    }
                                    logger.LogDebug("Received message for : " + languageName);
                                    logger.LogDebug(responseContent);
                                    try
                                    {
                                        // A separate serializer for each item type, so each stored
                                        // fragment is written with its own root element.
                                        XmlSerializer serializer = new XmlSerializer(typeof(Xml.TranslationProject));
                                        XmlSerializer siteSerializer = new XmlSerializer(typeof(Xml.Page));
                                        XmlSerializer commerceNodeSerializer = new XmlSerializer(typeof(Xml.CommerceNode));
                                        XmlSerializer blockSerializer = new XmlSerializer(typeof(Xml.Block));

                                        //convert response to a translated list of assets from server
                                        Xml.TranslationProject translatedResult = null;//string->xml
                                        using (XmlReader reader = XmlReader.Create(new StringReader(responseContent)))
                                        {

                                            // If deserialization fails, control goes to the outer
                                            // catch: the failure is logged as an error, no
                                            // asset of the project changes, and errors is
                                            // increased.
                                            translatedResult = (Xml.TranslationProject)serializer.Deserialize(reader);
                                        }
                                        var translatedAssets = new List<IAssetDtoType>();
                                        // Each of the three lists must be non-null, because
                                        // AddRange throws otherwise and the whole file falls to
                                        // the catch below.
                                        translatedAssets.AddRange(translatedResult.PageAssets);
                                        translatedAssets.AddRange(translatedResult.CommerceNodeAssets);
                                        translatedAssets.AddRange(translatedResult.BlockAssets);
                                        // Included blocks come after the top-level items, so
                                        // FirstOrDefault prefers a top-level item that has the
                                        // same Id.
                                        translatedAssets.AddRange(ExtractIncludedBlocks(translatedAssets));
                                        // Counted once per parsed file, before any asset is
                                        // matched.
                                        filesProcessed++;

                                        // An empty prefix mapped to an empty namespace stops the
                                        // serializer from adding xsi and xsd declarations to each
                                        // fragment's root.
                                        XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                                        ns.Add("", "");
                                        //with the list of epi views before the download, extract the correpsonding new value from translatedAssets
                                        foreach (TranslationProjectAsset asset in assets) // for each asset unit
                                        {
                                            try
                                            {
                                                numAssets++;
                                                // Matched on the asset's ItemRef.ID. Assets with no
                                                // translated item are counted in numAssets but left
                                                // unsaved and unchanged.
                                                IAssetDtoType result = translatedAssets.FirstOrDefault(x => x.Id == asset.ItemRef.ID);
                                                //null check
                                                if (result == null)
                                                {
                                                    continue;
                                                }

                                                Utf8StringWriter stringWriter = new Utf8StringWriter();
                                                if (result is Xml.Page)
                                                {
                                                    siteSerializer.Serialize(stringWriter, result, ns);
                                                }
                                                else if (result is Xml.CommerceNode)
                                                {
                                                    commerceNodeSerializer.Serialize(stringWriter, result, ns);
                                                }
                                                else if (result is Xml.Block)
                                                {
                                                    blockSerializer.Serialize(stringWriter, result, ns);
                                                }

                                                string xmlResult = stringWriter.ToString();

                                                // Existing XML means the item was delivered before:
                                                // a log line is prepended and the project is flagged
                                                // for re-delivery.
                                                if (!string.IsNullOrEmpty(asset.DownloadedXML))
                                                {
                                                    asset.Log = $"{DateTime.UtcNow.ToString(FormatDate)}: Re-Delivery for asset {asset.ContentLink.ID}\n" + asset.Log;
                                                    isRedeliveryByTranslationService = true;

                                                    logger.LogInfo($"The job {jobId} is re-delivery by translation services for asset {asset.ContentLink.ID} ");
                                                }
                                                // Stores the fragment, marks the asset complete and
                                                // ready for import, and clears both dates so it
                                                // reads as not yet imported.
                                                asset.DownloadedXML = xmlResult;
                                                asset.PercentageComplete = 100;
                                                asset.AssetStatus = AssetEnum.ReadyForImport;
                                                asset.ImportedDate = null; // Reset Imported date, we will re-import the asset
                                                asset.PublishedDate = null; // Reset Published date, we will re-import the asset
                                                assetsUnwrapped++;

                                                // Counts non-empty fragments, which the log below
                                                // reports against numAssets.
                                                if (!string.IsNullOrEmpty(stringWriter.ToString()))
                                                {
                                                    ++numOfDwonloadXml;
                                                }
                                                repo.Save(asset, SaveAction.Save, AccessLevel.NoAccess);
                                                // Keeps each project ID only once.
                                                if (!grouped.Contains(projectId))
                                                {
                                                    grouped.Add(projectId);
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                logger.LogDebug("JobId " + jobId + " Error download xml : " + e);
                                            }
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        logger.LogError("JobId " + jobId + " Error download xml", e);
                                        errors++;
                                    }
                                }
                            }
                            else
                            {
                                // The request targets a single asset, so its whole file is stored
                                // on that asset.
                                isUnGroupAssets = false;
                                assetId = requestInfo.TargetNativeId;
                                // An unknown asset counts as an error, and continue skips the
                                // save.
                                TranslationProjectAsset asset = assetsFinder.GetByAssetId(assetId);
                                if (asset == null)
                                {
                                    errors++;
                                    continue;
                                }
                                numAssets++;
                                asset = asset.CreateWritableClone() as TranslationProjectAsset;

                                logger.LogInfo($" Read project/asset/request: {jobId}/{assetId}/{assetTaskId}");

                                if (requestInfo.StatusCode.ToEnum<RequestStatusCodeEnum>() == RequestStatusCodeEnum.Awarded)
                                {
                                    if (asset != null)
                                    {
                                        asset.PercentageComplete = 100;

                                        if (!string.IsNullOrEmpty(asset.DownloadedXML))
                                        {
                                            asset.Log = $"{DateTime.UtcNow.ToString(FormatDate)}: Re-Delivery for asset {asset.ContentLink.ID}\n" + asset.Log;
                                            isRedeliveryByTranslationService = true;
                                            logger.LogInfo($"The job {jobId} is re-delivery by translation services for asset {asset.ContentLink.ID} ");
                                        }
                                        // Stores the whole response; this branch does not remove a
                                        // leading byte order mark.
                                        asset.DownloadedXML = responseContent;

                                        asset.AssetStatus = AssetEnum.ReadyForImport;
                                        asset.ImportedDate = null; // Reset Imported date, we will re-import the asset
                                        asset.PublishedDate = null; // Reset Published date, we will re-import the asset

                                        logger.LogInfo($" Get translated content: \n {responseContent}");

                                        // In this branch filesProcessed is counted once per asset
                                        // rather than once per grouped file.
                                        filesProcessed++;

                                        if (!string.IsNullOrEmpty(responseContent))
                                        {
                                            ++numOfDwonloadXml;
                                        }
                                    }
                                }
                                else
                                {
                                    if (asset != null)
                                    {
                                        logger.LogError("The job " + jobId + " has status " + updateInfo.StatusCode + " but request " + assetTaskId + " has status " + requestInfo.StatusCode);
                                    }
                                }

                                // The asset's parent is its project, which is recorded once in
                                // grouped.
                                if (asset != null && !grouped.Contains(asset.ParentLink.ID))
                                {
                                    grouped.Add(asset.ParentLink.ID);
                                }

                                repo.Save(asset, SaveAction.Save, AccessLevel.NoAccess);
                            }
                        }
                        catch (Exception e)
                        {
                            // assetId can belong to an earlier request, or be null, when this
                            // request failed before it was set.
                            logger.LogError("Failed to handle message with asset/assetTask: " + assetId, e);
                            errors++;
                        }
                    }
                }

                // Any re-delivered asset returns the project to Analysed and replaces its Log with
                // a single re-delivery line.
                if (isRedeliveryByTranslationService)
                {
                    // Cloned from writableTranslationProject when present, so the fields set on
                    // it above are kept on this object.
                    TranslationProject canceledObj = (writableTranslationProject ?? translationProject).CreateWritableClone() as TranslationProject;
                    if (canceledObj != null)
                    {
                        canceledObj.Status = (int)FenbeRio.EPiServer.Constants.ProjectStatus.Analysed;
                        canceledObj.Log = DateTime.UtcNow.ToString(FormatDate) + ": Re-Delivery by translation services";
                        logger.LogInfo($"The job {jobId} is re-delivery by translation services");
                        repo.Save(canceledObj, SaveAction.Save, AccessLevel.NoAccess);
                    }
                }

                // Logged only when downloads were attempted for this update.
                if (checkDownloadLoadXml)
                {
                    logger.LogInfo(isUnGroupAssets ? $"Download load xml for jobId {updateInfo.JobId} in grouped assets: number of xml/total assets {numOfDwonloadXml}/{numAssets}" : $"Download load xml for jobId {updateInfo.JobId} in un-group assets: number of xml/total assets {numOfDwonloadXml}/{numAssets}");
                }

                // Sent for every matched update: cancelled, errored, or with failed downloads. A
                // null result is only logged, and processing goes on.
                StatusUpdate putAcknowledeResult = apiService.PutStatusupdatesAcknowledge(authProvider, updateInfo.UpdateId).GetAwaiter().GetResult();
                logger.LogInfo($"Put acknowledge for jobId {updateInfo.JobId} and UpdateId {updateInfo.UpdateId}, status code {updateInfo.StatusCode}");
                if (putAcknowledeResult == null)
                {
                    logger.LogError($"Failed, can not acknowledge for jobId {updateInfo.JobId} and UpdateId {updateInfo.UpdateId}, status code {updateInfo.StatusCode}");
                }
            }

            // Runs only when at least one update matched a project; Wait blocks until the
            // statistics task completes.
            if (jobsSucceeded > 0)
            {
                UpdateProjects(workspace);
                ServiceHelper.StartStatistics().Wait();
            }

            // Empty when no request failed, so the summary then carries no error sentence.
            string errorsString = errors == 0 ? string.Empty : $"There were {errors} request that could not be handled. See the Garveno log for details.";
            return
                $"Cycle has been run. Read {jobsSucceeded} jobs, numbers of FreewayId {freewayIdUpdates} update, numbers of Jobs Cancelled: {cancelled}). {errorsString}, numbers of Jobs with non supported language {jobsWithErrors} anf fixed {fixedErrors}, {filesProcessed} downloads (with {assetsUnwrapped} assets unwrapped). {errorsString} ";
        }

        /// <summary>
        /// Recalculates the percentage and status of each TranslationInProgress project under the
        /// workspace from its assets. A failure in one project is logged and the next is processed.
        /// </summary>
        private static void UpdateProjects(Workspace workspace)
        {
            IMyLogger logger = LogHelper.GetLogger();
            IContentRepository repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            IEnumerable<TranslationProject> inProgressProjects = (from p in repo.GetChildren<TranslationProject>(workspace.ContentLink, LanguageSelector.MasterLanguage())
                where p.Status == (int) ProjectStatus.TranslationInProgress
                select p);
            foreach (TranslationProject project in inProgressProjects)
            {
                var writableProject = project.CreateWritableClone() as TranslationProject;
                if (writableProject != null)
                {
                    try
                    {
                        List<TranslationProjectAsset> assets =
                            repo.GetChildren<TranslationProjectAsset>(writableProject.ContentLink,
                                    LanguageSelector.MasterLanguage())
                                .ToList();

                        // Projects with no assets are logged and left unsaved.
                        if (!assets.Any())
                        {
                            logger.LogInfo(
                                $"The project {writableProject.Name} ({writableProject.ContentLink.ID}) is marked as 'Translation in Progress' but it has no assets. Ignoring.");
                            continue;
                        }

                        // Convert.ToInt32 rounds half to even. With assets at 100, 0 and 0, the
                        // average is 33.33, which becomes 33 and is stored because it is above 30.
                        // With 100, 0, 0 and 0 it becomes 25, and the project keeps its previous
                        // percentage.
                        int calculatedPercCompleted =
                            Convert.ToInt32(assets.Average(a => a.PercentageComplete));
                        if (calculatedPercCompleted > 30)
                        {
                            writableProject.PercentageCompleted = calculatedPercCompleted;
                        }
                        // ConnectorHelper derives the project status from the same asset list
                        // before the save.
                        ConnectorHelper.UpdateTranslationProjectStatus(repo, writableProject, assets);

                        // ForceCurrentVersion writes over the current version instead of creating
                        // a new one.
                        repo.Save(writableProject, SaveAction.Save | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                    }
                    catch (Exception e)
                    {
                        logger.LogError(
                            $"Error occured when updating percentage of project {writableProject.Name} ({writableProject.ContentLink.ID})",
                            e);
                    }
                }
            }
        }

        /// <summary>
        /// Writes each job name to the console, then looks for the job by method, type and
        /// assembly, trying the slash form and then the dotted form.
        /// </summary>
        private static ScheduledJob GetInstalledJob(IScheduledJobRepository scheduledJobRepository)
        {
            foreach (var scheduledJob in scheduledJobRepository.List())
            {
                Console.WriteLine(scheduledJob.Name);
            }

            return scheduledJobRepository.Get("Execute", _typeName, AssemblyName) ??
                   scheduledJobRepository.Get("Execute", _typeName.Replace("/", "."), AssemblyName);
        }

        /// <summary>
        /// Returns null for a null or empty jobId, or when no project under the workspace has that
        /// JobId. Otherwise it returns a writable clone of the first match.
        /// </summary>
        private static TranslationProject GetTranslationByJobId(Workspace workspace, string jobId)
        {
            if (jobId.IsNullOrEmpty())
            {
                return null;
            }

            IContentRepository repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            return (from p in repo.GetChildren<TranslationProject>(workspace.ContentLink, LanguageSelector.MasterLanguage()) where p.JobId == jobId select p).FirstOrDefault()?.CreateWritableClone() as TranslationProject;
        }
    }
}
