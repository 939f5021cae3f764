/*
 * Serves per-asset translation log rows to a back-office grid and exports the same rows as CSV.
 * Get and Post both parse a JSON filter string into AssetFilterPrams and pass it to GetData.
 * GetData walks the first Workspace under the root page, then its TranslationProject children,
 * then each project's TranslationProjectAsset children, filtering as it goes and building one
 * ProjectAssetErrorLogsModel per asset. Get trims the log text, sorts and pages the rows and
 * returns JSON. Post keeps the full text, writes the rows through GenerateFileStream and returns
 * the CSV bytes as Base64 inside a ResultModel.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate.Helpers;
using FenbeRio.EPiServer;
using Constants = FenbeRio.EPiServer.Constants;
using FenbeRio.EPiServer.Workspace.RestStores.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System;
using System.IO;
using System.Reflection;
using Garveno.Translate.Extensions;

namespace Garveno.Translate
{
    [RestStore("translationprojectasseterrorlogsliststore")]
    public class TranslationProjectAssetErrorLogsListStore : RestControllerBase
    {
        /// <summary>
        /// Resolved once per controller instance and used for every content read in GetData.
        /// </summary>
        private readonly IContentRepository _contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

        /// <summary>
        /// Used only for the Display text of the created date; the same date is also sent as a Unix
        /// timestamp.
        /// </summary>
        private const string FormatDate = "dd/MM/yyyy HH:mm";

        /// <summary>
        /// start and length arrive as strings and default to 0 and 10 when empty, so start "20"
        /// with length "10" skips 20 rows and returns the next 10. Filtering happens inside GetData
        /// before counting, which is why recordsFiltered simply copies recordsTotal.
        /// </summary>
        public JsonResult Get(string start, string length, string orderColumn, string orderBy, string search)
        {
            ProjectAssetErrorLogsListModel result = new ProjectAssetErrorLogsListModel { data = new List<ProjectAssetErrorLogsModel>() };

            // This parse runs before the try block, so any exception it raises leaves the method
            // and is not logged below.
            AssetFilterPrams assetFilterPrams = GetFilterPrams(search);

            try
            {
                // Passing true cuts each ErrorDetails to 250 characters for grid display.
                var dataSource = GetData(true, assetFilterPrams);

                result.recordsTotal = dataSource.Count();
                result.recordsFiltered = result.recordsTotal;

                int startRow = string.IsNullOrEmpty(start) ? 0 : Convert.ToInt32(start);
                int pageSize = string.IsNullOrEmpty(length) ? 10 : Convert.ToInt32(length);

                // This OrderBy takes a SortColumn, so it is a project extension rather than the
                // standard LINQ overload. Any orderBy value other than "asc", including null,
                // sorts descending.
                var orderedData = dataSource.AsQueryable()
                    .OrderBy(new SortColumn { ColumnName = orderColumn, SortDescending = orderBy != "asc" })
                    .Skip(startRow)
                    .Take(pageSize);

                // Rows are added only as the last step, so if anything above throws, data stays
                // empty even when recordsTotal has already been set.
                result.data.AddRange(orderedData);
            }
            catch (Exception ex)
            {
                LogHelper.GetLogger().LogError("translationprojectasseterrorlogsliststore", ex);
            }

            // AllowGet is required because an MVC JsonResult rejects GET requests by default.
            // The JsonResult of the MVC version served here has no MaxJsonLength to raise.
            return new JsonResult
            {
                Data = result,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }

        /// <summary>
        /// entity carries the same filter JSON as Get's search argument. If GenerateFileStream
        /// yields null, Result keeps the placeholder "Post" while Error is still false.
        /// </summary>
        public RestResult Post(string entity)
        {

            var result = new ResultModel { Result = "Post" };
            AssetFilterPrams assetFilterPrams = GetFilterPrams(entity);

            try
            {
                // Passing false keeps the whole latest log entry in each CSV row.
                byte[] csvData = this.GenerateFileStream(GetData(false, assetFilterPrams))?.ToArray();
                if (csvData != null)
                {
                    // Base64 lets the raw CSV bytes travel inside the JSON REST response.
                    string csvString = System.Convert.ToBase64String(csvData);
                    result.Result = csvString;
                }
                result.Error = false;
                result.ErrorMessage = "Success";
            }
            catch (Exception ex)
            {
                LogHelper.GetLogger().LogError("translationprojectasseterrorlogsliststore", ex);
                result.Error = true;
                result.ErrorMessage = ex.Message;
            }

            return Rest(result);
        }

        public RestResult Put(string entity)
        {
            return null;
        }

        public RestResult Delete(ContentReference id)
        {
            return null;
        }


        [HttpGet]
        public RestResult GetProjects()
        {
            return null;
        }



        /// <summary>
        /// Filters apply in a fixed order: project name, archive flag, created-date range,
        /// has-error, status text, and then type and asset name after each row is built. A project
        /// whose Assets property is null is skipped entirely, even though its assets are read as
        /// content children.
        /// </summary>
        private List<ProjectAssetErrorLogsModel> GetData(bool isTrimErrorLogsContent, AssetFilterPrams assetFilterPrams)
        {
            List<ProjectAssetErrorLogsModel> errorLogs = new List<ProjectAssetErrorLogsModel>();
            // Shared with every FindLocation call across all rows. The ContainsKey guards let the
            // same page or block appear in several rows without Add throwing on a duplicate key.
            Dictionary<int, IContent> ContentData = new Dictionary<int, IContent>();

            // Only the first Workspace under the root is used; if there is none, an empty list is
            // returned.
            var workspace = _contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
            if (workspace == null) { return errorLogs; }

            var translationProjects = _contentRepository.GetChildren<TranslationProject>(workspace.ContentLink, LanguageSelector.MasterLanguage());

            if (!string.IsNullOrEmpty(assetFilterPrams.ProjectName)) 
            {
                // The filter is trimmed and lowercased and the project name is lowercased too, so
                // " alp " matches "Alpha Project".
                string projectNameFilterLowered = CommonHelper.GetTrimmedOrEmptyString(assetFilterPrams.ProjectName).ToLower();
                translationProjects = translationProjects.Where(p => p.Name.ToLower().Contains(projectNameFilterLowered));
            }

            var ContentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

            foreach (var translationProject in translationProjects)
            {
                // A null IsArchived keeps both archived and active projects.
                if (assetFilterPrams.IsArchived != null && translationProject.Archive != assetFilterPrams.IsArchived)
                {
                    continue;
                }

                if (translationProject.Assets != null)
                {
                    IEnumerable<TranslationProjectAsset> items = _contentRepository.GetChildren<TranslationProjectAsset>(translationProject.ContentLink, LanguageSelector.MasterLanguage());

                    if (!string.IsNullOrEmpty(assetFilterPrams.FromCreatedDate))
                    {
                        // Both bounds are inclusive. A date-only To value parses to midnight, so
                        // assets created later that same day fall outside the range.
                        DateTime fromDate = Convert.ToDateTime(assetFilterPrams.FromCreatedDate);
                        items = items.Where(a => a.Created >= fromDate);
                    }

                    if (!string.IsNullOrEmpty(assetFilterPrams.ToCreatedDate))
                    {
                        DateTime toDate = Convert.ToDateTime(assetFilterPrams.ToCreatedDate);
                        items = items.Where(a => a.Created <= toDate);
                    }

                    // Only true narrows the list; false and null both keep every asset.
                    if (assetFilterPrams.HasError != null && (bool)assetFilterPrams.HasError)
                    {
                        items = items.Where(a => !string.IsNullOrEmpty(a.Log));
                    }

                    if (!string.IsNullOrEmpty(assetFilterPrams.Status))
                    {
                        // Matches by case-sensitive substring against the status description, so
                        // partial status text is accepted.
                        items = items.Where(s => s.Status.GetEnumDescription().Contains(assetFilterPrams.Status));
                    }

                    foreach (var item in items)
                    {
                        // Assets with no referenced item are skipped, because the Get call below
                        // needs ItemRef.
                        if (item?.ItemRef == null) continue;

                        var itemContent =  _contentRepository.Get<IContentData>(item.ItemRef);
                        var latestLog = CommonHelper.GetLatestAssetLog(item.Log);

                        // With trimming on, a 300-character log becomes its first 250 characters
                        // plus "..." (253 in total), while a null log stays null.
                        ProjectAssetErrorLogsModel projectError = new ProjectAssetErrorLogsModel()
                        {
                            ProjectId = translationProject.Pages.ToString(),
                            ProjectName = translationProject.Name,
                            AssetID = item.AssetID,
                            ErrorDetails = isTrimErrorLogsContent ? (latestLog?.Length > 250 ? latestLog.Substring(0, 250) + "..." : latestLog) : latestLog,
                            CreateDate = item.Created,
                            Created = new TypeDateTime
                            {
                                Timestamp = item.Created.ToUnixTimestamp(),
                                Display = item.Created.ToString(FormatDate)
                            },
                            Status = item.Status.GetEnumDescription(),
                            Link = _contentRepository.GetAbsoluteContentLink(workspace, item.ContentGuid, item.EPiServerTargetLanguage)
                        };

                        // Get type content.
                        {
                            // Content that is neither a page nor a block leaves Type, Name and
                            // Location unset. Location is resolved from the parent's ID.
                            var typePage = itemContent as PageData;
                            if (typePage != null)
                            {
                                projectError.Type = Constants.ProjectLanguage.Page;
                                projectError.Name = typePage.Name;
                                if (!ContentData.ContainsKey(typePage.ContentLink.ID))
                                {
                                    ContentData.Add(typePage.ContentLink.ID, typePage);
                                }

                                if (!ContentReference.IsNullOrEmpty(typePage.ParentLink))
                                {
                                    projectError.Location = ConnectorHelper.FindLocation(ContentRepository, ContentData, typePage.ParentLink.ID);
                                }
                            }

                            var typeBlock = itemContent as BlockData;
                            if (typeBlock != null)
                            {
                                var block = typeBlock as IContent;
                                projectError.Type = Constants.ProjectLanguage.Block;
                                projectError.Name = block != null ? block.Name : string.Empty;
                                if (!ContentData.ContainsKey(block.ContentLink.ID))
                                {
                                    ContentData.Add(block.ContentLink.ID, block);
                                }

                                if (!ContentReference.IsNullOrEmpty(block.ParentLink))
                                {
                                    projectError.Location = ConnectorHelper.FindLocation(ContentRepository, ContentData, block.ParentLink.ID);
                                }
                            }
                        }

                        // Type is known only after the content has been loaded, so this filter has
                        // to run after the row is built.
                        if(!string.IsNullOrEmpty(assetFilterPrams.Type) && projectError.Type != assetFilterPrams.Type)
                        {
                            continue;
                        }

                        string assetNameFilterLowered = CommonHelper.GetTrimmedOrEmptyString(assetFilterPrams.AssetName).ToLower();
                        if(!string.IsNullOrEmpty(assetNameFilterLowered) && (projectError.Name == null || !projectError.Name.ToLower().Contains(assetNameFilterLowered)))
                        {
                            continue;
                        }

                        errorLogs.Add(projectError);
                    }
                }
            }

           return errorLogs;
        }


        /// <summary>
        /// The columns are every public property of T, in alphabetical order, and the header and
        /// each row use that same order. Disposing the writer also closes the MemoryStream, so the
        /// caller can still use ToArray on it but cannot read it as a stream.
        /// </summary>
        private MemoryStream GenerateFileStream<T>(IEnumerable<T> items)
        {
            var cols = typeof(T).GetProperties().OrderBy(p => p.Name);

            MemoryStream memoryStream = new MemoryStream();

            using (StreamWriter writer = new StreamWriter(memoryStream))
            {
                writer.WriteLine(CsvHelpers.GetCsvHeader(cols));

                foreach (var item in items)
                {
                    writer.WriteLine(CsvHelpers.ToCsvString(item, cols));
                }

                writer.Flush();
                memoryStream.Seek(0, SeekOrigin.Begin);
            };

            return memoryStream;
        }

        /// <summary>
        /// JSON keys map onto AssetFilterPrams properties; any absent key stays null, and GetData
        /// treats null as no filter.
        /// </summary>
        private AssetFilterPrams GetFilterPrams(string jsonString)
        {
            return JsonConvert.DeserializeObject<AssetFilterPrams>(jsonString);
        }
    }

    /// <summary>
    /// Dates are kept as strings and parsed only when used. For every property, null or empty means
    /// that filter is not applied.
    /// </summary>
    public class AssetFilterPrams
    {
        public string AssetName { get; set; }
        public string Type { get; set; }
        public string ProjectName { get; set; }
        public string Status { get; set; }
        public string FromCreatedDate { get; set; }
        public string ToCreatedDate { get; set; }
        public bool? HasError { get; set; }
        public bool? IsArchived { get; set; }
    }
}
