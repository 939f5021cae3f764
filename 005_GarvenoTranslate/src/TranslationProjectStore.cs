/*
 * Serves the "translationprojectstore" REST endpoint for the translation project lifecycle. Get
 * loads a project and reports whether any asset is ready to import or to publish. Post validates a
 * NotSent project, marks it Importing and starts TranslationBackgroundWorkJob, which performs the
 * actual send. Put refreshes the stored progress from the ClayTablet service through GetStatus and
 * saves it. All reads use the master language, and all saves publish the current version without
 * an access check.
 */
using ClayTablet;
using ClayTablet.Model;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate.Helpers;
using System;
using System.Linq;

namespace Garveno.Translate
{
    [RestStoreAttribute("translationprojectstore")]
    public class TranslationProjectStore : RestControllerBase
    {
        #region Parent Methods

        /// <summary>
        /// The id is parsed by ContentReference, so forms such as "57" or "57_3" with a version are
        /// accepted.
        /// </summary>
        public RestResult Get(string id)
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            ContentReference reference = new ContentReference(id);

            TranslationProject translationProject = contentRepository.Get<TranslationProject>(reference, LanguageSelector.MasterLanguage());

            bool isEditable = false;
            if (translationProject.Assets != null)
            {
                // Editable is true when some asset is fully translated but not yet imported. For
                // example, one asset at 100 with no ImportedDate makes it true, while assets at 80
                // or already imported do not.
                isEditable = translationProject.Assets.Items.Select(x => x.ContentLink)
                    .Select(a => contentRepository.Get<TranslationProjectAsset>(a, LanguageSelector.MasterLanguage()))
                    .Any(asset => asset.PercentageComplete == 100 && !asset.ImportedDate.HasValue);
            }

            bool isPublishable = false;
            if (translationProject.Assets != null)
            {
                // Publishable is true when some asset has been imported but not yet published.
                // Each asset is loaded again here, independently of the check above.
                isPublishable = translationProject.Assets.Items.Select(x => x.ContentLink)
                    .Select(a => contentRepository.Get<TranslationProjectAsset>(a, LanguageSelector.MasterLanguage()))
                    .Any(asset => asset.ImportedDate.HasValue && !asset.PublishedDate.HasValue);
            }


            return Rest(translationProject.ToResult(isEditable, isPublishable));
        }

        /// <summary>
        /// Reads remote progress and writes it onto the passed project, which is also returned.
        /// Errors from the service are stored on the project's Error and ErrorMessage instead of
        /// being thrown, so Put still saves them. If no Workspace exists, the project is returned
        /// unchanged.
        /// </summary>
        private TranslationProject GetStatus(TranslationProject translationProject)
        {
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();

            if (workspace != null)
            {
                var claytablet = new ClayTabletService(LogHelper.GetLogger());
                claytablet.Connect(workspace.SourceXML, workspace.TargetXML, false);

                try
                {
                    var project = claytablet.ReadProject(translationProject.ClayTabletID);

                    if (project.HandleResults.FirstOrDefault() != null)
                    {
                        // Progress never moves backwards. If the stored value is 60 and the
                        // highest reported TranslationPercentage is 40, the value stays 60. If the
                        // reported value is 75, it becomes 75.
                        translationProject.PercentageCompleted = Math.Max(project.HandleResults.Max(x => x.TranslationPercentage), translationProject.PercentageCompleted);
                    }

                }
                catch (Exception ex)
                {
                    translationProject.Error = true;
                    translationProject.ErrorMessage = ex.Message;
                }
            }

            return translationProject;
        }

        public RestResult Post(string entity)
        {
            var result = new ResultModel { Result = "Post" };
            IContentRepository contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

            TranslationProject translationProject = null;

            try
            {
                translationProject = contentRepository.Get<TranslationProject>(new ContentReference(int.Parse(entity)), LanguageSelector.MasterLanguage());
                var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();

                // Only NotSent projects can be sent. Any other status returns an error
                // immediately, before validation runs.
                if (translationProject.Status != (int)TranslationProjectStatus.NotSent)
                {
                    result.Error = true;
                    result.ErrorMessage = "<br/>This project has already been sent in for translation.";
                    return Rest(result);
                }

                // Validation messages are collected into one string, each prefixed with <br/>, so
                // the client can show every problem at once.
                string errorStr = "";
                if (translationProject.Content == null || translationProject.Content.Count == 0)
                {
                    errorStr += "<br/>No content selected for translation.";
                }

                if (string.IsNullOrEmpty(translationProject.SourceLanguage))
                {
                    errorStr += "<br/>No source language selected.";
                }

                if (string.IsNullOrEmpty(translationProject.TargetLanguages))
                {
                    errorStr += "<br/>No target language selected.";
                }

                // TargetLanguages is a single string and Contains does substring matching. For
                // example, source "en" with targets "de,en" is rejected.
                if (!string.IsNullOrEmpty(translationProject.SourceLanguage) && (translationProject.TargetLanguages != null && translationProject.TargetLanguages.Contains(translationProject.SourceLanguage)))
                {
                    errorStr += "<br/>Source and target language cannot be the same.";
                }

                // EndDate is compared with local time, so an end date already in the past fails
                // validation.
                if (translationProject.EndDate < DateTime.Now)
                {
                    errorStr += "<br/>End date is incorrect.";
                }

                // Missing license information on the Workspace is reported together with the other
                // validation problems rather than on its own.
                if (string.IsNullOrEmpty(workspace.SourceXML) || string.IsNullOrEmpty(workspace.TargetXML))
                {
                    errorStr += "<br/>Please specify your license information in settings.";
                }


                if (!string.IsNullOrEmpty(errorStr))
                {
                    result.Error = true;
                    result.ErrorMessage = errorStr;

                    return Rest(result);
                }



                // The status must be saved as Importing before the job starts. It also makes a
                // repeated Post fail the NotSent check.
                translationProject.Status = (int)TranslationProjectStatus.Importing;
                contentRepository.Save(translationProject, SaveAction.ForceCurrentVersion | SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);
                TranslationBackgroundWorkJob.Start();
            }
            catch (Exception ex)
            {
                // The status is rolled back only if the project was loaded. A parse or load
                // failure leaves nothing to undo.
                if(translationProject != null)
                {
                    translationProject.Status = (int)TranslationProjectStatus.NotSent;
                    contentRepository.Save(translationProject, SaveAction.ForceCurrentVersion | SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);
                }

                result.Error = true;
                result.ErrorMessage = ex.Message;
            }

            return Rest(result);
        }

        /// <summary>
        /// The entity is a content reference string. The project is refreshed from the service and
        /// saved even when GetStatus recorded an error on it.
        /// </summary>
        public RestResult Put(string entity)
        {
            var result = new ResultModel { Result = "Put" };

            try
            {
                var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

                ContentReference reference = new ContentReference(entity);
                TranslationProject translationProject = contentRepository.Get<TranslationProject>(reference, LanguageSelector.MasterLanguage());

                translationProject = GetStatus(translationProject);

                contentRepository.Save(translationProject, SaveAction.ForceCurrentVersion | SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);
            }
            catch (Exception ex)
            {
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }

            return Rest(result);
        }

        /// <summary>
        /// Returns the fixed string "Delete".
        /// </summary>
        public RestResult Delete(ContentReference id)
        {
            return Rest("Delete");
        }

        #endregion
    }
}
