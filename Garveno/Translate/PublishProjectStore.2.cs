/*
 * Handles publish and cancel requests for a translation project through an EPiServer REST store.
 * Post reads the project as a writable clone and refuses if a publish was stamped within the last
 * day. Otherwise it stamps DoPublish, saves and starts TranslationBackgroundWorkJob. Delete
 * cancels the project at the ClayTablet service, using the first Workspace under the root page,
 * then resets the project's status and progress. Both save with Publish and ForceCurrentVersion,
 * and both report failures inside a ResultModel instead of throwing. Get and Put only echo their
 * verb.
 */
using System;
using System.Linq;
using System.Web;
using EPiServer.Shell.Services.Rest;

namespace Garveno.Translate
{
    //http://world.episerver.com/documentation/Items/Developers-Guide/EPiServer-Framework/9/Services/Adding-RESTful-Services/

    [RestStore("publishprojectstore")]
    public class PublishProjectStore : RestControllerBase
    {
        public RestResult Get()
        {
            return Rest("Get");
        }

        public RestResult Post(string entity)
        {
            //work around since can't post with parameters to the store url
            if (entity.Contains("_"))
            {
                // Only the text before the first underscore is kept as the project id, so
                // "57_1699" becomes "57" and the suffix is dropped.
                entity = entity.Split('_')[0];
            }

            ResultModel result = new ResultModel { Result = "Post" };
            var contentRepository = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<EPiServer.IContentRepository>();

            var project = contentRepository.Get<TranslationProject>(new EPiServer.Core.ContentReference(int.Parse(entity)), EPiServer.Core.LanguageSelector.MasterLanguage()).CreateWritableClone() as TranslationProject;

            if (project == null)
            {
                result.Error = true;
                result.ErrorMessage = "Can not clone project item";
                return Rest(result);
            }

            // A DoPublish stamp younger than 24 hours blocks a new publish. A stamp 10 hours old
            // gives 10 < 24 and is refused, while one 30 hours old passes. A stamp in the future
            // gives negative hours and is also refused.
            if (project.DoPublish.HasValue && DateTime.UtcNow.Subtract(project.DoPublish.Value).TotalHours < 24d)
            {
                result.Error = true;
                result.ErrorMessage = "Publish is already in progress.";
                return Rest(result);
            }
            
            try
            {
                // The stamp is saved together with the publish, so the 24-hour guard above sees it
                // on the next request.
                project.DoPublish = DateTime.UtcNow;

                contentRepository.Save(project, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceCurrentVersion, EPiServer.Security.AccessLevel.NoAccess);
                TranslationBackgroundWorkJob.Start();
            }
            catch (Exception ex)
            {
                // Clearing the stamp and saving again keeps a failed attempt from blocking retries
                // for the next 24 hours.
                project.DoPublish = null;
                contentRepository.Save(project, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceCurrentVersion, EPiServer.Security.AccessLevel.NoAccess);
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }
            
            return Rest(result);
        }


        public RestResult Put(string entity)
        {
            return Rest(new ResultModel { Result = "Put" });
        }

        public RestResult Delete(EPiServer.Core.ContentReference id)
        {
            ResultModel result = new ResultModel { Result = "Delete" };
            try
            {
                var contentRepository = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<EPiServer.IContentRepository>();
                var project = (TranslationProject)contentRepository.Get<TranslationProject>(id, EPiServer.Core.LanguageSelector.MasterLanguage()).CreateWritableClone();
                // Status 0 marks a project that was not sent for translation.
                // TranslationProjectStore.Post accepts only such projects, so resetting Status to
                // 0 below lets a cancelled project be sent again.
                if (project.Status == 0)
                {
                    result.ErrorMessage = "Cant cancel projects not sent for translation";
                    result.Error = true;
                    return Rest(result);
                }

                // Connection settings come from the first Workspace under the root page. Any
                // failure from here through the save ends in the catch, and its message is
                // returned.
                var ws = contentRepository.GetChildren<Workspace>(EPiServer.Core.ContentReference.RootPage, EPiServer.Core.LanguageSelector.MasterLanguage()).FirstOrDefault();
                ClayTablet.ClayTabletService ctservice = new ClayTablet.ClayTabletService(Garveno.Translate.Helpers.LogHelper.GetLogger());
                ctservice.Connect(ws.SourceXML, ws.TargetXML, false);
                ctservice.CancelProject(project.ClayTabletID);

                project.Status = 0;
                project.PercentageCompleted = 0;

                contentRepository.Save(project, EPiServer.DataAccess.SaveAction.Publish | EPiServer.DataAccess.SaveAction.ForceCurrentVersion, EPiServer.Security.AccessLevel.NoAccess);
            }
            catch (Exception e)
            {
                result.Error = true;
                result.ErrorMessage = e.Message;
            }

            return Rest(result);
        }
    }
}
