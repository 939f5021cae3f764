/*
 * Runs the scheduled background cycle for translation projects stored under the first Workspace
 * below the content root. Install and Uninstall add or remove a scheduler entry that calls the
 * static Execute every five minutes, and Start runs that entry on demand. Each cycle handles
 * projects by flag and status. Projects with DoImport set get finished translation XML written
 * into target-language versions, which are saved as common drafts. Projects with DoPublish set get
 * those drafts published, and InQueue projects are packaged and sent through ClayTabletService.
 * Failures for a single asset are logged and skipped, and each project is saved after its pass so
 * the same request is not repeated.
 */
using System;
using System.Reflection;
using ClayTablet;
using ClayTablet.Model;
using EPiServer;
using EPiServer.Core;
using EPiServer.Data;
using EPiServer.DataAbstraction;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.DataAccess;
using EPiServer.DataAnnotations;
using System.Collections.Generic;
using System.Linq;
using Garveno.Translate.Extensions;
using System.Xml;
using System.Xml.Serialization;
using Garveno.Translate.Xml;
using System.IO;
using Garveno.Translate.Helpers;
using PropertyCollection = EPiServer.Core.PropertyCollection;

namespace Garveno.Translate
{
    /// <summary>
    /// The attribute makes the job visible to the scheduler. Install also registers it in code, and
    /// every entry point is static because the registered job sets IsStaticMethod.
    /// </summary>
    [ScheduledPlugIn(DisplayName = "Translation background jobs",
                     Description = "Runs time consuming actions on user actions on translation projects")]
    public class TranslationBackgroundWorkJob
    {
        /// <summary>
        /// Must equal this class's full name, because GetInstalledJob and Install use it with
        /// "Execute" and AssemblyName to identify the scheduler entry.
        /// </summary>
        private static string _typeName = "Garveno.Translate.TranslationBackgroundWorkJob";
        /// <summary>
        /// Building an XmlSerializer is costly, so each one is built once on first use and reused
        /// by every import. The extra types cover Block and Link values nested inside the root
        /// element.
        /// </summary>
        private static readonly Lazy<XmlSerializer> _pageSerializer = new Lazy<XmlSerializer>(() => new XmlSerializer(typeof(Page), new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]) }));
        /// <summary>
        /// Same as the page serializer but rooted at Block. DeserializeBlock uses it for block
        /// assets.
        /// </summary>
        private static readonly Lazy<XmlSerializer> _blockSerializer = new Lazy<XmlSerializer>(() => new XmlSerializer(typeof(Block), new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]) }));
        private static string _assemblyName = null;
        /// <summary>
        /// Computed on first access and cached. GetExecutingAssembly returns the assembly that
        /// contains this class, so the name matches what the scheduler needs to load the type.
        /// </summary>
        private static string AssemblyName
        {
            get
            {
                if (!String.IsNullOrEmpty(_assemblyName))
                    return _assemblyName;
                _assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
                return _assemblyName;
            }
        }

        /// <summary>
        /// Deletes the scheduler entry if one matches. When nothing is registered it does nothing.
        /// </summary>
        public static void Uninstall()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();
            var installedJob = GetInstalledJob(scheduledJobRepository);
            if (installedJob != null)
                scheduledJobRepository.Delete(installedJob.ID);
        }

        /// <summary>
        /// Finds the entry whose method, type and assembly names match those written by Install,
        /// and returns null when there is none. The listing loop only writes job names to the
        /// console.
        /// </summary>
        private static ScheduledJob GetInstalledJob(ScheduledJobRepository scheduledJobRepository)
        {
            // Looks up the job, if its already added to the database
            foreach (ScheduledJob job in scheduledJobRepository.List())
            {
                Console.WriteLine(job.Name);
            }
            return scheduledJobRepository.Get("Execute", _typeName, AssemblyName);
        }

        public static void Install()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();
            // Returning early keeps repeated installs from creating duplicate entries.
            if (GetInstalledJob(scheduledJobRepository) != null)
                return;

            // Add job programmatically if it does not exist yet
            ScheduledJob job = new ScheduledJob
            {
                Name = "Translation background jobs",
                MethodName = "Execute",
                TypeName = _typeName,
                AssemblyName = AssemblyName,
                IsStaticMethod = true,
                NextExecution = DateTime.Today,
                IntervalType = ScheduledIntervalType.Minutes,
                IntervalLength = 5,
                IsEnabled = true,
            };
            // DateTime.Today is midnight of the current day, so the saved NextExecution is already
            // in the past and the first run is due immediately. After that the job repeats at a
            // five-minute interval.
            scheduledJobRepository.Save(job);
        }

        public static string Execute()
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            // Only the first Workspace child of the root, read in the master language, is
            // processed. With no workspace the cycle does nothing but still reports success.
            var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
            if (workspace == null) return "Cycle has been run";
            // The three phases run in this fixed order on every cycle. Each phase selects its own
            // projects independently.
            DoImports(contentRepository, workspace);
            DoPublish(contentRepository, workspace);
            DoProjectSend(contentRepository, workspace);
            return "Cycle has been run";
        }

        private static void DoImports(IContentRepository contentRepository, Workspace workspace)
        {
            // Clearing DoImport after the pass is what takes a project out of this query on the
            // next cycle.
            var projects = contentRepository.GetChildren<TranslationProject>(workspace.ContentLink).Where(p => p.DoImport != null);

            var logger = LogHelper.GetLogger();
            foreach (var project in projects)
            {
                // Counts assets that are imported, either earlier or in this pass. If a project
                // has 3 assets and one is at 80% complete, the count ends at 2, so the status does
                // not change but DoImport is still cleared.
                var completedProjects = 0;
                LanguageSelector sourceLanguageSelector;
                try
                {
                    sourceLanguageSelector = new LanguageSelector(project.SourceLanguage);
                    foreach (var asset in project.Assets.Items.Select(x => x.ContentLink))
                    {
                        var translationAsset = contentRepository.Get<TranslationProjectAsset>(asset);
                        // Assets whose translation is not finished are skipped and not counted,
                        // which keeps the project out of ReadyForPublish.
                        if (translationAsset.PercentageComplete < 100)
                            continue;
                        if (translationAsset.ImportedDate != null)
                        {
                            // Project has been imported earlier, dont do it again
                            completedProjects++;
                            continue;
                        }
                        var targetLanguageSelector = new LanguageSelector(translationAsset.EPiServerTargetLanguage);
                        try {
                            PageData sourcePage;
                            // The item is tried first as a page and then as a block. If it is
                            // neither, nothing is imported and the asset is not counted.
                            if (contentRepository.TryGet(translationAsset.Item, sourceLanguageSelector, out sourcePage))
                            {
                                //Page
                                ImportPageAsset(contentRepository, translationAsset, sourcePage, sourceLanguageSelector, targetLanguageSelector);
                                completedProjects++;
                            }
                            else
                            {
                                BlockData sourceBlock;
                                if (contentRepository.TryGet(translationAsset.Item, sourceLanguageSelector, out sourceBlock))
                                {
                                    ImportBlockAsset(contentRepository, translationAsset, sourceBlock, sourceLanguageSelector, targetLanguageSelector);
                                    completedProjects++;
                                }
                            }

                        }
                        catch(Exception ex)
                        {
                            // An error stops only this asset. Its ImportedDate stays null, so a
                            // later import request will try it again.
                            logger.LogError("Error importing asset (" + translationAsset.Item.ID + "): " + ex.ToString());
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Errors outside the per-asset try block, such as a bad source language, land
                    // here and end the asset loop for this project.
                    logger.LogError("Error importing assets: " + ex.ToString());
                }


                project.DoImport = null;
                // The comparison uses the total number of assets, so every asset must be imported
                // for the status to move to ReadyForPublish.
                if (completedProjects == project.Assets.Count)
                    project.Status = ProjectStatus.ReadyForPublish;
                // Save project even if incomplete to avoid it restarting over and over again
                contentRepository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
            }
        }

        /// <summary>
        /// Prepares the target-language version of a page. It starts from the existing language
        /// branch, or creates a new one, and takes a writable clone. The reflection loop copies
        /// writable properties that the page type adds beyond PageData, whose type ConnectorHelper
        /// allows and whose attributes contain an instance equal to a new CultureSpecificAttribute,
        /// from the source page. Translated values from the downloaded XML then overwrite the
        /// properties it contains, and the result is saved as a draft.
        /// </summary>
        private static void ImportPageAsset(IContentRepository contentRepository, TranslationProjectAsset asset, PageData sourcePage, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            PageData targetPage;
            if (!contentRepository.TryGet(asset.Item, targetLanguage, out targetPage))
                targetPage = contentRepository.CreateLanguageBranch<PageData>(asset.Item, targetLanguage);
            var writableTargetPage = targetPage.CreateWritableClone();
            foreach (var propertyInfo in targetPage.GetType().GetProperties().Where(x => !typeof(PageData).GetProperties().Select(y => y.Name).Contains(x.Name)).Where(x => ConnectorHelper.PropertyTypeValueShouldBeCopied(x.PropertyType)))
            {
                if(propertyInfo.CanWrite && propertyInfo.GetCustomAttributes().Contains(new CultureSpecificAttribute()))
                    writableTargetPage[propertyInfo.Name] = sourcePage[propertyInfo.Name];
            }
            if (writableTargetPage != null)
            {
                DeserializePage(asset, writableTargetPage, sourceLanguage, targetLanguage);
                SaveAfterImport(contentRepository, writableTargetPage);
            }
            // The timestamp is stored in UTC. It marks the asset as imported for DoImports and is
            // a precondition for DoPublish. The asset is saved without publishing.
            asset.ImportedDate = DateTime.UtcNow;
            contentRepository.Save(asset, SaveAction.Save | SaveAction.SkipValidation);
        }

        private static void DeserializePage(TranslationProjectAsset asset, PageData pageData, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            var xmlSerializer = _pageSerializer.Value;
            var downloadedXML = asset.DownloadedXML;
            // 65279 is the byte order mark character (U+FEFF). XmlReader would reject it as text
            // before the root element, so it is stripped. An empty string throws here, and the
            // calling import's catch block logs it.
            if (downloadedXML[0] == 65279)
                downloadedXML = downloadedXML.Substring(1);
            using (var reader = XmlReader.Create(new StringReader(downloadedXML)))
            {
                // The page name comes from the XML. Each property is then written through
                // SetPropertyValue with both languages.
                var page = (Page)xmlSerializer.Deserialize(reader);
                pageData.Name = page.Name;
                if (page.Properties.Property != null)
                {
                    foreach (var property in page.Properties.Property)
                    {
                        try {
                            pageData.SetPropertyValue(property.Id, property.Data, sourceLanguage, targetLanguage);
                        }
                        catch (EPiServerException ex) {
                            LogHelper.GetLogger().LogError("Error when writing received data to page: " + ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors ImportPageAsset for blocks, using BlockData as the base whose own properties are
        /// excluded from the copy.
        /// </summary>
        private static void ImportBlockAsset(IContentRepository contentRepository, TranslationProjectAsset asset, BlockData sourceBlock, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            BlockData targetBlock;
            if (!contentRepository.TryGet(asset.Item, targetLanguage, out targetBlock))
                targetBlock = contentRepository.CreateLanguageBranch<BlockData>(asset.Item, targetLanguage);
            var writableTargetBlock = targetBlock.CreateWritableClone();
            foreach (var propertyInfo in targetBlock.GetType().GetProperties().Where(x => !typeof(BlockData).GetProperties().Select(y => y.Name).Contains(x.Name)).Where(x => ConnectorHelper.PropertyTypeValueShouldBeCopied(x.PropertyType)))
            {
                if (propertyInfo.CanWrite && propertyInfo.GetCustomAttributes().Contains(new CultureSpecificAttribute()))
                    writableTargetBlock[propertyInfo.Name] = sourceBlock[propertyInfo.Name];
            }
            if (writableTargetBlock != null)
            {
                DeserializeBlock(asset, writableTargetBlock, sourceLanguage, targetLanguage);
                var newBlock = (IContent)writableTargetBlock;
                // DeserializeBlock does not set a name, so the target version takes the name of
                // the source block.
                newBlock.Name = ((IContent)sourceBlock).Name;
                SaveAfterImport(contentRepository, newBlock);
            }
            asset.ImportedDate = DateTime.UtcNow;
            contentRepository.Save(asset, SaveAction.Save | SaveAction.SkipValidation);
        }

        /// <summary>
        /// Workaround for an EpiServer bug, saving the same item with the same language twice when there is no common draft loses properties
        /// </summary>
        /// <param name="contentRepository"></param>
        /// <param name="content"></param>
        private static void SaveAfterImport(IContentRepository contentRepository, IContent content)
        {
            // Saves without publishing and with validation skipped. NoAccess means no access
            // rights are required, so the save does not depend on the user running the job.
            var contentLink = contentRepository.Save(content, SaveAction.Save | SaveAction.SkipValidation, AccessLevel.NoAccess);
            var versionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            // The version just saved becomes the common draft, which PublishAsset later loads.
            versionRepository.SetCommonDraft(contentLink);
        }

        /// <summary>
        /// Same parsing as DeserializePage but with the Block serializer, and without touching the
        /// content name.
        /// </summary>
        private static void DeserializeBlock(TranslationProjectAsset asset, BlockData blockData, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            var xmlSerializer = _blockSerializer.Value;
            var downloadedXML = asset.DownloadedXML;
            if (downloadedXML[0] == 65279)
                downloadedXML = downloadedXML.Substring(1);
            using (var reader = XmlReader.Create(new StringReader(downloadedXML)))
            {
                var block = (Block)xmlSerializer.Deserialize(reader);
                if (block.Properties.Property != null)
                {
                    foreach (var property in block.Properties.Property)
                    {
                        try
                        {
                            blockData.SetPropertyValue(property.Id, property.Data, sourceLanguage, targetLanguage);
                        }
                        catch (EPiServerException ex)
                        {
                            LogHelper.GetLogger().LogError("Error when writing received data to page: " + ex.Message);
                        }
                    }
                }
            }
        }

        private static void DoPublish(IContentRepository contentRepository, Workspace workspace)
        {
            // DoPublish is cleared after each pass, so a project is published at most once per
            // request.
            var projects = contentRepository.GetChildren<TranslationProject>(workspace.ContentLink).Where(p => p.DoPublish != null);

            var logger = LogHelper.GetLogger();
            foreach (var project in projects)
            {
                var completedProjects = 0;
                try
                {
                    
                    foreach (var asset in project.Assets.Items.Select(x => x.ContentLink))
                    {
                        var translationAsset = contentRepository.Get<TranslationProjectAsset>(asset);
                        // Only assets that are fully translated and already imported are eligible.
                        // Assets published earlier count toward completion without being published
                        // again.
                        if (translationAsset.PercentageComplete < 100 || translationAsset.ImportedDate == null)
                            continue;
                        if (translationAsset.PublishedDate != null)
                            completedProjects++;
                        else {
                            try {
                                PublishAsset(contentRepository, translationAsset);
                                completedProjects++;
                            }
                            catch (Exception ex) {
                                logger.LogError("Could not publish asset: " + ex.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError("Error when publishing assets: " + ex.ToString());
                   
                }
                project.DoPublish = null;
                // Regardless if there are errors or project is not finished we dont want to attempt
                // to publish the assets more than once.
                if (completedProjects == project.Assets.Count)
                    project.Status = ProjectStatus.Completed;
                contentRepository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
            }
        }


        /// <summary>
        /// Publishes the common draft that SaveAfterImport set for the asset's item in the target
        /// language branch. It tries the draft as a page and then as a block, publishes whichever
        /// loads, and then records PublishedDate on the asset.
        /// </summary>
        private static void PublishAsset(IContentRepository contentRepository, TranslationProjectAsset asset)
        {
            var selectedLanguage = new LanguageSelector(asset.EPiServerTargetLanguage);
            IContent contentData = null;

            // If no common draft exists, draft is null and the next line throws. DoPublish catches
            // that like any other publish failure.
            var draft = ServiceLocator.Current.GetInstance<IContentVersionRepository>().LoadCommonDraft(asset.Item, selectedLanguage.LanguageBranch);

            PageData page;
            if (contentRepository.TryGet<PageData>(draft.ContentLink, selectedLanguage, out page))
            {
                contentData = page.CreateWritableClone();
            }
            BlockData block;
            if (contentRepository.TryGet<BlockData>(draft.ContentLink, selectedLanguage, out block))
            {
                contentData = (IContent)block.CreateWritableClone();
            }
            if (contentData != null)
            {
                contentRepository.Save(contentData, SaveAction.Publish | SaveAction.SkipValidation, AccessLevel.NoAccess);
                asset.PublishedDate = DateTime.UtcNow;
                contentRepository.Save(asset, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                return;
            }
            // Reached when the draft loads neither as a page nor as a block. The exception makes
            // DoPublish log the failure and leave the asset uncounted.
            throw new Exception("Can't find item: " + asset.Item.ID + " to publish");

        }


        private static void DoProjectSend(IContentRepository contentRepository, Workspace workspace)
        {
            // Only projects in the InQueue status are sent; the status moves to
            // CommunicatingWithGarvenoConnect before sending so another run does not pick the
            // same project up again.
            var projects = contentRepository.GetChildren<TranslationProject>(workspace.ContentLink).Where(p => p.Status == ProjectStatus.InQueue);

            var buildHelper = new BuildHelper();
            var logger = LogHelper.GetLogger();
            foreach (var project in projects)
            {
                try
                {
                    // This status is saved before any remote work begins, so a failure part-way
                    // never leaves the project in InQueue.
                    project.Status = ProjectStatus.CommunicatingWithGarvenoConnect;
                    contentRepository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);

                    var clayTabletProject = new SendProjectModel();
                    var pageDataParser = new PageDataParser(contentRepository, buildHelper, workspace.LanguageMappingXML, logger);
                    // PageDataParser builds the outgoing assets from the project's items, using
                    // the workspace language mapping.
                    var assets = pageDataParser.GetAssetsFromProject(project);
                    clayTabletProject.Assets.AddRange(assets);
                    clayTabletProject.EPiServerTranslationProjectID = project.ContentLink.ID.ToString();
                    clayTabletProject.SourceLanguage = LanguageMapping.Get(project.SourceLanguage, workspace.LanguageMappingXML);
                    // TargetLanguages is a comma-separated list, and each entry is mapped
                    // separately. For example, "sv,de" becomes an array of two mapped codes.
                    clayTabletProject.TargetLanguages = project.TargetLanguages.Split(',').Select(x =>LanguageMapping.Get(x, workspace.LanguageMappingXML)).ToArray();
                    // Both dates are formatted as short date strings in the server's current
                    // culture.
                    clayTabletProject.JobStartDate = DateTime.Now.ToShortDateString();
                    clayTabletProject.JobDueDate = project.EndDate.ToShortDateString();
                    clayTabletProject.JobName = project.Name;
                    clayTabletProject.ProjectName = project.Name;

                    var claytablet = new ClayTabletService(logger);
                    // Connects using the workspace's source and target XML settings before
                    // sending.
                    claytablet.Connect(workspace.SourceXML, workspace.TargetXML, false);
                    var clayTabletReference = claytablet.SendProject(clayTabletProject);
                    // The reference returned by SendProject is stored on the project, and the
                    // project then moves to WaitingForTranslation.
                    project.ClayTabletID = clayTabletReference;
                    project.Status = ProjectStatus.WaitingForTranslation;
                    contentRepository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex.ToString());
                    // Any failure in preparing or sending sets the project to Error with its
                    // message. Because it is no longer InQueue, later cycles do not resend it.
                    project.Status = ProjectStatus.Error;
                    project.Error = true;
                    project.ErrorMessage = ex.Message;
                    contentRepository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                }
            }
        }

        /// <summary>
        /// Runs the registered job on demand. It throws when Install has not created the entry.
        /// </summary>
        public static void Start()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();
            var installedJob = GetInstalledJob(scheduledJobRepository);
            if (installedJob == null)
                throw new Exception("The job " + _typeName + " is not installed");
            installedJob.Execute(true);
        }
    }
}
