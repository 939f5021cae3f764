/*
 * Manages translation projects stored as children of the first Workspace under the root page,
 * through a REST store. Get makes sure at least one project exists. Post creates a new numbered
 * project and returns its link. Put echoes its input. DeleteAsync removes a project and its
 * descendants, then deletes the linked remote job when API settings with an auth provider are
 * found. Each handler catches exceptions into the ResultModel's Error and ErrorMessage fields
 * instead of throwing. Projects are saved twice because Pages copies the content ID, which the
 * first save assigns.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using EPiServer;
using EPiServer.Shell.Services.Rest;
using EPiServer.ServiceLocation;
using EPiServer.Core;
using EPiServer.Security;
using SyneRex.ContentApi.Models;
using SyneRex.ContentApi.Services;
using EPiServer.DataAccess;
using ClayTablet;
using Garveno.Translate.Helpers;
using EPiServer.Globalization;
using SyneRex.ContentApi.Repositories;
using FenbeRio.Common.Services;

namespace Garveno.Translate
{
    [RestStore("workspacestore")]
    public class WorkspaceStore : RestControllerBase
    {        
        private static IContentApiRepository _instanceContentApiRepository;
        /// <summary>
        /// Static, so every request shares one instance; it is passed to ContentApiService in
        /// DeleteAsync.
        /// </summary>
        private static GarvenoLogService _garvenoLogService = ConnectorHelper.GetGarvenoLogService();
       

        public RestResult Get()
        {
            var resultModel = new ResultModel { Result = "Get", Id = "0" };
            try
            {
                var r = ServiceLocator.Current.GetInstance<IContentRepository>();
                var build = new BuildHelper();
                // If no Workspace exists, workSpace is null and the next line throws; the catch
                // turns that into ErrorMessage.
                var workSpace =  r.GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();
                var children = r.GetChildren<TranslationProject>(workSpace.ContentLink);

                //create a new project
                if (!children.Any())
                {
                    //Create a new project
                    var project = r.GetDefault<TranslationProject>(workSpace.ContentLink, build.GetMasterLanguage());
                    project.Name = "Project 1";
                    // This first save gives the new project its ContentLink. The next line copies
                    // that ID into Pages, and a second save stores it.
                    r.Save(project, SaveAction.Save, AccessLevel.NoAccess);
                    project.Pages = project.ContentLink.ID;
                    r.Save(project, SaveAction.Save, AccessLevel.NoAccess);
                }
                else
                {
                    r.GetChildren<TranslationProject>(children.FirstOrDefault().ContentLink);
                }
            }
            catch (Exception ex)
            {
                resultModel.Error = true;
                resultModel.ErrorMessage = ex.Message;
            }
             return Rest(resultModel);            
        }

        public RestResult Post(string entity)
        {
            var resultModel = new ResultModel { Result = entity };
            try
            {
                var r = ServiceLocator.Current.GetInstance<IContentRepository>();
                // The master-language workspace is used only to build the returned link. The
                // project itself is created under projectWorkspace.
                var workSpace = r.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
                var wri = workSpace?.CreateWritableClone() as Workspace;                
                var build = new BuildHelper();
                var projectWorkspace = r.GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();
                var project = r.GetDefault<TranslationProject>(projectWorkspace.ContentLink, build.GetMasterLanguage());

                project.Assets = new ContentArea();
                // The number is the count of existing projects before saving, so with three
                // existing projects the new one is named "Project 3".
                project.Name = ("Project " + r.GetChildren<TranslationProject>(projectWorkspace.ContentLink).Count().ToString());
                // The source language comes from the auto-detected language branch of the current
                // request.
                project.SourceLanguage = LanguageSelector.AutoDetect().LanguageBranch.ToString();
                r.Save(project, SaveAction.Save, AccessLevel.NoAccess);

                project.Pages = project.ContentLink.ID;
                r.Save(project, SaveAction.Save, AccessLevel.NoAccess);

                // The link is built from the workspace, the new project's ContentGuid and the
                // preferred culture name.
                resultModel.ItemLink = ContentReferenceHelper.GetAbsoluteContentLink(r, workSpace, ((TranslationProject)project).ContentGuid, ContentLanguage.PreferredCulture.Name);
            }
            catch (Exception ex)
            {
                resultModel.Error = true;
                resultModel.ErrorMessage = ex.Message;
            }

            return Rest(resultModel);
        }


        public RestResult Put(string entity)
        {
            // Returns the entity unchanged; nothing is saved.
            return Rest(entity);
        }

        public async Task<RestResult> DeleteAsync(ContentReference id)
        {
            var resultModel = new ResultModel { Result = true };
            var logger = LogHelper.GetLogger();
            try
            {
                var r = ServiceLocator.Current.GetInstance<IContentRepository>();
                var project = r.Get<TranslationProject>(id, LanguageSelector.MasterLanguage());
                // The clone is taken before deletion so that Name and JobId can still be read
                // after the content is gone.
                var wr = (TranslationProject)project.CreateWritableClone();
                var ws = r.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
                // When the helper reports the project as missing, the result is returned as the
                // helper left it.
                if (ValidateHelper.ProjectNotExists(project, resultModel))
                    return Rest(resultModel);
               
                // Children are removed first, then the project itself; AccessLevel.NoAccess skips
                // permission checks on both deletes.
                r.DeleteChildren(project.ContentLink, true, AccessLevel.NoAccess);
                r.Delete(project.ContentLink, true, AccessLevel.NoAccess);

                var apiSetting = await ConnectorHelper.GetApiAccessSetting(ws).ConfigureAwait(false);
                // Local deletion has already happened, so missing settings or an empty
                // AuthProvider still end with Result true.
                if (apiSetting == null || string.IsNullOrEmpty(apiSetting.AuthProvider))
                    return Rest(resultModel);
                var contentApiService = new ContentApiService(apiSetting, _garvenoLogService);

                // The remote job is deleted only when the project recorded a JobId.
                if (!string.IsNullOrEmpty(wr.JobId))
                    await contentApiService.DeleteTransactionJob(apiSetting.AuthProvider, wr.JobId).ConfigureAwait(false);

                logger.LogDebug("Deleted project " + wr.Name + " - projectId: " + wr.JobId);
            }
            catch (Exception e)
            {
                // A failure here may come after the local content was already deleted, so Error
                // does not mean nothing was removed.
                resultModel.Error = true;
                resultModel.ErrorMessage = e.Message;
                logger.LogDebug("DeleteAsync: Error delete project " + e.Message);
            }
            return Rest(resultModel);
        }
    }
}
