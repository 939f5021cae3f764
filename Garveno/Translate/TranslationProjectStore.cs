/*
 * Exposes a REST store over translation projects kept as content in the CMS repository. Get reads
 * a project and derives two asset flags. Put refreshes a project's completion percentage and error
 * state from the remote translation service and republishes it. Post either cancels a project or
 * validates it and then resubmits it or hands it to the send routine. Delete cancels through the
 * same helper as Post's cancel action. Every write publishes over the current version with
 * AccessLevel.NoAccess, so the save itself demands no access level of the caller.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Services.Rest;
using Garveno.Translate.Helpers;
using SyneRex.ContentApi.Models;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Garveno.Translate
{
  /// <summary>
  /// The Shell REST framework routes HTTP GET, POST, PUT and DELETE requests for this store name to
  /// the methods of the same names below.
  /// </summary>
  [RestStore("translationprojectstore")]
  public class TranslationProjectStore : RestControllerBase
  {
    /// <summary>
    /// Loads the project and each of its assets in the master language. hasComplete means some
    /// asset is fully translated but not yet imported, and hasReady means some asset is imported
    /// but not yet published. For example, assets {100%, not imported} and {imported, published}
    /// give true and false.
    /// </summary>
    public RestResult Get(string id)
    {
      var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
      var reference = new ContentReference(id);
      var translationProject = repository.Get<TranslationProject>(reference, LanguageSelector.MasterLanguage());

      var hasComplete = false;
      // With no asset list both flags stay false. Each asset is fetched one at a time, and Any
      // stops at the first match.
      if (translationProject.Assets != null)
      {
        hasComplete = translationProject.Assets.Items.Select(x => x.ContentLink)
          .Select(a => repository.Get<TranslationProjectAsset>(a, LanguageSelector.MasterLanguage()))
          .Any(asset => asset.PercentageComplete == 100 && !asset.ImportedDate.HasValue);
      }

      var hasReady = false;
      if (translationProject.Assets != null)
      {
        hasReady = translationProject.Assets.Items.Select(x => x.ContentLink).
          Select(a => repository.Get<TranslationProjectAsset>(a, LanguageSelector.MasterLanguage()))
          .Any(asset => asset.ImportedDate.HasValue && !asset.PublishedDate.HasValue);
      }
      
      // rejected project.
      if (translationProject.Status == TranslationStatus.Rejected)
      {
        // Rejection overrides whatever the assets say, so a rejected project always reports false
        // for both flags.
        hasComplete = false;
        hasReady = false;
      }

      return Rest(translationProject.ToResult(hasComplete, hasReady));
    }

    /// <summary>
    /// Refreshes the clone passed in from Put and returns that same instance. Only the first
    /// Workspace under the root page holds the API settings; with no workspace the project comes
    /// back unchanged. Exceptions are stored on the project as Error and ErrorMessage rather than
    /// thrown, so Put still saves the project.
    /// </summary>
    private async Task<TranslationProject> GetStatus(TranslationProject translationProject)
    {
      var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
      var workspace = repository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
  
      if (workspace != null)
      {
        try
        {
          var apiSetting = await ConnectorHelper.GetApiAccessSetting(workspace);
      
          // Failed credentials mark the error but do not stop the method, so the status query
          // below still runs with this setting.
          if (apiSetting == null || string.IsNullOrEmpty(apiSetting.AuthProvider))
          {
            translationProject.Error = true;
            translationProject.ErrorMessage = "Login failed wrong user credentials, Please specify your account  information in settings.";
          }

          // Importable, publishable and cancelled projects are pinned at 100 without asking the
          // remote service.
          if (translationProject.CanImport || translationProject.CanPublish || translationProject.Status == TranslationStatus.ContentCanceledByProvider || translationProject.Status == TranslationStatus.Cancelled)
          {
            translationProject.PercentageCompleted = 100;
          }
          else
          {
            ServiceHelper.SetApiSetting(apiSetting);
      
            var getStatus = await ServiceHelper.GetProjectStatues();
            // Takes the newest status entry for this job. With entries updated at t1 < t2, the t2
            // entry wins. If no entry exists, PercentageCompleted keeps its stored value.
            var status = getStatus.Where(x => x.JobId == translationProject.JobId)
              .OrderByDescending(x => x.UpdateTime).FirstOrDefault();
            if (status != null)
            {
              translationProject.PercentageCompleted = ProjectHelper.GetCompletePercentageOfTranslation(EnumExtension.ToEnum<JobStatusCodeEnum>(status.StatusCode));
            }
          }
        }
        catch(Exception ex)
        {
          translationProject.Error = true;
          translationProject.ErrorMessage = ex.Message;
        }
      }

      return translationProject;
    }

    /// <summary>
    /// The entity packs an id and an action word, such as "123;cancel", which splits into
    /// ["123","cancel"]. The last element picks the branch and the first is the project id.
    /// </summary>
    public async Task<RestResult> Post(string entity)
    {
      var action = entity.Split(';').ToArray();
      var resultmodel = new ResultModel()
      {
        Result = "Post"
      };

      var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
      var securityRepository = ServiceLocator.Current.GetInstance<IContentSecurityRepository>();
      
      if (action.Last() == "cancel")
      {
        if (int.TryParse(action[0], out var translationProjectId))
        {
          var result = await ProjectHelper.CancelAsync(new ContentReference(translationProjectId), repository);
          resultmodel.Error = result.Error;
          resultmodel.ErrorMessage = result.ErrorMessage;
          return Rest(resultmodel);
        }

        // A cancel request whose id is not an integer returns null instead of a result model.
        return null;
      }

      TranslationProject translationProject = null;
      try
      {
        var translationProjectDate = repository.Get<TranslationProject>(new ContentReference(int.Parse(action[0])), LanguageSelector.MasterLanguage());

        // Edits go onto a writable clone because the instance returned by the repository is
        // read-only.
        translationProject = (TranslationProject)translationProjectDate.CreateWritableClone();

        var workspace = repository.GetChildren<Workspace>(ContentReference.RootPage, LanguageSelector.MasterLanguage()).FirstOrDefault();
        
        // Both validators fill resultmodel themselves, and returning here saves nothing.
        if (ValidateHelper.ProjectNotExists(translationProject, resultmodel))
        {
          return Rest(resultmodel);
        }

        if (ValidateHelper.ProjectHasSent(translationProject, resultmodel))
        {
          return Rest(resultmodel);
        }

        // Each failing check below appends its message, so the user sees every problem at once, in
        // the order of the checks.
        var errors = "";

        if (translationProject.Content == null || translationProject.Content.Count == 0)
        {
          if (string.IsNullOrEmpty(errors))
          {
            errors += "<br/>";
          }
          errors += "No content selected for translation.";
        }
        if (string.IsNullOrEmpty(translationProject.SourceLanguage))
        {
          if (string.IsNullOrEmpty(errors))
          {
            errors += "<br/>";
          }
          errors += "No source language selected.";
        }
        if (string.IsNullOrEmpty(translationProject.TargetLanguages))
        {
          if (string.IsNullOrEmpty(errors))
          {
            errors += "<br/>";
          }
          errors += "No target language selected.";
        }
        // TargetLanguages is a comma-separated list. Source "en" with targets "sv,en" contains
        // "en" and is rejected.
        if (!string.IsNullOrEmpty(translationProject.SourceLanguage) && (translationProject.TargetLanguages != null && translationProject.TargetLanguages.Split(',').Contains(translationProject.SourceLanguage)))
        {
          if (string.IsNullOrEmpty(errors))
          {
            errors += "<br/>";
          }
          errors += "Source and target language cannot be the same.";
        }
        // Compared against local time. With now at 10:00, an end date at 09:00 the next day fails.
        if (translationProject.EndDate < DateTime.Now.AddDays(1))
        {
          errors += "<br/>The end date must be at least one day in the future.";
        }
        if (string.IsNullOrEmpty(translationProject.ProviderId))
        {
          if (string.IsNullOrEmpty(errors))
          {
            errors += "<br/>";
          }
          errors += "No translation provider selected.";
        }

        // workspace is dereferenced without a null check. A missing workspace throws here and
        // lands in the catch, which resets the project.
        if (string.IsNullOrEmpty(workspace.ClientId) || string.IsNullOrEmpty(workspace.ClientSecret) || string.IsNullOrEmpty(workspace.RestUrl))
        {
          if (string.IsNullOrEmpty(errors))
          {
            errors += "<br/>";
          }
          errors += "There are something wrong in content api configuration setting, Please specify your account information in settings.";
        }

        // Credentials are fetched even when earlier checks failed, so a login message can join the
        // other errors.
        var apiSetting = await ConnectorHelper.GetApiAccessSetting(workspace);
      
        if (apiSetting == null || string.IsNullOrEmpty(apiSetting.AuthProvider))
        {
          if (string.IsNullOrEmpty(errors))
          {
            errors += "<br/>";
          }
          errors += "Login failed wrong user credentials, Please specify your account  information in settings.";
        }

        var count = translationProject?.Content?.Count;
        var languageCount = translationProject?.TargetLanguages?.Split(',').Length;

        var limitAssets = workspace.LimitNumberOfAssets;
        if (count.HasValue)
        {
          // The limit covers content items times target languages. Four items with targets
          // "de,fr,sv" make 12, which exceeds a limit of 10 and produces a message naming both
          // numbers.
          var sumNumber = count * languageCount;
          if (languageCount != null && (sumNumber > limitAssets && translationProject.Content != null))
          {
            var msg = "The numbers of content included in project (" + sumNumber + ") is in excess of the allowed amount (" + limitAssets + ").\n" + "The project has not been sent.";
            if (string.IsNullOrEmpty(errors))
            {
              errors += "<br/>";
            }
            errors += msg;
          }
        }

        if (translationProject.Content != null && translationProject.Content.Count > 0)
        {
          var sourceLanguageSelector = new LanguageSelector(translationProject.SourceLanguage);
          // Every item is loaded in the source language. The user needs at least one of Edit,
          // Create, FullAccess or Publish on it. The first unauthorized or deleted item adds its
          // message and breaks out, so later items are not checked.
          foreach (var contentReference in translationProject.Content.Items.Select(x => repository.Get<IContent>(x.ContentLink, sourceLanguageSelector)))
          {
            if (contentReference != null)
            {
              var descriptor = securityRepository.Get(contentReference.ContentLink);
              
              if (!descriptor.HasAccess(User, AccessLevel.Edit) &&
                  !descriptor.HasAccess(User, AccessLevel.Create) &&
                  !descriptor.HasAccess(User, AccessLevel.FullAccess) &&
                  !descriptor.HasAccess(User, AccessLevel.Publish))
              {
                if (string.IsNullOrEmpty(errors))
                {
                  errors += "<br/>";
                }
                errors += "The page(s) unauthorized user can not translate.";
                break;
              }
              
              var page = contentReference as PageData;
              var block = contentReference as BlockData;
              if (page != null || block != null)
              {
                if (page != null && page.IsDeleted)
                {
                  if (string.IsNullOrEmpty(errors))
                  {
                    errors += "<br/>";
                  }
                  errors += "The page(s) deleted can not translate. Please remove it.";
                  break;
                }

                // IsDeleted is read through the IContent interface, so the check only runs when
                // the block instance implements it.
                if (block is IContent blockData && blockData.IsDeleted)
                {
                  if (string.IsNullOrEmpty(errors))
                  {
                    errors += "<br/>";
                  }
                  errors += "The block(s) deleted can not translate. Please remove it.";
                  break;
                }

              }
            }
          }
        }

        // Any error clears IsSending. The stored copy is reloaded to see whether the project was
        // rejected, because a rejected project keeps its status while any other returns to Created
        // before the clone is saved.
        if (!string.IsNullOrEmpty(errors))
        {
          resultmodel.Error = true;
          resultmodel.ErrorMessage = errors;
          translationProject.IsSending = false;
          var translationProjectData =
            repository.Get<TranslationProject>(new ContentReference(int.Parse(action[0])),
            LanguageSelector.MasterLanguage());
          if (translationProjectData.Status != TranslationStatus.Rejected)
          {
            translationProject.Status = TranslationStatus.Created;
            translationProject.StatusStr = "";
          }
          repository.Save(translationProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
          return Rest(resultmodel);
        }

        // A resubmission reloads a fresh copy instead of saving the validated clone. IsSending
        // becomes true only when no TranslationServiceStatus is recorded yet. This path marks the
        // project Sending, clears errors and stamps SendDate in UTC, without contacting the
        // service.
        if (action.Last() == "Sending")
        {
          if (int.TryParse(action[0], out var translationProjectId))
          {
            var getProject = repository.Get<TranslationProject>(new ContentReference(translationProjectId),
              LanguageSelector.MasterLanguage());

            var resubmitProject = (TranslationProject) getProject.CreateWritableClone();
            resubmitProject.IsSending = string.IsNullOrEmpty(getProject.TranslationServiceStatus);
            resubmitProject.Status = TranslationStatus.Sending;
            resubmitProject.StatusStr = "";
            resubmitProject.Error = false;
            resubmitProject.ErrorMessage = string.Empty;
            resubmitProject.SendDate = DateTime.UtcNow;
            repository.Save(resubmitProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
          }
          return Rest(resultmodel);
        }
        

        // Any action word other than "cancel" or "Sending" reaches this point and starts a new
        // send.
        translationProject.JobCreator = PrincipalInfo.Current.Name;
        translationProject.IsSending = true; 

        // An empty string means sending is allowed. A non-empty string skips the save and the
        // send, and the result model returns without an error flag.
        var sendToTranslation = await ServiceHelper.AllowSendToTranslation(repository, translationProject, LogHelper.GetLogger()).ConfigureAwait(false);
        if (string.IsNullOrEmpty(sendToTranslation))
        {
          // The project is saved with IsSending true before the send begins. The API setting is
          // installed first because the send routine runs after it. Task.Run is awaited, so the
          // response waits for StartProjectSendItem to finish.
          repository.Save(translationProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
          ServiceHelper.SetApiSetting(apiSetting);
          await Task.Run(() => ServiceHelper.StartProjectSendItem(translationProject, resultmodel));
        }
      }
      catch (Exception ex)
      {
        // The catch rereads the stored project and resets a non-rejected one to Created with
        // IsSending cleared, so it does not stay marked as sending after the failure.
        var translationProjectData =
          repository.Get<TranslationProject>(new ContentReference(int.Parse(action[0])),
            LanguageSelector.MasterLanguage());

        if (translationProjectData != null && translationProjectData.Status != TranslationStatus.Rejected)
        {
          var resetProject = (TranslationProject)translationProjectData.CreateWritableClone();
          resetProject.Status = TranslationStatus.Created;
          resetProject.IsSending = false;
          repository.Save(resetProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
        }
        resultmodel.Error = true;
        resultmodel.ErrorMessage = ex.Message;
      }
      return Rest(resultmodel);
    }

    /// <summary>
    /// The entity is the bare project id. Failures inside GetStatus end up on the saved project,
    /// while load or save failures go into the returned result model.
    /// </summary>
    public async Task<RestResult> Put(string entity)
    {
      var resultModel = new ResultModel()
      {
        Result = "Put"
      };
      try
      {
        var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
        var reference = new ContentReference(entity);
        var translationProjectDate = repository.Get<TranslationProject>(reference, LanguageSelector.MasterLanguage());
        var translationProject = (TranslationProject)translationProjectDate.CreateWritableClone();
        translationProject = await GetStatus(translationProject).ConfigureAwait(false);
        repository.Save(translationProject, SaveAction.Publish | SaveAction.ForceCurrentVersion, AccessLevel.NoAccess);
      }
      catch (Exception ex)
      {
        resultModel.Error = true;
        resultModel.ErrorMessage = ex.Message;
      }
      return Rest(resultModel);
    }

    public async Task<RestResult> Delete(ContentReference id)
    {
      var resultModel = new ResultModel()
      {
        Result = "Delete"
      };
      var repository = ServiceLocator.Current.GetInstance<IContentRepository>();
      // Returns the result model built by CancelAsync, the same helper Post's cancel action uses.
      resultModel = await ProjectHelper.CancelAsync(id, repository);
      return Rest(resultModel);
    }
  }
}
