/*
 * Serves the "translationprojecttreestore" REST endpoint, which builds page-tree data for choosing
 * a project's content. Both Get and Post load the TranslationProject named in the request. They
 * read pages in the project's source language, or "en" when none is set, and collect the pages
 * already in the project's Content. Each page is then turned into a node with the TreeNode
 * extension, which is given the repository and that collection. Get returns one level of children.
 * Post returns a page together with all of its descendants.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate.Extensions;
using FenbeRio.EPiServer75.Workspace.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garveno.Translate
{
    [RestStoreAttribute("translationprojecttreestore")]
    public class TreeStore : RestControllerBase
    {
        #region parente methods

        public RestResult Get(string id)
        {
            // The id has the form "rootId;projectId", for example "-1;57". An id without a
            // semicolon makes the index [1] throw.
            string rootId = id.Split(';')[0];
            string projectId = id.Split(';')[1];

            var cr = ServiceLocator.Current.GetInstance<IContentRepository>();

            var tp = cr.Get<TranslationProject>(new ContentReference(projectId));
            LanguageSelector ls = new LanguageSelector(tp.SourceLanguage ?? "en");
            // The collection of pages in the project is lazy and is enumerated when nodes are
            // built. It is empty when Content is null.
            IEnumerable<PageData> tps = null;
            if (tp.Content != null)
            {
                tps = tp.Content.Items.Select(x => cr.Get<PageData>(x.ContentLink, ls));
            }
            else
            {
                tps = new List<PageData>();
            }

            IEnumerable<PageData> children = null;

            // A rootId of "-1" requests the top level, which is the children of the root page with
            // the waste basket excluded.
            if (rootId == "-1")
            {
                children = cr.GetChildren<PageData>(ContentReference.RootPage, ls).Where(x => x.ContentLink.ID != ContentReference.WasteBasket.ID).ToList();
            }
            else
            {
                children = cr.GetChildren<PageData>(new ContentReference(rootId), ls);
            }

            // The request id is echoed back in the result so the caller can match the response.
            var result = new ResultModel { Id = id };
            result.Result = children.Select(x => x.TreeNode(cr, tps));

            return Rest(result);
        }

        public RestResult Post(string entity)
        {
            // Both '?' and ';' are accepted as separators, so "12?57" and "12;57" both mean page
            // 12 in project 57.
            string[] data = entity.Replace('?', ';').Split(';');
            int pageRef = int.Parse(data[0]);
            int translationProjectRef = int.Parse(data[1]);


            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var tp = contentRepository.Get<TranslationProject>(new ContentReference(translationProjectRef));

            var languageSelector = new LanguageSelector(tp.SourceLanguage ?? "en");

            // The root page is read without the language selector, unlike its descendants.
            var root = contentRepository.Get<PageData>(new ContentReference(pageRef));
            var lst = contentRepository.GetChildren<PageData>(new ContentReference(pageRef), languageSelector).ToList();

            var buildHelper = new BuildHelper();

            var listResult = new List<EPiServer.Core.PageData>() { root };

            // Each direct child is added and then followed by its own descendants, which
            // TreeStoreHelper.GetChildrenPageData appends to listResult. This keeps parents ahead
            // of their subtrees in the list.
            foreach (var item in lst)
            {
                listResult.Add(item);
                var children = contentRepository.GetChildren<PageData>(item.ContentLink, languageSelector).ToList();
                if (children.Any())
                    TreeStoreHelper.GetChildrenPageData(children, listResult, contentRepository, languageSelector);
            }

            IEnumerable<PageData> tps = null;
            if (tp.Content != null)
            {
                tps = tp.Content.Items.Select(x => contentRepository.Get<PageData>(x.ContentLink, languageSelector));
            }
            else
            {
                tps = new List<PageData>();
            }

            var result = new ResultModel { Result = listResult.Select(x => x.TreeNode(contentRepository, tps)) };

            return Rest(result);
        }

        public RestResult Put(string entity)
        {
            return Rest(new ResultModel { Result = "Put" });
        }

        /// <summary>
        /// Does nothing and returns "Delete" in a ResultModel.
        /// </summary>
        public RestResult Delete(ContentReference id)
        {
            var result = new ResultModel { Result = "Delete" };
            return Rest(result);
        }

        #endregion
    }
}
