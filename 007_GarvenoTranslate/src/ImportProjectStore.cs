/*
 * Exposes a REST store through which the UI starts an import or cancels a translation project,
 * while Get and Put just echo their verb. Post loads the project named by its numeric content ID
 * in the master language, stamps DoImport with the UTC time, publishes a new version and starts
 * TranslationBackgroundWorkJob. Delete asks the ClayTablet service to cancel the project, then
 * resets its status and progress. Both return a ResultModel whose Error and ErrorMessage carry
 * failures instead of throwing.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Logging;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using System;
using System.Linq;

namespace Garveno.Translate
{
    [RestStore("importprojectstore")]
    public class ImportProjectStore : RestControllerBase
    {
        public RestResult Get()
        {
            return Rest("Get");
        }

        public RestResult Post(string entity)
        {
            //Import
            var result = new ResultModel { Result = "Post" };

            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            // entity is parsed as an integer content ID before the try, so a non-numeric value
            // throws FormatException out of the method instead of becoming an error result.
            var project = (TranslationProject)contentRepository.Get<TranslationProject>(new ContentReference(int.Parse(entity)), LanguageSelector.MasterLanguage()).CreateWritableClone();

            // DoImport acts as an in-progress marker. One stamped 3 hours ago gives 3 < 24 and the
            // request is refused, while one older than 24 hours is treated as stale and
            // overwritten.
            if (project.DoImport != null && DateTime.UtcNow.Subtract(project.DoImport.Value).TotalHours < 24)
            {
                result.Error = true;
                result.ErrorMessage = "Import is already in progress.";
                return Rest(result);
            }

            try
            {
                project.DoImport = DateTime.UtcNow;
                contentRepository.Save(project, SaveAction.Publish | SaveAction.ForceNewVersion, AccessLevel.NoAccess);
                TranslationBackgroundWorkJob.Start();
            }
            catch(Exception ex)
            {
                // Clearing the marker on failure keeps a failed start from blocking new imports
                // for the next 24 hours.
                project.DoImport = null;
                contentRepository.Save(project, SaveAction.Publish | SaveAction.ForceNewVersion, AccessLevel.NoAccess);
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }
            

            return Rest(result);
        }

        public RestResult Put(string entity)
        {
            return Rest(new ResultModel { Result = "Put" });
        }

        public RestResult Delete(ContentReference id)
        {
            var result = new ResultModel { Result = "Delete" };
            try
            {
                IContentRepository contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                var project = (TranslationProject)contentRepository.Get<TranslationProject>(id, LanguageSelector.MasterLanguage()).CreateWritableClone();
                // A project that was never sent has nothing to cancel, so it is rejected without
                // contacting ClayTablet.
                if (project.Status == DataAbstraction.RuntimeModel.prototype_TranslationProjectModelStatus.NotSent)
                {
                    result.ErrorMessage = "Cant cancel projects not sent for translation";
                    result.Error = true;
                    return Rest(result);
                }

                // The workspace supplies the connection XML. If there is none under the root,
                // reading SourceXML throws and the catch reports that exception's message.
                var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
                var clayTablet = new ClayTablet.ClayTabletService(Helpers.LogHelper.GetLogger());
                clayTablet.Connect(workspace.SourceXML, workspace.TargetXML, false);
                clayTablet.CancelProject(project.ClayTabletID);
                project.Status = DataAbstraction.RuntimeModel.prototype_TranslationProjectModelStatus.NotSent;
                project.PercentageCompleted = 0;
                contentRepository.Save(project, SaveAction.Publish | SaveAction.ForceNewVersion, AccessLevel.NoAccess);
            }
            catch(Exception ex)
            {
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }

            return Rest(result);
        }
        
    }
}
