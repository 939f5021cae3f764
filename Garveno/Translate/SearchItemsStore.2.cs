/*
 * Answers a search from the translation editor with tree nodes for the matching content, each
 * marked against what the project already contains. The id packs a project reference and a query
 * separated by ';'. Content is looked up in the project's source language, falling back to "en".
 * Regular search hits come before commerce hits in the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EPiServer.Shell.Services.Rest;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Garveno.Translate.Helpers;
using Garveno.Translate.Extensions;

namespace Garveno.Translate
{
    [RestStore("translationsearchitemsstore")]
    public class SearchItemsStore : RestControllerBase
    {
        public RestResult Get(string id)
        {
            // For "123;kitchen", meta is "123" and q is "kitchen".
            var parts = id.Split(';');
            var meta = parts[0];
            var q = parts[1];

            var result = new ResultModel { Id = Guid.NewGuid().ToString() };

            // An empty query returns a result carrying only a fresh Guid Id and no Result.
            if (string.IsNullOrEmpty(q))
            {
                return Rest(result);
            }
            var contentRepository = ServiceLocator.Current.GetInstance<EPiServer.IContentRepository>();

            var project = contentRepository.Get<TranslationProject>(new ContentReference(meta));

            LanguageSelector sel = new LanguageSelector(project.SourceLanguage ?? "en");

            IEnumerable<IContent> alreadyAddedContent = null;

            if (project.Content != null)
            {
                // This Select is deferred, so the project's items are loaded from the repository
                // again each time a TreeNode call enumerates it.
                alreadyAddedContent = project.Content.Items.Select(x => contentRepository.Get<IContent>(x.ContentLink, sel));
            }
            else
            {
                alreadyAddedContent = new List<IContent>();
            }

            // Content hits pass false as the last TreeNode argument and commerce hits pass true.
            List<ContentData> dataSearchHits = new List<ContentData>(SearchHelper.DoSearch(q, sel));

            var commerceSearchHits = SearchHelper.DoCommerceSearch(q, sel);

            var availableLanguages = FenbeRio.EPiServer75.Workspace.Helpers.TreeStoreHelper.GetAvailableLanguagesCodeArray();

            List<TreeNode> lr = new List<TreeNode>();

            foreach (var p in dataSearchHits)
            {
                lr.Add(p.TreeNode(contentRepository, alreadyAddedContent, sel, availableLanguages, false));
            }

            foreach (var p in commerceSearchHits)
            {
                lr.Add(p.TreeNode(contentRepository, alreadyAddedContent, sel, availableLanguages, true));
            } 
            
            result.Result = lr;

            return Rest(result);

        }
    }
}
