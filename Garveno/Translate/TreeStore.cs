/*
 * Serves a lazily expanded content tree for a translation project to the edit UI, turning CMS
 * pages and catalog content into TreeNode objects. Get, GetPageNodes and Post each resolve the
 * content repository through the service locator and read the project's content in its source
 * language, falling back to "en". Each then loads the latest versions of the requested items and
 * maps them through TreeNode extension methods. Get and Post also pass the items already in the
 * project to that mapping. Put and Delete only echo fixed strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ClayTablet;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate.Extensions;
using Garveno.Translate.Helpers;
using FenbeRio.Workspace.Helpers;

namespace Garveno.Translate
{
    [RestStore("translationprojecttreestore")]
    public class TreeStore : RestControllerBase
    {
        /// <summary>
        /// Expects an id of the form "path;projectId", for example "-1;45" for the top level or
        /// "c12;45" for catalog children. An empty id yields an empty ResultModel before any
        /// lookup.
        /// </summary>
        public RestResult Get(string id)
        {
            var logger = LogHelper.GetLogger();
            logger.LogInfo("start get node. " + id);

            if (string.IsNullOrEmpty(id)) return Rest(new ResultModel());

            string[] splittedId = id.Split(';');
            string pathString = splittedId[0];
            string projectString = splittedId[1];

            string[] availableLanguagesCode = TreeStoreHelper.GetAvailableLanguagesCodeArray();
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var project = contentRepository.Get<TranslationProject>(new ContentReference(projectString));
            // Content is read in the project's source language, or in "en" when the project has
            // none.
            var languageSelector = new LanguageSelector(project.SourceLanguage ?? "en");

            IEnumerable<IContent> translationProjectAssets = null;
            if (project.Content != null)
            {
                // The Select is deferred, so the project's items are fetched from the repository
                // again each time a TreeNode call enumerates this sequence.
                translationProjectAssets = project.Content.Items.Select((x => contentRepository.Get<IContent>(x.ContentLink, languageSelector)));
            }
            else
            {
                translationProjectAssets = new List<IContent>();
            }

            List<ContentData> childPages = null;
            List<ContentData> childAssets = null;

            try
            {
                // "-1" marks the top level: pages directly under the root page, excluding the
                // wastebasket, plus the children of the commerce root when one exists.
                if (pathString == "-1")
                {
                    childPages = contentRepository
                        .GetChildren<IContent>(ContentReference.RootPage, languageSelector)
                        .Where(c => c is PageData && c.ContentLink.ID != ContentReference.WasteBasket.ID)
                        .Select(c => c.GetContentDataLastVersion(project.SourceLanguage)).ToList();

                    var commerceRoot = new CommerceHelper().GetRootLink();
                    // An empty commerce root reference means there is no catalog to add, so
                    // childAssets stays null.
                    if (commerceRoot != ContentReference.EmptyReference)
                    {
                        childAssets = contentRepository.GetChildren<IContent>(commerceRoot, languageSelector)
                            .Select(c => c.GetContentDataLastVersion(project.SourceLanguage)).ToList();
                    }
                }
                else
                {
                    ContentReference contentReference = ContentReferenceHelper.GetContentReference(pathString);
                    // Paths starting with "c" are treated as catalog content, so their children
                    // are collected as assets and later built with the asset flag set to true.
                    if (pathString.StartsWith("c"))
                    {
                        childAssets = contentRepository.GetChildren<IContent>(contentReference, languageSelector)
                            .Select(c => c.GetContentDataLastVersion(project.SourceLanguage)).ToList();
                    }
                    else
                    {
                        childPages = contentRepository.GetChildren<IContent>(contentReference, languageSelector)
                            .Select(c => c.GetContentDataLastVersion(project.SourceLanguage)).ToList();
                    }
                }

                ResultModel result = new ResultModel
                {
                    Id = id
                };
                
                var treeNodes = new List<TreeNode>();

                if (childPages != null && childPages.Count > 0)
                {
                    foreach (var page in childPages)
                    {
                        // GetContentDataLastVersion can yield null, and those entries are skipped
                        // rather than turned into nodes.
                        if (page != null)
                        {
                            treeNodes.Add(page.TreeNode(contentRepository, translationProjectAssets, languageSelector, availableLanguagesCode, false));
                        }
                    }
                }
                
                // Assets are appended after pages, so pages always come first in the returned
                // list.
                if (childAssets != null && childAssets.Count > 0)
                {
                    foreach (var childAsset in childAssets)
                    {
                        if (childAsset != null)
                        {
                            treeNodes.Add(childAsset.TreeNode(contentRepository, translationProjectAssets, languageSelector, availableLanguagesCode, true));
                        }
                    }
                }

                result.Result = treeNodes;

                return Rest(result);
            }
            catch (Exception ex)
            {
                // The line number comes from the first frame of the exception's stack trace;
                // without debug symbols GetFileLineNumber returns 0.
                StackTrace st = new StackTrace(ex,true);
                int line = st.GetFrame(0).GetFileLineNumber();
                // Published content is read-only, so the failure text is written to a writable
                // clone and published. AccessLevel.NoAccess skips the access check for the current
                // user.
                if (project.CreateWritableClone() is TranslationProject writableProject)
                {
                    writableProject.Log = $"Failed to get node. {id}, line: {line} {ex}";
                    contentRepository.Save(writableProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
                }

                logger.LogError($"Failed to get node. {id}, line: {line} ", ex);
                
                // The error goes back to the client inside a normal REST result, carrying the id
                // and the full exception text in ErrorMessage.
                ResultModel result = new ResultModel
                {
                    Id = id,
                    ErrorMessage = $"Failed to get node. {id} line {line}, caused: {ex}"
                };

                return Rest(result);
            }
        }

        /// <summary>
        /// Get Any Page Nodes - gets the nodes of the given pages and their related pages
        /// </summary>
        public RestResult GetPageNodes(string ids, string projectId)
        {
            // If either argument is blank, Result is null rather than an empty list.
            if (string.IsNullOrWhiteSpace(ids) || string.IsNullOrWhiteSpace(projectId))
            {
                return Rest(new ResultModel() { Result = null });
            }

            var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var project = repository.Get<TranslationProject>(new ContentReference(projectId));

            // A project that cannot be resolved still yields an "en" selector, and the later
            // source-language lookups receive null.
            var languageSelector = project?.SourceLanguage != null ? new LanguageSelector(project.SourceLanguage ?? "en") : new LanguageSelector("en");
            var availableLanguages = TreeStoreHelper.GetAvailableLanguagesCodeArray();

            // The ids are semicolon-separated and are expanded by GetRelatedPages, starting from
            // an empty list. Distinct then removes references that occur more than once, so a page
            // reached twice gives one node.
            var contentReferences = TreeStoreHelper.GetRelatedPages(ids.Split(';'), languageSelector, repository, new List<string>())
                .Select(id => new ContentReference(id)).ToList().Distinct();

            List<TreeNode> nodes = new List<TreeNode>();

            if (contentReferences.Any())
            {
                // Filter and Get data after distinct. 
                List<ContentData> resultContentData = repository.GetItems(contentReferences, languageSelector)
                    .Where(c => (c is PageData pc) && pc.ContentLink.ID != ContentReference.WasteBasket.ID && pc.ContentLink != ContentReference.RootPage &&pc.ContentLink.ID !=0)
                    .Select((c => c.GetContentDataLastVersion(project?.SourceLanguage))).ToList();

                // Map to tree
                nodes.AddRange(resultContentData.Select(x=> x.RelatedTreeNode(repository, languageSelector, availableLanguages, false)));

            }

            // Unlike Get, this result carries no Id.
            ResultModel result = new ResultModel()
            {
                Result = nodes
            };

            return Rest(result);
        }

        /// <summary>
        /// Expects "path?projectId" or "path;projectId". Replacing '?' with ';' lets both split the
        /// same way, so "12?45" gives ["12", "45"]. A non-numeric project part makes int.Parse
        /// throw.
        /// </summary>
        public RestResult Post(string entity)
        {
            string[] element = entity.Replace('?', ';').Split(';');

            ContentReference contentReference = ContentReferenceHelper.GetContentReference(element[0]);
            int projectId = int.Parse(element[1]);
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var project = contentRepository.Get<TranslationProject>(new ContentReference(projectId));
            var languageSelector = new LanguageSelector(project.SourceLanguage ?? "en");

            // The current page is fetched without a language selector and then resolved to its
            // latest version in the source language.
            ContentData currentPage = contentRepository.Get<IContent>(contentReference).GetContentDataLastVersion(project.SourceLanguage);
            var childPages = contentRepository.GetChildren<IContent>(contentReference, languageSelector)
                .Select(c => c.GetContentDataLastVersion(project.SourceLanguage))
                .ToList();

            string[] availableLanguagesCode = TreeStoreHelper.GetAvailableLanguagesCodeArray();

            // Builds a flat list: the current page first, then each child followed by its
            // descendants gathered by GetChildrenPageData.
            List<ContentData> allPagesTreeNodes = new List<ContentData>();
            if (currentPage != null)
            {
                allPagesTreeNodes.Add(currentPage);
            }
            
            foreach (var childPage in childPages)
            {
                if (childPage!=null)
                {
                    allPagesTreeNodes.Add(childPage);

                    // The ContentData is cast back to IContent to reach its ContentLink for the
                    // next level down.
                    List<ContentData> children = contentRepository.GetChildren<IContent>(((IContent)childPage).ContentLink, languageSelector)
                        .Select(c => c.GetContentDataLastVersion(project.SourceLanguage))
                        .ToList();
                    // GetChildrenPageData is called only when a child has children of its own, so
                    // leaf pages add nothing more.
                    if (children.Any())
                    {
                        TreeStoreHelper.GetChildrenPageData(children, allPagesTreeNodes, contentRepository, languageSelector);
                    }
                }
            }

            IEnumerable<IContent> translationProjectAssets = null;
            if (project.Content != null)
            {
                translationProjectAssets = project.Content.Items.Select((item => contentRepository.Get<IContent>(item.ContentLink, languageSelector)));
            }
            else
            {
                translationProjectAssets = new List<IContent>();
            }

            // The asset flag is true for any item whose ContentLink has a provider name. The
            // Select stays deferred until the result is serialized.
            ResultModel result = new ResultModel
            {
                Result = allPagesTreeNodes.Select(x => x.TreeNode(contentRepository, translationProjectAssets, languageSelector, availableLanguagesCode, !string.IsNullOrEmpty(((IContent) x).ContentLink.ProviderName))) 
            };
            return Rest(result);
        }

        /// <summary>
        /// Ignores the entity and changes nothing, returning only the marker string "Put".
        /// </summary>
        public RestResult Put(string entity)
        {
            return  Rest(new ResultModel
            {
                Result = "Put"
            });
        }

        /// <summary>
        /// Ignores the id and deletes nothing, returning only the marker string "Delete".
        /// </summary>
        public RestResult Delete(ContentReference id)
        {
            ResultModel result = new ResultModel
            {
                Result = "Delete"
            };
            return  Rest(result);
        }
    }

}
