/*
 * Supplies the editor view with translation projects as a registered content query. GetContent
 * takes the first Workspace child of the root page and reads its TranslationProject children in
 * the master language. It returns writable clones whose Name packs progress, status and error
 * details joined by a separator, for the client to split apart. The stored projects are not
 * changed. Any exception is logged, and an empty result is returned instead.
 */
using ClayTablet;
using EPiServer;
using EPiServer.Cms.Shell.UI.Rest.ContentQuery;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ContentQuery;
using EPiServer.Shell.Search;
using Garveno.Translate.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garveno.Translate
{
    [ServiceConfiguration(typeof(IContentQuery))]
    public class WorkspaceQuery : ContentQueryBase
    {
        private static readonly IMyLogger _log = LogHelper.GetLogger();
        private readonly IContentRepository _contentRepository;
        private readonly SearchProvidersManager _searchProvidersManager;
        private readonly LanguageSelectorFactory _languageSelectorFactory;
        private readonly IContentVersionRepository _versionRepository;

        public WorkspaceQuery(IContentQueryHelper queryHelper, IContentRepository contentRepository, SearchProvidersManager searchProvidersManager, LanguageSelectorFactory languageSelectorFactory,
            IContentVersionRepository versionRepository) : base(contentRepository, queryHelper)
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
                // FirstOrDefault gives null when no Workspace exists, so the next line throws and
                // the catch returns an empty result.
                var workspace = _contentRepository.GetChildren<Workspace>(ContentReference.RootPage, EPiServer.Core.LanguageSelector.MasterLanguage()).FirstOrDefault();
                var children = _contentRepository.GetChildren<TranslationProject>(workspace.ContentLink, EPiServer.Core.LanguageSelector.MasterLanguage());
                List<TranslationProject> filteredChildren = new List<TranslationProject>();
                string separator = "|___|";
                foreach (var child in children)
                {
                    // The clone lets Name be set while leaving the repository's read-only instance
                    // untouched.
                    var tempChild = child.CreateWritableClone() as TranslationProject;
                    // Name becomes name, percent, status, error and message, each joined by the
                    // separator, with "na" when there is no message. Percent is forced to 100 when
                    // import or publish is possible or pending, or when Status is 3, 5 or 7. For
                    // example, "Docs" at 40 with Status 2 gives "Docs|___|40|___|2|___|…", but
                    // with Status 5 it gives "Docs|___|100|___|5|___|…".
                    tempChild.Name = child.Name + separator + 
                        (tempChild.CanImport || tempChild.CanPublish || tempChild.DoImport.HasValue || tempChild.DoPublish.HasValue || tempChild.Status == 3 || tempChild.Status == 5 || tempChild.Status == 7 ? 100 : tempChild.PercentageCompleted).ToString() 
                        + separator + tempChild.Status.ToString() + separator + tempChild.Error.ToString() + separator + (string.IsNullOrEmpty(tempChild.ErrorMessage) ? "na" : tempChild.ErrorMessage);
                    filteredChildren.Add(tempChild);
                }

                return filteredChildren;
            } catch(Exception ex)
            {
                _log.LogError("Error getting content", ex);
            }

            return Enumerable.Empty<IContent>();
        }
    }
}
