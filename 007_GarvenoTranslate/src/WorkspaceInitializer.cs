/*
 * An initialization module that makes sure a Workspace exists under the root and, for requests in
 * the Workspace channel, swaps loaded content for the versions listed in that workspace's
 * References. Initialize finds or creates the workspace, keeps it in _workspace, then subscribes
 * both content-loading handlers. Each handler looks for a reference that matches the loaded link
 * apart from its work ID, substitutes it, and drops references whose content no longer exists.
 * Package notifications install the scheduled jobs after install and, before uninstall, remove the
 * projects job and every workspace.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.Packaging;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ContentSecurity;
using EPiServer.Web;
using EPiServer.Web.PropertyControls;
using System.Linq;

namespace Garveno.Translate
{
    [InitializableModule]
    [ModuleDependency(typeof(InitializationModule))]
    public class WorkspaceInitializer : IInitializableModule, IPackageNotification
    {
        /// <summary>
        /// Holds the instance read at start-up. The handlers read and change its References list in
        /// memory rather than reloading the workspace.
        /// </summary>
        private Workspace _workspace;
        private IContentLoader _contentloader;
        /// <summary>
        /// Guards _workspace.References, since content events can fire on many request threads at
        /// once.
        /// </summary>
        private readonly object _referencesLock = new object();

        public void Initialize(InitializationEngine context)
        {
            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var helper = new BuildHelper();
            // Only the first Workspace child of the root is kept.
            _workspace = repository.GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();

            if (_workspace == null)
            {
                // When no workspace exists, one is built from the type's defaults in the master
                // language and published.
                _workspace = repository.GetDefault<Workspace>(ContentReference.RootPage, helper.GetMasterLanguage());
                _workspace.Name = "System workspace";
                repository.Save(_workspace, SaveAction.Publish, AccessLevel.NoAccess);
            }

            _contentloader = ServiceLocator.Current.GetInstance<IContentLoader>();
            // The handlers are subscribed only after _workspace and _contentloader are set, so
            // they never see those fields unset.
            InitializeChannelLogic();
        }

        protected void InitializeChannelLogic()
        {
            var events = ServiceLocator.Current.GetInstance<IContentEvents>();
            events.LoadedChildren += Instance_LoadedChildren;
            events.LoadedContent += Instance_LoadedContent;
        }

        private void Instance_LoadedContent(object sender, EPiServer.ContentEventArgs e)
        {
            // Substitution happens only in edit mode and only when the request's epichannel value
            // is Workspace. Every other load is left unchanged.
            if (!EPiServer.Editor.PageEditing.PageIsInEditMode || System.Web.HttpContext.Current == null || System.Web.HttpContext.Current.Request["epichannel"] != "Workspace")
            {
                return;
            }

            ContentReference contentlink;
            lock (_referencesLock)
            {
                // CompareToIgnoreWorkID matches any version of the same content, so a stored
                // reference to one version is found when another version is loaded.
                contentlink = _workspace.References?.FirstOrDefault(r => r.CompareToIgnoreWorkID(e.ContentLink));
            }
            // If there is no matching reference, or it equals the loaded link, nothing is swapped,
            // so only a different version replaces the content.
            if (contentlink == null || contentlink == e.ContentLink)
            {
                return;
            }

            try
            {
                e.Content = _contentloader.Get<IContent>(contentlink);
                e.CancelAction = true;
            }
            catch (ContentNotFoundException)
            {
                // A reference whose content is gone is removed from the in-memory list so later
                // loads skip it. The workspace itself is not saved.
                lock (_referencesLock)
                {
                    _workspace.References.Remove(contentlink);
                }
            }
        }

        private void Instance_LoadedChildren(object sender, EPiServer.ChildrenEventArgs e)
        {
            // Unlike the single-content handler, this one does not require edit mode, but it does
            // require HttpContext.User to be set.
            if (e.ChildrenItems == null || System.Web.HttpContext.Current == null || System.Web.HttpContext.Current.Request["epichannel"] != "Workspace" || System.Web.HttpContext.Current.User == null)
            {
                return;
            }

            if (ContentReference.IsNullOrEmpty(e.ContentLink) || e.ChildrenItems.Count == 0)
            {
                return;
            }

            // Items are replaced in place by index, which keeps the list's order and count.
            for (int i = 0; i < e.ChildrenItems.Count; i++)
            {
                var item = e.ChildrenItems[i];
                if (item != null)
                {
                    ContentReference contentlink;
                    lock (_referencesLock)
                    {
                        contentlink = _workspace.References.FirstOrDefault(r => r.CompareToIgnoreWorkID(item.ContentLink));
                    }
                    if (contentlink == null || contentlink == item.ContentLink)
                    {
                        continue;
                    }

                    try
                    {
                        e.ChildrenItems[i] = _contentloader.Get<IContent>(contentlink);
                    }
                    catch (ContentNotFoundException)
                    {
                        lock (_referencesLock)
                        {
                            _workspace.References.Remove(contentlink);
                        }
                    }
                }
            }
        }

        public void Preload(string[] parameters)
        {
        }

        public void Uninitialize(InitializationEngine context)
        {
        }

        public void AfterInstall()
        {
            // TranslationProjectsJob.Install does nothing if its job is already registered.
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
            // Every workspace under the root is deleted together with its children, forcing
            // deletion and skipping access checks through AccessLevel.NoAccess.
            foreach (var workspace in repository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()))
            {
                if (workspace != null)
                {
                    repository.DeleteChildren(workspace.ContentLink, true, AccessLevel.NoAccess);
                    repository.Delete(workspace.ContentLink, true, AccessLevel.NoAccess);
                }
            }
        }
    }
}
