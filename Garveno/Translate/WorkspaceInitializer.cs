using Castle.Core.Logging;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Editor;
using EPiServer.Framework;
using EPiServer.Framework.DataAnnotations;
using EPiServer.Framework.Initialization;
using EPiServer.Logging;
using EPiServer.Packaging;
using EPiServer.PlugIn;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web;

namespace Garveno.Translate
{
    /// <summary>
    /// Class called from EPiServer on start up
    /// </summary>
    [InitializableModule]
    [ModuleDependency(typeof(EPiServer.Web.InitializationModule))]
    public class WorkspaceInitializer : IInitializableModule, IPackageNotification
    {
        private Workspace _workspace;
        private IContentLoader _contentloader;
        public void Initialize(InitializationEngine context)
        {
            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var helper = new BuildHelper();
            _workspace = repository.GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();
            if (_workspace == null)
            {
                _workspace = repository.GetDefault<Workspace>(ContentReference.RootPage, helper.GetMasterLanguage());
                _workspace.Name = "System workspace";
                repository.Save(_workspace, EPiServer.DataAccess.SaveAction.Publish, EPiServer.Security.AccessLevel.NoAccess);
            }
            _contentloader = ServiceLocator.Current.GetInstance<IContentLoader>();
            InitializeChannelLogic();
        }

        protected void InitializeChannelLogic()
        {
            var events = ServiceLocator.Current.GetInstance<IContentEvents>();
            events.LoadedChildren += Instance_LoadedChildren;
            events.LoadedContent += Instance_LoadedContent;
        }

        void Instance_LoadedContent(object sender, ContentEventArgs e)
        {
            if (!PageEditing.PageIsInEditMode || HttpContext.Current == null || HttpContext.Current.Request["epichannel"] != "Workspace")
                return;
            // make sure we actually check against the work id so we can use any content reference to check.
            var workReference = _workspace.References.FirstOrDefault(r => r.CompareToIgnoreWorkID(e.ContentLink));
            if (workReference == null || workReference == e.ContentLink)
                return;
            // if it has been found, try to get it and map it to the content, else remove it as reference from the project.
            try
            {
                e.Content = _contentloader.Get<IContent>(workReference);
                e.CancelAction = true;
            }
            catch (ContentNotFoundException)
            {
                _workspace.References.Remove(workReference);
            }
        }

        private void Instance_LoadedChildren(object sender, ChildrenEventArgs e)
        {
            if (e.ChildrenItems == null || HttpContext.Current == null || HttpContext.Current.Request["epichannel"] != "Workspace" || HttpContext.Current.User == null || ContentReference.IsNullOrEmpty(e.ContentLink) || e.ChildrenItems.Count() == 0)
                return;
            // iterate all content in the workspace
            for (int i = 0; i < e.ChildrenItems.Count; i++)
			{
                if (e.ChildrenItems[i] == null)
                    continue;
                var childLink = e.ChildrenItems[i].ContentLink;
                // make sure we actually check against the work id so we can use any content reference to check.
                var workReference = _workspace.References.FirstOrDefault(r => r.CompareToIgnoreWorkID(childLink));
                if (workReference == null || workReference == childLink)
                    continue;
                // if it has been found, try to get it and map it to the content, else remove it as reference from the project.
                try
                {
                    e.ChildrenItems[i] = _contentloader.Get<IContent>(workReference);
                }
                catch (ContentNotFoundException)
                {
                    _workspace.References.Remove(workReference);
                }
            }
        }

        #region Can ignore from now
        public void Preload(string[] parameters) { }


        public void Uninitialize(InitializationEngine context)
        {
        }
        #endregion

        public void AfterInstall()
        {
            TranslationProjectsJob.Install();
            TranslationBackgroundWorkJob.Install();
        }

        public void AfterUpdate()
        {
        }

        public void BeforeUninstall()
        {
            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            TranslationProjectsJob.Uninstall();
            //delete all projecs
            foreach (var workspace in repository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()))
            {
                if (workspace != null)
                {
                    //dont know if this is necessary
                    repository.DeleteChildren(workspace.ContentLink, true, EPiServer.Security.AccessLevel.NoAccess);
                    repository.Delete(workspace.ContentLink, true, EPiServer.Security.AccessLevel.NoAccess);
                }
            }
        }
    }
}
