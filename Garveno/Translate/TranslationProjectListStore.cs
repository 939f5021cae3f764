/*
 * Builds the back-office list of translation projects. Get lists archived projects when its
 * argument is "true" and active ones otherwise. For each project it reads the assets, works out an
 * overall status, groups the assets by target language to decide whether import or publish is
 * possible, and checks whether all languages share the same status. ConnectorHelper turns those
 * values into status text and allowed actions. GetAssetErrorLog packs each project's latest
 * non-success asset logs into one string.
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
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Garveno.Translate.Extensions;

namespace Garveno.Translate
{
    [RestStore("translationprojectliststore")]
    public class TranslationProjectListStore : RestControllerBase
    {
        private readonly IContentRepository _contentRepository = ServiceLocator.Current.GetInstance<IContentRepository>();

        /// <summary>
        /// Date only, with no time part, for both the created date and the deadline.
        /// </summary>
        private const string _formatDate = "dd/MM/yyyy";

        public JsonResult Get(string id)
        {
            var isArchive = id == "true";
            var result = new TranslationProjectListModel();
            result.data = new List<TranslationProjectModel>();
            // Midnight today, compared with EndDate to decide OverDue.
            DateTime currentDate = DateTime.Now.Date;
            try
            {
                var workspace = _contentRepository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();

                if (workspace != null)
                {
                    // Falls back to a constant URL when the workspace has no link of its own.
                    string url = string.IsNullOrEmpty(workspace.FreewayLink) ? Constants.Workspace.FreewayURL : workspace.FreewayLink;

                    var translationProjects =  _contentRepository.GetChildren<TranslationProject>(workspace.ContentLink, LanguageSelector.MasterLanguage());

                    foreach (var project in translationProjects)
                    {
                        if (project.Archive == isArchive)
                        {

                            // Assets are loaded here for the status work; GetAssetErrorLog loads
                            // them a second time for the logs.
                            var assets = _contentRepository.GetChildren<TranslationProjectAsset>(project.ContentLink, LanguageSelector.MasterLanguage()).ToList();

                            AssetEnum Status;
                            bool canImport = false;
                            bool canPublish = false;
                            bool is_same_status = true;
                            if (assets != null && assets.Any())
                            {
                                // The overall status is the asset status with the lowest enum
                                // value.
                                Status = assets.Min(x => x.AssetStatus);

                                var groupAssets = assets.GroupBy(c => c.TargetLanguage).ToDictionary(c => c.Key, c => c.AsEnumerable());

                                List<int> listStatus = new List<int>();

                                foreach (var groupItem in groupAssets)
                                {
                                    // canImport turns true when any language group holds an asset
                                    // that is ReadyForImport and whose language is not among the
                                    // project's import languages. The import languages are
                                    // recomputed for each asset checked.
                                    if (groupItem.Value.Any(x => x.AssetStatus == AssetEnum.ReadyForImport && !project.GetImportLanguages(workspace.LanguageMappingXML).Contains(x.TargetLanguage)) && !canImport)
                                    {
                                        canImport = true;
                                    }

                                    // canPublish turns true when some language group has every
                                    // asset Imported and none of them is in the project's publish
                                    // languages.
                                    if (groupItem.Value.All(x => x.AssetStatus == AssetEnum.Imported && !project.GetPublishLanguages(workspace.LanguageMappingXML).Contains(x.TargetLanguage)) && !canPublish)
                                    {
                                        canPublish = true;
                                    }
                                    listStatus.Add((int)groupItem.Value.Min(x => x.AssetStatus));
                                }

                                // Compares the lowest status of each language: en 3 and fr 3 gives
                                // true, while en 3 and fr 5 gives false.
                                is_same_status = listStatus.Distinct().Count() == 1 ? true : false;
                            }
                            else
                            {
                                // A project with no assets is Cancelled if its stored status says
                                // so, otherwise New.
                                Status = project.Status == (int) AssetEnum.Cancelled ? AssetEnum.Cancelled : AssetEnum.New;
                            }

                            if (project.IsSending)
                            {
                                // While the project is sending, its stored status overrides the
                                // status derived from the assets.
                                Status = (AssetEnum) project.Status;
                            }


                            string Projectstatus = ConnectorHelper.GetTranslationProjectStatus(project.Status, Status);
                            var allowActions = ConnectorHelper.GetAllowParentActions(Status, canImport, canPublish);

                            // A cancelled project gets the action set for Cancelled, while
                            // canImport and canPublish still come from the assets.
                            if (Projectstatus == AssetEnum.Cancelled.GetEnumDescription())
                            {
                                allowActions = ConnectorHelper.GetAllowParentActions(AssetEnum.Cancelled, canImport, canPublish);
                            }

                            TranslationProjectModel item;
                            // PercentageCompleted reports 100 as soon as any import or publish
                            // flag is set. A MinValue EndDate means no deadline, giving empty
                            // display text and never OverDue; for example, a deadline of yesterday
                            // with no delivery available gives OverDue true.
                            result.data.Add(item = new TranslationProjectModel
                            {
                                ProjectName = project.Name,
                                ProjectStatus = project.Status,
                                Id = project.Pages.ToString(),
                                FreewayID = project.FreewayID ?? string.Empty,
                                Creator = project.CreatedBy,
                                Created = new TypeDateTime { Timestamp = project.Created.ToUnixTimestamp(), Display = project.Created.ToString(_formatDate) },
                                Deadline = new TypeDateTime { Timestamp = project.EndDate.ToUnixTimestamp(), Display = project.EndDate == DateTime.MinValue ? string.Empty : project.EndDate.ToString(_formatDate) },
                                PercentageCompleted = project.CanImport == false && project.CanPublish == false && project.DoImport == null && project.DoPublish == null ? project.PercentageCompleted : 100,
                                Error = project.Error,
                                ErrorMessage = project.ErrorMessage,
                                Archive = project.Archive,
                                FreewayLink = url,
                                ItemLink = _contentRepository.GetAbsoluteContentLink(workspace, project.ContentGuid, LanguageSelector.MasterLanguage().LanguageBranch),
                                Status = Projectstatus,
                                AllowActions = allowActions,
                                HasSameStatusAtLanguageLevel = is_same_status,
                                IsSending = project.IsSending,
                                TranslationServiceStatus = project.TranslationServiceStatus,
                                Assets = project.AssetCount,
                                Languages = project.Languages,
                                DeliveryAvailable = project.DeliveryAvailable,
                                CanImport = canImport,
                                CanPublish = canPublish,
                                OverDue = project.EndDate != DateTime.MinValue && project.EndDate < currentDate && project.DeliveryAvailable == false,
                                CanArchive = project.Status != (int)AssetEnum.New,
                                AssetLogs = GetAssetErrorLog(project, this._contentRepository)
                            });
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // The response still returns every project added before the failure.
                LogHelper.GetLogger().LogError("translationprojectliststore", ex);
            }


            return new JsonResult
            {
                Data = result,
                JsonRequestBehavior = JsonRequestBehavior.AllowGet
            };
        }


        /// <summary>
        /// Each entry is cut to 250 characters plus "...", and single quotes are removed only from
        /// entries that were cut. Empty entries and entries containing either success marker are
        /// skipped. For errors A and B the result is "\nA\n" + separator + "\nB".
        /// </summary>
        public static string GetAssetErrorLog(TranslationProject project, IContentLoader contentRepository)
        {
            var assets = contentRepository.GetChildren<TranslationProjectAsset>(project.ContentLink, LanguageSelector.MasterLanguage());
            var assetLogs = string.Empty;
            foreach (var asset in assets)
            {
                var lastLog = CommonHelper.GetLatestAssetLog(asset.Log);
                lastLog = lastLog?.Length > 250 ? lastLog.Substring(0, 250).Replace("'", "") + "..." : lastLog ?? "";
                if (!string.IsNullOrEmpty(lastLog) && !lastLog.Contains(Constants.Common.ImportedSuccess) && !lastLog.Contains(Constants.Common.PublishedSuccess)) 
                {
                    if (!string.IsNullOrEmpty(assetLogs))
                        assetLogs = assetLogs + "\n" + Constants.Common.SeparateChars;
                    assetLogs = assetLogs + "\n" + lastLog;
                }
            }

            return assetLogs;
        }

        public RestResult Post(string entity)
        {
            return null;
        }

        public RestResult Put(string entity)
        {
            return null;
        }

        public RestResult Delete(ContentReference id)
        {
            return null;
        }
    }
}
