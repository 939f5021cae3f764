/*
 * Runs the translation workflow against the first Workspace found under the site root. It sends a
 * project's content to the external translation service as a job, imports the returned XML into
 * target language versions, publishes them, approves and completes finished jobs, and refreshes
 * project statistics. Public Start methods locate that workspace and hand off to Do loops, which
 * pick projects by queued import or publish languages or by Sending status; import and publish run
 * inside Polly retry policies. Projects and assets are edited as writable clones and saved back,
 * and failures are mostly written into their Log text. Service calls share the static _apiSetting
 * and _instanceContentApiService.
 */
using Castle.Core.Internal;
using ClayTablet;
using EPiServer;
using EPiServer.Core;
using EPiServer.Data;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Framework.Blobs;
using EPiServer.Logging;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using FenbeRio.Common;
using FenbeRio.Common.Models;
using FenbeRio.Common.Services;
using SyneRex.ContentApi.Models;
using SyneRex.ContentApi.Services;
using FenbeRio.EPiServer.Constants;
using FenbeRio.EPiServer.Workspace.Models;
using FenbeRio.EPiServer.Workspace.RestStores.Models;
using FenbeRio.Workspace.Helpers;
using Garveno.Translate.Extensions;
using Garveno.Translate.Helpers;
using Garveno.Translate.Xml;
using Polly;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Type = System.Type;

namespace Garveno.Translate.Helpers
{
    public static class ServiceHelper
    {
        private static string _typeName = "Garveno/Translate/TranslationBackgroundWorkJob";
        private static string _assemblyName = null;
        /// <summary>
        /// Rebuilt on every WrapAssets call and used only there, to serialize the combined project
        /// XML.
        /// </summary>
        private static XmlSerializer _wrappedAssetSerializer;
        private static readonly ConcurrentDictionary<Type, XmlSerializer> _assetSerializers = new ConcurrentDictionary<Type, XmlSerializer>();
        private static readonly ISourceXmlParser sourceXmlParser;
        /// <summary>
        /// Timestamp format for the UTC prefixes written into asset and project Log fields, both on
        /// success and on failure.
        /// </summary>
        private const string FormatDate = "dd/MM/yyyy HH:mm";
        /// <summary>
        /// Shared by all calls. SetApiSetting, DoPublishItem and ApproveCompletedJob assign it. The
        /// sending path, AllowSendToTranslation, the request helpers, archiving and status queries
        /// read it, so it must be set before any of those run.
        /// </summary>
        private static ApiSetting _apiSetting;
        /// <summary>
        /// Most API methods replace this with a fresh ContentApiService. AllowSendToTranslation,
        /// RequestAdd and RequestAddFile do not create one; they use whichever instance was stored
        /// last.
        /// </summary>
        private static IContentApiService _instanceContentApiService;
        private static GarvenoLogService _garvenoLogService = ConnectorHelper.GetGarvenoLogService();
        /// <summary>
        /// Sent as the job's ServiceType when SendJobToContentApi creates a translation job.
        /// </summary>
        private const string ContentApiServiceType = "Translate File";
        /// <summary>
        /// Used as the Filetype of each content XML file uploaded by UploadAssetSourceFile; the
        /// file name gets its .xml suffix separately.
        /// </summary>
        private const string TranslationFileExtension = "xml";

        /// <summary>
        /// Entry point for a full import pass. It takes the first Workspace child of the root page
        /// in the master language and returns silently when there is none. DoImports then handles
        /// each project that has queued import languages.
        /// </summary>
        public static void StartImport()
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
            if (workspace == null)
            {
                return;
            }

            DoImports(contentRepository, workspace);
        }

        /// <summary>
        /// Imports a single project through the same retry wrapper as the bulk pass. Without a
        /// workspace it returns without doing anything, so the caller gets no signal of that case.
        /// </summary>
        public static void StartImportItem(TranslationProject project)
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
            if (workspace == null)
            {
                return;
            }

            DoImportItemWithPolly(contentRepository, workspace, project);
        }

        /// <summary>
        /// Publishes each project with queued publish languages, awaiting one project's retrying
        /// publish before starting the next.
        /// </summary>
        public static async Task StartPublish()
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
            if (workspace == null)
            {
                return;
            }

            await DoPublish(contentRepository, workspace);
        }


        /// <summary>
        /// Single-project counterpart of StartPublish: the same workspace lookup, then the retrying
        /// publish for just this project.
        /// </summary>
        public static async Task StartPublishItem(TranslationProject project)
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
            if (workspace == null)
            {
                return;
            }

            await DoPublishItemWithPolly(contentRepository, workspace, project);
        }

        /// <summary>
        /// Sends each project whose Status is Sending. The trailing Task.Yield only forces an
        /// asynchronous completion and adds no work.
        /// </summary>
        public static async Task StartProjectSend()
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
            if (workspace == null)
            {
                return;
            }

            await DoProjectSend(contentRepository, workspace).ConfigureAwait(false);
            await Task.Yield();
        }
        /// <summary>
        /// Sends one project and copies a non-empty error from DoProjectSendItem into resultmodel.
        /// DoProjectSendItem returns text only when the clone fails or no translatable content was
        /// found, so failures handled in its catch block leave resultmodel unchanged.
        /// </summary>
        public static async Task StartProjectSendItem(TranslationProject project, ResultModel resultmodel)
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
            if (workspace == null)
            {
                return;
            }
            var error = await DoProjectSendItem(contentRepository, workspace, project);
            if (!string.IsNullOrEmpty(error))
            {
                resultmodel.Error = true;
                resultmodel.ErrorMessage = error;
            }
            await Task.Yield();
        }

        private static void DoImports(IContentRepository contentRepository, Workspace workspace)
        {
            // Projects are filtered by GetImportLanguages against the workspace language mapping,
            // so projects with nothing queued are never cloned or saved. They are handled one at a
            // time, and the retry wrapper logs a failed project without stopping the rest.
            foreach (var p in contentRepository.GetChildren<TranslationProject>(workspace.ContentLink).Where(p => p.GetImportLanguages(workspace.LanguageMappingXML).Count > 0))
            {
                DoImportItemWithPolly(contentRepository, workspace, p);
            }
        }
        /// <summary>
        /// Wraps DoImportItem in a Polly policy that retries any exception twice, waiting 0.1 ×
        /// 2^attempt seconds: 200 ms before the second run and 400 ms before the third. The lambda
        /// reads the captured retries counter on each run, so DoImportItem receives 0, 1 and then 2
        /// for its log text. DoImportItem catches per-asset and loop errors itself. Retries are
        /// therefore triggered by exceptions from cloning, the final project save or statistics. An
        /// exception after the third run is logged and swallowed.
        /// </summary>
        private static void DoImportItemWithPolly(IContentRepository contentRepository, Workspace workspace, TranslationProject projectItem)
        {
            var retries = 0;
            IMyLogger logger = LogHelper.GetLogger();
            var policy = Polly.Policy
                      .Handle<Exception>()
                      .WaitAndRetry(2, attempt =>
                      {
                          return TimeSpan.FromSeconds(.1 * Math.Pow(2, attempt));
                      }, (exception, calculatedWaitDuration) =>
                      {
                          // The wait is logged in milliseconds, 200 and then 400. retries is
                          // bumped before the next run starts.
                          logger.LogInfo(string.Format("DoImportItemWithPolly automatically retry in {0}", calculatedWaitDuration.TotalMilliseconds));
                          retries++;
                      });
            try
            {
                policy.Execute(() =>
                {
                    DoImportItem(contentRepository, workspace, projectItem, retries);
                });
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message + ex.StackTrace, ex);
            }
        }
        /// <summary>
        /// Imports each finished asset of one project for the queued languages, then updates the
        /// project's queue flags, status and statistics. Assets are reloaded by link and cloned, so
        /// their ImportedDate and status can be changed and saved. The same clones are inspected
        /// afterwards to decide whether the whole project succeeded.
        /// </summary>
        private static void DoImportItem(IContentRepository contentRepository, Workspace workspace, TranslationProject projectItem, int retry = 0)
        {
            var logger = LogHelper.GetLogger();
            var project = projectItem.CreateWritableClone() as TranslationProject;
            // A failed clone cast, or a null Assets property below, returns without saving.
            // DoImport and DoImportLanguage then stay queued, so the next pass sees the project
            // again.
            if (project == null)
            {
                return;
            }

            // Snapshot of the languages queued when the import starts; it is compared later with
            // the languages queued at the end.
            var importLanguages = project.GetImportLanguages(workspace.LanguageMappingXML);
            var assets = new List<TranslationProjectAsset>();
            if (project.Assets == null)
            {
                return;
            }
            try
            {
                var sourceLanguage = new LanguageSelector(project.SourceLanguage);
                // Child assets with a null or zero-ID link are skipped. Only links are collected
                // here; each asset is loaded fresh inside the loop.
                var assetArray = contentRepository.GetChildren<TranslationProjectAsset>(project.ContentLink, LanguageSelector.MasterLanguage()).Where(x => x.ContentLink != null && x.ContentLink.ID != 0).Select(x => x.ContentLink).ToList();
                int countImportAssets = 0;
                foreach (var assetLink in assetArray)
                {
                    var asset = contentRepository.Get<TranslationProjectAsset>(assetLink).CreateWritableClone() as TranslationProjectAsset;
                    assets.Add(asset);
                    // An asset qualifies only when its TargetLanguage is queued, it reports at
                    // least 100 percent, translated XML has been downloaded and it has no
                    // ImportedDate yet. Assets already imported are therefore skipped on repeated
                    // passes.
                    if (importLanguages.Contains(asset.TargetLanguage) && asset.PercentageComplete >= 100 && asset.DownloadedXML != null)
                    {
                        if (!asset.ImportedDate.HasValue)
                        {
                            var targetLanguage = new LanguageSelector(asset.EPiServerTargetLanguage);
                            try
                            {
                                // The source item must exist in the project's source language. If
                                // TryGet fails, the asset is skipped silently and stays
                                // unimported. The copied data comes from the version returned by
                                // GetContentDataLastVersion for the source language.
                                if (contentRepository.TryGet(asset.ItemRef, sourceLanguage, out IContent existingSourceLanguageVariant))
                                {
                                    var sourceContent = (existingSourceLanguageVariant as IContent).GetContentDataLastVersion<ContentData>(project.SourceLanguage);
                                    countImportAssets++;
                                    logger.LogInfo(countImportAssets.ToString());
                                    ImportContent(contentRepository, asset, sourceContent, sourceLanguage, targetLanguage, project);
                                }
                            }
                            catch (Exception e)
                            {
                                logger.LogError("Error importing asset (" + asset.ItemRef.ID + "):", e);
                                asset.ImportedDate = null;
                                asset.Log = string.Format("{0}: Error importing asset {1}: {2} \n{3}\n{4}\nRetry time:{5}", DateTime.UtcNow.ToString(FormatDate), asset.ItemRef.ID, e, Common.SeparateChars, asset.Log, retry);
                                contentRepository.Save(asset, SaveAction.Default | SaveAction.SkipValidation, AccessLevel.NoAccess);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches errors outside a single asset, such as a failed asset load, so the
                // project bookkeeping below still runs.
                logger.LogError(string.Format("{0}:Retry time:{1}. Error importing assets", DateTime.UtcNow.ToString(FormatDate), retry), ex);
            }
            // The queued import languages are read again and passed, with the starting snapshot,
            // to ProjectHelper.LanguageNotRun. Any languages it returns stay queued in
            // DoImportLanguage as a comma-separated list; otherwise both import flags are cleared.
            var notRunImportLanguages = ProjectHelper.LanguageNotRun(project.GetImportLanguages(workspace.LanguageMappingXML), importLanguages).ToList();
            if (notRunImportLanguages.Any())
                project.DoImportLanguage = string.Join(",", notRunImportLanguages);
            else
            {
                project.DoImport = null;
                project.DoImportLanguage = string.Empty;
            }
            // All is true for an empty list, so a project with no loaded assets is also marked
            // ExecuteSuccessful. The check sees the ImportedDate and status set inside
            // ImportContent because the same clone objects were passed there.
            if (assets.All(c => c.AssetStatus == AssetEnum.Imported || c.ImportedDate.HasValue))
            {
                project.Status = TranslationProjectStatusEnum.ExecuteSuccessful;
            }
            // Saved as the current published version, so readers of the project see the updated
            // queue at once. The statistics run that follows saves its own clone of this project.
            contentRepository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
            GetStatisticsProject(project, contentRepository, workspace);
        }
        /// <summary>
        /// Saves the imported target version as a draft with validation skipped, so translated
        /// values that would fail property validation are still stored.
        /// </summary>
        private static void SaveAfterImport(IContentRepository contentRepository, IContent content)
        {
            LogHelper.GetLogger().LogInfo("Start save asset (" + content.Name + ")");
            contentRepository.Save(content, SaveAction.Default | SaveAction.SkipValidation, AccessLevel.NoAccess);
        }

        /// <summary>
        /// Writes one translated asset into its target language version. It loads or creates the
        /// language branch, copies culture-specific values from the source and overlays the
        /// translated XML. It then saves a draft, promotes it to common draft and marks the asset
        /// Imported. Errors inside the try are recorded on the asset and not rethrown; only errors
        /// before it reach DoImportItem.
        /// </summary>
        private static void ImportContent(IContentRepository contentRepository, TranslationProjectAsset asset, ContentData sourceContent, LanguageSelector sourceLanguage, LanguageSelector targetLanguage, TranslationProject project, bool retry = false)
        {
            // When Get returns null for the target language, a new language branch is created for
            // the item, so the first import of a language creates that version.
            var destinationContentData = (contentRepository.Get<ContentData>(asset.ItemRef, targetLanguage)) ??
                                            contentRepository.CreateLanguageBranch<ContentData>(asset.ItemRef, targetLanguage);
            var writeable = destinationContentData.CreateWritableClone() as ContentData;
            if (writeable == null)
            {
                throw new Exception("Failed to create a writable  clone of " + sourceContent.GetIdentity());
            }

            TranslationProjectAsset translationProjectAsset = null;
            string importOption = project.ImportOption;
            // ImportOption "1" switches on merging of content areas in
            // CreateLanguageBranchAndCopy. Any other value, including null, overwrites
            // culture-specific properties with the source values.
            bool flag = importOption != null && importOption == 1.ToString();
            try
            {
                // Copying must come before deserializing. The source values fill the target first
                // and the translated properties then overwrite them, so untranslated
                // culture-specific properties keep the source values.
                CreateLanguageBranchAndCopy(flag, sourceContent, destinationContentData, writeable);
                DeserializeContent(asset, writeable, sourceLanguage, targetLanguage, project);
                SaveAfterImport(contentRepository, (writeable as IContent));
                // Runs after the save, so the newest target version exists. This points the common
                // draft at that version if it is checked out, which is the draft PublishAsset
                // later loads.
                SavePrimaryDraft((writeable as IContent), targetLanguage);

                // Recorded in UTC. DoPublishItem only publishes assets that have an ImportedDate,
                // and the import loop skips assets that already have one.
                asset.ImportedDate = new DateTime?(DateTime.UtcNow);
                asset.AssetStatus = AssetEnum.Imported;
                translationProjectAsset = asset;
                translationProjectAsset.Log = DateTime.UtcNow.ToString(FormatDate) + ": " + Common.ImportedSuccess + "\n" + Common.SeparateChars + "\n" + asset.Log;
                contentRepository.Save(asset, SaveAction.Default | SaveAction.SkipValidation);
            }
            catch (System.Data.SqlClient.SqlException ex) when (ex.Number == 1205 /*deadlock*/)
            {
                // On a deadlock, the asset is saved with a log entry and the whole import runs
                // once more with retry set to true. A second deadlock is only logged, leaving
                // ImportedDate null so a later pass can try again.
                asset.ImportedDate = null;
                translationProjectAsset = asset;
                translationProjectAsset.Log = string.Format("{0}: Error import asset {1}: {2} but the connector retried to import it \n{3}\n{4}",
                       DateTime.UtcNow.ToString(FormatDate), asset.ContentLink.ID, ex, Common.SeparateChars, asset.Log);
                contentRepository.Save(asset, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                if (!retry)
                {
                    ImportContent(contentRepository, asset, sourceContent, sourceLanguage, targetLanguage, project, true);
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged, recorded newest-first in the asset Log and saved.
                // It is not rethrown, so DoImportItem's per-asset catch does not see it.
                LogHelper.GetLogger().LogError("Failed to import translated content for content id: " + asset.ItemRef.ID, ex);
                asset.ImportedDate = null;
                translationProjectAsset = asset;
                translationProjectAsset.Log = string.Format("\n{0}: Failed to import translated content for content id {1}: {2} \n{3}\n{4}",
                                           DateTime.UtcNow.ToString(FormatDate), asset.ItemRef.ID, ex, Common.SeparateChars, asset.Log);
                contentRepository.Save(asset, SaveAction.Default | SaveAction.SkipValidation, AccessLevel.NoAccess);
            }
        }

        private static void SavePrimaryDraft(IContent content, LanguageSelector targetLanguage)
        {
            // Finds the most recently saved version of the content in the target language. If that
            // version is still CheckedOut, it becomes the common draft; a version in any other
            // status is left alone.
            var contentVersionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            var versions = contentVersionRepository.List(content.ContentLink).Where(c => c.LanguageBranch == targetLanguage.LanguageBranch);
            if (versions != null)
            {
                // First relies on at least one version in the target language, which the save just
                // before this call provides.
                var firstOrDefault = versions.OrderByDescending(c => c.Saved).First();
                var versionReference = firstOrDefault.ContentLink;
                if (firstOrDefault.Status == VersionStatus.CheckedOut)
                {
                    contentVersionRepository.SetCommonDraft(versionReference);
                }
            }
        }

        private static void CreateLanguageBranchAndCopy(bool isMerge, ContentData sourceContent, ContentData destinationContentData, ContentData writeable)
        {
            // Copies culture-specific property values from the source language content into the
            // writable target clone, recursing into local block properties. Properties are found
            // by reflecting over the target's CLR type, skipping those declared on ContentData
            // itself. With isMerge set, ContentArea values are merged by content ID instead of
            // overwritten.
            var type = destinationContentData.GetType();
            try
            {
                //Try to set the name
                IContent asIContent = writeable as IContent;
                // A failure to set the name is logged and the copy continues, so an item can keep
                // its old name while its properties are still copied.
                if (asIContent != null)
                {
                    asIContent.Name = (sourceContent as IContent).Name;
                }
            }
            catch (Exception ex)
            {
                LogHelper.GetLogger().LogError("Failed to set name when creating copy of content.\n" + ex);
            }

            // Only real PropertyData entries of the source are matched by name below; a CLR
            // property with no such entry is never copied.
            var sourceProperties = sourceContent.Property.Where(x => x.IsPropertyData).ToList();

            foreach (var property in type.GetProperties().Where(x => typeof(ContentData).GetProperties().Select(y => y.Name).Contains(x.Name) == false))
            {
                var attributes = Attribute.GetCustomAttributes(property);
                bool? culturalSpecific = null;
                var sourceProperty = sourceProperties.FirstOrDefault(c => c.Name == property.Name);

                // Local block properties are copied field by field. The method recurses with the
                // source block, the target block and the writable block at that property, so the
                // block instance on the target is kept rather than replaced.
                if (typeof(BlockData).IsAssignableFrom(property.PropertyType) ||
                    property.PropertyType.IsSubclassOf(typeof(BlockData)))
                {
                    var sourceBlock = sourceContent[property.Name] as ContentData;
                    var destinationBlock = destinationContentData[property.Name] as ContentData;
                    // If either side has no block value, the property is skipped with an info log
                    // rather than failing the import.
                    if (sourceBlock == null || destinationBlock == null)
                    {
                        LogHelper.GetLogger().LogInfo("Failed to get block data as property when creating copy of source language branch");
                        continue;
                    }
                    if (sourceProperty != null)
                    {
                        var writeableBlock = writeable[property.Name] as ContentData;
                        CreateLanguageBranchAndCopy(isMerge, sourceBlock, destinationBlock, writeableBlock);
                    }
                    else
                        continue;
                }
                else
                {
                    // Cultural specificity comes from the source property's IsLanguageSpecific
                    // when that property exists, otherwise from a CultureSpecific attribute on the
                    // CLR property.
                    if (sourceProperty != null)
                        culturalSpecific = sourceProperty.IsLanguageSpecific;
                    if (culturalSpecific == null && attributes.Contains(new EPiServer.DataAnnotations.CultureSpecificAttribute()))
                        culturalSpecific = true;
                    // Copying needs a settable property that is culture-specific, carries
                    // CultureSpecific and lacks Ignore. Contains relies on Attribute.Equals, which
                    // compares field values, so it matches any attribute equal to a
                    // default-constructed instance.
                    if (property.CanWrite && culturalSpecific.HasValue && culturalSpecific.Value
                                          && attributes.Contains(new EPiServer.DataAnnotations.CultureSpecificAttribute())
                                          && !attributes.Contains(new EPiServer.DataAnnotations.IgnoreAttribute()))
                    {
                        // Merging applies only when the source value's runtime type is exactly
                        // ContentArea. Derived types fall through to the plain copy below.
                        if (isMerge && sourceContent[property.Name] != null && sourceContent[property.Name].GetType() == typeof(ContentArea))
                        {

                            ContentArea destinationContentArea = writeable[property.Name] as ContentArea;
                            if (destinationContentArea == null)
                            {
                                if (sourceProperty != null)
                                    writeable[property.Name] = sourceContent[property.Name];
                            }
                            else
                            {
                                ContentArea sourceContentArea = sourceContent[property.Name] as ContentArea;
                                if (sourceContentArea != null)
                                {
                                    // Merging by ID: destination items 10 and 12 plus source items
                                    // 12 and 15 give 10, 12, 15, with new items appended at the
                                    // end. Items are compared by ContentLink.ID only, and appended
                                    // items carry just the link.
                                    var destContentLink = destinationContentArea.Items.Select(c => c.ContentLink.ID).ToList();
                                    foreach (var contentArea in sourceContentArea.Items)
                                    {
                                        if (!destContentLink.Contains(contentArea.ContentLink.ID))
                                        {
                                            destinationContentArea.Items.Add(new ContentAreaItem { ContentLink = contentArea.ContentLink });
                                        }
                                    }
                                    if (sourceProperty != null)
                                        writeable[property.Name] = destinationContentArea;
                                }
                            }
                        }
                        else if (sourceProperty != null)
                        {
                            // Without merging, the source value replaces the target value
                            // outright, including a null value.
                            writeable[property.Name] = sourceContent[property.Name];
                        }
                    }
                }
            }
        }

        private static Type GetAssetXmlType(TranslationProjectAsset asset)
        {
            // Chooses the XML root type by which of the three element names appears first in the
            // downloaded text. A missing name is scored as the text length, so it loses to any
            // name that is present. For example, <Block at index 40 and <Page at index 120 select
            // Xml.Block.
            var matches = new Dictionary<Type, int>();
            var page = asset.DownloadedXML.IndexOf("<Page");
            page = page == -1 ? asset.DownloadedXML.Length : page;
            matches.Add(typeof(Garveno.Translate.Xml.Page), page);

            var node = asset.DownloadedXML.IndexOf("<CommerceNode");
            node = node == -1 ? asset.DownloadedXML.Length : node;
            matches.Add(typeof(Xml.CommerceNode), node);

            var block = asset.DownloadedXML.IndexOf("<Block");
            block = block == -1 ? asset.DownloadedXML.Length : block;
            matches.Add(typeof(Xml.Block), block);
            // Aggregate keeps the entry with the smaller index; when two indexes are equal, it
            // keeps the right-hand one.
            return matches.Aggregate((left, right) => left.Value < right.Value ? left : right).Key;
        }

        private static void DeserializeContent(TranslationProjectAsset asset, ContentData contentData, LanguageSelector sourceLanguage, LanguageSelector targetLanguage, TranslationProject project)
        {


            // Deserializes the asset's downloaded XML as the type chosen by GetAssetXmlType. The
            // extra types let the serializer handle the block and link arrays nested inside the
            // root. One serializer is built per root type and reused for later assets.
            var serializer = _assetSerializers.GetOrAdd(GetAssetXmlType(asset), t => new XmlSerializer(t, new System.Type[] {
                typeof(Garveno.Translate.Xml.GenericString[]),
                typeof(Garveno.Translate.Xml.Block),
                typeof(Garveno.Translate.Xml.Block[]),
                typeof(Xml.Link),
                typeof(Xml.Link[])
            }));

            var xmlSource = asset.DownloadedXML;
            // A leading U+FEFF byte order mark character is removed before the string is handed to
            // XmlReader.
            if (xmlSource[0] == '\uFEFF')
            {
                xmlSource = xmlSource.Substring(1);
            }
            using (var reader = XmlReader.Create(new StringReader(xmlSource)))
            {
                var assetDto = (IAssetDtoType)serializer.Deserialize(reader);
                // An empty translated name leaves the name copied from the source in place.
                if (!string.IsNullOrEmpty(assetDto.Name) && contentData is IContent)
                {
                    (contentData as IContent).Name = assetDto.Name;
                }
                // The URL segment is changed only for pages, only when the project asked for SEO
                // translation, and only when the XML carries a non-empty segment.
                if (contentData is PageData && project.SEOTranslation && assetDto is Xml.Page && !string.IsNullOrEmpty((assetDto as Xml.Page).UrlSegment))
                {
                    (contentData as PageData).URLSegment = (assetDto as Xml.Page).UrlSegment;
                }
                if (assetDto.Properties.Property != null)
                {
                    foreach (var property in assetDto.Properties.Property)
                    {
                        // Only EPiServerException is caught per property. That failure is logged
                        // and noted in the asset Log, and the remaining properties are still
                        // applied. Any other exception aborts this asset's import through
                        // ImportContent's catch.
                        try
                        {
                            if (contentData != null)
                                contentData.SetPropertyValue(property.Id, property.Data, sourceLanguage, targetLanguage);
                        }
                        catch (EPiServerException ex)
                        {
                            LogHelper.GetLogger().LogError("Error when writing received data to content: " + asset.ContentLink.ID, ex);
                            asset.Log = asset.Log += "\nFailed to update property: " + property.Id + " on item: " + assetDto.Id;
                        }
                    }
                }
            }
        }
        private static async Task DoPublish(IContentRepository contentRepository, Workspace workspace)
        {
            // Selects projects with queued publish languages and publishes them one after another;
            // a failed project is logged by the retry wrapper and the loop continues.
            var projects = contentRepository.GetChildren<TranslationProject>(workspace.ContentLink).Where(p => p.GetPublishLanguages(workspace.LanguageMappingXML).Count > 0);
            foreach (var p in projects)
            {
                await DoPublishItemWithPolly(contentRepository, workspace, p);
            }
        }

        public static bool HasMethod(this object objectToCheck, string methodName)
        {
            // Reflection check for a public method with the given name. Type.GetMethod throws
            // AmbiguousMatchException when that name is overloaded, and a null target fails before
            // the lookup.
            var type = objectToCheck.GetType();
            return type.GetMethod(methodName) != null;
        }

        private static async Task DoPublishItemWithPolly(IContentRepository contentRepository, Workspace workspace, TranslationProject projectItem)
        {
            // Same retry schedule as the import wrapper but async: up to three runs of
            // DoPublishItem with 200 ms and 400 ms waits. The retries counter is read at each run,
            // and a final failure is logged and swallowed.
            var retries = 0;
            IMyLogger logger = LogHelper.GetLogger();
            var policy = Polly.Policy.Handle<Exception>()
              .WaitAndRetryAsync(2, attempt =>
              {
                  return TimeSpan.FromSeconds(.1 * Math.Pow(2, attempt));
              }, (exception, calculatedWaitDuration) =>
              {
                  logger.LogInfo(string.Format("DoPublishItemWithPolly automatically retry in {0}", calculatedWaitDuration.TotalMilliseconds));
                  retries++;
              });
            try
            {
                await policy.ExecuteAsync(async () =>
                {
                    await DoPublishItem(contentRepository, workspace, projectItem, retries);
                });
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message + ex.StackTrace, ex);
            }
        }
        private static async Task DoPublishItem(IContentRepository contentRepository, Workspace workspace, TranslationProject projectItem, int retry = 0)
        {
            // Publishes each imported asset of one project for the queued languages and updates
            // the publish queue. When the workspace has SendCompletedJob set and every asset is
            // published, it also approves the translated requests and completes the job on the
            // translation service, then saves the project.
            var logger = LogHelper.GetLogger();
            var project = projectItem.CreateWritableClone() as TranslationProject;
            if (project == null)
            {
                return;
            }

            var outputLanguages = project.GetPublishLanguages(workspace.LanguageMappingXML);
            var outputAssets = new List<TranslationProjectAsset>();
            var contentVersionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();
            int assetId = 0;
            try
            {
                // Returning here skips the final save, so the publish queue stays set for the next
                // pass.
                if (project.Assets == null)
                {
                    return;
                }
                var assetArray = contentRepository.GetChildren<TranslationProjectAsset>(project.ContentLink, LanguageSelector.MasterLanguage()).Where(x => x.ContentLink != null && x.ContentLink.ID != 0).Select(x => x.ContentLink).ToList();
                foreach (var assetLink in assetArray)
                {
                    var asset = contentRepository.Get<TranslationProjectAsset>(assetLink).CreateWritableClone() as TranslationProjectAsset;
                    if (asset == null) continue;
                    // Remembered so the outer catch can name the asset that was being processed.
                    assetId = asset.ContentLink.ID;
                    outputAssets.Add(asset);

                    // An asset qualifies when its language is queued, it is at 100 percent or more
                    // and it has an ImportedDate. Assets already published are still examined
                    // here; only the PublishAsset call below is skipped for them.
                    if (outputLanguages.Contains(asset.TargetLanguage) && asset.PercentageComplete >= 100 && asset.ImportedDate != null)
                    {
                        // Publishable "1" means an unpublished source version is published first.
                        // Any other value only adds a warning to the asset Log and continues.
                        var isSaveSource = project.Publishable == 1.ToString();
                        var itemRef = asset.ItemRef;
                        var orderByDescending = contentVersionRepository.List(itemRef).OrderByDescending(y => y.Saved);
                        // Takes the newest saved version in the source language. When the item has
                        // none, First throws and the outer catch ends the loop for the remaining
                        // assets.
                        ContentVersion first = orderByDescending.First(x => x.LanguageBranch == project.SourceLanguage);

                        var sourceItemRef = first.ContentLink;
                        var existingSourceContent = contentRepository.Get<IContent>(sourceItemRef);
                        // The source result does not gate the target: the target is published
                        // below whether or not the source was.
                        if (!IsContentPublished(existingSourceContent))
                        {
                            if (isSaveSource)
                            {
                                // PublishSourceAsset throws when no source draft can be loaded.
                                // That exception leaves this loop through the outer catch.
                                PublishSourceAsset(contentRepository, asset, project.SourceLanguage);
                            }
                            else
                            {
                                var tempLog = DateTime.UtcNow.ToString(FormatDate) + ": Could not publish asset: " + asset.ContentLink.ID +
                                                    " - Reason: the asset at source language is not published, please check!";
                                // New entries go in front of older ones with a separator line, so
                                // the newest message is read first.
                                if (string.IsNullOrEmpty(asset.Log))
                                    asset.Log = tempLog;
                                else
                                {
                                    asset.Log = tempLog + "\n" + Common.SeparateChars + "\n" + asset.Log;
                                }
                                contentRepository.Save(asset, SaveAction.Default | SaveAction.SkipValidation, AccessLevel.NoAccess);
                            }
                        }
                        if (!asset.PublishedDate.HasValue)
                        {
                            try
                            {
                                // PublishAsset catches its own errors and saves the asset in a
                                // finally block, so this catch only sees exceptions thrown by that
                                // final save.
                                PublishAsset(contentRepository, asset);
                            }
                            catch (Exception ex)
                            {
                                logger.LogError("Could not publish asset: " + asset.ContentLink.ID, ex);
                                asset.Log = string.Format("{0}: Error publish asset {1}: {2} \n{3}\n{4}\nRetry times: {5}",
                                    DateTime.UtcNow.ToString(FormatDate), asset.ContentLink.ID, ex, Common.SeparateChars, asset.Log, retry);
                                asset.PublishedDate = null;
                                contentRepository.Save(asset, SaveAction.Default | SaveAction.SkipValidation, AccessLevel.NoAccess);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A loop failure is written to the project Log with the last asset ID and the
                // retry count, and statistics are refreshed from a separate clone. The queue
                // bookkeeping below still runs.
                logger.LogError("Error when publishing assets", ex);
                project.Log = string.Format("{0}: Error when publishing assets {1}: {2} \n{3}\n{4}\nRetry times: {5}", DateTime.UtcNow.ToString(FormatDate), assetId,
                ex, Common.SeparateChars, project.Log, retry);
                GetStatisticsProject(project, contentRepository, workspace);
            }

            // Same queue bookkeeping as import: languages returned by LanguageNotRun stay in
            // DoPublishLanguage; otherwise both publish flags are cleared.
            var notRunOutputLanguages = ProjectHelper.LanguageNotRun(project.GetPublishLanguages(workspace.LanguageMappingXML), outputLanguages).ToList();
            if (notRunOutputLanguages.Any())
                project.DoPublishLanguage = string.Join(",", notRunOutputLanguages);
            else
            {
                project.DoPublish = null;
                project.DoPublishLanguage = string.Empty;
            }

            // All returns true for an empty asset list, so a project without assets also goes
            // through approval when SendCompletedJob is set.
            if (workspace.SendCompletedJob && outputAssets.All(c => c.AssetStatus == AssetEnum.Published || c.PublishedDate.HasValue))
            {
                // Reloads the API settings into the shared field, replacing whatever SetApiSetting
                // stored. It then approves every request ID of the job, and submits the job as
                // complete only when the approval returned a status.
                _apiSetting = await ConnectorHelper.GetApiAccessSetting(workspace);
                project.Status = TranslationProjectStatusEnum.IsPublished;
                _instanceContentApiService = new ContentApiService(_apiSetting, _garvenoLogService);
                var request = await _instanceContentApiService.GetRequests(_apiSetting.AuthProvider, project.JobId);
                var requestIds = new ArrayOfRequestIds { RequestIds = request.Embedded.Requests.Select(x => x.RequestId).ToList() };
                var reviewJobStatusCode = await _instanceContentApiService.PutApproveTranslatedAssets(_apiSetting.AuthProvider, project.JobId, requestIds).ConfigureAwait(false);
                if (reviewJobStatusCode != null)
                {
                    var submitCompleteJob = await _instanceContentApiService.SubmitCompleteTransactionJob(_apiSetting.AuthProvider, project.JobId).ConfigureAwait(false);
                    if (submitCompleteJob != null)
                    {
                        project.TranslationServiceStatus = submitCompleteJob?.StatusCode;
                    }
                }
            }
            // Saves the queue changes and any new status. An exception from the approval calls
            // skips this save and reaches the retry wrapper.
            contentRepository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
            GetStatisticsProject(project, contentRepository, workspace);
        }

        /// <summary>
        /// Awaits body for each item in turn, not in parallel, and keeps going after failures. If
        /// any call threw, an AggregateException holding each caught exception is thrown after the
        /// last item. With three items where two fail, the third still runs and the aggregate holds
        /// two inner exceptions.
        /// </summary>
        public static async Task ForEachAsync<T>(this IEnumerable<T> source, Func<T, Task> body)
        {
            List<Exception> exceptions = null;

            foreach (var item in source)
            {
                try
                {
                    await body(item);
                }
                catch (Exception exception)
                {
                    if (exceptions == null) exceptions = new List<Exception>();
                    exceptions.Add(exception);
                }
            }

            if (exceptions != null) throw new AggregateException(exceptions);
        }
        public static async Task ApproveCompletedJob(IContentRepository contentRepository, TranslationProject project, Workspace workspace)
        {
            // Approves all requests of the project's job and submits it as complete, using freshly
            // loaded API settings stored in the shared fields. The project is saved, with
            // TranslationServiceStatus from the result, only when the completion call returns a
            // result.
            _apiSetting = await ConnectorHelper.GetApiAccessSetting(workspace);
            _instanceContentApiService = new ContentApiService(_apiSetting, _garvenoLogService);
            var request = await _instanceContentApiService.GetRequests(_apiSetting.AuthProvider, project.JobId);
            // Request IDs come from the embedded list of the response; an empty list still results
            // in an approval call.
            var requestIds = new ArrayOfRequestIds { RequestIds = request.Embedded.Requests.Select(x => x.RequestId).ToList() };
            var reviewJobStatusCode = await _instanceContentApiService.PutApproveTranslatedAssets(_apiSetting.AuthProvider, project.JobId, requestIds).ConfigureAwait(false);
            if (reviewJobStatusCode != null)
            {
                var submitCompleteJob = await _instanceContentApiService.SubmitCompleteTransactionJob(_apiSetting.AuthProvider, project.JobId).ConfigureAwait(false);
                if (submitCompleteJob != null)
                {
                    project.TranslationServiceStatus = submitCompleteJob?.StatusCode;
                    contentRepository.Save(project, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                }
            }
        }
        private static void PublishAsset(IContentRepository contentRepository, TranslationProjectAsset asset, bool retry = false)
        {
            // Publishes the target language common draft of the asset's item and marks the asset
            // Published. Every path ends with the asset saved in the finally block. On failure,
            // the asset goes back to Imported with no PublishedDate so a later pass tries again,
            // and the exception is not rethrown.
            var logger = LogHelper.GetLogger();
            try
            {
                var targetLanguage = new LanguageSelector(asset.EPiServerTargetLanguage);
                var versionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();

                IContent content = null;
                // The common draft is tried as a page, then as a block; a ContentData lookup runs
                // only if neither matched. Each TryGet loads the common draft in the target
                // language again.
                if (contentRepository.TryGet(
                                            versionRepository.LoadCommonDraft(asset.ItemRef, targetLanguage.LanguageBranch).ContentLink,
                                            targetLanguage, out PageData page))
                {
                    content = page.CreateWritableClone();
                }
                if (contentRepository.TryGet(
                                        versionRepository.LoadCommonDraft(asset.ItemRef, targetLanguage.LanguageBranch).ContentLink,
                                            targetLanguage, out BlockData block))
                {
                    content = block.CreateWritableClone() as IContent;
                }
                if (content == null
                    && contentRepository.TryGet(
                                            versionRepository.LoadCommonDraft(asset.ItemRef, targetLanguage.LanguageBranch).ContentLink,
                                            targetLanguage, out ContentData contentData))
                {
                    content = contentData.CreateWritableClone() as IContent;
                }

                // A missing draft is logged on the asset and thrown, and the catch below turns
                // that into the Imported rollback.
                if (content == null)
                {
                    asset.Log = string.Format("{0}: Can't find item:{1} to publish \n{2}\n{3}",
                    DateTime.UtcNow.ToString(FormatDate), asset.ItemRef.ID, Common.SeparateChars, asset.Log);
                    contentRepository.Save(asset, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                    throw new Exception("Can't find item: " + asset.ItemRef.ID + " to publish");
                }
                // Published with validation skipped and no access check, so a translation that
                // lacks required values can still go live.
                contentRepository.Save(content, EPiServer.DataAccess.SaveAction.Default | EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.SkipValidation, AccessLevel.NoAccess);
                // These changes are persisted by the save in the finally block, not here.
                asset.PublishedDate = new DateTime?(DateTime.UtcNow);
                asset.AssetStatus = AssetEnum.Published;
                asset.Log = DateTime.UtcNow.ToString(FormatDate) + ": " + Common.PublishedSuccess + "\n" + Common.SeparateChars + "\n" + asset.Log;
            }
            catch (Exception ex)
            {
                asset.PublishedDate = null;
                asset.AssetStatus = AssetEnum.Imported;
                asset.Log = string.Format("{0}: Error publish asset {1}: {2} \n{3}\n{4} Stacktrace: {5}",
              DateTime.UtcNow.ToString(FormatDate), asset.ContentLink.ID, ex, Common.SeparateChars, asset.Log, ex.StackTrace);
                logger.LogError("Could not publish asset: " + asset.ContentLink.ID, ex);
            }
            finally
            {
                contentRepository.Save(asset, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
            }
        }

        private static void PublishSourceAsset(IContentRepository contentRepository, TranslationProjectAsset asset, string sourceLanguage)
        {
            // Publishes the source language common draft, using the same page, block, ContentData
            // lookup order as PublishAsset. Unlike PublishAsset, a missing draft is thrown to the
            // caller, and the save uses AccessLevel.Publish rather than NoAccess.
            var sourceTargetLanguage = new LanguageSelector(sourceLanguage);
            var versionRepository = ServiceLocator.Current.GetInstance<IContentVersionRepository>();

            IContent content = null;
            if (contentRepository.TryGet(
                                        versionRepository.LoadCommonDraft(asset.ItemRef, sourceTargetLanguage.LanguageBranch).ContentLink,
                                        sourceTargetLanguage, out PageData page))
            {
                content = page.CreateWritableClone();
            }
            if (contentRepository.TryGet(
                            versionRepository.LoadCommonDraft(asset.ItemRef, sourceTargetLanguage.LanguageBranch).ContentLink,
                                sourceTargetLanguage, out BlockData block))
            {
                content = block.CreateWritableClone() as IContent;
            }
            if (content == null
                && contentRepository.TryGet(
                                        versionRepository.LoadCommonDraft(asset.ItemRef, sourceTargetLanguage.LanguageBranch).ContentLink,
                                        sourceTargetLanguage, out ContentData contentData))
            {
                content = contentData.CreateWritableClone() as IContent;
            }

            if (content == null)
            {
                // The log entry is saved before throwing, so the asset records why the source was
                // not published.
                var tempLog = DateTime.UtcNow.ToString(FormatDate) + "Can't find item: " + asset.ItemRef.ID + " to publish";
                asset.Log = tempLog + " \n" + Common.SeparateChars + "\n" + asset.Log;
                contentRepository.Save(asset, SaveAction.Default | SaveAction.SkipValidation, AccessLevel.NoAccess);
                throw new Exception("Can't find item: " + asset.ItemRef.ID + " to publish");
            }
            contentRepository.Save(content, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceCurrentVersion, AccessLevel.Publish);
        }


        private static async Task DoProjectSend(IContentRepository contentRepository, Workspace workspace)
        {
            // Sends projects in Sending status one by one; the error text returned by
            // DoProjectSendItem is not used here.
            var projects = contentRepository.GetChildren<TranslationProject>(workspace.ContentLink).Where(p => p.Status == TranslationProjectStatusEnum.Sending);
            foreach (var p in projects)
            {
                await DoProjectSendItem(contentRepository, workspace, p).ConfigureAwait(false);
            }
        }
        private static async Task<string> DoProjectSendItem(IContentRepository contentRepository, Workspace workspace, TranslationProject translationProjectItem)
        {
            // Sends one project: it clears old assets, builds translation assets from the
            // project's content, sends them as a job and stores the job IDs and status. It returns
            // error text only when the clone fails or no content produced assets. Other failures
            // are recorded on the project, and an empty string is returned.
            var error = "Translation project is null";
            var buildHelper = new BuildHelper();
            var logger = LogHelper.GetLogger();

            var translationProject = translationProjectItem.CreateWritableClone() as TranslationProject;
            if (translationProject == null)
            {
                return error;
            }
            try
            {
                // Assets from an earlier send are deleted with force before the new ones are
                // built, so a resend starts from an empty asset list.
                contentRepository.DeleteChildren(translationProject.ContentLink, true, AccessLevel.NoAccess);
                IsCancelled(contentRepository, translationProject);

                translationProject.Error = false;
                translationProject.ErrorMessage = string.Empty;
                contentRepository.Save(translationProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                var newSendProjectModel = new SendProjectModel();
                var pageDataParser = new PageDataParser(contentRepository, buildHelper, workspace.LanguageMappingXML, logger);
                // The second argument is the inverse of the workspace's UseGroupedAssetHandling
                // setting.
                var assetsFromProject = pageDataParser.GetAssetsFromProject(translationProject, !workspace.UseGroupedAssetHandling);
                // With nothing to send, the project goes back to New unless it is being cancelled.
                // The error is stored on the project, saved, logged and returned to the caller.
                if (assetsFromProject.Count == 0)
                {
                    error = "None of the content included in project contained any properties that can be translated by the connector.\nThe project has not been sent.";
                    if (!IsCancelled(contentRepository, translationProject))
                        translationProject.Status = TranslationProjectStatusEnum.New;
                    translationProject.ErrorMessage = error;
                    translationProject.Error = true;
                    contentRepository.Save(translationProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                    ConnectorHelper.SaveGarveNoLog(translationProject, "DoProjectSendItem", Level.Error.ToString());
                    return error;
                }

                newSendProjectModel.EPiServerTranslationProjectID = translationProject.ContentLink.ID.ToString();
                // Source and target languages are translated through the workspace language
                // mapping. TargetLanguages is comma-separated, so "fr,de" becomes two mapped
                // codes.
                newSendProjectModel.SourceLanguage = LanguageMapping.Get(translationProject.SourceLanguage, workspace.LanguageMappingXML);
                newSendProjectModel.TargetLanguages = translationProject.TargetLanguages
                        .Split(new[] { ',' })
                        .Select(x => LanguageMapping.Get(x, workspace.LanguageMappingXML))
                        .ToArray();
                newSendProjectModel.JobStartDate = DateTime.Now;
                newSendProjectModel.JobDueDate = translationProject.EndDate;
                newSendProjectModel.JobName = translationProject.Name;
                newSendProjectModel.ProjectName = translationProject.Name;
                newSendProjectModel.SEOTranslation = translationProject.SEOTranslation ? "Yes" : "No";
                newSendProjectModel.JobCreator = translationProject.JobCreator;
                // A blank PoReference or JobClient becomes "N/A", and a blank special instruction
                // becomes an empty string.
                newSendProjectModel.PoReference = !string.IsNullOrWhiteSpace(translationProject.PoReference) ? translationProject.PoReference : "N/A";
                newSendProjectModel.SpecialInstruction = !string.IsNullOrWhiteSpace(translationProject.SpecialInstruction) ? translationProject.SpecialInstruction : "";
                newSendProjectModel.JobClient = !string.IsNullOrWhiteSpace(translationProject.JobClient) ? translationProject.JobClient : "N/A";
                newSendProjectModel.AnalysisCodes = translationProject.AnalysisCode;
                newSendProjectModel.ProviderId = translationProject.ProviderId;
                // Ungrouped, each parser asset is sent on its own. Grouped, all assets are wrapped
                // into one project XML, and the count is the number of target languages.
                if (!workspace.UseGroupedAssetHandling)
                {
                    newSendProjectModel.Assets.AddRange(assetsFromProject);
                    newSendProjectModel.AssetTaskCount = newSendProjectModel.Assets.Count;
                }
                else
                {
                    var wrappedAsset = WrapAssets(newSendProjectModel, assetsFromProject);
                    newSendProjectModel.Assets.Add(wrappedAsset);
                    newSendProjectModel.AssetTaskCount = newSendProjectModel.TargetLanguages.Length;
                }
                // SendJobToContentApi later keeps one asset per EPiServerPageID.
                var errorCancel = await AllowSendToTranslation(contentRepository, translationProject, logger).ConfigureAwait(false);
                // If the project was cancelled or deleted meanwhile, sending and the save are
                // skipped, but statistics still run. For a cancelled project,
                // AllowSendToTranslation has already removed its children.
                if (string.IsNullOrEmpty(errorCancel))
                {
                    var translationJob = await SendJobToContentApi(contentRepository, translationProject, newSendProjectModel, workspace, newSendProjectModel.TargetLanguages, logger).ConfigureAwait(false);
                    if (translationJob != null)
                    {
                        // Stores the references from the job returned by submission. The change to
                        // Pending is skipped while the project is being cancelled.
                        translationProject.ClayTabletID = translationJob.ProviderReference;
                        translationProject.JobId = translationJob.JobId;
                        translationProject.GlobalTrackingId = translationJob.GlobalTrackingId;
                        if(!IsCancelled(contentRepository, translationProject))
                        translationProject.Status = TranslationProjectStatusEnum.Pending;
                        // The service status code is mapped to an enum and then to a completion
                        // percentage by ProjectHelper.
                        translationProject.PercentageCompleted = ProjectHelper.GetCompletePercentageOfTranslation(translationJob.StatusCode.ToEnum<JobStatusCodeEnum>());
                        translationProject.TranslationServiceStatus = translationJob.StatusCode;
                    }
                    contentRepository.Save(translationProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                }
                GetStatisticsProject(translationProject, contentRepository, workspace);
            }
            catch (Exception e)
            {
                // On failure, the project is saved with the error and with the sending flag and
                // send date cleared. Unless it is cancelling, Status is set to New after that
                // save, and each asset child is set back to Draft.
                logger.LogError("Error sending project: " + translationProject.ContentLink.ID, e);
                translationProject.IsSending = false;
                translationProject.SendDate = null;
                translationProject.Error = true;
                translationProject.ErrorMessage = e.Message;
                contentRepository.Save(translationProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                var assets = contentRepository.GetChildren<TranslationProjectAsset>(translationProject.ContentLink, LanguageSelector.MasterLanguage()).ToList();

                if (!IsCancelled(contentRepository, translationProject))
                {
                    translationProject.Status = TranslationProjectStatusEnum.New;
                    if (assets.Any())
                    {
                        foreach (var asset in assets)
                        {
                            ConnectorHelper.UpdateAssetStatus(translationProject, asset.AssetID, AssetEnum.Draft, false);
                        }
                    }
                }
                ConnectorHelper.SaveGarveNoLog(translationProject, "DoProjectSendItem", Level.Critical.ToString());
            }

            return string.Empty;
        }
        private static async Task<TranslationJob> SendJobToContentApi(IContentRepository contentRepository, TranslationProject translationProject, SendProjectModel sendProjectModel, Workspace workspace, string[] targetLanguages, IMyLogger logger)
        {
            // Creates the remote job, uploads each content file as a request, attaches support
            // files and submits the job, checking for cancellation before each remote step. It
            // returns the submission result, or null on failure or cancellation. It relies on
            // _apiSetting already being set.
            var connectorInfo = ConnectorHelper.GetConnectorInfo();
            string error = string.Empty;
            string debugMessages = string.Empty;
            try
            {
                var fingerPrint = workspace.FingerPrintValue;
                // The connector name uses the first site definition's name, falling back to the
                // workspace CMSName without trailing slashes.
                var cmsName = ServiceLocator.Current.GetInstance<ISiteDefinitionRepository>().List().ToList().FirstOrDefault()?.Name;
                if (string.IsNullOrEmpty(cmsName))
                {
                    cmsName = workspace.CMSName?.TrimEnd('/');
                }
                // A missing fingerprint is generated once as a new GUID and saved on the
                // workspace, so later jobs reuse it.
                if (string.IsNullOrEmpty(fingerPrint))
                {
                    var clone = workspace.CreateWritableClone() as Workspace;
                    if (clone != null)
                    {
                        fingerPrint = Guid.NewGuid().ToString();
                        clone.FingerPrintValue = fingerPrint;
                        contentRepository.Save(clone, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                    }
                }

                var extendedMetadata = new ExtendedMetadata
                {
                    { "SpecialInstruction", sendProjectModel.SpecialInstruction },
                    { "POReference", sendProjectModel.PoReference },
                };
                // Appends numbered analysis code pairs to the extended metadata before the job is
                // built.
                GetAnalysisCodeValue(workspace, sendProjectModel.AnalysisCodes, extendedMetadata, logger);
                var labels = new Labels
                {
                    { "Client", sendProjectModel.JobClient },
                    { "Creator", translationProject.JobCreator }
                };
                var job = new CreateJob
                {
                    JobName = sendProjectModel.JobName,
                    Description = sendProjectModel.JobDescription,
                    PoReference = sendProjectModel.PoReference,
                    DueDate = sendProjectModel.JobDueDate,
                    CustomData = "",
                    ShouldQuote = false,
                    ProviderId = sendProjectModel.ProviderId,
                    ConnectorName = fingerPrint + " Garveno " + cmsName + " Connector",
                    ConnectorVersion = connectorInfo.ConnectorVersion,
                    ServiceType = ContentApiServiceType,
                    ExtendedMetadata = extendedMetadata,
                    Labels = labels
                };
                _instanceContentApiService = new ContentApiService(_apiSetting, _garvenoLogService);
                var jobResult = await _instanceContentApiService.PostTransactionJob(_apiSetting.AuthProvider, job).ConfigureAwait(false);
                // Without a JobId nothing else can be sent, so the project is marked as failed and
                // null is returned; the project is not saved here.
                if (jobResult == null || string.IsNullOrEmpty(jobResult.JobId))
                {
                    error = "SendJobToContentApi:: Error: Could not create translation job";
                    logger.LogError(error);
                    translationProject.Error = true;
                    translationProject.ErrorMessage = error;
                    ConnectorHelper.SaveGarveNoLog(translationProject, "SendJobToContentApi", Level.Critical.ToString());
                    return null;
                }
                var jobId = jobResult.JobId;
                debugMessages = string.Format("Project {0}, Sent translation job: {1}", jobId, job);
                logger.LogInfo(string.Format("Project {0}, Sent translation job: {1}", jobId, job));
                // The job ID is saved before any upload, so a later cancellation can delete the
                // remote job through AllowSendToTranslation.
                translationProject.JobId = jobId;
                translationProject.TranslationServiceStatus = jobResult.StatusCode;
                contentRepository.Save(translationProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                ConnectorHelper.SaveGarveNoLog(translationProject, "SendJobToContentApi", Level.Critical.ToString());
                var errorCancel = await AllowSendToTranslation(contentRepository, translationProject, logger).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(errorCancel))
                {
                    return null;
                }
                // Keeps the first asset per EPiServerPageID, so repeated entries collapse. For
                // example, two entries with page ID 42 send a single file.
                var assets = sendProjectModel.Assets.GroupBy(x => x.EPiServerPageID).Select(x => x.FirstOrDefault()).ToList();
                var uploadFiles = new List<TranslationRequest>();
                _instanceContentApiService.SetAuthentications(_apiSetting.AuthProvider);
                // Assets without file bytes are skipped and produce no request.
                foreach (var asset in assets.Where(asset => asset.FileBytes != null && asset.FileBytes.Length != 0))
                {
                    errorCancel = await AllowSendToTranslation(contentRepository, translationProject, logger).ConfigureAwait(false);
                    if (!string.IsNullOrEmpty(errorCancel))
                    {
                        return null;
                    }
                    try
                    {
                        // A missing storage option is set to "0" on the in-memory workspace only
                        // and recorded as the project's error message. The upload then continues
                        // with that value.
                        if (string.IsNullOrEmpty(workspace.StorageOption))
                        {
                            workspace.StorageOption = 0.ToString();
                            error = "SendJobToContentApi:: Missing configuration for Storage Option, the connector was uploaded files(s) as FMS TUS client upload";
                            logger.LogError(error);
                            translationProject.ErrorMessage = error;
                            ConnectorHelper.SaveGarveNoLog(translationProject, "DoProjectSendItem", Level.Error.ToString());
                        }
                        var requestFileInfo = await CreateAndSendRequest(jobId, asset, sendProjectModel, workspace, logger, debugMessages).ConfigureAwait(false);
                        uploadFiles.Add(requestFileInfo);
                        // Blocks the thread for 10 ms between uploads.
                        Task.Delay(10).Wait();
                    }
                    catch (Exception e)
                    {
                        error = "SendJobToContentApi:: Can not upload file or create request add file due to " + e.Message;
                        logger.LogError(error);
                        translationProject.Error = true;
                        translationProject.Status = TranslationProjectStatusEnum.New;
                        translationProject.ErrorMessage = error;
                        ConnectorHelper.SaveGarveNoLog(translationProject, "DoProjectSendItem", Level.Critical.ToString());
                        return null;
                    }
                }
                // Zero uploaded files marks the project as failed but does not stop the method;
                // support assets are still attached and the job is still submitted.
                if (uploadFiles.Count == 0)
                {
                    error = "SendJobToContentApi:: No file is uploaded to Content API";
                    logger.LogError(error);
                    translationProject.Error = true;
                    translationProject.ErrorMessage = error;
                    translationProject.Status = TranslationProjectStatusEnum.New;
                    ConnectorHelper.SaveGarveNoLog(translationProject, "DoProjectSendItem", Level.Critical.ToString());
                }
                // Each support file is read from its media blob by content ID, uploaded with the
                // job's source and target languages, then linked to the job. A failed link is only
                // logged.
                if (translationProject.SupportAsset != null)
                {
                    foreach (var supportAsset in translationProject.SupportAsset)
                    {
                        errorCancel = await AllowSendToTranslation(contentRepository, translationProject, logger).ConfigureAwait(false);
                        if (!string.IsNullOrEmpty(errorCancel))
                        {
                            return null;
                        }
                        var file = contentRepository.Get<MediaData>(new ContentReference(supportAsset.ID), LanguageSelector.MasterLanguage());
                        var bytes = ServiceLocator.Current.GetInstance<IBlobFactory>().GetBlob(file.BinaryData.ID).ReadAllBytes();
                        var supportedAsset = await UploadSupportAssetFile(
                            jobId,
                            Path.GetFileNameWithoutExtension(file.Name),
                            Path.GetExtension(file.Name),
                            bytes,
                            translationProject.JobId,
                            sendProjectModel.SourceLanguage,
                            sendProjectModel.TargetLanguages,
                            workspace,
                            logger,
                            debugMessages).ConfigureAwait(false);
                        // add support asset file
                        var addSupportAssetResult = await _instanceContentApiService.AddSupportAssetToJob(_apiSetting.AuthProvider, jobId, supportedAsset).ConfigureAwait(false);
                        if (addSupportAssetResult == null)
                        {
                            error = "SendJobToContentApi:: Error: Could not add support asset file " + file.Name + " to the job " + jobId;
                            logger.LogError(error);
                        }
                        Task.Delay(5).Wait();
                    }
                }
                // A final cancellation check guards submission; if it reports an error, the method
                // falls through to return null without submitting.
                errorCancel = await AllowSendToTranslation(contentRepository, translationProject, logger).ConfigureAwait(false);
                if (string.IsNullOrEmpty(errorCancel))
                {
                    logger.LogDebug("Summit translation job: " + jobId);
                    var summitJobResult = await _instanceContentApiService.SubmitTransactionJob(_apiSetting.AuthProvider, jobId, sendProjectModel.ProviderId).ConfigureAwait(false);
                    if (summitJobResult == null)
                    {
                        error = "SendJobToContentApi:: Error: Could not submit transaction job to Content API";
                        logger.LogError(error);
                    }
                    // Job creation completed, switch back sending flag
                    translationProject.IsSending = false;
                    contentRepository.Save(translationProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                    return summitJobResult;
                }
            }
            catch (Exception e)
            {
                // Unexpected errors clear the sending flag, return the project to New, save it and
                // set each asset child to Draft. The error flags are set after that save.
                error = "Error: " + e.Message;
                logger.LogError(error);
                translationProject.IsSending = false;
                translationProject.Status = TranslationProjectStatusEnum.New;
                contentRepository.Save(translationProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                var assets = contentRepository.GetChildren<TranslationProjectAsset>(translationProject.ContentLink, LanguageSelector.MasterLanguage()).ToList();
                if (assets.Any())
                {
                    foreach (var asset in assets)
                    {
                        ConnectorHelper.UpdateAssetStatus(translationProject, asset.AssetID, AssetEnum.Draft, false);
                    }
                }
                translationProject.Error = true;
                translationProject.ErrorMessage = error;
                ConnectorHelper.SaveGarveNoLog(translationProject, "DoProjectSendItem", Level.Critical.ToString());
            }
            return null;
        }

        private static void GetAnalysisCodeValue(Workspace workspace, IList<AnalysisCode> sendingAnalysisCodes, ExtendedMetadata extendedMetadata, IMyLogger logger)
        {
            // Writes each distinct workspace analysis code name as a numbered pair. The value
            // comes from the first code with that name sent with the project, or is empty when
            // none matches. Workspace codes Dept and Region with a sent Region of EU give
            // AnalysisCode1_name Dept and an empty AnalysisCode1_value, then AnalysisCode2_name
            // Region and AnalysisCode2_value EU.
            if (workspace?.AnalysisCodes == null)
            {
                logger.LogInfo("Doesn't have static data for analysis code");
                return;
            }
            int analysisCodeCount = 0;
            foreach (var analysisCode in workspace.AnalysisCodes.Select(x => x.Name).Distinct())
            {
                analysisCodeCount++;
                string value = "";
                if (sendingAnalysisCodes != null && sendingAnalysisCodes.Count > 0)
                {
                    foreach (AnalysisCode sendingAnalysisCode in sendingAnalysisCodes)
                    {
                        if (analysisCode == sendingAnalysisCode.Name)
                        {
                            value = sendingAnalysisCode.Value;
                            break;
                        }
                    }
                }
                extendedMetadata.Add(string.Format("AnalysisCode{0}_name", analysisCodeCount), analysisCode);
                extendedMetadata.Add(string.Format("AnalysisCode{0}_value", analysisCodeCount), value);
            }
        }
        private static bool IsCancelled(IContentRepository contentRepository, TranslationProject translationProject)
        {
            // Reloads the stored project by ID in the master language, so a status set elsewhere
            // is seen even though the caller holds an older clone.
            var latestProject = contentRepository.Get<TranslationProject>(new ContentReference(translationProject.ContentLink.ID), LanguageSelector.MasterLanguage());
            return latestProject != null && latestProject.Status == TranslationProjectStatusEnum.Cancelling;
        }

        public static async Task<string> AllowSendToTranslation(IContentRepository contentRepository, TranslationProject translationProject, IMyLogger logger)
        {
            // Returns an empty string when sending may continue, otherwise a message. When the
            // stored project is in Cancelling, its remote job is deleted if a JobId exists, its
            // children are deleted, and a cancellation message is returned. A missing project
            // yields a deletion message. It uses the shared service instance and settings.
            var latestProject = contentRepository.Get<TranslationProject>(new ContentReference(translationProject.ContentLink.ID), LanguageSelector.MasterLanguage());
            if (!string.IsNullOrEmpty(translationProject.JobId) && (latestProject == null || latestProject.Status == TranslationProjectStatusEnum.Cancelling))
            {
                await _instanceContentApiService.DeleteTransactionJob(_apiSetting.AuthProvider, translationProject.JobId).ConfigureAwait(false);
            }
            if (latestProject != null && latestProject.Status == TranslationProjectStatusEnum.Cancelling)
            {
                contentRepository.DeleteChildren(translationProject.ContentLink, true, AccessLevel.NoAccess);
                string error = string.Format("The  project {0} was cancelled!", translationProject.ContentLink.ID);
                logger.LogError(error);
                return error;
            }
            if (latestProject == null)
            {
                string error = string.Format("The project {0} was deleted!", translationProject.ContentLink.ID);
                logger.LogError(error);
                return error;
            }
            return string.Empty;
        }
        private static async Task<TranslationRequest> CreateAndSendRequest(string jobId, SendProjectAssetModel asset, SendProjectModel sendProjectModel,
                                                                                     Workspace setting, IMyLogger logger, string debugMessages)
        {
            // Uploads the asset XML, then registers it as a request on the job.
            // ConfigureAwait(true) here resumes on the captured context, unlike the other awaits
            // in this class.
            var requestFile = await UploadAssetSourceFile(jobId, asset, sendProjectModel, sendProjectModel.SourceLanguage,
                                                         sendProjectModel.TargetLanguages, setting, logger, debugMessages).ConfigureAwait(true);
            return await RequestAdd(jobId, requestFile, logger).ConfigureAwait(true);
        }
        private static async Task<TranslationRequest> RequestAdd(string jobId, CreateRequestFile requestFile, IMyLogger logger)
        {
            // Registers an uploaded file as a request with WordCount 0. A null response is logged
            // as an error and returns null; an exception is logged at debug level and rethrown.
            var strMsg = "Request add file for JobId " + jobId;
            logger.LogDebug(strMsg);
            CreateRequestFileAndKeyValue request = new CreateRequestFileAndKeyValue
            {
                RequestName = requestFile.RequestName,
                SourceNativeId = requestFile.SourceNativeId,
                SourceNativeLanguageCode = requestFile.SourceNativeLanguageCode,
                TargetNativeLanguageCodes = requestFile.TargetNativeLanguageCodes,
                TargetNativeIds = requestFile.TargetNativeIds,
                FmsFileId = requestFile.FmsFileId,
                WordCount = 0
            };
            try
            {
                var requestOnSuccess = await _instanceContentApiService.PostRequestAdds(_apiSetting.AuthProvider, jobId, request).ConfigureAwait(false);
                if (requestOnSuccess != null)
                {
                    return requestOnSuccess;
                }
                else
                {
                    var message = "SendJobToContentApi:: Error: Could not post request to add translation file for JobId/asset: " + jobId + "/" + request.SourceNativeId;
                    logger.LogError(message);
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.LogDebug(string.Format("SendJobToContentApi:: Error: Could not post request to add translation file for JobId/asset: {0}/{1}, Caused: {2}", jobId, request.SourceNativeId, ex));
                throw;
            }
        }
        private static async Task<TranslationRequest> RequestAddFile(string jobId, CreateRequestFile request, IMyLogger logger)
        {
            // Posts a CreateRequestFile directly, with the same null handling as RequestAdd.
            logger.LogDebug("Sent request add file: " + request.RequestName);
            try
            {
                var result = await _instanceContentApiService.PostRequestAddFile(_apiSetting.AuthProvider, jobId, request).ConfigureAwait(false);
                if (result != null)
                {
                    return result;
                }
                else
                {
                    var message = "SendJobToContentApi:: Error: Could not post request to add translation file for JobId/asset: " + jobId + "/" + request.SourceNativeId + ", fileId: " + request.FmsFileId;
                    logger.LogError(message);
                    return null;
                }
            }
            catch (Exception ex)
            {
                logger.LogDebug(string.Format("SendJobToContentApi:: Error: Could not post request to add translation file for JobId/asset: {0}/{1}, fileId: {2}, Caused: {3}", jobId, request.SourceNativeId, request.FmsFileId, ex));
                throw;
            }
        }
        private static async Task<CreateRequestFile> UploadAssetSourceFile(string jobId, SendProjectAssetModel asset, SendProjectModel sendProjectModel, string sourceLanguage, string[] targetLanguages,
                                                                                        Workspace setting, IMyLogger logger, string debugMessages)
        {
            // Uploads the asset bytes as an XML source file and builds the request for it. The
            // file name keeps only ASCII letters, digits and whitespace, so "Home & About!"
            // becomes "Home  About.xml". It returns null when the upload gives no FileId.
            var sourceFileInfo = new SourceFile()
            {
                JobId = jobId,
                Filename = Regex.Replace(asset.Name, "[^a-zA-Z0-9\\s]", string.Empty) + ".xml",
                Filetype = TranslationFileExtension,
                FileId = null
            };
            logger.LogDebug(string.Format("Asset info: {0}", sourceFileInfo));
            var sourceFileUploadResult = await _instanceContentApiService.PostSourceFile(_apiSetting.AuthProvider, sourceFileInfo, asset.FileBytes, setting.StorageOption, setting.BrivarixNetworkSharePath).ConfigureAwait(false);
            if (sourceFileUploadResult == null || string.IsNullOrEmpty(sourceFileUploadResult.FileId))
            {
                logger.LogError("SendJobToContentApi:: Error: Could not upload translation file for JobId/asset: " + jobId + "/" + asset.AssetID + ", file name: " + sourceFileInfo.Filename);
                return null;
            }
            // With grouped handling, no target IDs are sent. Otherwise the IDs are the distinct
            // AssetIDs of every asset sharing this page ID; for example, A1 and A2 for the French
            // and German assets of page 42.
            var request = new CreateRequestFile()
            {
                RequestName = asset.Name,
                SourceNativeId = asset.EPiServerPageID,
                SourceNativeLanguageCode = sourceLanguage,
                TargetNativeLanguageCodes = targetLanguages.ToList(),
                TargetNativeIds = setting.UseGroupedAssetHandling ? null :
                                sendProjectModel.Assets.Where(x => x.EPiServerPageID == asset.EPiServerPageID).GroupBy(x => x.AssetID).Select(x => x.First().AssetID).ToList(),
                FmsFileId = sourceFileUploadResult.FileId
            };

            return request;
        }

        private static async Task<CreateSupportAsset> UploadSupportAssetFile(string jobId, string fileName, string fileExtension, byte[] fileBytes, string sourceNativeId, string sourceLanguage, string[] targetLanguages, Workspace setting,
                                                                                          IMyLogger logger, string debugMessages)
        {
            // Uploads a support file the same way, keeping the original extension in the name and
            // using it, dot included, as Filetype. "Style guide!" with ".pdf" uploads as "Style
            // guide.pdf" with Filetype ".pdf". The returned asset carries only the languages and
            // the file ID.
            var sourceFileInfo = new SourceFile()
            {
                JobId = jobId,
                Filename = Regex.Replace(fileName, "[^a-zA-Z0-9\\s]", string.Empty) + fileExtension,
                Filetype = fileExtension,
                FileId = null
            };
            logger.LogDebug(string.Format("Support source asset info: {0}", sourceFileInfo));
            var sourceFileUploadResult = await _instanceContentApiService.PostSourceFile(_apiSetting.AuthProvider, sourceFileInfo, fileBytes, setting.StorageOption, setting.BrivarixNetworkSharePath).ConfigureAwait(false);
            if (sourceFileUploadResult == null || string.IsNullOrEmpty(sourceFileUploadResult.FileId))
            {
                logger.LogError("UploadSupportAssetFile:: Error: Could not upload support asset file for JobId: " + jobId + ", file name: " + sourceFileInfo.Filename);
                return null;
            }
            var request = new CreateSupportAsset()
            {
                SourceNativeLanguageCode = sourceLanguage,
                TargetNativeLanguageCodes = targetLanguages.ToList(),
                FmsFileId = sourceFileUploadResult.FileId
            };

            return request;
        }
        private static SendProjectAssetModel WrapAssets(SendProjectModel model, IEnumerable<SendProjectAssetModel> assetDTOs)
        {
            // Combines all assets into one project XML file. Assets are deduplicated by ID, and
            // blocks referenced by pages, commerce nodes or other blocks are nested into them.
            // Example: page P includes block 5, block 5 includes 7, and block 9 stands alone. The
            // result has P containing 5, which contains 7, and BlockAssets holding only 9.
            var translationProject = new Garveno.Translate.Xml.TranslationProject
            {
                NameElement = model.ProjectName,
                Information = new Garveno.Translate.Xml.Information
                {
                    SourceLanguage = model.SourceLanguage,
                    TargetLanguages = new Garveno.Translate.Xml.TargetLanguages(model.TargetLanguages),
                    SEOTranslation = model.SEOTranslation
                }
            };
            var addedAssetIds = new HashSet<int>();
            var pages = new List<Garveno.Translate.Xml.Page>();
            var commerceNode = new List<Garveno.Translate.Xml.CommerceNode>();
            var blocks = new List<Garveno.Translate.Xml.Block>();
            var blockToInject = new Dictionary<string, Garveno.Translate.Xml.Block>();

            foreach (var dto in assetDTOs)
            {
                // HashSet.Add returns false for a repeated ID, so each asset is placed once and
                // blockToInject.Add never meets a duplicate key.
                if (addedAssetIds.Add(dto.Asset.Id))
                {
                    if (dto.Asset is Garveno.Translate.Xml.Page)
                    {
                        pages.Add((Garveno.Translate.Xml.Page)dto.Asset);
                    }
                    else if (dto.Asset is Garveno.Translate.Xml.CommerceNode)
                    {
                        commerceNode.Add((Garveno.Translate.Xml.CommerceNode)dto.Asset);
                    }
                    else if (dto.Asset is Garveno.Translate.Xml.Block)
                    {
                        var block = (Garveno.Translate.Xml.Block)dto.Asset;
                        blocks.Add(block);
                        blockToInject.Add(block.Id.ToString(), block);
                    }
                }
            }
            // Pages and commerce nodes claim blocks first; InjectBlockNodes removes each claimed
            // block from blockToInject.
            foreach (var page in pages)
            {
                InjectBlockNodes(page, blockToInject);
            }
            foreach (var node in commerceNode)
            {
                InjectBlockNodes(node, blockToInject);
            }
            // Removing injected blocks
            for (int i = blocks.Count - 1; i >= 0; i--)
            {
                // A block no longer in blockToInject was nested into a page or commerce node, so
                // it is dropped from the top-level list.
                if (!blockToInject.ContainsKey(blocks[i].Id.ToString()))
                {
                    blocks.Remove(blocks[i]);
                }
            }
            // The remaining top-level blocks then claim each other's included blocks.
            foreach (var block in blocks)
            {
                InjectBlockNodes(block, blockToInject);
            }
            for (int i = blocks.Count - 1; i >= 0; i--)
            {
                // A block nested during the previous loop is dropped unless it has included blocks
                // of its own.
                if (!blockToInject.ContainsKey(blocks[i].Id.ToString()) && !blocks[i].IncludedBlocks.Any())
                {
                    blocks.Remove(blocks[i]);
                }
            }
            translationProject.PageAssets = pages.ToArray();
            translationProject.CommerceNodeAssets = commerceNode.ToArray();
            translationProject.BlockAssets = blocks.ToArray();
            // Serialized with an empty namespace mapping so no xmlns declarations are written,
            // then encoded as UTF-8 without a byte order mark.
            var utF8StringWriter = new Utf8StringWriter();
            _wrappedAssetSerializer = new XmlSerializer(typeof(Garveno.Translate.Xml.TranslationProject),
                                                                            new[] {
                                                                                typeof(Garveno.Translate.Xml.Information),
                                                                                typeof(Garveno.Translate.Xml.TargetLanguages),
                                                                                typeof(Garveno.Translate.Xml.GenericString[]),
                                                                                typeof(Garveno.Translate.Xml.Page),
                                                                                typeof(Garveno.Translate.Xml.CommerceNode),
                                                                                typeof(Garveno.Translate.Xml.Block),
                                                                                typeof(Garveno.Translate.Xml.Block[]),
                                                                                typeof(Garveno.Translate.Xml.Link),
                                                                                typeof(Garveno.Translate.Xml.Link[]),
                                                                                typeof(System.Xml.XmlCDataSection)
                                                                          });
            // add this to remove namespace
            var ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            _wrappedAssetSerializer.Serialize(utF8StringWriter, translationProject, ns);
            var encoding = new UTF8Encoding(false);
            var bytes = encoding.GetBytes(utF8StringWriter.ToString());
            // The wrapped asset uses the translation project ID as its EPiServerPageID and gets a
            // newly created AssetID.
            return new SendProjectAssetModel()
            {
                EPiServerPageID = model.EPiServerTranslationProjectID,
                Name = model.ProjectName,
                FileBytes = bytes,
                AssetID = ConnectorHelper.CreateId(),
                TargetLanguages = model.TargetLanguages
            };
        }

        /// <summary>
        /// For each Block Node where one or more id of included block was added to the same level of block for sending, we set those Infomations of BlockData to corresponding block node
        /// </summary>
        private static void InjectBlockNodes(Garveno.Translate.Xml.IAssetDtoType targetNode, Dictionary<string, Garveno.Translate.Xml.Block> availableBlocks)
        {
            // Nesting is depth-first: a claimed block immediately claims its own included blocks.
            // Claimed blocks leave the dictionary, so each block is nested at most once even when
            // several nodes reference it.
            if (targetNode.IncludedBlockIds == null || targetNode.IncludedBlockIds.Length == 0)
            {
                return; // Nothing to do.
            }
            else
            {
                List<Garveno.Translate.Xml.Block> includedBlock = new List<Garveno.Translate.Xml.Block>();
                for (int i = 0; i < targetNode.IncludedBlockIds.Length; i++)
                {
                    if (availableBlocks.ContainsKey(targetNode.IncludedBlockIds[i]))
                    {
                        Garveno.Translate.Xml.Block addingBlock = availableBlocks[targetNode.IncludedBlockIds[i]];
                        includedBlock.Add(addingBlock);
                        availableBlocks.Remove(targetNode.IncludedBlockIds[i]);
                        targetNode.IncludedBlockIds[i] = string.Empty; // Empty strings will be skipped in serialization process from the ignoring nil attribute
                        // Check to see if the content we are injecting containes any included blocks we should also inject
                        if (addingBlock.IncludedBlockIds != null && addingBlock.IncludedBlockIds.Length != 0)
                        {
                            InjectBlockNodes(addingBlock, availableBlocks);
                        }
                    }
                }
                targetNode.IncludedBlocks = includedBlock.ToArray();
                // Only IDs that were not found remain. A node referencing 5 and 8, with only 5
                // available, keeps 8 in IncludedBlockIds and block 5 in IncludedBlocks.
                targetNode.IncludedBlockIds = targetNode.IncludedBlockIds.Where(x => !x.IsNullOrEmpty()).ToArray();
            }
        }

        /// <summary>
        /// Update statistic for project in project tracking
        /// </summary>
        public static async Task StartStatistics()
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
            var projects = contentRepository.GetChildren<TranslationProject>(workspace.ContentLink, LanguageSelector.MasterLanguage());
            foreach (var translationProject in projects)
            {
                // Projects whose statistics have already run and that are Cancelled or Cancelling
                // are skipped; all others are recalculated and saved when needed.
                if (translationProject.IsRunStatictis && (translationProject.Status == TranslationProjectStatusEnum.Cancelled || translationProject.Status == TranslationProjectStatusEnum.Cancelling)) continue;
                GetStatisticsProject(translationProject, contentRepository, workspace);
            }
            await Task.Yield();
        }

        public static void GetStatisticsProject(TranslationProject project, IContentRepository contentRepository, Workspace workspace)
        {
            // Recomputes a project's asset count, language count and import, publish and delivery
            // flags on a clone, then saves it as published. It saves only when assets were counted
            // or this is the first run, the one that sets IsRunStatictis.
            var processStatistics = false;
            var tempProject = (TranslationProject)project.CreateWritableClone();
            tempProject.HasSameStatusAtLanguageLevel = true;
            if (tempProject.Assets != null)
            {
                var listAsset = contentRepository.GetChildren<TranslationProjectAsset>(tempProject.ContentLink, LanguageSelector.MasterLanguage());
                tempProject.AssetCount = listAsset.Count();
                // Languages counts distinct target languages: assets for fr, fr and de give
                // AssetCount 3 and Languages 2.
                tempProject.Languages = listAsset.Select(c => c.TargetLanguage).Distinct().Count();
                // DeliveryAvailable is true when any group of assets sharing an
                // EPiServerTargetLanguage passes ProjectHelper.HasDeliveryAvailable.
                tempProject.DeliveryAvailable = listAsset.GroupBy(c => c.EPiServerTargetLanguage).ToDictionary(c => c.Key, c => c).Any(x => ProjectHelper.HasDeliveryAvailable(x.Value));
                // CanImport and CanPublish are true only when ProjectHelper allows the action for
                // all assets and no language is already queued for it.
                tempProject.CanImport = ProjectHelper.CanImportAll(tempProject, listAsset) && !(tempProject.GetImportLanguages(workspace.LanguageMappingXML) != null && tempProject.GetImportLanguages(workspace.LanguageMappingXML).Count > 0);
                tempProject.CanPublish = ProjectHelper.CanPublishAll(tempProject, listAsset) && !(tempProject.GetPublishLanguages(workspace.LanguageMappingXML) != null && tempProject.GetPublishLanguages(workspace.LanguageMappingXML).Count > 0);
                tempProject.HasSameStatusAtLanguageLevel = ProjectHelper.HasSameStatusAtLanguageLevel(tempProject, listAsset);
                processStatistics = true;
            }
            if (!tempProject.IsRunStatictis)
            {
                tempProject.IsRunStatictis = true;
                processStatistics = true;
            }
            if (processStatistics)
            {
                contentRepository.Save(tempProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
            }
        }

        public static void GetStatisticsProjectAsset(TranslationProject translationProject, IContentRepository contentRepository, Workspace workspace)
        {
            // Builds a model for each target language with delivery, import and publish flags. A
            // language already queued for import or publish gets false for that flag.
            if (translationProject?.Assets != null)
            {
                var listLanguage = contentRepository.GetChildren<TranslationProjectAsset>(translationProject.ContentLink, LanguageSelector.MasterLanguage())
                                        .GroupBy(c => c.TargetLanguage).ToDictionary(c => c.Key, c => c.AsEnumerable());
                foreach (var model in listLanguage)
                {
                    var projectTranslationLanguageModel = new ProjectTranslationLanguageModel
                    {
                        Assets = ProjectLanguage.Assets,
                        SourceLanguages = translationProject.SourceLanguage,
                        TargetLanguages = model.Value.FirstOrDefault().TargetLanguage,
                        ProjectId = translationProject.ContentLink.ID.ToString()
                    };
                    projectTranslationLanguageModel.DeliveryAvailable = ProjectHelper.HasDeliveryAvailable(model.Value);
                    projectTranslationLanguageModel.CanImport = (ProjectHelper.CanImport(translationProject, model.Value)) && !(translationProject.GetImportLanguages(workspace.LanguageMappingXML) != null && translationProject.GetImportLanguages(workspace.LanguageMappingXML).Contains(projectTranslationLanguageModel.TargetLanguages));
                    projectTranslationLanguageModel.CanPublish = (ProjectHelper.CanPublish(translationProject, model.Value)) && !(translationProject.GetPublishLanguages(workspace.LanguageMappingXML) != null && translationProject.GetPublishLanguages(workspace.LanguageMappingXML).Contains(projectTranslationLanguageModel.TargetLanguages));
                }
            }
        }

        public static void SetApiSetting(ApiSetting apiSetting)
        {
            // Stores the settings used by sending, cancellation checks, archiving and status
            // queries; call it before those.
            _apiSetting = apiSetting;
        }
        public static async Task ArchiveProject(string jobId)
        {
            // Archives the job on the translation service, using a fresh service instance that
            // also replaces the shared one.
            _instanceContentApiService = new ContentApiService(_apiSetting, _garvenoLogService);
            await _instanceContentApiService.PutJobArchive(_apiSetting.AuthProvider, jobId).ConfigureAwait(false);
        }
        public static async Task UnArchiveProject(string jobId)
        {
            // Reverses ArchiveProject for the job, again storing a fresh service instance in the
            // shared field.
            _instanceContentApiService = new ContentApiService(_apiSetting, _garvenoLogService);
            await _instanceContentApiService.PutJobUnArchive(_apiSetting.AuthProvider, jobId).ConfigureAwait(false);
        }
        public static async Task<List<StatusUpdate>> GetProjectStatues()
        {
            // Fetches job status updates; returns null when the response itself is null. This
            // instance is created without the log service.
            _instanceContentApiService = new ContentApiService(_apiSetting);
            var listStatus = await _instanceContentApiService.GetJobsStatusUpdates(_apiSetting.AuthProvider).ConfigureAwait(false);
            return listStatus?.Embedded.StatusUpdates;
        }
        public static async Task<TranslationJob> GetTransactionJob(string jobId)
        {
            // Loads one job by ID through a new service instance created without the log service.
            _instanceContentApiService = new ContentApiService(_apiSetting);
            var job = await _instanceContentApiService.GetTransactionJob(_apiSetting.AuthProvider, jobId).ConfigureAwait(false);
            return job;
        }
        private static async Task ApproveTranslate(string jobId, IMyLogger logger)
        {
            // Approves every request of a job; after a debug log it returns early when the job has
            // no requests.
            _instanceContentApiService = new ContentApiService(_apiSetting, _garvenoLogService);
            var result = await _instanceContentApiService.GetRequests(_apiSetting.AuthProvider, jobId).ConfigureAwait(false);
            if (result?.Embedded?.Requests == null || result.Embedded?.Requests.Count == 0)
            {
                logger.LogDebug("ApproveTranslate:: Error: Could not get requests of jobId" + jobId);
                return;
            }
            List<Request> requests = result.Embedded.Requests;
            List<string> requestIds = new List<string>();
            if (requests != null)
            {
                requestIds.AddRange(requests.Select(request => request.RequestId));
            }
            ArrayOfRequestIds requestIdsArray = new ArrayOfRequestIds
            {
                RequestIds = requestIds
            };
            await _instanceContentApiService.PutApproveTranslatedAssets(_apiSetting.AuthProvider, jobId, requestIdsArray).ConfigureAwait(false);
        }


        private static bool IsContentPublished(IContent content)
        {
            // True when the platform's published-state assessor reports the content as Published.
            // DoPublishItem uses it on the newest source version.
            var publishedStateAssessor = ServiceLocator.Current.GetInstance<IPublishedStateAssessor>();
            return publishedStateAssessor.IsPublished(content, PagePublishedStatus.Published);
        }

        private static async Task<string> GetAccessToken(ApiSetting setting)
        {
            // Gets an access token with the client credentials grant against the OAuth URL from
            // the settings. The temporary settings object is used to build a service instance that
            // replaces the shared one.
            var tempSetting = new ApiSetting { RestUrl = setting.OAuthRestUrl, Client_Id = setting.Client_Id, Client_Secret = setting.Client_Secret, Grant_Type = "client_credentials" };
            _instanceContentApiService = new ContentApiService(tempSetting, _garvenoLogService);
            var tokenObject = await _instanceContentApiService.GetAccessTokenAuthor2(tempSetting).ConfigureAwait(false);
            return tokenObject.AccessToken;
        }
    }
}
