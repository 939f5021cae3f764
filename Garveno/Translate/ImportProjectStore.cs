/*
 * Controls importing and cancelling a translation project. Post stamps DoImport with the current
 * UTC time, publishes, and starts the background job; it refuses while an earlier stamp is under
 * 24 hours old. Delete cancels the project at the external translation service, using the first
 * workspace's connection settings. It then resets the project's status and percentage to zero. Get
 * and Put only echo their verb.
 */
using Garveno.Translate.Extensions;
using EPiServer;
using EPiServer.Core;
using EPiServer.Core.Internal;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.Shell.Services.Rest;
using EPiServer.Web;
using System;
using System.Linq;
using EPiServer.ServiceLocation;
using FenbeRio.Workspace.Helpers;
using Garveno.Translate.Helpers;

namespace Garveno.Translate
{
    [RestStore("importprojectstore")]
    public class ImportProjectStore : RestControllerBase
    {
        /// <summary>
        /// Not implemented
        /// </summary>
        /// <returns></returns>
        public RestResult Get()
        {
            return Rest("Get");
        }

        /// <summary>
        /// Starts the import of the translated content of the project
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public RestResult Post(string entity)
        {
            var results = new ResultModel() {Result = "Post"};
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

            // The entity must be the numeric project id. int.Parse runs outside the try, so bad
            // input throws instead of returning an error result.
            var content = contentRepository.Get<TranslationProject>(new ContentReference(int.Parse(entity)), LanguageSelector.MasterLanguage());
            var clonedContent = content.CreateWritableClone() as TranslationProject;

            if (clonedContent == null)
            {
                results.Error = true;
                results.ErrorMessage = "Can not clone project item";
                return Rest(results);
            }

            // A stamp under 24 hours old blocks a new import. For example, a stamp at 10:00 UTC
            // refuses a request at 20:00 (10 h) but allows one at 11:00 the next day (25 h).
            if (clonedContent.DoImport != null && DateTime.UtcNow.Subtract((DateTime)clonedContent.DoImport).TotalHours < 24)
            {
                results.Error = true;
                results.ErrorMessage = "Import is already in progress.";
                return Rest(results);
            }
            try
            {
                // The stamp is published before the job starts, so a second request arriving
                // meanwhile hits the 24-hour check.
                clonedContent.DoImport = DateTime.UtcNow;
                contentRepository.Save(clonedContent, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                TranslationBackgroundWorkJob.Start();
            }
            catch(Exception e)
            {
                // On failure the stamp is cleared and republished, so a retry is not blocked for
                // 24 hours. The exception message goes back to the client.
                clonedContent.DoImport = null;
                contentRepository.Save(clonedContent, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                results.Error = true;
                results.ErrorMessage = e.Message;
            }

            return Rest(results);
        }

        /// <summary>
        /// Not inmplemented 
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public RestResult Put(string entity)
        {
            var result = new ResultModel {Result = "Put"};
            return Rest(result);
        }

        /// <summary>
        /// Cancels the Translation Project at the translation service via the RESTAPI
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public RestResult Delete(ContentReference id)
        {
            var result = new ResultModel {Result = "Delete"};
            try
            {
                var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

                var content = contentRepository.Get<TranslationProject>(id, LanguageSelector.MasterLanguage());
                var clonedContent = (TranslationProject) content.CreateWritableClone();

                // Status 0 is treated as not sent, so there is nothing to cancel.
                if (clonedContent.Status == 0)
                {
                    result.ErrorMessage = "Cant cancel projects not sent for translation";
                    result.Error = true;
                    return Rest(result);
                }

                // The first Workspace under the root page supplies the SourceXML and TargetXML
                // used to connect to the service.
                var workspaces = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage());
                var workspace = workspaces.FirstOrDefault();
                var clayTablet = new ClayTablet.ClayTabletService(LogHelper.GetLogger());

                clayTablet.Connect(workspace.SourceXML, workspace.TargetXML, false);
                clayTablet.CancelProject(clonedContent.ClayTabletID);

                // Resetting Status to 0 makes the project editable again through EditorStore.Post,
                // which rejects any Status above zero.
                clonedContent.Status = 0;
                clonedContent.PercentageCompleted = 0;

                contentRepository.Save(clonedContent, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
            }
            catch (Exception ex)
            {
                // Any failure while loading, connecting, cancelling or saving is reported as an
                // error result instead of being thrown.
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }
            return Rest(result);
        }
    }
}
