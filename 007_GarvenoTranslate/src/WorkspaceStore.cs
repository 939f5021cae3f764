/*
 * Serves an EPiServer REST store that manages translation projects under a workspace, taken as the
 * first Workspace child of the root page. Get makes sure at least one project exists, Post either
 * clears the workspace's References, publishes every referenced item, or creates a new numbered
 * project, and Delete removes a project together with its children. Each handler catches any
 * exception into the ResultModel's Error and ErrorMessage and returns it through Rest, so callers
 * must check Error rather than expect a failed response.
 */
namespace Garveno.Translate
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using EPiServer;
    using EPiServer.Core;
    using EPiServer.DataAccess;
    using EPiServer.Framework.Localization;
    using EPiServer.Security;
    using EPiServer.Shell.Services.Rest;
    using EPiServer.SpecializedProperties;

    [RestStore("workspacestore")]
    public class WorkspaceStore : RestControllerBase
    {
        public RestResult Get()
        {
            ResultModel result = new ResultModel { Result = "Get", Id = "0" };

            try
            {
                IContentRepository contentRepository = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>();
                BuildHelper _helper = new BuildHelper();

                // If no Workspace child exists, FirstOrDefault yields null and the next line
                // throws, which ends up as an error in the result.
                var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();
                var projects = contentRepository.GetChildren<TranslationProject>(workspace.ContentLink);

                if (!projects.Any())
                {
                    // create details
                    var d1 = contentRepository.GetDefault<TranslationProject>(workspace.ContentLink, _helper.GetMasterLanguage());
                    d1.Name = "Project 1";
                    // The first save assigns ContentLink, whose ID is then copied into Pages, so a
                    // second save is needed to store it.
                    contentRepository.Save(d1, SaveAction.Save, AccessLevel.NoAccess);

                    d1.Pages = d1.ContentLink.ID;
                    contentRepository.Save(d1, SaveAction.Save, AccessLevel.NoAccess);
                }
                else
                {
                    contentRepository.GetChildren<TranslationProject>(projects.FirstOrDefault().ContentLink);
                }
            }
            catch (Exception e)
            {
                result.Error = true;
                result.ErrorMessage = e.Message;
            }

            return Rest(result);
        }

        public RestResult Post(string entity)
        {
            ResultModel result = new ResultModel { Result = entity };

            try
            {
                var contentRepository = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>();
                var workspace = contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();

                bool updateWorkspace = false;

                // The entity string doubles as a command: "-1" clears references, "-2" publishes
                // them, anything else must parse as a content reference.
                if (entity == "-1")
                {
                    // remove all
                    workspace.References = null;
                    // Only this branch sets the flag, so the workspace is published once after the
                    // branches.
                    updateWorkspace = true;
                }
                else if (entity == "-2")
                {
                    // publish all
                    IEnumerable<IContent> contents = workspace.References.Select(x => contentRepository.Get<IContent>(x)).ToList();
                    // The referenced items are loaded into a list first, then each one is
                    // published in turn.
                    foreach (var content in contents)
                    {
                        contentRepository.Save(content, SaveAction.Publish, AccessLevel.NoAccess);
                    }
                    // This branch clears and publishes the workspace itself and returns the bare
                    // entity string, skipping the ResultModel and the later workspace save.
                    workspace.References = null;
                    contentRepository.Save(workspace, SaveAction.Publish, AccessLevel.NoAccess);
                    return Rest(entity);
                }
                else
                {
                    ContentReference contentReference = ContentReference.Parse(entity);
                    BuildHelper _helper = new BuildHelper();
                    // This lookup passes no language selector, unlike the master-language lookup
                    // at the top of the method.
                    var workspace2 = contentRepository.GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();

                    // create detail
                    var d1 = contentRepository.GetDefault<TranslationProject>(workspace2.ContentLink, _helper.GetMasterLanguage());
                    d1.Assets = new ContentArea();
                    // Counted before the new project is saved, so with two existing projects the
                    // new one is named "Projekt 2".
                    d1.Name = "Projekt " + contentRepository.GetChildren<TranslationProject>(workspace2.ContentLink).Count();
                    // The source language is the branch that LanguageSelector.AutoDetect picks for
                    // the current request.
                    d1.SourceLanguage = LanguageSelector.AutoDetect().LanguageBranch.ToString();

                    contentRepository.Save(d1, SaveAction.Save, AccessLevel.NoAccess);

                    d1.Pages = d1.ContentLink.ID;
                    contentRepository.Save(d1, SaveAction.Save, AccessLevel.NoAccess);
                }

                if (updateWorkspace)
                {
                    contentRepository.Save(workspace, SaveAction.Publish, AccessLevel.NoAccess);
                }
            }
            catch (Exception e)
            {
                result.Error = true;
                result.ErrorMessage = e.Message;
            }

            return Rest(result);
        }

        /// <summary>
        /// Put only echoes the entity back and changes nothing.
        /// </summary>
        public RestResult Put(string entity)
        {
            return Rest(entity);
        }

        public RestResult Delete(ContentReference id)
        {
            // Result stays true even when deletion fails, so only Error marks the failure.
            ResultModel result = new ResultModel { Result = true };

            try
            {
                var contentRepository = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IContentRepository>();
                var pageTrans = contentRepository.Get<TranslationProject>(id, LanguageSelector.MasterLanguage());

                // remove details
                contentRepository.DeleteChildren(pageTrans.ContentLink, true, AccessLevel.NoAccess);
                contentRepository.Delete(pageTrans.ContentLink, true, AccessLevel.NoAccess);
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
