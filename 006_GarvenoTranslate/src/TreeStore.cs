/*
 * Serves a REST store that gives a translation project's page tree to a client, marking each page
 * against the project's content assets. Get returns the direct children of one node, and Post
 * returns a page followed by its descendants in one flat list. Both read pages in the project's
 * source language and turn each into a node with the TreeNode extension. Put and Delete only
 * return fixed strings.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using EPiServer.Core;
using EPiServer.Data.Dynamic;
using EPiServer.Framework.Localization;
using EPiServer.DataAbstraction;
using EPiServer.Shell.Services.Rest;
using EPiServer.ServiceLocation;
using FenbeRio.EPiServer75.Workspace.Helpers;
using Garveno.Translate.Extensions;
using Garveno.Translate.Data.Model;

namespace Garveno.Translate
{
    [RestStore("translationprojecttreestore")]
    public class TreeStore : EPiServer.Shell.Services.Rest.RestControllerBase
    {
        public RestResult Get(String id)
        {
            // The id holds a node id and a project id separated by a semicolon, such as "-1;42",
            // where "-1" asks for the children of the root page.
            var type = id.Split(';')[0];
            var projectId = id.Split(';')[1];

            var hcRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            TranslationProject tp = hcRepository.Get<TranslationProject>(new ContentReference(projectId));

            // Pages and assets are read in the project's source language, or in "en" when the
            // project has none.
            LanguageSelector languageSelector = new LanguageSelector(tp.SourceLanguage ?? "en");
            IEnumerable<IContent> translationProjectAssets = null;
            // Select is deferred, so these Get calls run again each time the assets are
            // enumerated. When the project has no content list, an empty list still gives TreeNode
            // a sequence.
            if (tp.Content!=null)
                 translationProjectAssets = tp.Content.Items.Select(x => hcRepository.Get<IContent>(x.ContentLink, languageSelector));
            else
                translationProjectAssets = new List<IContent>();

            IEnumerable<PageData> pagedata = null;

            //Fix for WasteBasket page
            string[] availableLanguages = TreeStoreHelper.GetAvailableLanguagesCodeArray();
            if (type == "-1")
            {
                // The waste basket is a child of the root page, so it is filtered out of the top
                // level.
                pagedata = hcRepository.GetChildren<PageData>(ContentReference.RootPage,languageSelector).Where(x=>x.ContentLink.ID!=ContentReference.WasteBasket.ID).ToList();
            }
            else
            {
                pagedata = hcRepository.GetChildren<PageData>(new ContentReference(type), languageSelector);
            }

            // Id echoes the requested id so the client can match the reply to its node.
            ResultModel resultModel = new ResultModel { 
                Id = id,
                Result = pagedata.Select(x => x.TreeNode(hcRepository, translationProjectAssets, languageSelector, availableLanguages))
            };
            return Rest(resultModel);
        }

        public RestResult Post(String entity)
        {
            // Replacing '?' with ';' lets either character separate the ids, so "12?42" gives page
            // 12 and project 42. int.Parse throws on a non-numeric part.
            string[] pp = entity.Replace('?', ';').Split(';');
            int id = int.Parse(pp[0]);
            int projectId = int.Parse(pp[1]);
            var hcRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            TranslationProject tp = hcRepository.Get<TranslationProject>(new ContentReference(projectId));
            LanguageSelector languageSelector = new LanguageSelector(tp.SourceLanguage ?? "en");
            string[] availableLanguages = TreeStoreHelper.GetAvailableLanguagesCodeArray();
            // The page itself is fetched without the language selector, unlike its children.
            PageData page = hcRepository.Get<PageData>(new ContentReference(id));

            List<PageData> children = hcRepository.GetChildren<PageData>(new ContentReference(id), languageSelector).ToList();
            List<PageData> pages = new List<PageData>() { page };
            // The page comes first in the list. Each child is then added, and its own children are
            // passed to the helper together with the same list.
            foreach (var item in children)
            {
                pages.Add(item);
                List<PageData> childrenTemp = hcRepository.GetChildren<PageData>(item.ContentLink, languageSelector).ToList();
                if (childrenTemp.Any())
                {
                    TreeStoreHelper.GetChildrenPageData(childrenTemp, pages, hcRepository, languageSelector);
                }
            }

            IEnumerable<IContent> translationProjectAssets = null;
            if (tp.Content != null)
                translationProjectAssets = tp.Content.Items.Select(x => hcRepository.Get<IContent>(x.ContentLink, languageSelector));
            else
                translationProjectAssets = new List<IContent>();

            // Unlike Get, this result sets no Id.
            ResultModel resultModel = new ResultModel { 
                Result = pages.Select(x=>x.TreeNode(hcRepository,translationProjectAssets,languageSelector,availableLanguages))
            };

            return Rest(resultModel);
        }

        public RestResult Put(String entity)
        {
            // Put and Delete change no content.
            ResultModel resultModel = new ResultModel { Result = "Put" };
            return Rest(resultModel);
        }

        public RestResult Delete(ContentReference id)
        {
            ResultModel resultModel = new ResultModel { Result = "Delete" };
            return Rest(resultModel);
        }

    }
}
