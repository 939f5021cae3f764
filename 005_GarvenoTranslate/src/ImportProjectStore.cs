/*
 * Provides the "importprojectstore" REST endpoint for translation projects. Post starts an import
 * by stamping the project's DoImport time, saving and publishing it, and then starting
 * TranslationBackgroundWorkJob. Delete cancels a project that has been sent, using the ClayTablet
 * connection settings stored on the first Workspace under the root page. The DoImport timestamp
 * works as a lock: for 24 hours after it is set, further Post calls are refused. Get and Put only
 * echo their verb.
 */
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
    [RestStoreAttribute("importprojectstore")]
    public class ImportProjectStore : RestControllerBase
    {
        #region parente methods

        /// <summary>
        /// Returns the fixed string "Get" and reads nothing.
        /// </summary>
        public RestResult Get()
        {
            return Rest("Get");
        }


        /// <summary>
        /// The entity is the project's content ID as a decimal string, so int.Parse throws on any
        /// other text before the try block begins.
        /// </summary>
        public RestResult Post(string entity)
        {
            var result = new ResultModel { Result = "Post" };
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            // A writable clone is needed because content read from the repository is read-only and
            // cannot be changed before Save.
            var translationProject = (TranslationProject)contentRepository.Get<TranslationProject>(new ContentReference(int.Parse(entity)), LanguageSelector.MasterLanguage()).CreateWritableClone();

            // A DoImport mark newer than 24 hours blocks the request. For example, a mark set 3
            // hours ago gives 3 < 24 and the request is refused, while a mark set 25 hours ago no
            // longer blocks.
            if(translationProject.DoImport.HasValue && DateTime.UtcNow.Subtract(translationProject.DoImport.Value).TotalHours < 24)
            {
                result.Error = true;
                result.ErrorMessage = "Import is already in progress.";

                return Rest(result);
            }

            try
            {
                translationProject.DoImport = DateTime.UtcNow;
                // Saving with ForceCurrentVersion and Publish overwrites and publishes the current
                // version instead of creating a draft, and AccessLevel.NoAccess skips the
                // access-rights check. The mark must be saved before the job starts so the job can
                // see it.
                contentRepository.Save(translationProject, SaveAction.ForceCurrentVersion | SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);
                TranslationBackgroundWorkJob.Start();
            }
            catch (Exception ex)
            {
                // Clearing the mark if the save or job start fails lets the user retry at once,
                // instead of being blocked for 24 hours.
                translationProject.DoImport = null;
                contentRepository.Save(translationProject, SaveAction.ForceCurrentVersion | SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);

                result.Error = true;
                result.ErrorMessage = ex.Message;
            }

            return Rest(result);
        }

        public RestResult Put(string entity)
        {
            return Rest(new ResultModel { Result = "Put" });
        }

        /// <summary>
        /// A project whose status is still NotSent is refused. Otherwise the project is cancelled
        /// at the ClayTablet service and its stored status and progress are reset. Any exception is
        /// returned as the error message.
        /// </summary>
        public RestResult Delete(ContentReference id)
        {
            var result = new ResultModel { Result = "Delete" };

            try
            {
                var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

                var translationProject = (TranslationProject)contentRepository.Get<TranslationProject>(id, LanguageSelector.MasterLanguage()).CreateWritableClone();

                if (translationProject.Status == (int)TranslationProjectStatus.NotSent)
                {
                    result.ErrorMessage = "Cant cancel projects not sent for translation";
                    result.Error = true;
                    return Rest(result);
                }

                // Connection settings come from the first Workspace child of the root page.
                var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();

                var claytablet = new ClayTablet.ClayTabletService(LogHelper.GetLogger());
                claytablet.Connect(workspace.SourceXML, workspace.TargetXML, false);

                // The remote cancel happens first, so the local status changes only if that call
                // did not throw.
                claytablet.CancelProject(translationProject.ClayTabletID);
                translationProject.Status = (int)TranslationProjectStatus.NotSent;
                translationProject.PercentageCompleted = 0;
                contentRepository.Save(translationProject, SaveAction.ForceCurrentVersion | SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);
            }
            catch (Exception ex)
            {
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }

            return Rest(result);
        }

        #endregion
    }
}
