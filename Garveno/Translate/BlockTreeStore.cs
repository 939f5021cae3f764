/*
 * Serves the translation project's block tree over REST. Each action loads the TranslationProject
 * from the request, falling back to "en" when it has no source language. It then gathers content
 * items and turns each one into a tree node with the BlockTreeNode extension. Get returns one
 * folder level of blocks and folders. GetBlockNodes resolves an explicit list of ids. Post
 * flattens a folder's whole subtree into its blocks. Every action wraps its nodes in a ResultModel
 * and returns it through Rest.
 */
using Garveno.Translate.Extensions;
using EPiServer;
using EPiServer.Core;
using EPiServer.Core.Internal;
using EPiServer.DataAccess;
using EPiServer.Shell.Services.Rest;
using EPiServer.Web;
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeRio.Workspace.Helpers;
using Garveno.Translate.Helpers;

namespace Garveno.Translate
{
    [RestStore("translationprojectblocktreestore")]
    public class BlockTreeStore : RestControllerBase
    {
        private readonly IContentRepository _contentRepository;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="contentRepository"></param>
        public BlockTreeStore(IContentRepository contentRepository)
        {
            _contentRepository = contentRepository;
        }

        /// <summary>
        /// Gets all the needed information for the Tree Store
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public RestResult Get(string id)
        {
            // The id is expected as "folderId;projectId". For example, "-1;123" gives folder "-1"
            // and project "123". A value with no ';' makes the [1] index throw.
            var idFolder = id.Split(';')[0];
            var idTranslation = id.Split(';')[1];
            var translationProject = _contentRepository.Get<TranslationProject>(new ContentReference(idTranslation));

            // The source language picks which language branch of each item is loaded. A project
            // with a null SourceLanguage falls back to "en".
            var languageSelector = new LanguageSelector(translationProject.SourceLanguage ?? "en");
            string[] availableLanguages = TreeStoreHelper.GetAvailableLanguagesCodeArray();
            // An empty set is passed to BlockTreeNode as the already-selected content for this
            // listing.
            IEnumerable<IContent> alreadySelectedContent = new List<IContent>();

            IEnumerable<IContent> allContentFolders;
            // "-1" asks for the top level: the global block folder and the asset root from
            // CommerceHelper, both loaded in the source language.
            if (idFolder == "-1")
            {
                allContentFolders = new List<IContent>
                {
                    _contentRepository.Get<IContent>(ContentReference.GlobalBlockFolder, languageSelector),
                    _contentRepository.Get<IContent>(new CommerceHelper().GetForAssetRootReference(), languageSelector)
                };
            }
            else
            { 
                // Any other folder id lists only its direct children, not deeper descendants.
                allContentFolders = _contentRepository.GetChildren<IContent>(new ContentReference(idFolder), languageSelector);
            }
            var testResult = new ResultModel() { Id = id };

            // Only blocks and content folders become nodes. The LINQ chain is deferred, so
            // BlockTreeNode runs only when the result is enumerated.
            var blockNodes = allContentFolders
                .Where(c => c is BlockData || c is ContentFolder)
                .Select(x =>
                    x.BlockTreeNode(
                        _contentRepository,
                        alreadySelectedContent,
                        languageSelector,
                        availableLanguages
                    )
                );
            
            // Nodes that have no children and are not selectable are left out of the response.
            testResult.Result = blockNodes
                .Where(b => b.HasChildren || b.Selectable);

            return Rest(testResult);
        }

        public RestResult GetBlockNodes(string ids, string projectId)
        {
            // Both arguments are required; a blank value fails before any repository call.
            if (string.IsNullOrWhiteSpace(ids) || string.IsNullOrWhiteSpace(projectId))
                throw new Exception("GetBlockNodes: The ids or projectId param is null or empty");

            var idTranslation = projectId;
            var translationProject = _contentRepository.Get<TranslationProject>(new ContentReference(idTranslation));
            // Uses the project's source language when the project and its SourceLanguage are both
            // non-null, and "en" otherwise.
            var languageSelector = translationProject != null && translationProject.SourceLanguage != null
                ? new LanguageSelector(translationProject.SourceLanguage ?? "en")
                : new LanguageSelector("en");
            // The ids are ';'-separated, so "12;15" becomes two content references loaded in one
            // GetItems call.
            var contentReferences = ids.Split(';').Select(x => new ContentReference(x));
            // Unlike Get, only BlockData passes here, so folders in the id list are dropped. The
            // same children-or-selectable filter is applied afterwards.
            var blockNodes = _contentRepository.GetItems(contentReferences, languageSelector).Where(c => c is BlockData).Select(x =>
                x.BlockTreeNode(
                    _contentRepository,
                    new List<IContent>(),
                    languageSelector,
                    TreeStoreHelper.GetAvailableLanguagesCodeArray()
                )
            ).Where(b => b.HasChildren || b.Selectable);

            return Rest(new ResultModel() { Result = blockNodes });
        }

        /// <summary>
        /// Gets the blocks below a folder, marking those already in the translation project
        /// </summary>
        /// <param name="entity"></param>
        /// <returns>block nodes</returns>
        public RestResult Post(string entity)
        {
            
            // The entity arrives as "folderId?projectId" or "folderId;projectId"; '?' is turned
            // into ';' so both split alike. For example, "42?7" gives folder 42 and project 7.
            // int.Parse throws on any non-numeric part.
            var path = entity.Replace('?', ';').Split(';');
            var id = int.Parse(path[0]);
            var idTranslation = int.Parse(path[1]);
            var translationProject = _contentRepository.Get<TranslationProject>(new ContentReference(idTranslation));
            var languageSelector = new LanguageSelector(translationProject.SourceLanguage ?? "en");
            string[] availableLanguages = TreeStoreHelper.GetAvailableLanguagesCodeArray();
            // The requested item itself starts the flattened list, loaded without a language
            // selector. It survives the later BlockData filter only if it is a block.
            var content = _contentRepository.Get<IContent>(new ContentReference(id));
            var folder2 = _contentRepository.GetChildren<IContent>(new ContentReference(id),languageSelector).ToList();
            List<IContent> allContentFolders = new List<IContent>() { content ,};
            //Get all children
            foreach (var c in folder2)
            {
                // Each direct child is added. Its own children are then handed to
                // TreeStoreHelper.GetChildrenContent together with the list being built.
                allContentFolders.Add(c);
                var children = _contentRepository.GetChildren<IContent>(c.ContentLink, languageSelector).ToList();
                if (children.Any())
                {
                    TreeStoreHelper.GetChildrenContent(children, allContentFolders, _contentRepository, languageSelector);
                }
            }

            IEnumerable<IContent> translationProjectAssets;
            // The items already in the project's content area are loaded in the source language.
            // They are then passed to BlockTreeNode as the already-selected content.
            if (translationProject.Content != null)
                translationProjectAssets = translationProject.Content.Items.Select(x => _contentRepository.Get<IContent>(x.ContentLink, languageSelector));
            else
                translationProjectAssets = new List<IContent>();

            // This result keeps only blocks and applies no children-or-selectable filter, so every
            // block in the subtree is returned.
            var testResult = new ResultModel()
            {
                Result = allContentFolders
                    .Where(c => c is BlockData)
                    .Select(x =>
                        x.BlockTreeNode(
                            _contentRepository,
                            translationProjectAssets,
                            languageSelector,
                            availableLanguages
                        )
                    )
            };
            return Rest(testResult);
        }
    }
}
