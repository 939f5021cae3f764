/*
 * Lists the repository calls behind ContentApiService, one per API operation, grouped around jobs,
 * requests, files, status updates, providers and support assets. Credentials and the bearer token
 * are set by separate void calls rather than passed with each call. The interface is therefore
 * used as a stateful client, and ContentApiService sets the token before each call it forwards.
 */
using System.IO;
using System.Threading.Tasks;
using SyneRex.ContentApi.Models;

namespace SyneRex.ContentApi.Repositories
{
    /// <summary>The content API calls that ContentApiService hands on to.</summary>
    public interface IContentApiRepository
    {
        void SetCredentialsAsync(ApiSetting credentialsInfo);
        void SetAuthentication(string accessToken);
        Task<Token> GetAccessTokenAuthor2();
        Task<TranslationJob> PostTransactionJob(CreateJob createJob);
        Task<TranslationJob> SubmitTransactionJob(string jobId, string providerId);
        Task<TranslationJob> SubmitCompleteTransactionJob(string jobId);
        Task<TranslationJob> GetTransactionJob(string jobId);
        Task<bool> DeleteTransactionJob(string jobId);
        Task<TranslationJob> PutJobArchive(string jobId);
        Task<TranslationJob> PutJobUnArchive(string jobId);
        Task<TranslationRequest> GetRequests(string jobId);
        Task<Request> GetRequest(string jobId, string requestId);
        Task<TranslationRequest> PostRequestAdds(string jobId, CreateRequestFileAndKeyValue requestContent);
        Task<TranslationRequest> PostRequestAddFile(string jobId, CreateRequestFile requestAddFile);
        Task<TranslationRequest> PutApproveTranslatedAssets(string jobId, ArrayOfRequestIds requestIds);
        Task<SourceFile> PostSourceFile(SourceFile sourceFileInfo);
        /// <summary>
        /// retries defaults to 3, which is what ContentApiService gets, since it passes no value.
        /// </summary>
        Task<object> PostUploadTusClientFile(SourceFile sourceFileInfo, byte[] sourceFile, int retries = 3);
        /// <summary>
        /// Used instead of the tus upload when the storage option is FmsUpload; both take the
        /// SourceFile that PostSourceFile returned.
        /// </summary>
        Task<object> FmsPostSourceFile(SourceFile sourceFileInfo, byte[] sourceFile);
        Task<Stream> GetTranslatedFile(string jobId, string requestId);
        Task<TranslationStatusUpdate> GetJobsStatusUpdates();
        Task<StatusUpdate> PutStatusupdatesAcknowledge(string updateId);
        Task<TranslationProvider> GetTranslationProviders();
        Task<Provider> GetProvider(string providerId);
        Task<SupportAsset> AddSupportAssetToJob(string jobId, CreateSupportAsset createSupportAsset);
    }
}
