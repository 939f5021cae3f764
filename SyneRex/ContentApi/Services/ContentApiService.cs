/*
 * Gives the add-on one service per API setting. Each public method takes an access token, sets it
 * on the shared repository through With, and returns the repository's task unchanged, so results
 * and errors pass straight through. GetAccessTokenAuthor2 instead sets credentials and fetches a
 * token the other calls can then use. PostSourceFile chains a registration with an upload whose
 * route depends on the storage option. GetRequest, PutStatusupdatesAcknowledge and
 * GetTranslatedFileAsBytes are public on the class but not on IContentApiService, so only callers
 * holding a ContentApiService reach them.
 */
using System.IO;
using System.Threading.Tasks;
using FenbeRio.Common.Services;
using FenbeRio.EPiServer.Workspace.Models;
using SyneRex.ContentApi.Models;
using SyneRex.ContentApi.Repositories;

namespace SyneRex.ContentApi.Services
{
    public interface IContentApiService
    {
        Task<Token> GetAccessTokenAuthor2(ApiSetting setting);
        void SetAuthentications(string accessToken);
        Task<TranslationProvider> GetTranslationProviders(string accessToken);
        Task<Provider> GetProvider(string accessToken, string providerId);
        Task<TranslationJob> PostTransactionJob(string accessToken, CreateJob job);
        Task<TranslationJob> SubmitTransactionJob(string accessToken, string jobId, string providerId);
        Task<TranslationJob> SubmitCompleteTransactionJob(string accessToken, string jobId);
        Task<TranslationJob> GetTransactionJob(string accessToken, string jobId);
        Task<bool> DeleteTransactionJob(string accessToken, string jobId);
        Task<TranslationJob> PutJobArchive(string accessToken, string jobId);
        Task<TranslationJob> PutJobUnArchive(string accessToken, string jobId);
        Task<TranslationRequest> GetRequests(string accessToken, string jobId);
        Task<TranslationRequest> PostRequestAdds(string accessToken, string jobId, CreateRequestFileAndKeyValue request);
        Task<TranslationRequest> PostRequestAddFile(string accessToken, string jobId, CreateRequestFile request);
        Task<TranslationRequest> PutApproveTranslatedAssets(string accessToken, string jobId, ArrayOfRequestIds requestIds);
        Task<SourceFile> PostSourceFile(string accessToken, SourceFile sourceFileInfo, byte[] fileBytes, string storageOption, string networkSharePath);
        Task<TranslationStatusUpdate> GetJobsStatusUpdates(string accessToken);
        Task<SupportAsset> AddSupportAssetToJob(string accessToken, string jobId, CreateSupportAsset supportAsset);
    }

    /// <summary>
    /// The add-on's calls to the content API: each call sets the given access token on one
    /// repository over the setting's RestUrl and hands on to it.
    /// </summary>
    public class ContentApiService : IContentApiService
    {
        /// <summary>
        /// The token set on it stays there after each call, so later direct uses of _repository, as
        /// in PostSourceFile, run with the last token set.
        /// </summary>
        private readonly IContentApiRepository _repository;

        /// <summary>
        /// Builds the service without a log service; the repository receives null for it.
        /// </summary>
        public ContentApiService(ApiSetting setting) : this(setting, null)
        {
        }

        public ContentApiService(ApiSetting setting, IGarvenoLogService garvenoLogService)
        {
            // The repository's base URL comes from this setting's RestUrl; a null setting throws
            // NullReferenceException here.
            _repository = new ContentApiRepository(setting.RestUrl, garvenoLogService);
        }

        /// <summary>Client-credentials token from the token endpoint under the setting's RestUrl.</summary>
        public Task<Token> GetAccessTokenAuthor2(ApiSetting setting)
        {
            // Credentials are set on the repository first because the token call that follows
            // takes no arguments of its own.
            _repository.SetCredentialsAsync(setting);
            return _repository.GetAccessTokenAuthor2();
        }

        public void SetAuthentications(string accessToken)
        {
            // Same effect as With, without a following call.
            _repository.SetAuthentication(accessToken);
        }

        public Task<TranslationProvider> GetTranslationProviders(string accessToken)
        {
            // Like every token-taking method here, this returns the repository's task as is,
            // without awaiting or wrapping it.
            return With(accessToken).GetTranslationProviders();
        }

        public Task<Provider> GetProvider(string accessToken, string providerId)
        {
            return With(accessToken).GetProvider(providerId);
        }

        public Task<TranslationJob> PostTransactionJob(string accessToken, CreateJob job)
        {
            return With(accessToken).PostTransactionJob(job);
        }

        public Task<TranslationJob> SubmitTransactionJob(string accessToken, string jobId, string providerId)
        {
            return With(accessToken).SubmitTransactionJob(jobId, providerId);
        }

        public Task<TranslationJob> SubmitCompleteTransactionJob(string accessToken, string jobId)
        {
            return With(accessToken).SubmitCompleteTransactionJob(jobId);
        }

        public Task<TranslationJob> GetTransactionJob(string accessToken, string jobId)
        {
            return With(accessToken).GetTransactionJob(jobId);
        }

        public Task<bool> DeleteTransactionJob(string accessToken, string jobId)
        {
            return With(accessToken).DeleteTransactionJob(jobId);
        }

        public Task<TranslationJob> PutJobArchive(string accessToken, string jobId)
        {
            return With(accessToken).PutJobArchive(jobId);
        }

        public Task<TranslationJob> PutJobUnArchive(string accessToken, string jobId)
        {
            return With(accessToken).PutJobUnArchive(jobId);
        }

        public Task<TranslationRequest> GetRequests(string accessToken, string jobId)
        {
            return With(accessToken).GetRequests(jobId);
        }

        public Task<Request> GetRequest(string accessToken, string jobId, string requestId)
        {
            return With(accessToken).GetRequest(jobId, requestId);
        }

        public Task<TranslationRequest> PostRequestAdds(string accessToken, string jobId, CreateRequestFileAndKeyValue request)
        {
            return With(accessToken).PostRequestAdds(jobId, request);
        }

        public Task<TranslationRequest> PostRequestAddFile(string accessToken, string jobId, CreateRequestFile request)
        {
            return With(accessToken).PostRequestAddFile(jobId, request);
        }

        public Task<TranslationRequest> PutApproveTranslatedAssets(string accessToken, string jobId, ArrayOfRequestIds requestIds)
        {
            return With(accessToken).PutApproveTranslatedAssets(jobId, requestIds);
        }

        /// <summary>
        /// Registers the file with the job, then uploads its bytes to the file store: by a
        /// multipart post when storageOption is FmsUpload, else by the tus client. The network
        /// share path is not used by this API.
        /// </summary>
        public async Task<SourceFile> PostSourceFile(string accessToken, SourceFile sourceFileInfo, byte[] fileBytes, string storageOption, string networkSharePath)
        {
            // The returned SourceFile, not sourceFileInfo, is what either upload receives and what
            // the method returns, so the upload works from the registration answer.
            var sourceFile = await With(accessToken).PostSourceFile(sourceFileInfo).ConfigureAwait(false);
            // storageOption must hold the number of StorageSetting.FmsUpload as decimal text; the
            // member's name, null or any other text picks the tus upload. The direct _repository
            // calls below rely on the token that With set on the line above.
            if (storageOption == ((int)StorageSetting.FmsUpload).ToString())
                await _repository.FmsPostSourceFile(sourceFile, fileBytes).ConfigureAwait(false);
            else
                await _repository.PostUploadTusClientFile(sourceFile, fileBytes).ConfigureAwait(false);
            // Returned only after the upload finishes; an upload failure surfaces as an exception,
            // and the registration is not undone here.
            return sourceFile;
        }

        public async Task<byte[]> GetTranslatedFileAsBytes(string accessToken, string jobId, string requestId)
        {
            // The API stream and the buffer are both disposed when the block ends, including after
            // a failed copy. The whole translation is held in memory, briefly twice, since ToArray
            // copies the MemoryStream.
            using (var stream = await With(accessToken).GetTranslatedFile(jobId, requestId).ConfigureAwait(false))
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory).ConfigureAwait(false);
                return memory.ToArray();
            }
        }

        public Task<TranslationStatusUpdate> GetJobsStatusUpdates(string accessToken)
        {
            return With(accessToken).GetJobsStatusUpdates();
        }

        public Task<StatusUpdate> PutStatusupdatesAcknowledge(string accessToken, string updateId)
        {
            return With(accessToken).PutStatusupdatesAcknowledge(updateId);
        }

        public Task<SupportAsset> AddSupportAssetToJob(string accessToken, string jobId, CreateSupportAsset supportAsset)
        {
            return With(accessToken).AddSupportAssetToJob(jobId, supportAsset);
        }

        private IContentApiRepository With(string accessToken)
        {
            // Changes the shared repository before returning it, so the token applies to this call
            // and stays set for later ones.
            _repository.SetAuthentication(accessToken);
            return _repository;
        }
    }
}
