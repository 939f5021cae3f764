/*
 * Searches indexed content and turns the hits into content objects. A Lucene AND group combines an
 * optional text term, a page-type filter, a limit to the start page's subtree and the requested
 * culture, and only the first page of ten hits is read. Each hit id is cut at '|' and its first
 * part is parsed as a Guid to load the content from the repository. Commerce searches go to the
 * commerce helper instead. Both public methods log exceptions instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using ClayTablet;
using EPiServer;
using EPiServer.Core;
using EPiServer.Search.Queries.Lucene;
using EPiServer.ServiceLocation;
using EPiServer.Search;
using FenbeRio.Workspace.Helpers;

namespace Garveno.Translate.Helpers
{
    public static class SearchHelper
    {
        public static IList<ContentData> DoSearch(string searchString, LanguageSelector languageSelector)
        {
            var items = new List<ContentData>();
            try
            {
                var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
                var results = PerformSearch(searchString, languageSelector);
                foreach (var indexResponseItem in results.IndexResponseItems)
                {
                    Guid result;
                    // An id such as "A|B" is tried as Guid "A". Hits whose first part isn't a Guid
                    // are skipped rather than failing the whole search.
                    if (!Guid.TryParse(indexResponseItem.Id.Split(new[] { '|' })[0], out result)) continue;

                    IContent content;
                    try
                    {
                        content = repository.Get<IContent>(result);
                    }
                    catch (ContentNotFoundException)
                    {
                        continue;
                    }
                    catch (AccessDeniedException)
                    {
                        continue;
                    }
                    if (content == null) continue;
                    // Content that isn't ContentData is skipped, so the list may be shorter than
                    // the hit count.
                    if (!(content is ContentData)) continue;

                    items.Add(content as ContentData);
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so the caller gets whatever items were collected
                // before the failure, possibly none.
                LogHelper.GetLogger().LogError("Failed to perform search. ", ex);
            }

            return items;
        }

        public static IList<ContentData> DoCommerceSearch(string searchString, LanguageSelector languageSelector)
        {
            try
            {
                return new CommerceHelper().DoSearch(searchString, languageSelector);
            }
            catch (Exception ex)
            {
                LogHelper.GetLogger().LogError("Failed to perform search.", ex);
            }
            // Reached only after a logged failure, so callers always get a list and never null
            // from this method.
            return new List<ContentData>();
        }

        private static SearchResults PerformSearch(string searchString, LanguageSelector languageSelector)
        {
            var currentInstance = ServiceLocator.Current.GetInstance<ServiceLocationHelper>();

            var queryExpressions = new GroupQuery(LuceneOperator.AND);
            // With an empty search string no text clause is added, and the hits are filtered only
            // by type, path and culture.
            if (!string.IsNullOrEmpty(searchString))
            {
                queryExpressions.QueryExpressions.Add(new FieldQuery(searchString));
            }
            queryExpressions.QueryExpressions.Add(new ContentQuery<PageData>());

            var virtualPathQuery = new VirtualPathQuery();
            virtualPathQuery.AddContentNodes(ContentReference.StartPage);
            queryExpressions.QueryExpressions.Add(virtualPathQuery);

            queryExpressions.QueryExpressions.Add(new FieldQuery(languageSelector.LanguageBranch, Field.Culture));

            // Page 1 with size 10 means at most ten hits are ever turned into content.
            return currentInstance.SearchHandler().GetSearchResults(queryExpressions, 1, 10);
        }
    }
}
