/*
 * Content query that lists translation projects for the edit UI. It is registered as an
 * IContentQuery. When run, it finds the first Workspace child of the root page in the master
 * language and returns that workspace's TranslationProject children. The query parameters are not
 * used.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using EPiServer;
using EPiServer.Cms.Shell.UI.Rest.ContentQuery;
using EPiServer.Core;
using EPiServer.Framework.Cache;
using EPiServer.PlugIn;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ContentQuery;
using EPiServer.Shell.Search;
using EPiServer.Web;
using IContentQuery = EPiServer.Shell.ContentQuery.IContentQuery;
using log4net;

namespace Garveno.Translate
{
    [ServiceConfiguration(typeof(IContentQuery))]
    public class WorkspaceQuery : ContentQueryBase
    {
        static readonly ILog _log = LogManager.GetLogger(typeof(WorkspaceQuery));
        private readonly IContentRepository _contentRepository;
        private readonly SearchProvidersManager _searchProvidersManager;
        private readonly LanguageSelectorFactory _languageSelectorFactory;
        private readonly IContentVersionRepository _versionRepository;

        public WorkspaceQuery(IContentQueryHelper queryHelper, IContentRepository contentRepository,
            SearchProvidersManager searchProvidersManager, LanguageSelectorFactory languageSelectorFactory,
            IContentVersionRepository versionRepository)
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
                // With no Workspace under the root page, workspace is null and reading ContentLink
                // throws; the catch turns that into an empty result.
                var workspace =
                    _contentRepository.GetChildren<Workspace>(ContentReference.RootPage,
                        LanguageSelector.MasterLanguage()).FirstOrDefault();
                return
                    _contentRepository.GetChildren<TranslationProject>(workspace.ContentLink,
                        LanguageSelector.MasterLanguage());
            }
            catch (Exception e)
            {
                // Only the exception message is logged, without the stack trace, before the empty
                // result is returned.
                _log.Error(e.Message);
            }
            return Enumerable.Empty<IContent>();
        }
    }
}
