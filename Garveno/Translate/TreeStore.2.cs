/*
 * Feeds the content tree in the translation project editor. Get returns one level of nodes under a
 * given node, or the top-level pages plus the commerce catalog's first level when asked for the
 * root. Post returns a node with its children and whatever TreeStoreHelper.GetChildrenPageData
 * collects for them. Both read content in the project's source language, falling back to "en", and
 * pass the project's current content to the TreeNode extension. Put and Delete only echo their
 * verb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EPiServer.Shell.Services.Rest;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using FenbeRio.EPiServer75.Workspace.Helpers;
using Garveno.Translate.Helpers;
using Garveno.Translate.Extensions;

namespace Garveno.Translate
{
    [RestStore("translationprojecttreestore")]
    public class TreeStore : RestControllerBase
    {
        public RestResult Get(string id)
        {
            // The id has the form "node;project", for example "-1;57" for the root of project 57.
            var parts = id.Split(';');
            var meta = parts[0];
            var projectRef = parts[1];

            var availableLanguages = TreeStoreHelper.GetAvailableLanguagesCodeArray(); 
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

            var project = contentRepository.Get<TranslationProject>(new ContentReference(projectRef));

            LanguageSelector sel = new LanguageSelector(project.SourceLanguage ?? "en");
            
            IEnumerable<IContent> alreadyAddedContent = null;

            if (project.Content != null)
            {
                // Deferred: the project's items are fetched again on each enumeration.
                alreadyAddedContent = project.Content.Items.Select(x => contentRepository.Get<IContent>(x.ContentLink, sel));
            }
            else
            {
                alreadyAddedContent = new List<IContent>();
            }

            List<ContentData> data = null;
            List<ContentData> childrenData = null;
            var result = new ResultModel { Id = id };

            List<TreeNode> r = new List<TreeNode>();

            // "-1" is the tree root. It gives the top-level pages except the waste basket and,
            // when a commerce root exists, that root's direct children.
            if (meta == "-1")
            {
                data = contentRepository.GetChildren<ContentData>(ContentReference.RootPage, sel).Where(c => c is PageData && !(((IContent)c).ContentLink.ID == ContentReference.WasteBasket.ID)).ToList();

                var commerceHelper = new CommerceHelper();
                var commerceRoot = commerceHelper.GetRootLink();

                if (commerceRoot != ContentReference.EmptyReference)
                {
                    childrenData = contentRepository.GetChildren<ContentData>(commerceRoot, sel).ToList();
                }
            }
            else
            {
                ContentReference cr = ContentReferenceHelper.GetContentReference(meta);
                // A node id starting with "c" is treated as commerce content, so its children get
                // true as the last TreeNode argument. Other ids yield page nodes with false.
                if (meta.StartsWith("c"))
                {
                    childrenData = contentRepository.GetChildren<ContentData>(cr, sel).ToList();
                }
                else
                {
                    data = contentRepository.GetChildren<ContentData>(cr, sel).ToList();
                }
            }

            // Page nodes are listed before commerce nodes.
            if (data != null && data.Count > 0)
            {
                r.AddRange(data.Select(x => x.TreeNode(contentRepository, alreadyAddedContent, sel, availableLanguages, false)));
            }

            if (childrenData != null && childrenData.Count > 0)
            {
                r.AddRange(childrenData.Select(x => x.TreeNode(contentRepository, alreadyAddedContent, sel, availableLanguages, true)));
            }

            result.Result = r;

            return Rest(result);
        }

        public RestResult Post(string entity)
        {
            // '?' is treated like ';', so "c12?57" and "c12;57" both give node "c12" and project
            // 57.
            var args = entity.Replace('?', ';').Split(';');

            ContentReference cr = ContentReferenceHelper.GetContentReference(args[0]);
            var projectId = int.Parse(args[1]);
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

            var project = contentRepository.Get<TranslationProject>(new ContentReference(projectId));

            LanguageSelector sel = new LanguageSelector(project.SourceLanguage ?? "en");
            // The parent is loaded without the language selector, unlike the children below.
            var parent = contentRepository.Get<ContentData>(cr);

            var loadChildren = contentRepository.GetChildren<ContentData>(cr, sel).ToList();

            var availableLanguages = TreeStoreHelper.GetAvailableLanguagesCodeArray();

            List<ContentData> data = new List<ContentData> { parent };

            // The list starts with the parent, then each child followed by anything
            // GetChildrenPageData appends to data for that child's children.
            foreach (var l in loadChildren)
            {
                data.Add(l);
                var children = contentRepository.GetChildren<ContentData>(((IContent)l).ContentLink, sel).ToList();
                if (children.Any())
                {
                    TreeStoreHelper.GetChildrenPageData(children, data, contentRepository, sel);
                }
            }

            IEnumerable<IContent> translationProjectAssets = null;

            if (project.Content != null)
            {
                translationProjectAssets = project.Content.Items.Select(x => contentRepository.Get<IContent>(x.ContentLink, sel));
            }
            else
            {
                translationProjectAssets = new List<IContent>();
            }

            // Commerce content is recognized here by a non-empty ProviderName rather than an id
            // prefix. Result holds a deferred query, so the TreeNode calls run when it is
            // enumerated.
            var rm = new ResultModel { Result = data.Select(x => x.TreeNode(contentRepository, translationProjectAssets, sel, availableLanguages, !String.IsNullOrEmpty(((IContent)x).ContentLink.ProviderName))) };

            return Rest(rm);
        }

        public RestResult Put(string entity)
        {
            return Rest(new ResultModel { Result = "Put" });
        }


        public RestResult Delete(EPiServer.Core.ContentReference id)
        {
            // Nothing is removed; the result only echoes the verb.
            ResultModel result = new ResultModel { Result = "Delete" };

            return Rest(result);
        }
    }
}
