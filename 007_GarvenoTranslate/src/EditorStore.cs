/*
 * Serves a REST store for editing which content items a translation project holds. Get loads the
 * project in its master language and builds its JSON model with ToJsonModel. It then adds the list
 * of available languages. Post receives an underscore-separated list: the first entry is the
 * project ID and the rest are the full set of selected items. It adds missing items to the
 * project's content area, removes items no longer listed and publishes the result. Put and Delete
 * only echo their verb name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer;
using Garveno.Translate;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate.Extensions;
using FenbeRio.EPiServer75.Workspace.Helpers;


namespace Garveno.Translate
{
    [RestStore("translationprojecteditorstore")]
    public class EditorStore : RestControllerBase
    {
        public RestResult Get(string id)
        {
            var contentRepo = ServiceLocator.Current.GetInstance<IContentRepository>();
            var ext = new ContentReference(id);
            var project = contentRepo.Get<TranslationProject>(ext, LanguageSelector.MasterLanguage());
            var result = new ResultModel {Id = id};
            var resultJson = project.ToJsonModel(contentRepo);

            var ll = TreeStoreHelper.GetAvailableLanguages();
            resultJson.AvailableLanguages = ll.Select(l => new LanguageJson() {Code = l.LanguageID, Name = l.Name}).ToList();
            result.Result = resultJson;
            return Rest(result);
        }

        public RestResult Post(string entity)
        {
            // For example "12_34_c56" yields project 12 and the selection 34 and c56.
            // RemoveEmptyEntries drops doubled underscores, and an empty entity leaves no first
            // entry, so items[0] throws.
            var items = entity.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var result = new ResultModel {Result = "Post"};

            var projectId = items[0];
            items.RemoveAt(0);
            var contentRepo = ServiceLocator.Current.GetInstance<IContentRepository>();
            var project = contentRepo.Get<TranslationProject>(new ContentReference(projectId), LanguageSelector.MasterLanguage());
            var languageSelector = new LanguageSelector(project.SourceLanguage ?? "en");
            // A status above zero blocks any change, and the error is returned before a writable
            // clone is made, so nothing is saved.
            if (project.Status > 0)
            {
                result.Error = true;
                result.ErrorMessage = "This project cannot be edited.";
                return Rest(result);
            }
            // Content loaded from the repository is read-only, so the clone is needed before the
            // content area can be changed.
            project = (TranslationProject)project.CreateWritableClone();
            if (project.Content == null)
            {
                project.Content = new ContentArea();
            }
            var alreadyAttached = project.Content == null
                ? new List<IContent>()
                : project.Content.Items.Select(x => contentRepo.Get<IContent>(x.ContentLink)).ToList();
            
            foreach (var item in items)
            {
                var contentRef = ContentReferenceHelper.GetContentReference(item);
                // Comparison works on bare numeric IDs, with the 'c' marker of catalog entries
                // removed.
                var cleanId = item.Replace("c", "");
                if (alreadyAttached.All(x => x.ContentLink.ID.ToString() != cleanId))
                {
                    project.Content.Items.Add(new ContentAreaItem { ContentLink = contentRef });
                }
            }

            // Removing an item shifts later entries down, so i is stepped back to check the entry
            // that moved into slot i. Example: with items 34, 78, 56 and selection 34_56, 78 is
            // removed at i=1 and 56 is then checked at i=1 again.
            for (var i = 0; i < project.Content.Items.Count; i++)
            {
                if (items.Any(x => x.Replace("c", "") == project.Content.Items[i].ContentLink.ID.ToString())) continue;
                try
                {
                    project.Content.Items.RemoveAt(i);
                    i--;
                }
                catch (Exception e)
                {
                    result.Error = true;
                    result.ErrorMessage = e.Message;
                    return Rest(result);
                }
            }
            // Publishes as a new version, and AccessLevel.NoAccess asks for no access check on the
            // save.
            contentRepo.Save(project, SaveAction.Publish | SaveAction.ForceNewVersion, AccessLevel.NoAccess);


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
