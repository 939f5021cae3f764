/*
 * Serves a REST store that searches for content to add to a translation project. Get takes an ID
 * of the form projectId;query and reads the project's source language. It runs two searches in
 * that language: a Lucene search over CMS pages and a catalog search over products. The hits are
 * merged into one list of TreeNode objects. Catalog IDs are prefixed with 'c' so the tree and
 * editor stores treat them as commerce content.
 */
using System.Collections.Generic;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.Search;
using EPiServer.Search.Queries.Lucene;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate.Extensions;
using Mediachase.Commerce.Core;
using Mediachase.Search;
using Mediachase.Search.Extensions;
using FenbeRio.EPiServer75.Workspace.Helpers;

namespace Garveno.Translate
{
    [RestStore("translationsearchitemsstore")]
    public class SearchItemsStore : RestControllerBase
    {
        public RestResult Get(string id)
        {
            // Without a ';' the split has one part and parts[1] throws. An empty query returns a
            // result with no hits before the project is loaded.
            var parts = id.Split(new [] {';'});
            var projectId = parts[0];
            var query = parts[1];

            // Each response gets a fresh GUID as its Id.
            var result = new ResultModel { Id = System.Guid.NewGuid().ToString() };
            if (string.IsNullOrEmpty(query))
            {
                return Rest(result);
            }
            var project = ServiceLocator.Current.GetInstance<IContentRepository>().Get<TranslationProject>(new ContentReference(projectId));
            var languageSelector = new LanguageSelector(project.SourceLanguage ?? "en");

            var searchResults = new List<TreeNode>();

            var res = PerformSearch(query, languageSelector);
            searchResults.AddRange(res.IndexResponseItems.Select(searchResult => new TreeNode
            {
                ID = searchResult.Id,
                Name = searchResult.Title
            }));
            var catalogSearch = PerformCommerceSearch(query, languageSelector);
            foreach (var cat in catalogSearch.Documents)
            {
                var n = new TreeNode();
                n.ID = "c" + cat["_id"].Value;
                n.Name = cat["Name"].Value.ToString();
                searchResults.Add(n);
            }

            result.Result = searchResults;


            return Rest(result);
        }

        private SearchResults PerformSearch(string searchString, LanguageSelector languageSelector)
        {
            var helper = ServiceLocator.Current.GetInstance<ServiceLocationHelper>();
            // All clauses are joined with AND: the search text, PageData only, pages under the
            // start page, and the source-language culture.
            var query = new GroupQuery(LuceneOperator.AND);

            if (!string.IsNullOrEmpty(searchString))
            {
                query.QueryExpressions.Add(new FieldQuery(searchString));
            }

            query.QueryExpressions.Add(new ContentQuery<PageData>());
            
            var virtualPathQuery = new VirtualPathQuery();
            virtualPathQuery.AddContentNodes(ContentReference.StartPage, helper.ContentLoader());
            query.QueryExpressions.Add(virtualPathQuery);
            
            query.QueryExpressions.Add(new FieldQuery(languageSelector.LanguageBranch, Field.Culture));
            
            // Returns only the first page of ten hits.
            return helper.SearchHandler().GetSearchResults(query, 1, 10);
        }

        private ISearchResults PerformCommerceSearch(string searchString, LanguageSelector languageSelector)
        {
            var searchManager = new SearchManager(AppContext.Current.ApplicationName);


            // Limited to the product class type and the first ten records.
            var searchCriteria = new CatalogEntrySearchCriteria
            {
                ClassTypes = new System.Collections.Specialized.StringCollection {"product"},
                Locale = languageSelector.LanguageBranch,
                SearchPhrase = searchString + "*", //Basic search, feel free to add more complex search pharses and queries
                StartingRecord = 0,
                RecordsToRetrieve = 10
            };
            
            
            return searchManager.Search(searchCriteria);
        }
    }
}
