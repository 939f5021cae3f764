/*
 * Exposes the "publishprojectstore" REST store, whose working actions are Post, which marks a
 * TranslationProject for publishing, and Delete, which cancels its ClayTablet project. Both load
 * the project in the master language, take a writable clone, change fields and save with
 * ForceCurrentVersion | Publish, so the edit overwrites the current version instead of making a
 * new draft. Post stamps DoPublish as a lock before calling TranslationBackgroundWorkJob.Start.
 * Delete connects ClayTabletService with the license XML held by the first Workspace under the
 * root page.
 */
using System;
using System.Linq;
using EPiServer;
using ClayTablet;
using EPiServer.Core;
using EPiServer.Web;
using EPiServer.DataAbstraction;
using ClayTablet.Model;
using System.Xml.Serialization;
using EPiServer.Logging.Log4Net;
using EPiServer.Logging;
using Garveno.Translate;
using Garveno.Translate.Helpers;
using EPiServer.Logging.Compatibility;
using EPiServer.Shell.Services.Rest;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ViewComposition;
using EPiServer.Core.Internal;
using EPiServer.Shell;

namespace Garveno.Translate
{
	[RestStore("publishprojectstore")]
    public class PublishProjectStore : RestControllerBase
    {

        public RestResult Get()
        {
            return this.Rest("Get");
        }

		public RestResult Post(string entity)
        {
            // Ids may arrive with a suffix after an underscore, and only the part before the first
            // underscore is kept, so "42_3" becomes "42".
            if (entity.Contains("_"))
            {
                entity = entity.Split('_')[0];
            }
            var result = new ResultModel()
            {
                Result = "Post"
            };

            var cr = ServiceLocator.Current.GetInstance<IContentRepository>();
            // This parse and load run outside the try, so a non-numeric id or missing content
            // surfaces as an exception rather than as an error result.
            var translationProject = cr.Get<TranslationProject>(new ContentReference(int.Parse(entity)), LanguageSelector.MasterLanguage()).CreateWritableClone() as TranslationProject;
            // DoPublish works as a 24-hour lock measured in UTC. A stamp from 3 hours ago gives 3
            // < 24 and the request is refused, a stamp from 30 hours ago lets it through, and null
            // always lets it through.
            if (translationProject.DoPublish != null && DateTime.UtcNow.Subtract(translationProject.DoPublish.Value).TotalHours < 24)
            {
                result.Error = true;
                result.ErrorMessage = $"Publish is already in progress.";
                return this.Rest(result);
            }

            try
            {
                translationProject.DoPublish = DateTime.UtcNow;
                cr.Save(translationProject, EPiServer.DataAccess.SaveAction.ForceCurrentVersion | EPiServer.DataAccess.SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);
                TranslationBackgroundWorkJob.Start();
            }
            catch (Exception ex)
            {
                // Clearing the stamp and saving again releases the lock, so a failed save or job
                // start does not block publishing for the next 24 hours.
                translationProject.DoPublish = null;
                cr.Save(translationProject, EPiServer.DataAccess.SaveAction.ForceCurrentVersion | EPiServer.DataAccess.SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }

            return this.Rest(result);
        }

        public RestResult Put(string entity)
        {
            var result = new ResultModel()
            {
                Result = "Put"
            };
            return this.Rest(result);
        }

        public RestResult Delete(ContentReference id)
        {
            var result = new ResultModel()
            {
                Result = "Delete"
            };

            try
            {
                var cr = ServiceLocator.Current.GetInstance<IContentRepository>();
                var translationProject = cr.Get<TranslationProject>(id, LanguageSelector.MasterLanguage()).CreateWritableClone() as TranslationProject;
                // Status 0 is the value TranslationProjectStore.Post requires before sending, so a
                // project still at 0 has nothing to cancel.
                if (translationProject.Status == 0)
                {
                    result.ErrorMessage = $"Cant cancel projects not sent for translation";
                    result.Error = true;
                    return this.Rest(result);
                }

                // With no Workspace this yields null and the Connect call below throws, which the
                // catch turns into an error result.
                var workspace = cr.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
                var claytablet = new ClayTabletService(LogHelper.GetLogger());
                claytablet.Connect(workspace.SourceXML, workspace.TargetXML, false);
                claytablet.CancelProject(translationProject.ClayTabletID);

                // Resetting status and progress to 0 lets TranslationProjectStore.Post accept the
                // project again.
                translationProject.Status = 0;
                translationProject.PercentageCompleted = 0;
                cr.Save(translationProject, EPiServer.DataAccess.SaveAction.ForceCurrentVersion | EPiServer.DataAccess.SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);
            }
            catch(System.Exception ex)
            {
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }

            return this.Rest(result);
        }

    }
}
