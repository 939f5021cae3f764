/*
 * Runs the translation workflow as a recurring EPiServer scheduled job: Install registers a static
 * job that calls Execute every five seconds, and Uninstall and Start find that same registration
 * by method, type and assembly name. Each Execute cycle finds the first Workspace under the root
 * page and then works in a fixed order: it imports finished translations from downloaded XML into
 * language branches, publishes the imported drafts, and sends queued projects to the external
 * translation service. Flags and status codes on TranslationProject content drive this work:
 * DoImport and DoPublish request a step, and Status moves a project through sending, importing and
 * publishing. Per-asset progress lives on TranslationProjectAsset as PercentageComplete,
 * ImportedDate and PublishedDate, so an asset that was already handled is counted but not
 * processed again.
 */
using ClayTablet;
using EPiServer;
using EPiServer.Core;
using EPiServer.Data;
using EPiServer.DataAbstraction;
using EPiServer.PlugIn;
using EPiServer.ServiceLocation;
using Garveno.Translate.Extensions;
using Garveno.Translate.Helpers;
using Garveno.Translate.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Garveno.Translate
{
    //Used plugin to enable install with scheduled jobs, can be done with package files
    [ScheduledPlugIn(DisplayName = "Translation background jobs", Description = "Runs time consuming actions on user actions on translation projects")]
    public class TranslationBackgroundWorkJob
    {
        /// <summary>
        /// Must equal the namespace-qualified name of this class, because Install stores it and
        /// GetInstalledJob looks the job up by it; if the class is renamed and this string is not,
        /// the stored job is no longer found.
        /// </summary>
        private static string _typeName = "Garveno.Translate.TranslationBackgroundWorkJob";
        private static string _assemblyName = null;
        /// <summary>
        /// Resolves the name of the assembly holding this code on first use and caches it; later
        /// reads return the cached value, since a loaded assembly's name is not empty.
        /// </summary>
        private static string AssemblyName
        {
            get
            {
                if (!string.IsNullOrEmpty(_assemblyName))
                {
                    return _assemblyName;
                }
                else
                {
                    _assemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                    return _assemblyName;
                }
            }
        }

        /// <summary>
        /// Removes the job registration if one exists; with nothing registered it does nothing, so
        /// repeated calls are harmless.
        /// </summary>
        public static void Uninstall()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();

            var scheduledJob = GetInstalledJob(scheduledJobRepository);

            if(scheduledJob != null)
                scheduledJobRepository.Delete(scheduledJob.ID);
        }

        /// <summary>
        /// Finds the registration by the Execute method name, _typeName and AssemblyName, the same
        /// three values Install writes, and returns null when none matches.
        /// </summary>
        private static ScheduledJob GetInstalledJob(ScheduledJobRepository scheduledJobRepository)
        {
            // Lists every scheduled job and writes each name to the console before the lookup; the
            // list plays no part in the result.
            var x = scheduledJobRepository.List();

            foreach(var s in x)
            {
                Console.WriteLine(s.Name);
            }

            var scheduledJob = scheduledJobRepository.Get("Execute", _typeName, AssemblyName);
            return scheduledJob;
        }

        /// <summary>
        /// Registers the job once; if GetInstalledJob already finds it, the existing registration
        /// and its schedule are left untouched.
        /// </summary>
        public static void Install()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();

            var scheduledJob = GetInstalledJob(scheduledJobRepository);

            if (scheduledJob != null)
                return;

            scheduledJob = new ScheduledJob();
            scheduledJob.Name = "Translation background jobs";
            scheduledJob.MethodName = "Execute";
            scheduledJob.TypeName = _typeName;
            scheduledJob.AssemblyName = AssemblyName;
            // Marks the method as static, so the scheduler calls Execute without creating an
            // instance of this class.
            scheduledJob.IsStaticMethod = true; 
            // Today at midnight is already past, so the first run is due as soon as the scheduler
            // next checks.
            scheduledJob.NextExecution = DateTime.Today;
            //Secondly
            scheduledJob.IntervalType = ScheduledIntervalType.Seconds;
            // With the Seconds interval type, the job repeats every 5 seconds, so each cycle runs
            // very often even when no project has work flagged.
            scheduledJob.IntervalLength = 5;
            scheduledJob.IsEnabled = true;
            //Save them in the database.
            scheduledJobRepository.Save(scheduledJob);
        }

        /// <summary>
        /// The returned string becomes the job's status message; it is the same whether or not a
        /// workspace was found.
        /// </summary>
        public static string Execute()
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            // Only the first Workspace directly under the root page, read in the master language,
            // is processed; projects under any other workspace are ignored.
            var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();

            if(workspace == null)
            {
                return "Cycle has been run";
            }

            // Imports run before publishing so that assets imported in this cycle already carry
            // ImportedDate when DoPublish reloads them from the repository.
            DoImports(contentRepository, workspace);

            DoPublish(contentRepository, workspace);

            DoProjectSend(contentRepository, workspace);

            return "Cycle has been run";
        }

        #region Import
        /// <summary>
        /// Imports every finished asset of projects flagged with DoImport; for each project the
        /// flag is cleared and the project republished whatever the outcome, so a failed asset is
        /// retried only when DoImport is set again.
        /// </summary>
        private static void DoImports(IContentRepository contentRepository, Workspace workspace)
        {
            // Projects are cloned as writable here because DoImport and Status are changed and
            // saved further down.
            var projectsToImport = contentRepository.GetChildren<TranslationProject>(workspace.ContentLink).Where(p => p.DoImport.HasValue).Select(p => (TranslationProject)p.CreateWritableClone());
            IMyLogger logger = LogHelper.GetLogger();

            foreach (var project in projectsToImport)
            {
                // These counters decide completion: an asset already or newly imported counts as
                // correct, and one whose source cannot be loaded counts as incorrect; assets below
                // 100 percent, or that threw, count as neither.
                var correctImports = 0;
                var incorrectImports = 0;

                //Does it need to import anything
                try
                {
                    var masterLanguage = new LanguageSelector(project.SourceLanguage);
                    foreach (var item in project.Assets.Items.Select(x => x.ContentLink))
                    {
                        var asset = contentRepository.Get<TranslationProjectAsset>(item);
                        // Translations below 100 percent are skipped and can be picked up by a
                        // later import request.
                        if(asset.PercentageComplete >= 100)
                        { 
                            if(asset.ImportedDate.HasValue)
                            {
                                //Already imported
                                correctImports++;
                            }
                            else
                            {
                                var targetLanguage = new LanguageSelector(asset.EPiServerTargetLanguage);

                                try
                                {
                                    //Properly translated
                                    PageData sourcePage;
                                    //Is it a page data
                                    if (contentRepository.TryGet<PageData>(asset.Item, masterLanguage, out sourcePage))
                                    {
                                        ImportPageAsset(contentRepository, asset, sourcePage, masterLanguage, targetLanguage);
                                        correctImports++;
                                        continue;
                                    }

                                    //Is it a block Data
                                    BlockData sourceBlock;
                                    if(contentRepository.TryGet<BlockData>(asset.Item, masterLanguage, out sourceBlock))
                                    {
                                        ImportBlockAsset(contentRepository, asset, sourceBlock, masterLanguage, targetLanguage);
                                        correctImports++;
                                        continue;
                                    }

                                    //Is it a content data
                                    ContentData sourceContent;
                                    if(contentRepository.TryGet(asset.Item, masterLanguage, out sourceContent))
                                    {
                                        ImportContent(contentRepository, asset, sourceContent, masterLanguage, targetLanguage);
                                        correctImports++;
                                        continue;
                                    }

                                    //Asset is probably in waste bin
                                    incorrectImports++;
                                }
                                catch (Exception ex)
                                {
                                    // Catching here keeps one failing asset from stopping the
                                    // rest; that asset's ImportedDate stays unset.
                                    logger.LogError("Error importing asset (" + asset.Item.ID + "): " + ex.ToString());
                                }
                            }
                        }   
                    }
                }
                catch (Exception e)
                {
                    // An error outside the per-asset handling, such as a failed asset load, ends
                    // this project's loop; the counts reached so far are still compared below.
                    logger.LogError("Error importing assets: " + e.ToString());
                }

                project.DoImport = null;
                // Example: 5 assets, with 3 imported, 1 whose source is missing and 1 at 80
                // percent, gives 3 + 1 = 4, not 5, so Status keeps its value; once the last one is
                // imported, 5 equals 5 and Status becomes 2.
                if(correctImports + incorrectImports == project.Assets.Count)
                {
                    project.Status = 2;
                }

                // NoAccess as the required access level means the save does not depend on the
                // rights of the account running the job.
                contentRepository.Save(project, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, EPiServer.Security.AccessLevel.NoAccess);
            }
        }

        /// <summary>
        /// Builds the target-language page version in order: load or create the branch, copy
        /// culture-specific values from the source, overlay the translated values from the XML,
        /// save as common draft, then stamp the asset as imported.
        /// </summary>
        private static void ImportPageAsset(IContentRepository contentRepository, TranslationProjectAsset asset, PageData sourcePage, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            PageData container;
            // When no branch exists yet in the target language, a new one is created for the same
            // content item.
            if (!contentRepository.TryGet<PageData>(asset.Item, targetLanguage, out container))
                container = contentRepository.CreateLanguageBranch<PageData>(asset.Item, targetLanguage);

            PageData userCopy = container.CreateWritableClone();
            // Reflects over the public properties of the concrete page type, drops any whose name
            // is also declared on PageData itself, and keeps only property types that
            // ConnectorHelper.PropertyTypeValueShouldBeCopied accepts.
            foreach (var item in container.GetType().GetProperties().Where(x=> !typeof(PageData).GetProperties().Select(y=>y.Name).Contains(x.Name)).Where(x=> ConnectorHelper.PropertyTypeValueShouldBeCopied(x.PropertyType)))
            {
                if (item.CanWrite)
                { //Properties that have Cultrue Specific attribute
                    // Contains compares with Attribute.Equals, which matches attributes whose
                    // field values equal those of a default CultureSpecificAttribute; properties
                    // without that attribute are not copied.
                    if (Attribute.GetCustomAttributes(item).Contains(new EPiServer.DataAnnotations.CultureSpecificAttribute()))
                    {
                        //Property Value for the language nodes are saved in the same properties in PageData object
                        userCopy[item.Name] = sourcePage[item.Name];
                    }
                }
            }

            if (userCopy != null)
            {
                // The values copied above act as defaults: a culture-specific property present in
                // the XML is overwritten, and one absent from it keeps the source-language value.
                DeserializePage(asset, userCopy, sourceLanguage, targetLanguage);
                SaveAfterImport(contentRepository, userCopy);
            }

            // The import time is set on a writable clone of the asset, and Save with
            // ForceCurrentVersion stores it without adding a version; DoPublish later requires
            // this ImportedDate.
            asset = (TranslationProjectAsset)asset.CreateWritableClone();
            asset.ImportedDate = DateTime.UtcNow;
            contentRepository.Save(asset, EPiServer.DataAccess.SaveAction.Save | EPiServer.DataAccess.SaveAction.ForceCurrentVersion);
        }

        /// <summary>
        /// Built once and shared by every page import; Block, Link and their arrays are listed as
        /// extra types that the Page XML may contain.
        /// </summary>
        private static readonly System.Xml.Serialization.XmlSerializer _pageXmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(Page), new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]) });

        /// <summary>
        /// Reads the translated XML stored on the asset, sets the page name from it, and writes
        /// each translated property through SetPropertyValue.
        /// </summary>
        private static void DeserializePage(TranslationProjectAsset asset, PageData pageData, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            var xmlSerializer = _pageXmlSerializer;
            var xmlString = asset.DownloadedXML;

            //Needs to remove the first character if it is a Byte Order Mark
            var firstChar = xmlString[0];
            // Reading the first character assumes DownloadedXML is not empty; an empty string
            // throws here, and DoImports logs it as a failed asset.
            if (firstChar == '\uFEFF') //Byte order mark
            {
                xmlString = xmlString.Substring(1);
            }

            using (var reader = XmlReader.Create(new System.IO.StringReader(xmlString)))
            {
                var page = (Page)xmlSerializer.Deserialize(reader);
                // The name is taken from the XML unconditionally, so the target page gets the
                // translated name even when no properties follow.
                pageData.Name = page.Name;

                // A document with no property elements leaves every property at the value copied
                // from the source.
                if (page.Properties.Property != null)
                {
                    foreach (var p in page.Properties.Property)
                    {
                        try
                        {
                            pageData.SetPropertyValue(p.Id, p.Data, sourceLanguage, targetLanguage);
                        }
                        catch (EPiServerException ex) // wrong language will throw an error here.
                        {
                            // Only EPiServerException is caught per property, so one bad value is
                            // logged and skipped; any other exception leaves this method and fails
                            // the whole asset.
                            LogHelper.GetLogger().LogError("Error when writing received data to page: " + ex.Message);
                        }
                    }
                }
            }
        }

        
        /// <summary>
        /// Follows the same flow as ImportPageAsset for blocks, except that the name is copied from
        /// the source block instead of read from the XML.
        /// </summary>
        private static void ImportBlockAsset(IContentRepository contentRepository, TranslationProjectAsset asset, BlockData sourceBlock, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            // When Get returns null, the target branch is created instead.
            var container = contentRepository.Get<BlockData>(asset.Item, targetLanguage) ?? contentRepository.CreateLanguageBranch<BlockData>(asset.Item, targetLanguage);

            BlockData userCopy = container.CreateWritableClone();
            foreach (var item in container.GetType().GetProperties().Where(x => !typeof(BlockData).GetProperties().Select(y => y.Name).Contains(x.Name)).Where(x => ConnectorHelper.PropertyTypeValueShouldBeCopied(x.PropertyType)))
            {
                if (item.CanWrite)
                { //Properties that have Cultrue Specific attribute
                    if (Attribute.GetCustomAttributes(item).Contains(new EPiServer.DataAnnotations.CultureSpecificAttribute()))
                    {
                        //Property Value for the language nodes are saved in the same properties in PageData object
                        userCopy[item.Name] = sourceBlock[item.Name];
                    }
                }
            }
            if (userCopy != null)
            {
               DeserializeBlock(asset, userCopy, sourceLanguage, targetLanguage);

               IContent saveableContent = userCopy as IContent;
               // The block is used through IContent to set its name; the Block XML carries no
               // name, so the source-language name is reused.
               saveableContent.Name = (sourceBlock as IContent).Name;
               SaveAfterImport(contentRepository, saveableContent);
            }

            // As for pages, the asset gets its ImportedDate without a new version being created.
            asset = (TranslationProjectAsset)asset.CreateWritableClone();
            asset.ImportedDate = DateTime.UtcNow;
            contentRepository.Save(asset, EPiServer.DataAccess.SaveAction.Save | EPiServer.DataAccess.SaveAction.ForceCurrentVersion);
        }

        /// <summary>
        /// Saves the imported content without publishing it, replacing the current version instead
        /// of adding one.
        /// </summary>
        private static void SaveAfterImport(IContentRepository contentRepository, IContent content)
        {
            var savedVersion = contentRepository.Save(content, EPiServer.DataAccess.SaveAction.Save | EPiServer.DataAccess.SaveAction.ForceCurrentVersion, EPiServer.Security.AccessLevel.NoAccess);

            //Needed because else there will be two language versions after publish, to have only one approved version.
            var versionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            // The version that was just saved is marked as the common draft, so that publishing
            // later leaves only one version per language.
            versionRepository.SetCommonDraft(savedVersion);
        }

        /// <summary>
        /// Mirrors DeserializePage for a Block root element, which has no name to copy.
        /// </summary>
        private static void DeserializeBlock(TranslationProjectAsset asset, BlockData blockData, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            // A new serializer for Block is built on each call instead of being shared like the
            // page serializer.
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(Block), new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]) });
            var xmlString = asset.DownloadedXML;

            //Needs to remove the first character if it is a Byte Order Mark
            var firstChar = xmlString[0];
            if(firstChar == '\uFEFF') //Byte order mark
            {
                xmlString = xmlString.Substring(1);
            }

            using (var reader = XmlReader.Create(new System.IO.StringReader(xmlString)))
            {
                var block = (Block)xmlSerializer.Deserialize(reader);
                
                if (block.Properties.Property != null)
                {
                    foreach (var p in block.Properties.Property)
                    {
                        try
                        {
                            blockData.SetPropertyValue(p.Id, p.Data, sourceLanguage, targetLanguage);
                        }
                        catch (EPiServerException ex) // wrong language will throw an error here.
                        {
                            LogHelper.GetLogger().LogError("Error when writing received data to page: " + ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Import path for content that is neither a page nor a block; its XML root is
        /// CommerceNode.
        /// </summary>
        private static void ImportContent(IContentRepository contentRepository, TranslationProjectAsset asset, ContentData sourceContent, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            var container = contentRepository.Get<ContentData>(asset.Item, targetLanguage) ?? contentRepository.CreateLanguageBranch<ContentData>(asset.Item, targetLanguage);

            ContentData userCopy = container.CreateWritableClone() as ContentData;
            // A clone that is not ContentData throws; DoImports logs it and the asset stays
            // unimported.
            if(userCopy == null)
            {
                throw new Exception("Failed to create a writable  clone of " + sourceContent.GetIdentity());
            }

            // Applies the same property filter and culture-specific copy as for pages, measured
            // against the properties declared on ContentData.
            foreach (var item in container.GetType().GetProperties().Where(x => !typeof(ContentData).GetProperties().Select(y => y.Name).Contains(x.Name)).Where(x => ConnectorHelper.PropertyTypeValueShouldBeCopied(x.PropertyType)))
            {
                if (item.CanWrite)
                { //Properties that have Cultrue Specific attribute
                    if (Attribute.GetCustomAttributes(item).Contains(new EPiServer.DataAnnotations.CultureSpecificAttribute()))
                    {
                        //Property Value for the language nodes are saved in the same properties in PageData object
                        userCopy[item.Name] = sourceContent[item.Name];
                    }
                }
            }
            
            if (userCopy != null)
            {
                // Overlays the translated values from the CommerceNode XML onto the copied
                // defaults before saving as common draft.
                DeserializeCommerceNode(asset, userCopy, sourceLanguage, targetLanguage);
                SaveAfterImport(contentRepository, userCopy as IContent);
            }

            asset = (TranslationProjectAsset)asset.CreateWritableClone();
            asset.ImportedDate = DateTime.UtcNow;
            contentRepository.Save(asset, EPiServer.DataAccess.SaveAction.Save | EPiServer.DataAccess.SaveAction.ForceCurrentVersion);
        }

        /// <summary>
        /// Unlike for pages and blocks, property ids here may address a property inside a block
        /// property of the content.
        /// </summary>
        private static void DeserializeCommerceNode(TranslationProjectAsset asset, ContentData contentData, LanguageSelector sourceLanguage, LanguageSelector targetLanguage)
        {
            var xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(CommerceNode), new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]) });
            var xmlString = asset.DownloadedXML;

            //Needs to remove the first character if it is a Byte Order Mark
            var firstChar = xmlString[0];
            if (firstChar == '\uFEFF') //Byte order mark
            {
                xmlString = xmlString.Substring(1);
            }
            
            using (var reader = XmlReader.Create(new System.IO.StringReader(xmlString)))
            {
                var commerceNode = (CommerceNode)xmlSerializer.Deserialize(reader);

                (contentData as IContent).Name = commerceNode.Name;

                if (commerceNode.Properties.Property != null)
                {
                    foreach (var p in commerceNode.Properties.Property)
                    {
                        try
                        {
                            // Ids containing a dot go to the composite setter; all others go to
                            // the plain setter.
                            if (p.Id.Contains("."))
                            {
                                //Has got the format: "property.propertyname"
                                contentData.SetCompositeBlockPropertyValue(p.Id, p.Data, sourceLanguage, targetLanguage);
                            }
                            else
                            {
                                contentData.SetPropertyValue(p.Id, p.Data, sourceLanguage, targetLanguage);
                            }
                        }
                        catch (EPiServerException ex) // wrong language will throw an error here.
                        {
                            LogHelper.GetLogger().LogError("Error when writing received data to page: " + ex.Message);
                        }
                    }
                }
            }
        }
        #endregion
        
        /// <summary>
        /// Publishes imported drafts for projects flagged with DoPublish; an asset must be at 100
        /// percent and already imported before it is published, and assets already published are
        /// only counted.
        /// </summary>
        private static void DoPublish(IContentRepository contentRepository, Workspace workspace)
        {
            var projectsToPublish = contentRepository.GetChildren<TranslationProject>(workspace.ContentLink).Where(p => p.DoPublish.HasValue);
            IMyLogger logger = LogHelper.GetLogger();

            foreach (var project in projectsToPublish)
            {
                // Only published assets count, so unlike import, any asset that is incomplete,
                // unimported or failed keeps Status from becoming 3.
                var correctPublishes = 0;

                try
                {
                    foreach (var item in project.Assets.Items.Select(x => x.ContentLink))
                    {
                        var asset = contentRepository.Get<TranslationProjectAsset>(item);
                        if (asset.PercentageComplete >= 100)
                        {
                            if (asset.ImportedDate.HasValue)
                            {
                                if (asset.PublishedDate.HasValue)
                                {
                                    //Already published
                                    correctPublishes++;
                                }
                                else
                                {
                                    try
                                    {
                                        PublishAsset(contentRepository, asset);
                                        correctPublishes++;
                                    }
                                    catch (Exception e)
                                    {
                                        // A failure on one asset is logged and the loop continues;
                                        // its PublishedDate stays unset, so a later request
                                        // retries it.
                                        logger.LogError("Could not publish asset: " + e.ToString());
                                    }
                                }
                            }
                        }
                    }

                    
                }
                catch (Exception e)
                {
                    logger.LogError("Error when publishing assets: " + e.ToString());
                }

                project.DoPublish = null;
                // Example: 4 assets, with 3 published and 1 not yet imported, gives 3, not 4, so
                // Status is unchanged.
                if (correctPublishes == project.Assets.Count)
                {
                    project.Status = 3;
                }

                contentRepository.Save(project, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, EPiServer.Security.AccessLevel.NoAccess);
            }
        }

        /// <summary>
        /// Publishes the target-language common draft that SaveAfterImport marked, then stamps the
        /// asset with PublishedDate.
        /// </summary>
        private static void PublishAsset(IContentRepository contentRepository, TranslationProjectAsset asset)
        {
            var lang = new LanguageSelector(asset.EPiServerTargetLanguage);

            IContent content = null;
            // Loads the common draft of the item in the target language branch; if there is none,
            // reading its ContentLink fails and DoPublish logs the asset as not published.
            var commonDraft = ServiceLocator.Current.GetInstance<IContentVersionRepository>().LoadCommonDraft(asset.Item, lang.LanguageBranch);
            PageData pageData;
            // The page and block checks both run; the general ContentData lookup is tried only
            // when neither produced any content.
            if (contentRepository.TryGet<PageData>(commonDraft.ContentLink, lang, out pageData))
            {
                content = pageData.CreateWritableClone();
            }
            BlockData blockData;
            if (contentRepository.TryGet<BlockData>(commonDraft.ContentLink, lang, out blockData))
            {
                content = blockData.CreateWritableClone() as IContent;
            }
            ContentData contentData;
            if (content == null && contentRepository.TryGet<ContentData>(commonDraft.ContentLink, lang, out contentData))
            {
                content = contentData.CreateWritableClone() as IContent;
            }

            if (content == null)
            {
                throw new Exception("Can't find item: " + asset.Item.ID + " to publish");
            }
            
            // ForceCurrentVersion publishes the draft version itself instead of creating another
            // one, keeping one version per language.
            contentRepository.Save(content, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceCurrentVersion, EPiServer.Security.AccessLevel.NoAccess);

            asset = (TranslationProjectAsset)asset.CreateWritableClone();
            asset.PublishedDate = DateTime.UtcNow;
            // Unlike the import stamp, this save publishes the asset and creates a new version.
            contentRepository.Save(asset, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, EPiServer.Security.AccessLevel.NoAccess);
        }

        /// <summary>
        /// Sends projects whose Status is 101 to the translation service, one at a time; each goes
        /// to 102 while sending, then to 1 with the returned id on success, or to 0 with Error set
        /// on any failure.
        /// </summary>
        private static void DoProjectSend(IContentRepository contentRepository, Workspace workspace)
        {
            // Only 101 is picked up, so a project left at 0 after an error is not resent until its
            // Status is set back.
            var projectsToSend = contentRepository.GetChildren<TranslationProject>(workspace.ContentLink).Where(p => p.Status == 101).Select(p => (TranslationProject)p.CreateWritableClone());
            var buildHelper = new BuildHelper();
            IMyLogger logger = LogHelper.GetLogger();

            foreach (var project in projectsToSend)
            {
                try 
                {
                    // Status 102 and the cleared error fields are published before the slow send;
                    // since only 101 is selected, a later cycle does not pick this project up
                    // again meanwhile.
                    project.Status = 102;
                    project.Error = false;
                    project.ErrorMessage = string.Empty; 
                    
                    //To display status update on page..
                    contentRepository.Save(project, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, EPiServer.Security.AccessLevel.NoAccess);
                    
                    var sendModel = new ClayTablet.Model.SendProjectModel();
                    // The parser uses the workspace's language mapping XML and turns the project's
                    // content into send assets.
                    PageDataParser pdp = new PageDataParser(contentRepository, buildHelper, workspace.LanguageMappingXML, logger);

                    var assets = pdp.GetAssetsFromProject(project);

                    sendModel.Assets.AddRange(assets);

                    sendModel.EPiServerTranslationProjectID = project.ContentLink.ID.ToString();
                    // EPiServer language codes are mapped to the service's codes through the same
                    // mapping; TargetLanguages is comma-separated, so "sv,de" yields two mapped
                    // targets.
                    sendModel.SourceLanguage = LanguageMapping.Get(project.SourceLanguage, workspace.LanguageMappingXML);
                    sendModel.TargetLanguages = project.TargetLanguages.Split(',').Select(x => LanguageMapping.Get(x, workspace.LanguageMappingXML)).ToArray();
                    // Both dates are sent as short date strings formatted in the server's current
                    // culture.
                    sendModel.JobStartDate = System.DateTime.Now.ToShortDateString();
                    sendModel.JobDueDate = project.EndDate.ToShortDateString();
                    sendModel.JobName = project.Name;
                    sendModel.ProjectName = project.Name;

                    var claytabletService = new ClayTablet.ClayTabletService(logger);
                    // Connects with the source and target XML stored on the workspace before
                    // sending.
                    claytabletService.Connect(workspace.SourceXML, workspace.TargetXML, false);

                    var output = claytabletService.SendProject(sendModel);
                    
                    // The id returned by SendProject is stored on the project.
                    project.ClayTabletID = output;
                    project.Status = 1;
                    contentRepository.Save(project, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, EPiServer.Security.AccessLevel.NoAccess);
                }
                catch(Exception e)
                {
                    // Any failure, including one in the first save, resets Status to 0 and records
                    // the message; the project is then published so the error can be seen.
                    logger.LogError(e.ToString());
                    project.Status = 0;
                    project.Error = true;
                    project.ErrorMessage = e.Message;
                    contentRepository.Save(project, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, EPiServer.Security.AccessLevel.NoAccess);
                }
            }
        }

        /// <summary>
        /// Method used for testing and debugging the recurring task
        /// </summary>
        public static void Start()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();

            var scheduledJob = GetInstalledJob(scheduledJobRepository);

            // Throws if Install has not been run; otherwise the stored registration is asked to
            // run now.
            if (scheduledJob == null)
                throw new Exception("The job " + _typeName + " is not installed");

            scheduledJob.Execute(true);
        }
    }
}
