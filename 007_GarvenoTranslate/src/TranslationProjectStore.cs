/*
 * Backs the "translationprojectstore" REST store, used to inspect, submit and refresh a
 * TranslationProject. Get sums up the project's assets as two flags for the client. Post validates
 * the project and, if it passes, saves it with status 101 and calls
 * TranslationBackgroundWorkJob.Start. Put pulls progress from ClayTabletService through GetStatus
 * and saves it. Each save uses ForceCurrentVersion | Publish with AccessLevel.NoAccess,
 * overwriting the current version. Connection data comes from the first Workspace under the root
 * page, the same source SettingStore reports.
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
	[RestStore("translationprojectstore")]
    public class TranslationProjectStore : RestControllerBase
    {
        /// <summary>
        /// The id string is parsed by the ContentReference constructor, and every load uses the
        /// master language, so the flags reflect master-language asset versions.
        /// </summary>
        public RestResult Get(string id)
        {
            var cr = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>();
            var contentRef = new ContentReference(id);
            var translationProject = cr.Get<TranslationProject>(contentRef, LanguageSelector.MasterLanguage());
            var notPublished = false;

            if(translationProject.Assets != null)
            {
                // True when any asset has reached 100 percent but carries no ImportedDate.
                notPublished = translationProject.Assets.Items.Select(x => x.ContentLink)
                    .Select(a => cr.Get<TranslationProjectAsset>(a, LanguageSelector.MasterLanguage())).Any(asset => asset.PercentageComplete == 100 && !asset.ImportedDate.HasValue);
            }

            var notReady = false;
            if (translationProject.Assets != null)
            {
                // This second pass reloads every asset and is true when any asset has an
                // ImportedDate but no PublishedDate. With Assets null, both flags stay false.
                notReady = translationProject.Assets.Items.Select(x => x.ContentLink)
                    .Select(a => cr.Get<TranslationProjectAsset>(a, LanguageSelector.MasterLanguage())).Any(asset => asset.ImportedDate != null && asset.PublishedDate == null);
            }

            return this.Rest(translationProject.ToResult(notPublished, notReady));
        }

        /// <summary>
        /// Refreshes PercentageCompleted from the ClayTablet project and returns the same object.
        /// With no Workspace it returns the project untouched, and Connect runs outside the try, so
        /// its failures reach the caller.
        /// </summary>
        private TranslationProject GetStatus(TranslationProject translationProject)
        {
            var workspace = ServiceLocator.Current.GetInstance<IContentRepository>().GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
            if (workspace != null)
            {
                var claytablet = new ClayTabletService(LogHelper.GetLogger());
                claytablet.Connect(workspace.SourceXML, workspace.TargetXML, false);
                try
                {
                    var myProject = claytablet.ReadProject(translationProject.ClayTabletID);
                    // Checking the first handle result guards Max, which would throw on an empty
                    // list.
                    if (myProject.HandleResults.FirstOrDefault() != null)
                    {
                        // Progress never goes down. A stored 60 with results 40 and 55 stays 60,
                        // while a result of 80 raises it to 80.
                        translationProject.PercentageCompleted = Math.Max(myProject.HandleResults.Max(x => x.TranslationPercentage), translationProject.PercentageCompleted);
                    }
                }
                catch (System.Exception ex)
                {
                    // Read failures are recorded on the project instead of thrown, so Put still
                    // saves them and the client can show the message.
                    translationProject.Error = true;
                    translationProject.ErrorMessage = ex.Message;
                }
            }

            return translationProject;
        }

        public RestResult Post(string entity)
        {
            var result = new ResultModel()
            {
                Result = "Post"
            };

            var cr = ServiceLocator.Current.GetInstance<IContentRepository>();
            TranslationProject translationProject = null;
            try
            {
                translationProject = cr.Get<TranslationProject>(new ContentReference(int.Parse(entity)), LanguageSelector.MasterLanguage());
                var workspace = cr.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();

                // Only a project at status 0 may be submitted, and any other value is reported as
                // already sent.
                if (translationProject.Status != 0)
                {
                    result.Error = true;
                    result.ErrorMessage = $"<br/>This project has already been sent in for translation.";
                }
                else
                {
                    // Each message is appended with a leading <br/>, so every failed check is
                    // reported at once as HTML lines.
                    var errors = $"";

                    if (translationProject.Content == null || translationProject.Content.Count == 0)
                    {
                        errors += $"<br/>No content selected for translation.";
                    }

                    if (string.IsNullOrEmpty(translationProject.SourceLanguage))
                    {
                        errors += $"<br/>No source language selected.";
                    }

                    if (string.IsNullOrEmpty(translationProject.TargetLanguages))
                    {
                        errors += $"<br/>No target language selected.";
                    }

                    // Contains is a substring test on the TargetLanguages string, so source "sv"
                    // with targets "sv,da" is rejected.
                    if (!string.IsNullOrEmpty(translationProject.SourceLanguage) && translationProject.TargetLanguages != null && translationProject.TargetLanguages.Contains(translationProject.SourceLanguage))
                    {
                        errors += $"<br/>Source and target language cannot be the same.";
                    }

                    // EndDate is compared with local time, so an end date that has already passed
                    // fails.
                    if (translationProject.EndDate < DateTime.Now)
                    {
                        errors += $"<br/>End date is incorrect.";
                    }

                    // A missing Workspace makes this line throw, which lands in the catch below.
                    if (string.IsNullOrEmpty(workspace.SourceXML) || string.IsNullOrEmpty(workspace.TargetXML) )
                    {
                        errors += $"<br/>Please specify your license information in settings.";
                    }

                    if (!string.IsNullOrEmpty(errors))
                    {
                        result.Error = true;
                        result.ErrorMessage = errors;
                    }
                    else
                    {
                        // Status 101 is saved before the job starts, so a failure in Start is
                        // caught and the status is put back to 0.
                        translationProject.Status = 101;
                        cr.Save(translationProject, EPiServer.DataAccess.SaveAction.ForceCurrentVersion | EPiServer.DataAccess.SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);
                        TranslationBackgroundWorkJob.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                // translationProject is null only when the first load failed, in which case there
                // is nothing to roll back.
                if (translationProject != null)
                {
                    translationProject.Status = 0;
                    cr.Save(translationProject, EPiServer.DataAccess.SaveAction.ForceCurrentVersion | EPiServer.DataAccess.SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);
                }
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

            try
            {
                var cr = ServiceLocator.Current.GetInstance<IContentRepository>();
                ContentReference contentRef = new ContentReference(entity);
                var translationProject = cr.Get<TranslationProject>(contentRef, LanguageSelector.MasterLanguage());
                // GetStatus may set Error and ErrorMessage on the project. This save stores them,
                // while the response still reports success.
                translationProject = GetStatus(translationProject);
                cr.Save(translationProject, EPiServer.DataAccess.SaveAction.ForceCurrentVersion | EPiServer.DataAccess.SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);
            }
            catch (System.Exception ex)
            {
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }


            return this.Rest(result);
        }

        public RestResult Delete(ContentReference id)
        {
            // Placeholder action that only echoes "Delete".
            return this.Rest("Delete");
        }

    }
}
