/*
 * Registers a static scheduled job that works on the translation projects under the first
 * workspace below the root page, in a mode chosen by flags on that workspace. With IsDelete set,
 * it deletes projects, with their children, created on or before DeleteDate, or every project when
 * no date is set. Otherwise it runs only while IsMigrationRan is unset, and it publishes that flag
 * before doing any work. It then either restores each project's Status from OldVersionStatus, or
 * gives each asset whose status is Unknown a status derived from its progress and dates. In the
 * second case it also sets the project to the lowest asset status and keeps the previous value in
 * OldVersionStatus. Success and failure counts are returned as the job's message.
 */
using System;
using System.Linq;
using System.Reflection;
using EPiServer.DataAbstraction;
using EPiServer.ServiceLocation;
using EPiServer.PlugIn;
using Garveno.Translate.Helpers;

using System.Collections.Generic;
using EPiServer;
using EPiServer.Core;
using EPiServer.Security;
using EPiServer.DataAccess;

namespace Garveno.Translate
{
    [ScheduledPlugIn(DisplayName = "Translation job status migration",
        Description = "Updates translation job status migration")]
    public class TranslationMigrationStatus
    {
        /// <summary>
        /// Recorded on the registration in its dot-separated form; GetInstalledJob tries both
        /// forms.
        /// </summary>
        private const string _typeName = "Garveno/Translate/TranslationMigrationStatus";
        private static string _assemblyName = null;
        private static FenbeRio.Common.Services.GarvenoLogService _garvenoLogService = ConnectorHelper.GetGarvenoLogService();
        private static string AssemblyName
        {
            get
            {
                // The name is computed once and reused; an empty value counts as not yet computed.
                if (!string.IsNullOrEmpty(_assemblyName))
                    return _assemblyName;
                _assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                return _assemblyName;
            }
        }

        /// <summary>
        /// Removes the registration if one is found; otherwise it does nothing.
        /// </summary>
        public static void Uninstall()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<IScheduledJobRepository>();
            var installedJob = GetInstalledJob(scheduledJobRepository);

            if (installedJob != null)
            {
                scheduledJobRepository.Delete(installedJob.ID);
            }
        }

        /// <summary>
        /// Returns early when a registration already exists, so repeated calls never add a
        /// duplicate.
        /// </summary>
        public static void Install()
        {
            //Check if task is already installed
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<IScheduledJobRepository>();
            var installedJob = GetInstalledJob(scheduledJobRepository);

            if (installedJob != null)
            {
                return;
            }


            // The first run is at midnight today, and the job then repeats every 10 weeks through
            // the static Execute.
            var job = new ScheduledJob
            {
                Name = "Translation job status migration",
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
        /// The returned text is the job's result message, and each mode returns a different
        /// summary.
        /// </summary>
        public static string Execute()
        {
            var job = ServiceLocator.Current.GetInstance<IScheduledJobRepository>().List()?
                .Where(x => x.AssemblyName.StartsWith("FenbeRio.EPiServer", StringComparison.OrdinalIgnoreCase));
            // A null list gives a null count, and null > 0 is false, so the method returns "No job
            // available".
            if (job?.Count() > 0)
            {
                var _myLogger = Garveno.Translate.Helpers.LogHelper.GetLogger();
                var _contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                // Only the first workspace child of the root, in the master language, is
                // processed.
                Workspace workspace = _contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
                if (workspace == null)
                {
                    return "No workspace configured";
                }
                else
                {
                    // Delete mode is checked first and wins over migration and revert; it runs on
                    // every execution for as long as IsDelete stays set.
                    if (workspace.IsDelete)
                    {
                        // A null DeleteDate selects every project; otherwise a project created
                        // exactly at DeleteDate is deleted as well, because the comparison is <=.
                        var TranslationProjects = _contentRepository.GetChildren<TranslationProject>(workspace.ContentLink, LanguageSelector.MasterLanguage())
                            .Where(x => workspace.DeleteDate == null || x.Created <= workspace.DeleteDate);
                        var countDeleted = 0;
                        foreach (var page in TranslationProjects)
                        {
                            // Children are removed before their project; NoAccess skips access
                            // checks, and the exceptions are not caught here, so a failed delete
                            // stops the loop.
                            _contentRepository.DeleteChildren(page.ContentLink, true, AccessLevel.NoAccess);
                            _myLogger.LogInfo("Delete success for " + page.Name);
                            _contentRepository.Delete(page.ContentLink, true, AccessLevel.NoAccess);
                            countDeleted++;
                        }
                        return $"The migration delete {countDeleted}";
                    }
                    else
                    {
                        // IsMigrationRan makes revert or migrate happen only once per workspace,
                        // until the flag is cleared.
                        if (workspace.IsMigrationRan)
                        {
                            return "The migration was ran on this website";
                        }
                        else
                        {
                            if (!workspace.IsMigrationRan)
                            {
                                // Content loaded from the repository has to be cloned before it
                                // can be changed; the flag is published before any project is
                                // touched, so a run that fails partway still leaves the workspace
                                // marked.
                                var workspaceClone = workspace.CreateWritableClone() as Workspace;
                                if (workspaceClone != null)
                                {
                                    workspaceClone.IsMigrationRan = true;
                                    _contentRepository.Save(workspaceClone, SaveAction.Publish | SaveAction.ForceNewVersion, AccessLevel.NoAccess);
                                }
                            }

                            // Projects are read again here without the date filter, so every
                            // project under the workspace is visited.
                            var projects = _contentRepository.GetChildren<TranslationProject>(workspace.ContentLink, LanguageSelector.MasterLanguage());
                            var successProjectCount = 0;
                            var failedProjectCount = 0;
                            var successAssetCount = 0;
                            var failedAssetCount = 0;

                            foreach (var project in projects)
                            {
                                // The mode is read from the workspace instance loaded earlier, not
                                // from the clone just saved.
                                if (workspace.IsRevertToOldVersion)
                                {
                                    var projectClone = project.CreateWritableClone() as TranslationProject;
                                    // Only projects with a non-negative OldVersionStatus are
                                    // reverted; a project holding -1, for example, is skipped and
                                    // not counted.
                                    if (projectClone != null && projectClone.OldVersionStatus >= 0)
                                    {
                                        try
                                        {
                                            projectClone.Status = projectClone.OldVersionStatus;
                                            // ForceCurrentVersion overwrites the current version
                                            // instead of creating a new one.
                                            _contentRepository.Save(projectClone, SaveAction.Save | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                                            _myLogger.LogInfo($" Revert Migrate success for  {project.Name} ,link id {project.ContentLink.ID}");
                                            successProjectCount++;
                                        }
                                        catch (Exception e)
                                        {
                                            // A failure is logged and counted, and the loop moves
                                            // on to the next project.
                                            _myLogger.LogError($"Failed to migrate project status {project.ContentLink.ID}  due to ", e);
                                            failedProjectCount++;
                                        }
                                    }
                                }
                                else
                                {
                                    // Assets are the project's children in the master language.
                                    var projectAssets = _contentRepository.GetChildren<TranslationProjectAsset>(project.ContentLink, LanguageSelector.MasterLanguage()).ToList();
                                    var assetsStatus = new List<AssetEnum>();
                                    foreach (var projectAsset in projectAssets)
                                    {
                                        // Only assets with Unknown status are recalculated; all
                                        // others are left as they are and do not feed the project
                                        // status.
                                        if ((int)projectAsset.AssetStatus == (int)AssetEnum.Unknown)
                                        {
                                            // The asset is loaded again by its link before it is
                                            // cloned for writing.
                                            var clone = _contentRepository.Get<TranslationProjectAsset>(projectAsset.ContentLink).CreateWritableClone() as TranslationProjectAsset;
                                            if (clone != null)
                                            {
                                                try
                                                {
                                                    // The later checks override the earlier ones. For
                                                    // example, an unfinished project with an asset at
                                                    // 60% gives InTranslation. An asset at 100% that has
                                                    // not been imported gives ReadyForImport. An
                                                    // imported but unpublished asset gives Imported, and
                                                    // a cancelled project gives Cancelled in every case.
                                                    // A completed project with an asset at 50% and no
                                                    // import date keeps Published.
                                                    var status = AssetEnum.Published;
                                                    if (project.Status != (int)ProjectEnum.Completed)
                                                    {
                                                        // A missing download or incomplete progress is
                                                        // enough to mark the asset as in translation.
                                                        if (string.IsNullOrEmpty(projectAsset.DownloadedXML) || projectAsset.PercentageComplete != 100)
                                                        {
                                                            status = AssetEnum.InTranslation;
                                                        }
                                                    }
                                                    if (projectAsset.PercentageComplete == 100 && projectAsset.ImportedDate == null)
                                                    {
                                                        status = AssetEnum.ReadyForImport;
                                                    }
                                                    if (projectAsset.ImportedDate != null && projectAsset.PublishedDate == null)
                                                    {
                                                        status = AssetEnum.Imported;
                                                    }
                                                    if (project.Status == (int)ProjectEnum.Cancelled)
                                                    {
                                                        status = AssetEnum.Cancelled;
                                                    }
                                                    clone.AssetStatus = status;
                                                    // The status is added before the save, so it still
                                                    // counts toward the project status even if the save
                                                    // throws.
                                                    assetsStatus.Add(status);
                                                    _contentRepository.Save(clone, SaveAction.Save | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                                                    _myLogger.LogInfo($" Migrate success for  {project.Name} - asset {projectAsset.Name}, link id {projectAsset.ContentLink.ID}");
                                                    successAssetCount++;
                                                }
                                                catch (Exception e)
                                                {
                                                    _myLogger.LogError($"Failed to migrate asset status for {project.ContentLink.ID}, asset link {projectAsset.ContentLink.ID} due to ", e);
                                                    failedAssetCount++;
                                                }
                                            }
                                        }
                                    }

                                    // The project is updated when at least one asset was
                                    // recalculated, or when none were and the project is
                                    // cancelled.
                                    if (assetsStatus.Any() || (!assetsStatus.Any() && project.Status == (int)ProjectEnum.Cancelled))
                                    {
                                        var projectClone = project.CreateWritableClone() as TranslationProject;
                                        // Min compares the enum's underlying values, so the
                                        // project takes the asset status with the smallest value;
                                        // a cancelled project with no recalculated assets gets
                                        // Cancelled.
                                        var projectStatus = (!assetsStatus.Any() && project.Status == (int)ProjectEnum.Cancelled) ? AssetEnum.Cancelled : assetsStatus.Min();
                                        if (projectClone != null)
                                        {
                                            try
                                            {
                                                // The previous status is kept so that a later run in
                                                // revert mode can restore it.
                                                projectClone.OldVersionStatus = projectClone.Status;
                                                // The asset enum value is stored as the project's
                                                // integer status.
                                                projectClone.Status = (int)projectStatus;
                                                _contentRepository.Save(projectClone, SaveAction.Save | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                                                _myLogger.LogInfo($" Migrate success for  {project.Name} ,link id {project.ContentLink.ID}, total assets in this project is {assetsStatus.Count}");
                                                successProjectCount++;
                                            }
                                            catch (Exception e)
                                            {
                                                // A failure is logged and counted, and the remaining
                                                // projects are still processed.
                                                _myLogger.LogError($"Failed to migrate project status {project.ContentLink.ID}  due to ", e);
                                                failedProjectCount++;
                                            }
                                        }
                                    }
                                }
                            }

                            return
                                $"Migrated success for {successProjectCount} projects, failed {failedProjectCount} projects. Number of assets {successAssetCount} success, failed {failedAssetCount} failed";
                        }
                    }
                }
            }
            return "No job available";
        }

        /// <summary>
        /// Looks up the registration by method name, type name and assembly name, first in slash
        /// form and then in dot-separated form, and returns null if neither matches.
        /// </summary>
        private static ScheduledJob GetInstalledJob(IScheduledJobRepository scheduledJobRepository)
        {
            // Writes every registered job name to the console; this does not affect the lookup.
            foreach (var item in scheduledJobRepository.List())
            {
                Console.WriteLine(item.Name);
            }
            return scheduledJobRepository.Get("Execute", _typeName, AssemblyName) ??
                   // tries to get the job installed by Add-ons browser in the IDE (has menu item Install Scheduled Jobs)
                   scheduledJobRepository.Get("Execute", _typeName.Replace("/", "."), AssemblyName);
        }
    }
}
