/*
 * Content query that lists the translation projects of the site's workspace. GetContent takes the
 * first Workspace child of the root page in the master language and returns that workspace's
 * TranslationProject children, also in the master language. Failures are logged and turned into an
 * empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer;
using EPiServer.Cms.Shell.UI.Controllers;
using EPiServer.Cms.Shell.UI.Rest.ContentQuery;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ContentQuery;
using EPiServer.Shell.Search;
using log4net;

namespace Garveno.Translate
{
    /// <summary>
    /// ServiceConfiguration registers this class under IContentQuery in the service container.
    /// </summary>
    [ServiceConfiguration(typeof(IContentQuery))]
    public class WorkspaceQuery : ContentQueryBase
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(WorkspaceQuery));
        private readonly IContentRepository _contentRepository;
        private readonly SearchProvidersManager _searchProvidersManager;
        private readonly LanguageSelectorFactory _languageSelectorFactory;
        private readonly IContentVersionRepository _versionRepository;

        public WorkspaceQuery(IContentQueryHelper queryHelper, IContentRepository contentRepository, SearchProvidersManager searchProvidersManager, LanguageSelectorFactory languageSelectorFactory, IContentVersionRepository versionRepository)
            : base(contentRepository, queryHelper)
        {
            _contentRepository = contentRepository;
            _searchProvidersManager = searchProvidersManager;
            _languageSelectorFactory = languageSelectorFactory;
            _versionRepository = versionRepository;
        }

        public override string Name
        {
            get { return "WorkspaceQuery"; }
        }

        protected override IEnumerable<IContent> GetContent(ContentQueryParameters parameters)
        {
            try
            {
                // Only the first Workspace under the root is used; when there is none, workspace
                // is null and the next line throws.
                var workspace = _contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
                return _contentRepository.GetChildren<TranslationProject>(workspace.ContentLink, LanguageSelector.MasterLanguage());
            }
            catch (System.Exception ex)
            {
                // Any failure is logged with its message only, and an empty result is returned
                // instead of an error.
                _log.Error(ex.Message);
            }

            return Enumerable.Empty<IContent>();
        }
    }
}
