/*
 * A scheduled job that pulls ClayTablet messages and folds them into translation project progress.
 * Install and Uninstall register or remove the job with ScheduledJobRepository by method, type and
 * assembly name, and WorkspaceInitializer calls them on package install and uninstall. Execute
 * reads the workspace's messages, updates each project asset from its upload and review messages,
 * then lets CheckCompletionStatusOfReferredAssets hold back or release assets that depend on other
 * assets before it averages the project's percentage. Each message is flagged for deletion at the
 * end of a successful run, handled or not.
 */
using ClayTablet;
using ClayTablet.Helpers;
using ClayTablet.Model;
using com.garnonex.model.content;
using EPiServer;
using EPiServer.Cms.Shell;
using EPiServer.Core;
using EPiServer.Data;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Filters;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Garveno.Translate.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garveno.Translate.OptionPages;
using Garveno.Translate.DataAbstraction.RuntimeModel;

namespace Garveno.Translate
{
    [ScheduledPlugIn(DisplayName = "Translation projects updater", Description = "Updates translation projects")]
    public class TranslationProjectsJob
    {
        /// <summary>
        /// Must equal this class's full name, because the scheduler finds Execute by type name and
        /// method name rather than by a reference.
        /// </summary>
        private static string _typeName = "Garveno.Translate.TranslationProjectsJob";
        private static string _assemblyName = null;
        
        public TranslationProjectsJob()
        {
        }

        /// <summary>
        /// Computed on first use and then cached. Install and Uninstall both use it, so they
        /// address the same job record.
        /// </summary>
        private static string AssemblyName
        {
            get
            {
                // cache the name because it won't change
                if (string.IsNullOrEmpty(_assemblyName))
                {
                    _assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                }
                return _assemblyName;
            }
        }
        
        public static void Uninstall()
        {
            var repo = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();
            // Uses the same method, type and assembly triple that Install saves, so uninstall
            // finds the record Install created. Nothing happens if it is absent.
            var existingJob = repo.Get("Execute", _typeName, AssemblyName);
            if (existingJob != null)
            {
                repo.Delete(existingJob.ID);
            }
        }

        public static void Install()
        {
            var repo = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();
            // Returning early keeps repeated installs from registering the job twice.
            var existingJob = repo.Get("Execute", _typeName, AssemblyName);
            if (existingJob != null)
            {
                return;
            }

            var newJob = new ScheduledJob();
            newJob.Name = "Translation projects updater";
            newJob.MethodName = "Execute";
            newJob.TypeName = _typeName;
            newJob.AssemblyName = AssemblyName;
            // Tells the scheduler to call the static Execute without creating an instance.
            newJob.IsStaticMethod = true;
            // The first run is set to midnight today. With Weeks and a length of 10, the job then
            // repeats every ten weeks.
            newJob.NextExecution = DateTime.Today;
            newJob.IntervalType = ScheduledIntervalType.Weeks;
            newJob.IntervalLength = 10;
            newJob.IsEnabled = true;

            repo.Save(newJob);
        }

        public static string Execute()
        {
            var logger = LogHelper.GetLogger();
            // Collects the asset IDs whose messages were applied, so that messages applied nowhere
            // can be logged at the end.
            var handledAssets = new List<string>();
            try
            {
                var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                // Only the first Workspace under the root is used. With none, the run does nothing
                // and still returns its success text.
                var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
                if (workspace != null)
                {
                    var messages = ClayTabletHelper.ReadAllMessages(workspace);

                    if (messages.Any())
                    {
                        var projects = contentRepository.GetChildren<TranslationProject>(workspace.ContentLink, LanguageSelector.MasterLanguage());
                        foreach (var project in projects)
                        {
                            var updatedProjectPercentageCompleted = false;
                            // A project with no ClayTablet ID, or without assets, is skipped and
                            // not saved.
                            if (!string.IsNullOrEmpty(project.ClayTabletID) && project.Assets != null && project.Assets.Items.Any())
                            {
                                var totalPercentageCompleted = 0;
                                // Maps ClayTablet asset ID to content ID for this project's
                                // assets, and the referred-asset check resolves references through
                                // it. A duplicate AssetID within one project makes Add throw,
                                // which ends the whole run through the catch.
                                var assetIdAndContentLinkDictionary = new Dictionary<string, int>(10);

                                foreach (var assetReference in project.Assets.Items.Select(x => x.ContentLink))
                                {
                                    var assMap = contentRepository.Get<TranslationProjectAsset>(assetReference);
                                    // Each message is compared with each asset of each project, so
                                    // a message updates whichever project holds its asset ID.
                                    var assetUploadedMessagesFiltered = messages.Where(x => x.Type == ProjectMessageModelType.AssetUploaded && x.AssetId == assMap.AssetID).ToList();
                                    var updateProject = false;
                                    assetIdAndContentLinkDictionary.Add(assMap.AssetID, assMap.ContentLink.ID);

                                    if (assetUploadedMessagesFiltered.Any())
                                    {
                                        updateProject = true;
                                        // When an asset has several upload messages, the highest
                                        // percentage is kept; for example, 30 and 70 give 70.
                                        assMap.PercentageComplete = assetUploadedMessagesFiltered.OrderByDescending(x => x.TranslationPercentage).First().TranslationPercentage;
                                        logger.LogDebug("Asset Updated - AssetId: " + assMap.AssetID + " Percentage: " + assMap.PercentageComplete);
                                        handledAssets.AddRange(assetUploadedMessagesFiltered.Select(a => a.AssetId).ToList());
                                    }

                                    // Review is checked after upload, so when both kinds arrive in
                                    // one run the review wins. The asset becomes 100 and stores
                                    // the XML of the first review message.
                                    var assetReviewedMessagesFiltered = messages.Where(x => x.Type == ProjectMessageModelType.AssetReviewed && x.AssetId == assMap.AssetID).ToList();
                                    if (assetReviewedMessagesFiltered.Any())
                                    {
                                        updateProject = true;
                                        assMap.PercentageComplete = 100;
                                        assMap.DownloadedXML = assetReviewedMessagesFiltered.First().XML;
                                        logger.LogDebug("Asset Review - AssetId: " + assMap.AssetID + " Percentage: " + assMap.PercentageComplete);
                                        handledAssets.AddRange(assetReviewedMessagesFiltered.Select(a => a.AssetId).ToList());
                                    }

                                    // Every asset counts toward the total, changed or not, because
                                    // the project average divides by the asset count.
                                    totalPercentageCompleted += assMap.PercentageComplete;
                                    if (updateProject)
                                    {

                                        updatedProjectPercentageCompleted = true;

                                        // Reaching 100 resets both dates to null, so stamps from
                                        // any earlier import or publish of this asset are dropped.
                                        if (assMap.PercentageComplete == 100)
                                        {
                                            assMap.ImportedDate = null;
                                            assMap.PublishedDate = null;
                                        }
                                        logger.LogDebug("Asset Saved - AssetId: " + assMap.AssetID + " Percentage: " + assMap.PercentageComplete);
                                        // Only assets touched by a message are saved, and
                                        // SaveAction.Save stores them without publishing.
                                        contentRepository.Save(assMap, SaveAction.Save, AccessLevel.NoAccess);
                                    }
                                    else
                                    {
                                        logger.LogDebug("Asset Not Affected - AssetId: " + assMap.AssetID + " Percentage: " + assMap.PercentageComplete);
                                    }
                                }

                                // The referred-asset check and the project save run only when at
                                // least one of the project's assets received a message in this
                                // run.
                                if (updatedProjectPercentageCompleted)
                                {
                                    // The returned adjustment keeps the total in step with
                                    // percentages the check changed. Example: assets at 100, 100
                                    // and 40 give 240. If the first is held back at 99, the
                                    // adjustment is -1, so integer division gives 239 / 3 = 79.
                                    totalPercentageCompleted += CheckCompletionStatusOfReferredAssets(contentRepository, project, assetIdAndContentLinkDictionary);

                                    var percentageCompleted = project.Assets.Count > 0 ? totalPercentageCompleted / project.Assets.Count : 0;
                                    var statusChanged = project.PercentageCompleted != percentageCompleted;

                                    project.PercentageCompleted = percentageCompleted;
                                    // Any change in the average sets InProgress, even when the new
                                    // value is 100. An unchanged average keeps the previous
                                    // status.
                                    project.Status = statusChanged ? prototype_TranslationProjectModelStatus.InProgress : project.Status;
                                    contentRepository.Save(project, SaveAction.Save, AccessLevel.NoAccess);
                                }
                            }
                        }

                        foreach (var message in messages)
                        {
                            // Messages not applied to any asset, including messages of other
                            // types, are only logged.
                            if (!handledAssets.Contains(message.AssetId))
                            {
                                logger.LogDebug("Didn't handle message for asset id: " + message.AssetId);
                            }
                            // Always delete messages
                            message.Delete = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError("Critical Error occured when handling message from ClayTablet:\n" + ex);
                // An exception from any project skips the remaining projects and also the loop
                // that flags messages for deletion, so those messages are not marked in this run.
                throw ex;
            }
            return "Cycle has been run";
        }

        /// <summary>
        /// If a asset had 100% and is pending referred asset completion and 
        /// when we check those assets, all of them have been completed then that asset is marked for
        /// completion.
        /// If an asset percentage is 100% but all its referred assets havent been completed
        /// the asset will be marked as PendingReferredAssetsCompletion
        /// 
        /// A negative number is subtracted from the percentage completed if an asset 
        /// has been denied from completion because its referred assets havent been completed
        /// 
        /// </summary>
        private static int CheckCompletionStatusOfReferredAssets(IContentRepository contentRepository, TranslationProject project, Dictionary<string, int> assetToContentDictionary)
        {
            // Net change in percentage points across the project's assets, which Execute adds to
            // its running total.
            var changeStatusAccumulator = 0;
            foreach(var assetReference in project.Assets.Items.Select(x => x.ContentLink))
            {
                // A writable clone is needed because content returned by the repository is
                // read-only.
                var asset = (TranslationProjectAsset)contentRepository.Get<TranslationProjectAsset>(assetReference).CreateWritableClone();
                    // Only assets at 100 or more, or waiting on referred assets, that list some
                    // references are re-checked.
                    if ((asset.PercentageComplete >= 100 || asset.PendingReferredAssetsCompletion) &&
                        !string.IsNullOrEmpty(asset.ReferencedAssets))
                    {
                        // ReferencedAssets holds comma-separated ClayTablet asset IDs, and empty
                        // entries from doubled or trailing commas are dropped.
                        var referredAssets = asset.ReferencedAssets.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        var referredAssetsAreCompleted = AllReferredAssetsAreCompleted(contentRepository, assetToContentDictionary, referredAssets);

                        if (asset.PendingReferredAssetsCompletion && referredAssetsAreCompleted)
                        {
                            // Releasing a held asset adds back what it was short of 100; for
                            // example, one held at 99 adds 1.
                            changeStatusAccumulator += (100 - asset.PercentageComplete);
                            asset.PercentageComplete = 100;
                            asset.PendingReferredAssetsCompletion = false;
                            contentRepository.Save(asset, SaveAction.Save, AccessLevel.NoAccess);
                        }
                        else if (asset.PercentageComplete == 100 && !referredAssetsAreCompleted)
                        {
                            // Holding back a finished asset costs one point, matching its drop
                            // from 100 to 99. The pending flag lets a later run release it.
                            changeStatusAccumulator--;
                            asset.PercentageComplete = 99;
                            asset.PendingReferredAssetsCompletion = true;
                            contentRepository.Save(asset, SaveAction.Save, AccessLevel.NoAccess);
                        }
                    }
            }
            return changeStatusAccumulator;
        }
        
        /// <summary>
        /// Query the referred assets and return whether or not they have all reached 100% completion.
        /// </summary>
        private static bool AllReferredAssetsAreCompleted(IContentRepository contentRepository, Dictionary<string, int> assetToContentDictionary, string[] referredAssets)
        {
            // Returns false at the first referred asset that is not exactly at 100. An empty array
            // counts as all completed.
            foreach (var referredAsset in referredAssets)
            {
                // Each ID must belong to this project's assets. An unknown one makes the indexer
                // throw KeyNotFoundException, which ends the run in Execute's catch.
                var contentId = assetToContentDictionary[referredAsset];
                var referredAssetContent = contentRepository.Get<TranslationProjectAsset>(new ContentReference(contentId));

                if (referredAssetContent.PercentageComplete != 100)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
