/*
 * Backs the translation project editor. Get loads the project in its master language, converts it
 * with ToJsonModel, and attaches the site's available languages. Post rebuilds the project's
 * content area from the asset list the client sends: it adds new ids and removes ids that are no
 * longer listed, then publishes the writable clone. Post refuses projects whose Status is above
 * zero. Put and Delete only echo their verb.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Core.Internal;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.Shell.Services.Rest;
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using FenbeRio.Workspace.Helpers;
using Garveno.Translate.Helpers;
using EPiServer.Cms.Shell;

namespace Garveno.Translate
{
    [RestStore("translationprojecteditorstore")]
    public class EditorStore : RestControllerBase
    {
        /// <summary>
        /// Gets all the needed information for the Editor
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public RestResult Get(string id)
        {
            // The repository is resolved from the service locator on each call instead of being
            // injected.
            var repo = ServiceLocator.Current.GetInstance<IContentRepository>();
            var contentLink = new ContentReference(id);
            var content = repo.Get<TranslationProject>(contentLink, LanguageSelector.MasterLanguage());

            var result = new ResultModel() { Id = id };

            var jsonModel = content.ToJsonModel(repo);

            var languages = TreeStoreHelper.GetAvailableLanguages();
            // Each available language is reduced to its code and display name for the client.
            jsonModel.AvailableLanguages = languages.Select(l => new LanguageJson
            {
                Code = l.LanguageID,
                Name = l.Name
            }).ToList();

            result.Result = jsonModel;
            return Rest(result);
        }

        /// <summary>
        /// Updates the assets of the translation project
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public RestResult Post(string entity)
        {
            // The entity is "projectId_asset_asset…". For example, "7_c12_c15_20" gives project
            // "7" and the assets "c12", "c15" and "20". RemoveEmptyEntries drops the empty pieces
            // left by doubled underscores.
            var assetsString = entity.Split(new[] {'_'}, StringSplitOptions.RemoveEmptyEntries).ToList();
            var result = new ResultModel { Result = "Post" };
            var idTranslation = assetsString[0];
            assetsString.RemoveAt(0);
            var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
            var translationProject = contentRepository.Get<TranslationProject>(new ContentReference(idTranslation), LanguageSelector.MasterLanguage());
            var languageSelector = new LanguageSelector(translationProject.SourceLanguage ?? "en");

            // Any Status above zero blocks editing, and the method returns the error without
            // saving anything.
            if (translationProject.Status > 0)
            {
                result.Error = true;
                result.ErrorMessage = "This project cannot be edited.";
                return Rest(result);
            }

            // Loaded content is read-only, so all changes go to a writable clone that is saved at
            // the end.
            var cloneTranslationProject = (TranslationProject) translationProject.CreateWritableClone();
            
            // Creating the area up front lets the add and remove loops below use Content.Items
            // without null checks.
            if (cloneTranslationProject.Content == null)
                cloneTranslationProject.Content = new ContentArea();

            var projectContents = cloneTranslationProject.Content == null 
                ? new List<IContent>() 
                : cloneTranslationProject.Content.Items.Select(x => contentRepository.Get<IContent>(x.ContentLink)).ToList();

            var idAssets = new List<string>();
            foreach (var assetString in assetsString)
            {
                // The reference is built from the raw asset string, while the comparisons below
                // use a copy with every 'c' removed. For example, "c12" becomes "12".
                var contentReference = ContentReferenceHelper.GetContentReference(assetString);

                var cleanId = assetString.Replace("c", "");
                idAssets.Add(cleanId);

                // An asset is added only when no existing item has the same numeric ID. Version
                // and provider are ignored in this comparison.
                if (projectContents.All(x => x.ContentLink.ID.ToString() != cleanId))
                    cloneTranslationProject.Content.Items.Add(new ContentAreaItem { ContentLink = contentReference });
                
            }

            //Remove assets from translation project
            for (var i = 0; i < cloneTranslationProject.Content.Items.Count; i++)
            {
                // Items whose ID is not in the posted list are removed. The i-- keeps the index on
                // the element that shifted into the removed slot. For example, with items [12, 15,
                // 20] and ids [12, 20], 15 is removed at index 1 and 20 is checked next at index
                // 1.
                if (!idAssets.Any(x => x.Equals(cloneTranslationProject.Content.Items[i].ContentLink.ID.ToString())))
                {
                    try
                    {
                        cloneTranslationProject.Content.Items.RemoveAt(i);
                        i--;
                    }
                    catch (Exception)
                    {
                        //ignore
                    }
                }
            }

            // Publishes over the current version. AccessLevel.NoAccess means no access rights are
            // required for the save.
            contentRepository.Save(cloneTranslationProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
            return Rest(result);
        }

        /// <summary>
        /// Not inmplemented 
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public RestResult Put(string entity)
        {
            var result = new ResultModel { Result = "Put" };
            return Rest(result);
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public RestResult Delete(ContentReference id)
        {
            var result = new ResultModel() {Result = "Delete"};
            return Rest(result);
        }
    }
}
