/*
 * Runs as a scheduled job that drains translation messages from ClayTablet and writes their
 * results onto translation assets stored under the first workspace. A message whose AssetNativeId
 * equals a project's content ID updates that project's assets, either from a progress value or
 * from a downloaded XML bundle. Any other message addresses a single asset, looked up by AssetId
 * through AssetsFinderService. Projects that received updates are set to status 1, and then every
 * status-1 project gets its completion recomputed as the average of its assets. Install, Uninstall
 * and GetInstalledJob register and remove the static Execute method in the scheduled job
 * repository.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using Garveno.Translate.Helpers;
using Garveno.Translate.Xml;
using FenbeRio.EPiServer75.Workspace.Helpers;
using ClayTablet;
using ClayTablet.Model;
using Castle.Core.Internal;

namespace Garveno.Translate {
    [ScheduledPlugIn(DisplayName = "Translation projects updater", Description = "Updates translation projects")]
    public class TranslationProjectsJob {
        /// <summary>
        /// Kept with slashes; Install stores the dotted form, and GetInstalledJob tries both so
        /// that a job registered either way is found.
        /// </summary>
        private static string _typeName = "Garveno/Translate/TranslationProjectsJob";

        // Using field to cache AssemblyName, since it's rather expensive to calculate by reflection
        // each time in GetInstalledJob()
        private static string _assemblyName = null;
        private static string AssemblyName {
            get
            {
                if (!String.IsNullOrEmpty(_assemblyName)) return _assemblyName;
                _assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                return _assemblyName;
            }
        }

        /// <summary>
        /// Removes the registered job if GetInstalledJob finds one; otherwise does nothing.
        /// </summary>
        public static void Uninstall()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();
            var installedJob = GetInstalledJob(scheduledJobRepository);

            if (installedJob != null)
                scheduledJobRepository.Delete(installedJob.ID);
        }

        /// <summary>
        /// Does nothing if the job is already registered; otherwise registers the static Execute
        /// method as enabled, due from today and repeating every 10 weeks.
        /// </summary>
        public static void Install()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();
            var installedJob = GetInstalledJob(scheduledJobRepository);

            if (installedJob != null)
                return;

            var job = new ScheduledJob
            {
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

            scheduledJobRepository.Save(job);
        }


        /// <summary>
        /// Collects the IncludedBlocks of every item, then recurses over the collected list to
        /// append deeper levels. For a page P that includes block B1, where B1 includes nothing,
        /// the first level yields [B1], the recursion on [B1] yields [], and the result is [B1].
        /// </summary>
        private static List<IAssetDtoType> ExtractIncludedBlocks(List<IAssetDtoType> list)
        {
            List<IAssetDtoType> result = new List<IAssetDtoType>();
            foreach (IAssetDtoType item in list)
            {
                if (item.IncludedBlocks != null && item.IncludedBlocks.Any())
                {
                    result.AddRange(item.IncludedBlocks);
                    result.AddRange(ExtractIncludedBlocks(result));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the summary text shown for the job run; a missing workspace stops the run before
        /// any message is read.
        /// </summary>
        public static string Execute()
        {
            var logger = LogHelper.GetLogger();
            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();

            // The first Workspace under the root page, in its master language, supplies both the
            // language mapping XML and the parent of all translation projects.
            var languageMappingXmlTableSettings = repo.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
            var clayTabletHelper = new ClayTabletHelper(languageMappingXmlTableSettings);

            int messgagesReceivedCounter = 0;
            int downloadedCounter = 0;
            int unwrappedAssetsCount = 0;
            int errorCounter = 0;

            if (languageMappingXmlTableSettings == null)
                return "No workspace configured";
            string languageMappingXml =
                languageMappingXmlTableSettings.LanguageMappingXML;

            var message = clayTabletHelper.ReadNextMessage();

            // IDs of projects that got updates in this run; the loop below sets each of them to
            // status 1 afterwards.
            List<int> handledProjectIds = new List<int>();


            // One finder serves the whole run, so its asset cache carries over from message to
            // message.
            AssetsFinderService assetsFinder = new AssetsFinderService(repo, languageMappingXmlTableSettings.ContentLink);

            while (message != null) {
                try {

                    bool hadAnyUpdates = false;
                    messgagesReceivedCounter++;
                    // A hit means the message concerns a whole project; without one, AssetNativeId
                    // named no project and the message is handled per asset in the else branch.
                    var existingProject = assetsFinder.ProjectExists(message.AssetNativeId);

                    if (existingProject != null)
                    {
                        var xml = message.XML;

                        var assetsList = repo.GetChildren<TranslationProjectAsset>(existingProject.ContentLink)
                            .AsEnumerable();

                        string epiCode = string.Empty;

                        // Narrows the assets to the message's target language by comparing the
                        // stored TargetLanguage with the raw ClayTablet code; epiCode is used only
                        // in the debug log. An unmappable code makes GetEpiCode throw, which sends
                        // the message to the catch block.
                        if (!String.IsNullOrEmpty(message.TargetLanguageCode))
                        {
                            epiCode =
                                LanguageMapping.GetEpiCode(message.TargetLanguageCode,
                                    languageMappingXml);
                            assetsList = assetsList.Where(ta => ta.TargetLanguage == message.TargetLanguageCode).ToList();
                        }

                        // Without XML the message carries only progress, and Math.Max keeps that
                        // progress from going backwards: a stored 60 stays 60 when the message
                        // says 40. hadAnyUpdates stays false here, so the project is not queued
                        // for a status change.
                        if (xml.IsNullOrEmpty())
                        {
                            foreach (var asset in assetsList)
                            {
                                var writableAsset = asset.CreateWritableClone() as TranslationProjectAsset;
                                writableAsset.PercentageComplete = Math.Max(message.TranslationPercentage,
                                    asset.PercentageComplete);
                                repo.Save(writableAsset, SaveAction.Save, AccessLevel.NoAccess);
                            }
                        } else
                        {
                            // Drops a leading byte-order mark character, which would otherwise sit
                            // before the XML declaration and make the reader reject the document.
                            if (xml[0] == '\uFEFF')
                            {
                                xml = xml.Substring(1);
                            }
                            logger.LogDebug("Received message for : " + epiCode);
                            logger.LogDebug(xml);

                            // One serializer per concrete type, so each translated item can be
                            // written back as its own root element.
                            XmlSerializer translationSerializer =
                                new XmlSerializer(typeof(Garveno.Translate.Xml.TranslationProject));
                            XmlSerializer pageSerializer = new XmlSerializer(typeof(Page));
                            XmlSerializer commerceNodeSerializer =
                                new XmlSerializer(typeof(CommerceNode));
                            XmlSerializer blockSerializer = new XmlSerializer(typeof(Block));

                            Garveno.Translate.Xml.TranslationProject returnedAsset;
                            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
                            {
                                returnedAsset = (Garveno.Translate.Xml.TranslationProject)translationSerializer.Deserialize(reader);
                            }

                            var translations = new List<IAssetDtoType>();
                            translations.AddRange(returnedAsset.PageAssets);
                            translations.AddRange(returnedAsset.CommerceNodeAssets);
                            translations.AddRange(returnedAsset.BlockAssets);
                            // Nested blocks are flattened into the same list so that assets
                            // pointing at blocks inside pages or other blocks can also be matched
                            // by ID.
                            translations.AddRange(ExtractIncludedBlocks(translations));

                            downloadedCounter++;
                            // Binding an empty prefix to an empty namespace keeps the serializer
                            // from adding the xsi and xsd declarations to each root.
                            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                            ns.Add(String.Empty, String.Empty);

                            foreach (TranslationProjectAsset asset in assetsList)
                            {
                                // Assets whose Item ID has no counterpart in the downloaded bundle
                                // are skipped and keep their earlier state.
                                var translatedAsset = translations.FirstOrDefault(x => x.Id == asset.Item.ID);

                                if (translatedAsset == null)
                                    continue;

                                Utf8StringWriter stringWriter = new Utf8StringWriter();

                                // A DTO of none of the three types is not serialized, which leaves
                                // DownloadedXML empty for that asset.
                                if (translatedAsset is Page)
                                {
                                    pageSerializer.Serialize(stringWriter, translatedAsset, ns);
                                }
                                else if (translatedAsset is CommerceNode)
                                {
                                    commerceNodeSerializer.Serialize(stringWriter, translatedAsset, ns);
                                }
                                else if (translatedAsset is Block)
                                {
                                    blockSerializer.Serialize(stringWriter, translatedAsset, ns);
                                }

                                // Each matched asset is saved with the new XML at 100 percent,
                                // with its import and publish dates cleared.
                                var writableAsset = asset.CreateWritableClone() as TranslationProjectAsset;
                                writableAsset.DownloadedXML = stringWriter.ToString();
                                writableAsset.PercentageComplete = 100;
                                writableAsset.ImportedDate = null;
                                writableAsset.PublishedDate = null;
                                unwrappedAssetsCount++;
                                hadAnyUpdates = true;

                                repo.Save(writableAsset, SaveAction.Save, AccessLevel.NoAccess);
                            }
                            if (hadAnyUpdates)
                            {
                                // AssetNativeId matched a project's content ID in ProjectExists,
                                // so its integer value is that project's ID.
                                var assetTaskid = Convert.ToInt32(message.AssetNativeId);
                                if (!handledProjectIds.Contains(assetTaskid))
                                {
                                    handledProjectIds.Add(assetTaskid);
                                }
                            }
                        }
                    }
                    else
                    {
                        //asset/assetTask may not be in workspace if it's a reset or if workspace has been created after export.
                        string assetId = message.AssetId;

                        // Repeated lookups within this run are answered from the finder's cache.
                        TranslationProjectAsset localAsset = assetsFinder.GetByAssetId(assetId);

                        if (localAsset == null) //Asset does not exist on this server (or is cancelled), this message cannot be handled so it's ignored but marked as downloaded/deleted to avoid further error-prompting
                        {
                            logger.LogError($"Failed to load translation asset/assetTask: {message.AssetId}/{message.AssetTaskId}\nMessage is marked as downloaded and ignored.");
                            errorCounter++;
                            clayTabletHelper.DeleteMesssage(message);
                            message = clayTabletHelper.ReadNextMessage();
                            continue;
                        }

                        // Only progress and download messages change the asset. Progress again
                        // never lowers the stored percentage, while a download stores the raw
                        // message XML at 100 percent.
                        switch (message.Type)
                        {
                            case ProjectMessageModelType.WORK_IN_PROGRESS:
                                {
                                    localAsset.PercentageComplete = Math.Max(message.TranslationPercentage,
                                    localAsset.PercentageComplete);
                                    hadAnyUpdates = true;
                                    break;
                                }
                            case ProjectMessageModelType.ASSET_DOWNLOADED:
                                {
                                    localAsset.DownloadedXML = message.XML;
                                    localAsset.PercentageComplete = 100;
                                    localAsset.ImportedDate = null;
                                    localAsset.PublishedDate = null;
                                    downloadedCounter++;
                                    hadAnyUpdates = true;
                                    break;
                                }
                            // Other types change nothing and are not saved, yet the message is
                            // still deleted after the switch.
                            default:
                                {
                                    logger.LogInfo($"Not handled message type: {message.Type} messageid claytabletId/AssetId :{message.ClayTabletId}/{message.AssetId}\nMessage is marked as downloaded and ignored.");
                                    break;
                                }
                        }
                        if (hadAnyUpdates)
                        {
                            // An asset's parent is its project, so the parent ID is queued for the
                            // status change.
                            if (!handledProjectIds.Contains(localAsset.ParentLink.ID))
                            {
                                handledProjectIds.Add(localAsset.ParentLink.ID);
                            }
                            repo.Save(localAsset, SaveAction.Save, AccessLevel.NoAccess);
                        }
                    }

                    // Reached only when handling succeeded; a thrown exception skips the delete.
                    clayTabletHelper.DeleteMesssage(message);
                }
                catch (Exception ex)
                {
                    // The failure is logged and counted, and the loop moves on to the next
                    // message.
                    logger.LogError($"Failed to handle message with asset/assetTask: {message.AssetId}/{message.AssetTaskId}", ex);
                    errorCounter++;

                }

                message = clayTabletHelper.ReadNextMessage();
            }

            // Every project that got updates is moved to status 1 unless it is already there;
            // status 1 is the status UpdateProjects selects.
            foreach (var tpId in handledProjectIds)
            {
                var tp = repo.Get<TranslationProject>(new ContentReference(tpId));
                if (tp.Status != 1)
                {
                    var writableTP = tp.CreateWritableClone() as TranslationProject;
                    if (writableTP != null)
                    {
                        writableTP.Status = 1;
                        repo.Save(writableTP, SaveAction.Save, AccessLevel.NoAccess);
                    }
                }
            }

            // Recomputes completion for all status-1 projects in the workspace, not only those
            // touched in this run.
            UpdateProjects(languageMappingXmlTableSettings);

            // The error sentence is appended only when at least one message failed.
            var err = errorCounter == 0 ? string.Empty : $"There were {errorCounter} messages that could not be handled. See the Garveno log for details.";
            return $"Cycle has been run. Read {messgagesReceivedCounter} messages, {downloadedCounter} downloads (with {unwrappedAssetsCount} assets unwrapped). {err}";
        }

        /// <summary>
        /// Sets each status-1 project's PercentageCompleted to the mean of its assets'
        /// PercentageComplete, rounded by Convert.ToInt32 to the nearest integer with halves going
        /// to even: assets at 100 and 25 average 62.5 and give 62. Projects without assets are
        /// logged and left unchanged. A failure on one project is logged without stopping the
        /// others.
        /// </summary>
        private static void UpdateProjects(Workspace workspace)
        {
            var logger = LogHelper.GetLogger();
            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            var projects = repo.GetChildren<TranslationProject>(workspace.ContentLink, LanguageSelector.MasterLanguage()).Where(p => p.Status == 1);
            foreach (var project in projects)
            {
                var writableProject = project.CreateWritableClone() as TranslationProject;
                if (writableProject != null)
                {
                    try
                    {
                        var assets = repo.GetChildren<TranslationProjectAsset>(writableProject.ContentLink, LanguageSelector.MasterLanguage());
                        if (assets == null || !assets.Any())
                        {
                            logger.LogInfo($"The project {writableProject.Name} ({writableProject.ContentLink.ID}) is marked as 'Translation in Progress' but it has no assets. Ignoring.");
                            continue;
                        }
                        var percentComplete = assets.Average(a => a.PercentageComplete);
                        writableProject.PercentageCompleted = Convert.ToInt32(percentComplete);
                        repo.Save(writableProject, SaveAction.Save, AccessLevel.NoAccess);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError($"Error occured when updating percentage of project {writableProject.Name} ({writableProject.ContentLink.ID})", ex);
                    }
                }

            }
        }

        /// <summary>
        /// Writes every job name to the console, then looks the job up by method, type and assembly
        /// name, first with the slashed type name and then with the dotted one.
        /// </summary>
        private static ScheduledJob GetInstalledJob(ScheduledJobRepository scheduledJobRepository)
        {
            foreach (ScheduledJob job in scheduledJobRepository.List()) {
                Console.WriteLine(job.Name);
            }
            return scheduledJobRepository.Get("Execute", _typeName, AssemblyName) ??
                   scheduledJobRepository.Get("Execute", _typeName.Replace("/","."), AssemblyName);
        }
    }
}
