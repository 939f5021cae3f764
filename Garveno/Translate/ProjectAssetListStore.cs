/*
 * Serves the per-language asset table of a translation project. Get loads the project in the
 * master language and takes its child asset items whose target language matches the request. It
 * resolves each asset's content to a page or block row with a name, an absolute link and a
 * slash-joined location path, then sorts and pages the rows. FindLocation builds each path by
 * walking parent links upward. Get passes it one dictionary for the whole request, so each
 * ancestor is loaded once and shared across rows. Post, Put and Delete return null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using EPiServer;
using EPiServer.Core;
using EPiServer.Framework.Localization;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using FenbeRio.EPiServer;
using FenbeRio.EPiServer.Constants;
using FenbeRio.EPiServer.Workspace.RestStores.Models;
using Garveno.Translate.Extensions;
using Garveno.Translate.Helpers;

namespace Garveno.Translate
{
    /// <summary>
    /// Rest Store for Project Asset in Workspace
    /// </summary>
    [RestStore("projectassetliststore")]
    public class ProjectAssetListStore : RestControllerBase
    {
        /// <summary>
        /// Resolved from the service locator when the store is created, and used for the project,
        /// workspace, asset and content reads in Get.
        /// </summary>
        private readonly IContentRepository _contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

        /// <summary>
        /// Method accept get request for project story
        /// </summary>
        /// <param name="id">contentLink</param>
        /// <param name="language">Language of Project Translation</param>
        /// <param name="draw"></param>
        /// <param name="start">pagination start</param>
        /// <param name="length">pagination length</param>
        /// <param name="ordercolumn">Order by asset column</param>
        /// <param name="orderby">asc or desc</param>
        /// <returns>List of Project Assets</returns>
        public JsonResult Get(string id, string language, string draw, string start, string length, string ordercolumn, string orderby)
        {
            #region variables
            // The model starts with an empty data list, so a missing project or a caught exception
            // still yields a JSON body, just without rows.
            var model = new ProjectAssetListModel {data = new List<ProjectAssetModel>()};
            List<ProjectAssetModel> assetoutput = new List<ProjectAssetModel>();
            ContentReference contentlink = new ContentReference(id);

            // The project is read in the master language, and its asset children below are read
            // the same way, so filtering uses the master-language TargetLanguage values.
            var project = _contentRepository.Get<TranslationProject>(contentlink, LanguageSelector.MasterLanguage());
            // The first Workspace child of the root page is handed to the link helper;
            // FirstOrDefault gives null when the root page has none.
            var workspace = _contentRepository.GetChildren<Workspace>(ContentReference.RootPage).FirstOrDefault();
            // Caches content by ID, and the rows and FindLocation share it; each asset's own
            // content is added before its parents are resolved, so a row whose item is another
            // row's ancestor is not reloaded.
            Dictionary<int, IContent> dict = new Dictionary<int, IContent>();
            #endregion

            // Assets is checked only as a guard; the rows themselves come from the project's
            // children below.
            if (project?.Assets != null)
            {
                // Rows are the child TranslationProjectAsset items whose TargetLanguage equals the
                // requested language by exact, case-sensitive string comparison; Count() and the
                // foreach each run this filter.
                var assets = _contentRepository.GetChildren<TranslationProjectAsset>(project.ContentLink, LanguageSelector.MasterLanguage()).Where(c => c.TargetLanguage == language);
                // Totals count every matching asset before paging, and no search filter is
                // applied, so recordsFiltered equals recordsTotal.
                model.recordsTotal = assets.Count();
                model.recordsFiltered = model.recordsTotal;
                // Echoes the client's draw counter; empty becomes 1, and a non-numeric value
                // throws FormatException here, before the try block.
                model.draw = string.IsNullOrEmpty(draw) ? 1 : Convert.ToInt32(draw);

                // A second repository reference, handed to FindLocation for ancestor lookups.
                var contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();
                try
                {
                    //loop assets and add to assetoutput List to send result to model 
                    foreach (var asset in assets)
                    {
                        // Status and AssetID are set whatever the item turns out to be, so an item
                        // that is neither page nor block still gets a row, with empty type, name,
                        // link and location.
                        IContentData iContentData = null;
                        try
                        {
                            iContentData = _contentRepository.Get<IContentData>(asset.ItemRef);
                        }
                        catch (Exception itemEx)
                        {
                            LogHelper.GetLogger().LogError("projectassetliststore", itemEx);
                        }
                        ProjectAssetModel projectAssetModel = new ProjectAssetModel();
                        projectAssetModel.Status = asset.Status;
                        projectAssetModel.AssetID = asset.AssetID;

                        if (iContentData != null)
                        {
                            // Pages are tested first; BlockData is checked only when the item is
                            // not PageData.
                            var page = iContentData as PageData;
                            if (page != null)
                            {
                                projectAssetModel.Type = ProjectLanguage.Page;
                                projectAssetModel.Name = page.Name;
                                // The link uses the content GUID and the asset's
                                // EPiServerTargetLanguage, not the TargetLanguage string used for
                                // filtering.
                                projectAssetModel.Link = ContentReferenceHelper.GetAbsoluteContentLink(_contentRepository, workspace, page.ContentGuid, asset.EPiServerTargetLanguage);
                                // Several assets can point at the same content, so the ID is added
                                // only once; Dictionary.Add would throw on a duplicate.
                                if (!dict.ContainsKey(page.ContentLink.ID))
                                {
                                    dict.Add(page.ContentLink.ID, page);
                                }
                                if (!ContentReference.IsNullOrEmpty(page.ParentLink))
                                {
                                    // The path starts at the parent, so the item's own name is not
                                    // in it. Example: a page News under Start under Root, where
                                    // Root has an empty parent, gives "" then "/Start" then
                                    // "/Start/News".
                                    projectAssetModel.Location = FindLocation(contentRepository, dict, page.ParentLink.ID);
                                }
                            }
                            else if (iContentData is BlockData)
                            {
                                // Blocks are read through IContent for name, GUID and parent; a
                                // parent folder named "Content Assets" shows as "For this page" in
                                // the resulting location.
                                var block = iContentData as IContent;
                                projectAssetModel.Type = ProjectLanguage.Block;
                                projectAssetModel.Name = block != null ? block.Name : string.Empty;
                                projectAssetModel.Link = ContentReferenceHelper.GetAbsoluteContentLink(_contentRepository, workspace, block.ContentGuid, asset.EPiServerTargetLanguage);
                                if (!dict.ContainsKey(block.ContentLink.ID))
                                {
                                    dict.Add(block.ContentLink.ID, block);
                                }
                                if (!ContentReference.IsNullOrEmpty(block.ParentLink))
                                {
                                    projectAssetModel.Location = FindLocation(contentRepository, dict, block.ParentLink.ID);
                                }
                            }
                        }
                        assetoutput.Add(projectAssetModel);
                    }
                    // start is the number of sorted rows to skip, and length is how many to return
                    // (10 when empty). For example, start=20, length=10 returns rows 21 to 30; an
                    // empty start skips none.
                    var resultPageNumber = string.IsNullOrEmpty(start) ? 0 : Convert.ToInt32(start);
                    var pageSize = string.IsNullOrEmpty(length) ? 10 : Convert.ToInt32(length);
                    //pagination setting by offset and total amounts
                    var result = assetoutput.AsQueryable().OrderBy(new SortColumn() { ColumnName = ordercolumn, SortDescending = orderby != "asc" }).Skip(resultPageNumber).Take(pageSize);
                    // Rows are added only after sorting and paging succeed, so a failure in those
                    // steps leaves data empty while the totals already set are kept.
                    model.data.AddRange(result);
                }
                catch (Exception ex)
                {
                    // Failures are logged and swallowed, and the response is still returned below.
                    LogHelper.GetLogger().LogError("projectassetliststore", ex);
                }
            }
            // JsonResult refuses GET unless AllowGet is set; the JsonResult of the MVC version
            // served here has no MaxJsonLength, so its serializer's default limit applies.
            return new JsonResult
            {
                Data = model,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// Recrusive function to get file path of translation asset
        /// </summary>
        /// <param name="contentRepository">Created before, pass to save time to create another one</param>
        /// <param name="dict">store all locaiton value by id </param>
        /// <param name="id">content reference id to find the id of content and set data</param>
        /// <returns>path of file</returns>
        public string FindLocation(IContentRepository contentRepository, Dictionary<int, IContent> dict, int id)
        {
            // Recurses up through ParentLink until an item has an empty parent, joining names with
            // "/" so every level above the top adds a leading slash. An ID that resolves to null
            // contributes an empty string and ends the walk there.
            string locationString = string.Empty;
            IContent foundContent;
            //check dictionary has id
            if (!dict.ContainsKey(id))
            {
                //if not, search in IContentRepository
                ContentReference contentReference = new ContentReference(id);
                // Newly loaded ancestors are cached under their own ContentLink ID, so later rows
                // that share a parent skip the repository.
                foundContent = contentRepository.Get<IContent>(contentReference);
                if (foundContent != null)
                {
                    //add to dictionary
                    dict.Add(foundContent.ContentLink.ID, foundContent);
                }
            }
            else
            {
                //if yes, get from dictionary to save perf
                foundContent = dict[id];
            }
            if (foundContent != null)
            {
                string foundContentName = string.Empty;
                // The names are compared exactly. Root adds an empty segment, which is why results
                // begin with "/", and any other spelling prints as the name itself.
                if (foundContent.Name == "Root")
                {
                    foundContentName = string.Empty;
                }
                else if (foundContent.Name == "Content Assets")
                {
                    foundContentName = "For this page";
                }
                else
                {
                    foundContentName = foundContent.Name;
                }

                /** recrusive to find locaiton under nodes and also handle connection with "/"
                    and eventually result should be "/xx/xxx/xx" with  name field value
                **/
                if (!ContentReference.IsNullOrEmpty(foundContent.ParentLink))
                {
                    // The recursion depth equals the item's depth in the content tree; the walk
                    // ends only at an item whose ParentLink is empty.
                    locationString = FindLocation(contentRepository, dict, foundContent.ParentLink.ID) + "/" + foundContentName;
                }
                else
                {
                    locationString = foundContentName;
                }
            }
            return locationString;
        }

        public RestResult Post(string entity)
        {
            return null;
        }

        /// <summary>
        /// Method accept put request for project asset liste
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public RestResult Put(string entity)
        {
            return null;
        }

        /// <summary>
        /// Method accept delete request for project asset list
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public RestResult Delete(ContentReference id)
        {
            return null;
        }
    }
}
