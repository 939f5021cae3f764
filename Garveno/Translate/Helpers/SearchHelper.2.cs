/*
 * Finds content by search: DoSearch runs a Lucene query through the search handler and loads each
 * hit from the content repository, while DoCommerceSearch hands the text to CommerceHelper. Both
 * catch and log every exception and return a list, never null.
 */
using System;
using System.Collections.Generic;
using EPiServer;
using EPiServer.Core;
using EPiServer.Search;
using EPiServer.Search.Queries.Lucene;
using EPiServer.ServiceLocation;
using FenbeRio.EPiServer75.Workspace.Helpers;

namespace Garveno.Translate.Helpers
{
    public static class SearchHelper
    {
        public static IList<ContentData> DoSearch(string searchString, LanguageSelector languageSelector)
        {
            var searchResult = new List<ContentData>();
            try
            {
                var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();              

                // Only the first page of ten hits is requested, so at most ten items come back.
                var searchResults = PerformSearch(searchString, languageSelector);
                foreach (var item in searchResults.IndexResponseItems)
                {
                    // Index ids are split on '|' and the first segment is taken as the content
                    // Guid; hits whose first segment does not parse are skipped.
                    var guidPart = item.Id.Split('|')[0];
                    var guid = Guid.Empty;
                    if (Guid.TryParse(guidPart, out guid))
                    {
                        IContent content;
                        try
                        {
                            content = contentRepository.Get<IContent>(guid);
                        }
                        catch (ContentNotFoundException)
                        {
                            continue;
                        }
                        // Get throws rather than returning null for missing content; such items
                        // are skipped.
                        if (content != null && content is ContentData)
                        {
                            searchResult.Add(content as ContentData);
                        }
                    }
                }


            }
            catch (Exception e)
            {
                // An exception after some hits were loaded returns those already added, not an
                // empty list.
                LogHelper.GetLogger().LogError("Failed to perform search. ", e);
            }

            return searchResult;
        }

        public static IList<ContentData> DoCommerceSearch(string searchString, LanguageSelector languageSelector)
        {
            try
            {
                var helper = new CommerceHelper();
                return helper.DoSearch(searchString, languageSelector);
            }
            catch (Exception ex)
            {
                LogHelper.GetLogger().LogError("Failed to perform search.", ex);
            }

            return new List<ContentData>();        
        }

        /// <summary>
        /// Combines all clauses with AND: optional free text, a PageData type restriction, a path
        /// restriction under the start page, and the culture field equal to the selector's language
        /// branch.
        /// </summary>
        private static SearchResults PerformSearch(string searchString, LanguageSelector languageSelector)
        {

            var helper = ServiceLocator.Current.GetInstance<ServiceLocationHelper>();
            var group = new GroupQuery(LuceneOperator.AND);
            // With an empty search string no text clause is added, so the query lists pages in
            // that language only.
            if (!string.IsNullOrEmpty(searchString))
            {
                group.QueryExpressions.Add(new FieldQuery(searchString));
            }
            group.QueryExpressions.Add(new ContentQuery<EPiServer.Core.PageData>());
            var virtualPathQuery = new VirtualPathQuery();
            virtualPathQuery.AddContentNodes(ContentReference.StartPage, helper.ContentLoader());
            group.QueryExpressions.Add(virtualPathQuery);
            group.QueryExpressions.Add(new FieldQuery(languageSelector.LanguageBranch, Field.Culture));
            return helper.SearchHandler().GetSearchResults(group, 1, 10);
        }
    }
}
