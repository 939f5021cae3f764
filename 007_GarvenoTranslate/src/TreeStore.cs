/*
 * Serves the REST store behind the project's content selection tree. Get returns the children of
 * one node, or of both the CMS root and the catalog root when the node ID is -1. Each child
 * becomes a TreeNode, marked Selected when it is already in the project. Post returns a node
 * together with its children and their descendants, so a whole branch can be selected at once. Put
 * and Delete only echo their verb name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate.Extensions;
using Mediachase.Commerce.Catalog;
using FenbeRio.EPiServer75.Workspace.Helpers;


namespace Garveno.Translate 
{
    [RestStore("translationprojecttreestore")]
    public class TreeStore : RestControllerBase
    {
        public RestResult Get(string id)
        {
            // The ID has the form nodeId;projectReference, e.g. "c15;42". Node IDs starting with
            // 'c' are catalog nodes.
            var parts = id.Split(new [] {';'});
            var projectId = parts[0];
            var projectReference = parts[1];

            var availableLanguages = TreeStoreHelper.GetAvailableLanguagesCodeArray();

            var cr = ServiceLocator.Current.GetInstance<IContentRepository>();
            
            var project = cr.Get<TranslationProject>(new ContentReference(projectReference));
            var languageSelector = new LanguageSelector(project.SourceLanguage ?? "en");
            
            IEnumerable<ContentData> translationProjectAssets;
            if (project.Content != null)
            {
                // This query is deferred, so each TreeNode call enumerates it again and reloads
                // the project's items.
                translationProjectAssets = project.Content.Items.Select(x => cr.Get<ContentData>(x.ContentLink, languageSelector));
            }
            else
            {
                translationProjectAssets = new List<ContentData>();
            }
			
			IList<ContentData> items = null;
			IList<ContentData> commerceItems = null;
			var converter = ServiceLocator.Current.GetInstance<ReferenceConverter>();

			if (projectId == "-1")
			{
				// At the top level only pages are listed and the waste basket is left out. Catalog
				// children are listed unfiltered.
				items = cr.GetChildren<ContentData>(ContentReference.RootPage, languageSelector).Where(c => c is PageData && c.ContentLink.ID != ContentReference.WasteBasket.ID).ToList();
				commerceItems = cr.GetChildren<ContentData>(converter.GetRootLink(), languageSelector).ToList();
			}
			else
			{
			    var contentReference = ContentReferenceHelper.GetContentReference(projectId);
				// The same prefix that ContentReferenceHelper used decides which list the children
				// land in, and so whether TreeNode adds the 'c' prefix back.
				if (projectId.StartsWith("c"))
				{
                    commerceItems = cr.GetChildren<ContentData>(contentReference, languageSelector).ToList();
                } else
                {
                    items = cr.GetChildren<ContentData>(contentReference, languageSelector).ToList();
                }
			}

			var result = new ResultModel { Id = id};
			var treeNodes = new List<TreeNode>();
			if (items != null && items.Count > 0)
			{
				treeNodes.AddRange(items.Select(x => x.TreeNode(cr, translationProjectAssets, availableLanguages)));
			}
			if (commerceItems != null && commerceItems.Count > 0)
			{
				treeNodes.AddRange(commerceItems.Select(x => x.TreeNode(cr, translationProjectAssets, availableLanguages, true)));
			}

            result.Result = treeNodes;
            return Rest(result);
        }

        public RestResult Post(string entity)
        {
            // The entity may separate item and project with '?' or ';', e.g. "c15?42". The project
            // part must parse as an integer.
            var items = entity.Replace('?', ';').Split(new[] { ';' });
            var itemIds = ContentReferenceHelper.GetContentReference(items[0]);
            var projectId = int.Parse(items[1]);

            var cr = ServiceLocator.Current.GetInstance<IContentRepository>();
            var project = cr.Get<TranslationProject>(new ContentReference(projectId));
            var languageSelector = new LanguageSelector(project.SourceLanguage ?? "en");
            var item = cr.Get<ContentData>(itemIds);
            var children =
                cr.GetChildren<ContentData>(itemIds, languageSelector).ToList();
            var availableLanguages = TreeStoreHelper.GetAvailableLanguagesCodeArray();
			// The requested item comes first, followed by each child. Any grandchildren are handed
			// to TreeStoreHelper.GetChildrenPageData along with the same list.
			var list = new List<ContentData> { item };

            foreach (var child in children)
			{
                list.Add(child);
                var grandChildren = cr.GetChildren<ContentData>(child.ContentLink, languageSelector).ToList();
                if (grandChildren.Any())
                {
                    TreeStoreHelper.GetChildrenPageData(grandChildren, list, cr, languageSelector);
                }
            }

            IEnumerable<ContentData> translationProjectAssets;
            if (project.Content != null)
            {
                translationProjectAssets = project.Content.Items.Select(x => cr.Get<ContentData>(x.ContentLink, languageSelector));
            }
            else
            {
                translationProjectAssets = new List<ContentData>();
            }

            // Content with a non-empty ProviderName is treated as commerce and gets the 'c'
            // prefix.
            var result = new ResultModel { Result = list.Select(x => x.TreeNode(cr, translationProjectAssets, availableLanguages, !string.IsNullOrEmpty(x.ContentLink.ProviderName)))};
            return Rest(result);
        }

        public RestResult Put(string entity)
        {
            var result = new ResultModel {Result = "Put"};

            return Rest(result);
        }

        public RestResult Delete(ContentReference id)
        {
            var result = new ResultModel {Result = "Delete"};

            return Rest(result);
        }
    }
}
