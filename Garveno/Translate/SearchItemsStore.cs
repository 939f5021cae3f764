/*
 * Searches content that can be added to a translation project. Get splits its id into a project ID
 * and a search text, loads the project and resolves the project's current content items in its
 * source language. It then runs a CMS search and a commerce search with the same language. Each
 * hit becomes a TreeNode built against those existing items and the available language codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using FenbeRio.Workspace.Helpers;
using Garveno.Translate.Extensions;
using Garveno.Translate.Helpers;

namespace Garveno.Translate
{
    [RestStore("translationsearchitemsstore")]
    public class SearchItemsStore : RestControllerBase
    {
        /// <summary>
        /// Method accept get request for search item store
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public RestResult Get(string id)
        {
            // Expects "projectId;searchText", e.g. "42;news". An id without a semicolon throws
            // IndexOutOfRangeException, and anything after a second semicolon is dropped.
            var input = id.Split(';');
            var projectId = input[0];
            var searchInput = input[1];

            var resultModel = new ResultModel
            {
                Id = Guid.NewGuid().ToString()
            };
            // Empty search text returns a result holding only a fresh random Id.
            if (string.IsNullOrEmpty(searchInput))
            {
                return Rest(resultModel);
            }
            IContentRepository contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var project = contentRepository.Get<TranslationProject>(new ContentReference(projectId));
            // Falls back to "en" when the project has no source language; the same selector is
            // used for loading the items and for both searches.
            var language = new LanguageSelector(project.SourceLanguage ?? "en");
            IEnumerable<IContent> assets;
            if (project.Content != null)
            {
                // Select is lazy, so any enumeration of assets inside TreeNode runs these
                // repository loads again.
                assets = project.Content.Items.Select(x => contentRepository.Get<IContent>(x.ContentLink, language));
            }
            else
            {
                assets = new List<IContent>();
            }

            var availablelanguages = TreeStoreHelper.GetAvailableLanguagesCodeArray();

            var results = new List<TreeNode>();
            var pages = SearchHelper.DoSearch(searchInput, language);
            foreach (var page in pages)
            {
                // The false flag marks CMS hits; commerce hits below pass true.
                results.Add(page.TreeNode(contentRepository, assets, language, availablelanguages, false));
            }

            var commercPages = SearchHelper.DoCommerceSearch(searchInput, language);
            foreach (var page in commercPages)
            {
                results.Add(page.TreeNode(contentRepository, assets, language, availablelanguages, true));
            }

            // CMS hits come first in the list, followed by commerce hits.
            resultModel.Result = results;
            return Rest(resultModel);
        }

    }
}
