/*
 * Defines a Workspace display channel, switched on by a request parameter, and a content query
 * that lists translation projects. WorkspaceQuery is registered as an IContentQuery and reads the
 * first Workspace under the root page, returning its TranslationProject children in the master
 * language.
 */
using System;
using System.Web;
using EPiServer.Shell;
using EPiServer.Web;
using EPiServer.ServiceLocation;
using EPiServer;
using EPiServer.Shell.ContentQuery;
using System.Collections.Generic;
using EPiServer.Cms.Shell.UI.Rest.ContentQuery;
using EPiServer.Core;
using System.Linq;
using EPiServer.Shell.Search;
using ClayTablet;
using Garveno.Translate.Helpers;

namespace Garveno.Translate
{
    public class WorkspaceChannel : DisplayChannel
    {
        public override string ChannelName
        {
            get
            {
                return "Workspace";
            }
        }


        public override bool IsActive(HttpContextBase context)
        {
            // The channel is active whenever a "wp" value is present, even an empty one; only its
            // absence turns it off.
            return context.Request["wp"] != null;
        }
    }

    [ServiceConfiguration(typeof(IContentQuery))]
    public class WorkspaceQuery : ContentQueryBase
    {
        private static readonly IMyLogger _log = LogHelper.GetLogger();

        private readonly IContentRepository _contentRepository;
        private readonly SearchProvidersManager _searchProvidersManager;
        private readonly LanguageSelectorFactory _languageSelectorFactory;
        private readonly IContentVersionRepository _versionRepository;

        public WorkspaceQuery(IContentQueryHelper queryHelper, IContentRepository contentRepository, SearchProvidersManager searchProvidersManager,
            LanguageSelectorFactory languageSelectorFactory, IContentVersionRepository versionRepository)
            : base(contentRepository, queryHelper)
        {
            _contentRepository = contentRepository;
            _searchProvidersManager = searchProvidersManager;
            _languageSelectorFactory = languageSelectorFactory;
            _versionRepository = versionRepository;
        }

        public override string Name => "WorkspaceQuery";

        protected override IEnumerable<IContent> GetContent(ContentQueryParameters parameters)
        {
            try
            {
                // Only the first Workspace child of the root is used; when none exists, workspace
                // is null, the next line throws, and the catch logs it and yields an empty
                // sequence.
                var workspace = _contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
                var workspaceProjects = _contentRepository.GetChildren<TranslationProject>(workspace.ContentLink, LanguageSelector.MasterLanguage());
                return workspaceProjects;

            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so the caller receives an empty sequence
                // instead.
                _log.LogError("Error getting content", e);
            }
            return Enumerable.Empty<IContent>();
        }
    }
}
