/*
 * Runs as a scheduled job that moves translation projects under the first workspace below the root
 * page through their life cycle. Each Execute pass runs three stages in a fixed order: import
 * downloaded translations into target-language content, publish imported drafts, and send manually
 * queued projects out. Each stage selects projects by a flag or status, works on a writable clone,
 * and saves the project back with its updated status. Install, Uninstall and Start register,
 * remove or trigger the job through the scheduled-job repository, which finds it by type and
 * assembly name. Deserializers for downloaded asset XML are cached in a static dictionary keyed by
 * root type and shared across runs.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Castle.Core.Internal;
using ClayTablet;
using ClayTablet.ClayTablet;
using FenbeRio.EPiServer.Workspace.Models;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAnnotations;
using EPiServer.Logging;
using EPiServer.PlugIn;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using FenbeRio.Workspace.Helpers;
using Garveno.Translate.Extensions;
using Garveno.Translate.Helpers;
using Garveno.Translate.Xml;
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using com.garnonex.Event_API;
using com.garnonex.util;
using EPiServer.Data;

namespace Garveno.Translate
{
    /// <summary>
    /// Scheduled job whose static Execute method the scheduler calls. The job keeps no per-run
    /// state in fields; projects and assets carry their progress as flags, dates and statuses
    /// between runs.
    /// </summary>
    [ScheduledPlugIn(DisplayName = "Translation background jobs", Description = "Runs time consuming actions on user actions on translation projects")]
    public class TranslationBackgroundWorkJob
    {
        /// <summary>
        /// Slash-separated form of the type name; lookups also try the dotted form, and Install
        /// registers only the dotted form.
        /// </summary>
        private static string _typeName = "Garveno/Translate/TranslationBackgroundWorkJob";
        private static string _assemblyName = null;
        /// <summary>
        /// Reassigned with a fresh serializer on every WrapAssets call rather than reused.
        /// </summary>
        private static XmlSerializer _wrappedAssetSerializer;
        /// <summary>
        /// One deserializer per asset root type (Page, CommerceNode or Block), built on first use
        /// and reused by later imports.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, XmlSerializer> _assetSerializers = new ConcurrentDictionary<Type, XmlSerializer>();

        /// <summary>
        /// Lazily caches the executing assembly's name; a null or empty cache triggers a new
        /// lookup.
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
        /// Removes the job registration if one is found; it does nothing when the job was never
        /// installed.
        /// </summary>
        public static void Uninstall()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();
            var job = GetInstalledJob(scheduledJobRepository);

            if (job != null)
            {
                scheduledJobRepository.Delete(job.ID);
            }
        }

        /// <summary>
        /// Looks the job up by method "Execute" and assembly, first under the slash type name, then
        /// under the dotted one. It returns null when neither is registered, and callers treat that
        /// as "not installed".
        /// </summary>
        private static ScheduledJob GetInstalledJob(ScheduledJobRepository scheduledJobRepository)
        {
            foreach (var job in scheduledJobRepository.List())
            {
                Console.WriteLine(job.Name);
            }

            return scheduledJobRepository.Get("Execute", _typeName, AssemblyName)
                ?? scheduledJobRepository.Get("Execute", _typeName.Replace("/", "."), AssemblyName);
        }

        /// <summary>
        /// Registers the job once; if a registration already exists under either type-name form, it
        /// returns without changing it.
        /// </summary>
        public static void Install()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();

            var job = GetInstalledJob(scheduledJobRepository);

            if (job != null)
            {
                return;
            }

            job = new ScheduledJob();
            job.Name = "Translation background jobs";
            job.MethodName = "Execute";
            job.TypeName = _typeName.Replace("/", ".");
            job.AssemblyName = AssemblyName;
            job.IsStaticMethod = true;
            // The first run is due from the start of today, and later runs repeat every five weeks
            // (Weeks interval with length 5).
            job.NextExecution = DateTime.Today;
            job.IntervalType = ScheduledIntervalType.Weeks;
            job.IntervalLength = 5;
            job.IsEnabled = true;
            scheduledJobRepository.Save(job);
        }

        /// <summary>
        /// Runs one cycle over the first workspace child of the root page in the master language.
        /// It returns the same status text whether or not a workspace exists.
        /// </summary>
        public static string Execute()
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

            // Only the first Workspace child is processed, so any further workspaces under the
            // root are never visited.
            var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();

            if (workspace == null) { return "Cycle has been run"; }

            // Imports run before publishing, so an asset imported in this pass can be published in
            // the same pass if its project also has DoPublish set.
            DoImports(contentRepository, workspace);

            DoPublish(contentRepository, workspace);

            // Sending runs last and only picks projects whose status is Manual, so projects sent
            // here end as Waiting or Ready before the Sending check below.
            DoProjectSend(contentRepository, workspace);

            // Projects resubmitted from the project store (Sending) go out through the content API;
            // the API is only signed in to when one waits.
            if (contentRepository.GetChildren<TranslationProject>(workspace.ContentLink).Any(p => p.Status == TranslationProjectStatusEnum.Sending))
            {
                // Both async calls are blocked on synchronously because the scheduler calls
                // Execute as a synchronous method.
                ServiceHelper.SetApiSetting(ConnectorHelper.GetApiAccessSetting(workspace).GetAwaiter().GetResult());
                ServiceHelper.StartProjectSend().GetAwaiter().GetResult();
            }

            return "Cycle has been run";
        }

        /// <summary>
        /// Imports translated XML for every project whose DoImport flag has a value. Per-asset
        /// failures are logged and skipped, and the project is saved with the flag cleared whatever
        /// happened.
        /// </summary>
        private static void DoImports(IContentRepository contentRepository, Workspace workspace)
        {
            var allSelectedForImport = from p in contentRepository.GetChildren<TranslationProject>(workspace.ContentLink)
                                       where p.DoImport.HasValue
                                       select p;

            var log = LogHelper.GetLogger();

            // The project is counted as fully imported only when completed plus suspect imports
            // reach the asset count. For example, with 3 assets where 1 was imported earlier, 1
            // imports now and 1 has a missing source, the total is 3 == 3 and the status becomes
            // Downloaded.
            foreach (var originalProject in allSelectedForImport)
            {
                var translationProject = originalProject.CreateWritableClone() as TranslationProject;

                if (translationProject == null) { continue; }

                var numberOfCompletedAssetImports = 0;
                var numberOfSuspectImports = 0;
                if (translationProject.Assets != null)
                {
                    try
                    {
                        var sourceLanguage = new LanguageSelector(translationProject.SourceLanguage);
                        foreach (var assetContentReference in translationProject.Assets.Items.Select(x => x.ContentLink))
                        {
                            var asset = contentRepository.Get<TranslationProjectAsset>(assetContentReference);

                            // Assets still being translated or without downloaded XML are skipped
                            // without counting, which keeps the project from reaching Downloaded.
                            if (asset.PercentageComplete < 100 || asset.DownloadedXML == null) { continue; }
                            // An already imported asset counts toward completion but is not
                            // imported again.
                            if (asset.ImportedDate.HasValue)
                            {
                                numberOfCompletedAssetImports++;
                                continue;
                            }

                            var targetLanguage = new LanguageSelector(asset.EPiServerTargetLanguage);

                            try
                            {
                                ContentData sourceContent;
                                // The source-language content supplies the culture-specific values
                                // that the target branch is seeded with before the translated XML
                                // is applied.
                                if (contentRepository.TryGet(asset.ItemRef, sourceLanguage, out sourceContent))
                                {
                                    ImportContent(contentRepository, asset, sourceContent, sourceLanguage, targetLanguage, translationProject);
                                    numberOfCompletedAssetImports++;
                                }
                                else
                                {
                                    // Source content that can't be loaded in the source language
                                    // is counted as "suspect" so the project can still complete.
                                    numberOfSuspectImports++;
                                }
                            }
                            catch (Exception e)
                            {
                                // A failing asset is not counted, so the project stays short of
                                // Downloaded and needs another DoImport request.
                                log.LogError("Error importing asset (" + asset.ItemRef.ID + "):", e);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.LogError("Error importing assets", e);
                    }

                    // DoImport is cleared even after failures, so each import request is processed
                    // in only one run.
                    translationProject.DoImport = null;
                    if (numberOfCompletedAssetImports + numberOfSuspectImports == translationProject.Assets.Count)
                    {
                        translationProject.Status = (int)TranslationProjectStatus.Downloaded;
                    }
                    // Saved with NoAccess, so no access check applies; ForceNewVersion adds a new
                    // published version of the project for each run.
                    contentRepository.Save(translationProject, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, AccessLevel.NoAccess);
                }
            }
        }

        private static void SaveAfterImport(IContentRepository contentRepository, IContent content)
        {
            // ForceCurrentVersion writes into the existing version instead of creating a new draft
            // for the imported text.
            contentRepository.Save(content, EPiServer.DataAccess.SaveAction.Save | EPiServer.DataAccess.SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
        }

        /// <summary>
        /// Writes one asset's translation into its target-language branch, creating the branch when
        /// Get gives null. The asset is saved in every case: with ImportedDate and Imported status
        /// on success, or with the failure appended to its Log.
        /// </summary>
        private static void ImportContent(IContentRepository contentRepository, TranslationProjectAsset asset, ContentData sourceContent, LanguageSelector sourceLanguage, LanguageSelector targetLanguage, TranslationProject project)
        {
            // When no target branch is returned, a new language branch of the same item is created
            // to receive the translation.
            var destinationContentData = contentRepository.Get<ContentData>(asset.ItemRef, targetLanguage) ?? contentRepository.CreateLanguageBranch<ContentData>(asset.ItemRef, targetLanguage);
            var writeable = destinationContentData.CreateWritableClone() as ContentData;

            if (writeable == null)
            {
                throw new Exception("Failed to create a writable  clone of " + sourceContent.GetIdentity());
            }

            // Seeding the clone from the source first means culture-specific properties missing
            // from the XML hold source-language values instead of staying empty.
            CreateLanguageBranchAndCopy(sourceContent, destinationContentData, writeable);

            if (writeable != null)
            {
                try
                {
                    // The XML values are applied after the copy so that translated values
                    // overwrite the seeded source values.
                    DeserializeContent(asset, writeable, sourceLanguage, targetLanguage, project);
                    SaveAfterImport(contentRepository, writeable as IContent);
                    // ImportedDate and the Imported status are set only after a successful save;
                    // DoPublish uses ImportedDate to decide what can be published.
                    asset.ImportedDate = DateTime.UtcNow;
                    asset.AssetStatus = AssetEnum.Imported;
                }
                catch (Exception e)
                {
                    LogHelper.GetLogger().LogError("Failed to import translated content for content id: " + asset.ItemRef.ID, e);
                    // The exception text goes into the asset's own log, so the failure can be seen
                    // on the asset and not only in the server log.
                    asset.Log += "\nFailed to import." + e.ToString();
                }
            }

            // The asset is saved whether or not the import worked, so a failure note appended to
            // its log is kept.
            contentRepository.Save(asset, EPiServer.DataAccess.SaveAction.Save | EPiServer.DataAccess.SaveAction.ForceCurrentVersion);
        }

        ///  <summary>
        ///  Copies culture specific property values of the source content into the writable clone
        ///  </summary>
        ///  <param name="destinationContentData">A ContentData language branch of the source ContentData</param>
        private static void CreateLanguageBranchAndCopy(ContentData sourceContent, ContentData destinationContentData, ContentData writeable)
        {
            // Properties come from the destination's runtime type, but only those not declared by
            // name on ContentData itself, so base members are never copied.
            var type = destinationContentData.GetType();
            // Nested block values aren't IContent, so the cast throws for them; the empty catch
            // skips the name copy in that case.
            try
            {
                ((IContent)writeable).Name = ((IContent)sourceContent).Name;
            }
            catch (Exception) { }

            foreach (var property in type.GetProperties().Where(x => !typeof(ContentData).GetProperties().Select(y => y.Name).Contains(x.Name)))
            {
                if (property.CanWrite && property.GetCustomAttributes().Contains(new CultureSpecificAttribute()))
                {
                    writeable[property.Name] = sourceContent[property.Name];
                }
                else if (typeof(BlockData).IsAssignableFrom(property.PropertyType) || property.PropertyType.IsSubclassOf(typeof(BlockData)))
                {
                    // Block-typed properties are handled by recursing into the nested block with
                    // the matching source, destination and writable values. If either side doesn't
                    // hold a ContentData value, the property is logged and skipped.
                    ContentData sourceCustomPropertyValue = sourceContent[property.Name] as ContentData;
                    ContentData destinationCustomPropertyValue = destinationContentData[property.Name] as ContentData;

                    if (sourceCustomPropertyValue == null || destinationCustomPropertyValue == null)
                    {
                        LogHelper.GetLogger().LogInfo("Failed to get block data as property when creating copy of source language branch");
                        continue;
                    }

                    ContentData writablePropertyValue = writeable[property.Name] as ContentData;

                    CreateLanguageBranchAndCopy(sourceCustomPropertyValue, destinationCustomPropertyValue, writablePropertyValue);
                }
            }
        }

		/// <summary>
		/// Chooses the XML root type by finding which of "&lt;Page", "&lt;CommerceNode" and
		/// "&lt;Block" appears first in the downloaded XML. A missing tag is scored at the string
		/// length, so any present tag wins over it.
		/// </summary>
		private static Type GetAssetXmlType(TranslationProjectAsset asset)
		{
			var possibleSpecificAssetTypes = new Dictionary<Type, int>();
			var indexOf = asset.DownloadedXML.IndexOf("<Page");
			// Example: for XML "<?xml…?><Page Id=…><Block…", "<Page" has the lower index and Page
			// is chosen even though a nested "<Block" also appears.
			indexOf = (indexOf == -1 ? asset.DownloadedXML.Length : indexOf);
			possibleSpecificAssetTypes.Add(typeof(Page), indexOf);

			indexOf = asset.DownloadedXML.IndexOf("<CommerceNode");
			indexOf = (indexOf == -1 ? asset.DownloadedXML.Length : indexOf);
			possibleSpecificAssetTypes.Add(typeof(CommerceNode), indexOf);

			indexOf = asset.DownloadedXML.IndexOf("<Block");
			indexOf = (indexOf == -1 ? asset.DownloadedXML.Length : indexOf);
			possibleSpecificAssetTypes.Add(typeof(Block), indexOf);
			// Picks the entry with the smallest index. On equal indexes, such as when no tag
			// appears, the comparison keeps the right-hand, later entry.
			return possibleSpecificAssetTypes.Aggregate((left, right) => left.Value < right.Value ? left : right).Key;
		}

		private static void DeserializeContent(TranslationProjectAsset asset, ContentData contentData, LanguageSelector sourceLanguage, LanguageSelector targetLanguage, TranslationProject project)
		{
			// Block and Link types, and their arrays, are passed as extra types so nested blocks
			// and links in the downloaded XML can be deserialized under any of the three root
			// types. One serializer is built per root type and reused for later assets.
			var xs = _assetSerializers.GetOrAdd(GetAssetXmlType(asset), t => new XmlSerializer(t, new[] { typeof(Block), typeof(Block[]), typeof(Link), typeof(Link[]) }));
			string xml = asset.DownloadedXML;
			// A leading character with code 65279 is dropped before parsing.
			if (xml[0] == 65279)
				xml = xml.Substring(1);

			using (XmlReader xmlReader = XmlReader.Create(new StringReader(xml)))
			{
				var desAsset = (IAssetDtoType)xs.Deserialize(xmlReader);

				// The translated name replaces the content name only when it is non-empty and the
				// target is IContent.
				if ((!string.IsNullOrEmpty(desAsset.Name) && contentData is IContent))
				{
					((IContent)contentData).Name = desAsset.Name;
				}


				// The URL segment is taken from the translation only for pages in projects with
				// SEOTranslation enabled and a non-empty segment.
				if (contentData is PageData && project.SEOTranslation && desAsset is Page && !string.IsNullOrEmpty((desAsset as Page).UrlSegment))
				{
					(contentData as PageData).URLSegment = (desAsset as Page).UrlSegment;
				}

				// With no properties in the XML, only the name and the URL segment above can
				// change.
				if (desAsset.Properties.Property != null)
				{
					foreach (var propertyDtoType in desAsset.Properties.Property)
					{
						try
						{
							// Each property is set on its own, so one bad property doesn't stop
							// the rest from being written.
							contentData.SetPropertyValue(propertyDtoType.Id, propertyDtoType.Data, sourceLanguage, targetLanguage);
						}
						catch (EPiServerException e)
						{
							// Only EPiServerException is caught per property; other exceptions
							// leave this method and are handled by ImportContent's catch, which
							// leaves the asset unimported.
							LogHelper.GetLogger()
								.LogError("Error when writing received data to content: " + asset.ContentLink.ID, e);
							asset.Log += "\nFailed to update property: " + propertyDtoType.Id + " on item: " + desAsset.Id;
						}
					}
				}
			}
		}
        #region Publish 

        /// <summary>
        /// Publishes imported translations for every project whose DoPublish flag has a value. When
        /// every asset is published, the status is set to Completed.
        /// </summary>
        private static void DoPublish(IContentRepository contentRepository, Workspace workspace)
        {
            var allSelectedForImport = from p in contentRepository.GetChildren<TranslationProject>(workspace.ContentLink)
                                       where p.DoPublish.HasValue
                                       select p;

            var log = LogHelper.GetLogger();

            foreach (var originalProject in allSelectedForImport)
            {
                var translationProject = originalProject.CreateWritableClone() as TranslationProject;

                if (translationProject == null) { continue; }

                var numberOfCompletedAssetPublishes = 0;
                try
                {
                    // A project without assets is skipped before its DoPublish flag is cleared or
                    // saved, so it is selected again on every run.
                    if (translationProject.Assets == null) { continue; }
                    foreach (var assetContentReference in translationProject.Assets.Items.Select(x => x.ContentLink))
                    {
                        var asset = contentRepository.Get<TranslationProjectAsset>(assetContentReference);

                        // An asset must be fully translated and imported before it can be
                        // published.
                        if (asset.PercentageComplete < 100) { continue; }
                        if (!asset.ImportedDate.HasValue) { continue; }
                        // Assets already published count toward completion and are not published
                        // again.
                        if (asset.PublishedDate.HasValue)
                        {
                            numberOfCompletedAssetPublishes++;
                            continue;
                        }

                        try
                        {
                            PublishAsset(contentRepository, asset);
                            numberOfCompletedAssetPublishes++;
                        }
                        catch (Exception e)
                        {
                            log.LogError("Could not publish asset: " + asset.ContentLink.ID, e);
                        }
                    }
                }
                catch (Exception e)
                {
                    log.LogError("Error when publishing assets", e);
                }

                translationProject.DoPublish = null;
                // Completion compares the number of published assets with the asset count. For
                // example, 4 assets with 1 failed publish gives 3 != 4, so the status stays
                // unchanged while DoPublish is still cleared.
                if (numberOfCompletedAssetPublishes == translationProject.Assets.Count)
                {
                    translationProject.Status = (int)TranslationProjectStatus.Completed;
                }
                contentRepository.Save(translationProject, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, AccessLevel.NoAccess);
            }
        }


        /// <summary>
        /// Publishes the common draft of the asset's item in the target language, then stamps
        /// PublishedDate on the asset. It throws when no version can be loaded as a page, block or
        /// other content.
        /// </summary>
        private static void PublishAsset(IContentRepository contentRepository, TranslationProjectAsset asset)
        {
            var targetLanguage = new LanguageSelector(asset.EPiServerTargetLanguage);

            IContent translatedItem = null;
            PageData pageData;
            // The common draft is the version ImportContent wrote to with ForceCurrentVersion.
            var contentVersion = ServiceLocator.Current.GetInstance<IContentVersionRepository>().LoadCommonDraft(asset.ItemRef, targetLanguage.LanguageBranch);
            if (contentRepository.TryGet(contentVersion.ContentLink, targetLanguage, out pageData))
            {
                translatedItem = pageData.CreateWritableClone();
            }

            BlockData blockData;
            // This lookup runs even after a page was found, and a successful block lookup replaces
            // the page result.
            if (contentRepository.TryGet(contentVersion.ContentLink, targetLanguage, out blockData))
            {
                translatedItem = (IContent)blockData.CreateWritableClone();
            }

            ContentData contentData;
            // The general ContentData lookup is tried only when neither the page nor the block
            // lookup gave a result.
            if (translatedItem == null && contentRepository.TryGet(contentVersion.ContentLink, targetLanguage, out contentData))
            {
                translatedItem = (IContent)contentData.CreateWritableClone();
            }

            if (translatedItem == null)
            {
                throw new Exception("Can't find item: " + asset.ItemRef.ID + " to publish");
            }

            // The draft is published in place (ForceCurrentVersion) without access checks.
            contentRepository.Save(translatedItem, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);

            // PublishedDate is set only after the content publish succeeds; if that save throws,
            // the asset stays unpublished and is retried on a later run.
            asset.PublishedDate = DateTime.UtcNow;
            contentRepository.Save(asset, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, AccessLevel.NoAccess);
        }

        #endregion

        /// <summary>
        /// Sends every project with Manual status to the translation service. It moves each project
        /// from Manual to Sending, then to Waiting when sent or back to Ready with an error message
        /// when anything fails.
        /// </summary>
        private static void DoProjectSend(IContentRepository contentRepository, Workspace workspace)
        {
            var allSelectedToSend = from p in contentRepository.GetChildren<TranslationProject>(workspace.ContentLink)
                                    where p.Status == (int)TranslationProjectStatus.Manual
                                    select p;

            var buildHelper = new BuildHelper();
            var log = LogHelper.GetLogger();

            foreach (var originalProject in allSelectedToSend)
            {
                var translationProject = originalProject.CreateWritableClone() as TranslationProject;

                if (translationProject == null) { continue; }

                try
                {
                    // The project is saved as Sending with old errors cleared before the slow
                    // build and send, so it is no longer Manual and isn't picked again.
                    translationProject.Status = (int)TranslationProjectStatus.Sending;
                    translationProject.Error = false;
                    translationProject.ErrorMessage = string.Empty;
                    contentRepository.Save(translationProject, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, AccessLevel.NoAccess);

                    var sendProjectModel = new SendProjectModel();
                    var pageDataParser = new PageDataParser(contentRepository, buildHelper, workspace.LanguageMappingXML, log);
                    // In grouped mode the per-asset DTOs are built for wrapping into one file; the
                    // flag passed is the inverse of the grouped setting.
                    var assetDTOs = pageDataParser.GetAssetsFromProject(translationProject, !workspace.UseGroupedAssetHandling);

                    // With nothing translatable, the project goes back to Ready with an
                    // explanatory error and isn't sent.
                    if (assetDTOs.Count == 0)
                    {
                        translationProject.Status = (int)TranslationProjectStatus.Ready;
                        translationProject.Error = true;
                        translationProject.ErrorMessage = "None of the content included in project contained any properties that can be translated by the connector.\nThe project has not been sent.";
                        contentRepository.Save(translationProject, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, AccessLevel.NoAccess);
                        continue;
                    }

                    sendProjectModel.EPiServerTranslationProjectID = translationProject.ContentLink.ID.ToString();
                    sendProjectModel.SourceLanguage = LanguageMapping.Get(translationProject.SourceLanguage, workspace.LanguageMappingXML);
                    // Target languages are stored as a comma-separated list; each code is mapped
                    // through the workspace language mapping. For example, "sv,de" becomes two
                    // mapped codes.
                    sendProjectModel.TargetLanguages = translationProject.TargetLanguages.Split(',').Select(x => LanguageMapping.Get(x, workspace.LanguageMappingXML)).ToArray();
                    sendProjectModel.JobStartDate = DateTime.Now;
                    sendProjectModel.JobDueDate = translationProject.EndDate;
                    sendProjectModel.JobName = translationProject.Name;
                    sendProjectModel.ProjectName = translationProject.Name;
                    sendProjectModel.SEOTranslation = translationProject.SEOTranslation ? "Yes" : "No";

                    // Ungrouped mode sends one asset per DTO, and the task count equals the number
                    // of assets.
                    if (!workspace.UseGroupedAssetHandling)
                    {
                        sendProjectModel.Assets.AddRange(assetDTOs);
                        sendProjectModel.AssetTaskCount = sendProjectModel.Assets.Count;
                    }
                    else
                    {
                        // Grouped mode sends a single wrapped file holding every asset, and the
                        // task count is one per target language.
                        var wrappedProject = WrapAssets(sendProjectModel, assetDTOs);
                        sendProjectModel.Assets.Add(wrappedProject);
                        sendProjectModel.AssetTaskCount = sendProjectModel.TargetLanguages.Length;
                    }

                    var clayTabletService = new ClayTabletService(log);

                    clayTabletService.Connect(workspace.SourceXML, workspace.TargetXML, false);

                    // The returned project ID is stored on the project, and the status becomes
                    // Waiting only after the send succeeds.
                    var projectId = clayTabletService.SendProject(sendProjectModel);
                    translationProject.ClayTabletID = projectId;
                    translationProject.Status = (int)TranslationProjectStatus.Waiting;
                    contentRepository.Save(translationProject, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, AccessLevel.NoAccess);

                }
                catch (Exception e)
                {
                    // Any failure, including in connecting or sending, returns the project to
                    // Ready and stores the exception message for the editor.
                    log.LogError("Error sending project: " + translationProject.ContentLink.ID, e);

                    translationProject.Status = (int)TranslationProjectStatus.Ready;
                    translationProject.Error = true;
                    translationProject.ErrorMessage = e.Message;
                    contentRepository.Save(translationProject, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceNewVersion, AccessLevel.NoAccess);
                }
            }
        }

        /// <summary>
        /// Builds one XML file holding every page, commerce node and block of a project, with
        /// referenced blocks nested under the pages, nodes or blocks that include them. It returns
        /// the file as a single asset model with a newly generated asset ID.
        /// </summary>
        private static SendProjectAssetModel WrapAssets(SendProjectModel model, IEnumerable<SendProjectAssetModel> assetDTOs)
        {
            var projectXmlSource = new Xml.TranslationProject
            {
                NameElement = model.ProjectName,
                Information = new Information
                {
                    SourceLanguage = model.SourceLanguage,
                    TargetLanguages = new TargetLanguages(model.TargetLanguages),
                    SEOTranslation = model.SEOTranslation
                }
            };

            // Assets are de-duplicated by Id; a repeated Id is ignored whatever its asset type.
            var addedIds = new HashSet<int>();
            var pages = new List<Page>();
            var commerceNodes = new List<CommerceNode>();
            var blocks = new List<Block>();
            // Pool of blocks not yet nested, keyed by Id text to match IncludedBlockIds.
            // InjectBlockNodes removes each block from the pool when it nests it.
            var blocksBackup = new Dictionary<string, Block>();

            foreach (var assetDTO in assetDTOs)
            {
                if (addedIds.Add(assetDTO.Asset.Id))
                {
                    if (assetDTO.Asset is Page) { pages.Add(((Page)assetDTO.Asset)); }
                    else if (assetDTO.Asset is CommerceNode) { commerceNodes.Add(((CommerceNode)assetDTO.Asset)); }
                    else if (assetDTO.Asset is Block)
                    {
                        var blockAsset = (Block)assetDTO.Asset;
                        blocks.Add(blockAsset);
                        blocksBackup.Add(blockAsset.Id.ToString(), blockAsset);
                    }
                }
            }


            // Pages and commerce nodes claim their blocks first, so a block they reference is
            // nested under them rather than under another block.
            foreach (var page in pages)
            {
                InjectBlockNodes(page, blocksBackup);
            }

            foreach (var commerceNode in commerceNodes)
            {
                InjectBlockNodes(commerceNode, blocksBackup);
            }

            // Drops from the top-level list every block already nested under a page or commerce
            // node.
            for (int i = blocks.Count - 1; i >= 0; i--)
            {
                if (!blocksBackup.ContainsKey(blocks[i].Id.ToString()))
                {
                    blocks.Remove(blocks[i]);
                    continue;
                }
            }

            // Remaining blocks then claim blocks they reference that are still in the pool.
            foreach (var block in blocks)
            {
                InjectBlockNodes(block, blocksBackup);
            }

            // Example: if block A includes block B and both are top level, A claims B, so B leaves
            // the pool. B is then removed from the top level unless it has nested blocks of its
            // own.
            for (int i = blocks.Count - 1; i >= 0; i--)
            {
                if (!blocksBackup.ContainsKey(blocks[i].Id.ToString()) && !blocks[i].IncludedBlocks.Any())
                {
                    blocks.Remove(blocks[i]);
                    continue;
                }
            }

            projectXmlSource.PageAssets = pages.ToArray();
            projectXmlSource.CommerceNodeAssets = commerceNodes.ToArray();
            projectXmlSource.BlockAssets = blocks.ToArray();

            var writer = new Utf8StringWriter();
            // The extra types let the serializer write the nested Block and Link arrays and CDATA
            // content inside the project root.
            _wrappedAssetSerializer = new XmlSerializer(typeof(Xml.TranslationProject), new[]
                {
                    typeof(Information), 
                    typeof(TargetLanguages), 
                    typeof(Page),
                    typeof(CommerceNode),
                    typeof(Block), typeof(Block[]), 
                    typeof(Link), 
                    typeof(Link[]),
                    typeof(XmlCDataSection),
                });

            var xmlns = new XmlSerializerNamespaces();
            // An empty prefix and namespace keep xsi/xsd namespace declarations off the root
            // element.
            xmlns.Add(string.Empty, string.Empty);
            _wrappedAssetSerializer.Serialize(writer, projectXmlSource, xmlns);

            // The bytes are UTF-8 without a byte-order mark.
            byte[] fileBytes = new System.Text.UTF8Encoding(false).GetBytes(writer.ToString());

            return new SendProjectAssetModel
                {
                    EPiServerPageID = model.EPiServerTranslationProjectID,
                    Name = model.ProjectName,
                    FileBytes = fileBytes,
                    AssetID = IdGenerator.createId(),
                    TargetLanguages = model.TargetLanguages
                };
        }

        /// <summary>
        /// Replaces a node's block IDs with the matching blocks from the pool, recursing so that
        /// nested blocks gain their own children. Each block is nested at most once, because it is
        /// removed from the pool when claimed.
        /// </summary>
        private static void InjectBlockNodes(IAssetDtoType targetNode, Dictionary<string, Block> availableBlocks)
        {
            // Nodes without block references are left untouched, including their existing
            // IncludedBlocks.
            if (targetNode.IncludedBlockIds == null || targetNode.IncludedBlockIds.Length == 0 )
                return;
            var tmpIncludedBlocks = new List<Block>();
            for (int i = 0; i < targetNode.IncludedBlockIds.Length; i++)
            {
                // IDs not in the pool, because they were never sent or were already claimed, are
                // left in IncludedBlockIds.
                if (availableBlocks.ContainsKey(targetNode.IncludedBlockIds[i]))
                {
                    var block = availableBlocks[targetNode.IncludedBlockIds[i]];
                    tmpIncludedBlocks.Add(block);
                    availableBlocks.Remove(targetNode.IncludedBlockIds[i]);
                    // Blanking the ID marks it as resolved so the final filter can drop it.
                    targetNode.IncludedBlockIds[i] = string.Empty;


                    if (block.IncludedBlockIds != null && block.IncludedBlockIds.Length != 0)
                    {
                        InjectBlockNodes(block, availableBlocks);
                    }
                }
            }
            // Example: IDs ["5","9"] with only block 5 in the pool give IncludedBlocks [block 5]
            // and IncludedBlockIds ["9"].
            targetNode.IncludedBlocks = tmpIncludedBlocks.ToArray();
            targetNode.IncludedBlockIds = targetNode.IncludedBlockIds.Where(x => (!CollectionExtensions.IsNullOrEmpty(x))).ToArray();
        }

        /// <summary>
        /// Triggers a run of the installed job through the scheduler, and throws when no
        /// registration is found under either type-name form.
        /// </summary>
        public static void Start()
        {
            var scheduledJobRepository = ServiceLocator.Current.GetInstance<ScheduledJobRepository>();
            var job = GetInstalledJob(scheduledJobRepository);

            if (job == null)
            {
                throw new Exception("The job " + _typeName + " is not installed");
            }

            job.Execute(true);
        }
    }
}
