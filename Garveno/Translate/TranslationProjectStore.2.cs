/*
 * Backs the translation project view. Get reports a project's state, Post validates a project and
 * hands it to the background translation job, and Put refreshes its progress from the ClayTablet
 * service. Projects are read in the master language, and writes go through a writable clone saved
 * with Publish and ForceCurrentVersion. Status is the shared flag: 0 means not sent, Post moves it
 * to 101, and a failed send puts it back to 0. Errors are returned in a ResultModel instead of
 * being thrown.
 */
using System;
using System.Linq;
using System.Web;
using EPiServer.Shell.Services.Rest;
using EPiServer.Core;
using EPiServer;
using EPiServer.ServiceLocation;

namespace Garveno.Translate
{
    //http://world.episerver.com/documentation/Items/Developers-Guide/EPiServer-Framework/9/Services/Adding-RESTful-Services/

    [RestStore("translationprojectstore")]
    public class TranslationProjectStore : RestControllerBase
    {

        public RestResult Get(String id)
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            ContentReference cr = new ContentReference(id);
            var translationProject = contentRepository.Get<TranslationProject>(cr, LanguageSelector.MasterLanguage());

            bool readyToPublish = false;
            if (translationProject.Assets != null)
            {
                // An asset counts as ready when its translation has reached 100 percent but it has
                // not been imported; one such asset is enough.
                readyToPublish = translationProject.Assets.Items.Select(x => x.ContentLink).Select(a => contentRepository.Get<TranslationProjectAsset>(a, LanguageSelector.MasterLanguage())).Any(asset => asset.PercentageComplete == 100 && asset.ImportedDate == null);
            }

            bool importing = false;
            if (translationProject.Assets != null)
            {
                // Importing means some asset has an ImportedDate but no PublishedDate. This second
                // pass loads every asset from the repository again.
                importing = translationProject.Assets.Items.Select(x => x.ContentLink).Select(a => contentRepository.Get<TranslationProjectAsset>(a, LanguageSelector.MasterLanguage())).Any(asset => asset.ImportedDate != null && asset.PublishedDate == null);
            }

            return Rest(translationProject.ToResult(readyToPublish, importing));
        }

        /// <summary>
        /// Merges remote progress into the given project without saving it; Put saves the result.
        /// With no Workspace the project comes back unchanged.
        /// </summary>
        private TranslationProject GetStatus(TranslationProject translationProject)
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var ws = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, EPiServer.Core.LanguageSelector.MasterLanguage()).FirstOrDefault();

            if (ws != null)
            {
                ClayTablet.ClayTabletService ctservice = new ClayTablet.ClayTabletService(Garveno.Translate.Helpers.LogHelper.GetLogger());
                ctservice.Connect(ws.SourceXML, ws.TargetXML, false);

                try
                {
                    var projectInfo = ctservice.ReadProject(translationProject.ClayTabletID);

                    // Checking for a first element keeps Max from running on an empty sequence,
                    // which would throw.
                    if (projectInfo.HandleResults.FirstOrDefault() != null)
                    {
                        // Progress never goes down. A stored 60 with remote values 40 and 55 stays
                        // 60, while a remote 80 raises it to 80.
                        translationProject.PercentageCompleted = Math.Max(projectInfo.HandleResults.Max(x => x.TranslationPercentage), translationProject.PercentageCompleted);
                    }
                }
                catch(Exception e)
                {
                    // Remote errors are recorded on the project instead of rethrown, so Put still
                    // saves the progress and the error together.
                    translationProject.Error = true;
                    translationProject.ErrorMessage = e.Message;
                }
            }

            return translationProject;

        }

        public RestResult Post(string entity)
        {
            ResultModel result = new ResultModel { Result = "Post" };
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

            TranslationProject translationProject = null;
            try
            {
                translationProject = (TranslationProject)contentRepository.Get<TranslationProject>(new ContentReference(int.Parse(entity)), LanguageSelector.MasterLanguage()).CreateWritableClone();
                var ws = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();

                // Any nonzero Status means the project was already submitted, and nothing is
                // changed.
                if (translationProject.Status != 0)
                {
                    result.Error = true;
                    result.ErrorMessage = "<br/>This project has already been sent in for translation.";
                    return Rest(result);
                }

                // Each failed check appends its own "<br/>"-prefixed line, so all problems are
                // reported in one response rather than only the first.
                String message = "";


                if (translationProject.Content == null || translationProject.Content.Count == 0)
                {
                    message += "<br/>No content selected for translation.";
                }

                if (String.IsNullOrEmpty(translationProject.SourceLanguage))
                {
                    message += "<br/>No source language selected.";
                }

                if (String.IsNullOrEmpty(translationProject.TargetLanguages))
                {
                    message += "<br/>No target language selected.";
                }

                // TargetLanguages is a comma-separated list. For source "en" and targets "sv,en",
                // the split contains "en" and the check below fails. Codes are compared exactly,
                // so "en" and "EN" differ.
                var tgls = (translationProject.TargetLanguages ?? "").Split(',');

                if (!String.IsNullOrEmpty(translationProject.SourceLanguage) && translationProject.TargetLanguages != null && tgls.Contains(translationProject.SourceLanguage))
                {
                    message += "<br/>Source and target language cannot be the same.";
                }

                // EndDate is compared with local time, and any date earlier than now fails.
                if (translationProject.EndDate < DateTime.Now)
                {
                    message += "<br/>End date is incorrect.";
                }

                if (String.IsNullOrEmpty(ws.SourceXML) || String.IsNullOrEmpty(ws.TargetXML))
                {
                    message += "<br/>Please specify your license information in settings.";
                }

                // When any check failed, nothing is saved and Status stays 0.
                if (!String.IsNullOrEmpty(message))
                {
                    result.Error = true;
                    result.ErrorMessage = message;
                    return Rest(result);
                }

                // Status 101 marks the project as submitted. Saving it before the job starts means
                // a second Post is refused by the Status check above.
                translationProject.Status = 101;
                contentRepository.Save(translationProject, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceCurrentVersion, EPiServer.Security.AccessLevel.NoAccess);
                TranslationBackgroundWorkJob.Start();
            }
            catch (Exception e)
            {
                // If loading succeeded, the project is reset to 0 and saved so it can be submitted
                // again. If the load itself failed, there is nothing to reset.
                if (translationProject != null)
                {
                    translationProject.Status = 0;
                    contentRepository.Save(translationProject, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceCurrentVersion, EPiServer.Security.AccessLevel.NoAccess);
                }
                result.Error = true;
                result.ErrorMessage = e.Message;
            }
            return Rest(result);
        }

        public RestResult Put(string entity)
        {
            ResultModel result = new ResultModel { Result = "Put" };
            try
            {
                var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                var contentReference = new ContentReference(entity);
                var translationProject = (TranslationProject)contentRepository.Get<TranslationProject>(contentReference, LanguageSelector.MasterLanguage()).CreateWritableClone();

                // GetStatus may set Error and ErrorMessage on the clone, and these are saved along
                // with any new percentage.
                translationProject = GetStatus(translationProject);

                contentRepository.Save(translationProject, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceCurrentVersion, EPiServer.Security.AccessLevel.NoAccess);
            }
            catch (Exception e)
            {
                result.Error = true;
                result.ErrorMessage = e.Message;
            }
            return Rest(result);
        }

        public RestResult Delete(EPiServer.Core.ContentReference id)
        {
            return Rest("Delete");
        }
    }
}
