/*
 * Registers a content query that lists the translation projects found under the first Workspace
 * among the root page's children, with both lookups done in the master language. If either lookup
 * throws, the exception message is logged and the query returns an empty result instead.
 */
using EPiServer;
using EPiServer.Cms.Shell.UI.Rest.ContentQuery;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ContentQuery;
using EPiServer.Shell.Search;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garveno.Translate
{
    /// <summary>
    /// Registers this class with the service container as an IContentQuery implementation,
    /// alongside any other queries.
    /// </summary>
    [ServiceConfiguration(typeof(IContentQuery))]
    public class WorkspaceQuery : ContentQueryBase
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(WorkspaceQuery));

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

        /// <summary>
        /// The parameters are not read, so every call returns the same list whatever search text or
        /// other settings the caller sends.
        /// </summary>
        protected override IEnumerable<IContent> GetContent(ContentQueryParameters parameters)
        {
            try
            {
                // FirstOrDefault takes the first Workspace in the repository's child order, and
                // any further Workspaces under the root are ignored.
                var garvenoRoot = _contentRepository.GetChildren<Workspace>(ContentReference.RootPage,
                   LanguageSelector.MasterLanguage()).FirstOrDefault();

                // If no Workspace exists, garvenoRoot is null and this throws, which the catch
                // below turns into an empty list.
                return _contentRepository.GetChildren<TranslationProject>(garvenoRoot.ContentLink, LanguageSelector.MasterLanguage());
            }
            catch (Exception ex)
            {
                // Logs only the exception message, then falls through to the empty result below.
                _log.Error(ex.Message);
            }
            return Enumerable.Empty<IContent>();
        }
    }
}
