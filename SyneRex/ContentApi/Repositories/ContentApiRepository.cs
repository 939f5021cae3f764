/*
 * Wraps a job-based translation REST service. Each public method builds a path relative to the
 * shared HttpClient's base address and passes it, with any body, to the helper built over that
 * same client. The client's default headers are shared state: SetCredentialsAsync stores the
 * settings and sets AuthProvider and Accept, SetAuthentication installs the bearer token, and the
 * two file download methods switch Accept to octet-stream. SetCredentialsAsync must run before
 * either token method, because both read the stored settings. Most methods catch any exception and
 * rethrow an ArgumentException whose message starts with the method name, and the two source file
 * uploads add their own retry loops.
 */
using SyneRex.ContentApi.Helper;
using SyneRex.ContentApi.Models;
using FenbeRio.Common.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace SyneRex.ContentApi.Repositories
{
    /// <summary>
    /// One instance owns one HttpClient for its whole lifetime, created in the constructor and
    /// shared with the helper.
    /// </summary>
    public class ContentApiRepository : IContentApiRepository
    {
        internal const string RestUrl = "https://content-api.example/v1/";
        /// <summary>
        /// Default headers set on this client apply to every later request sent through it, so the
        /// header changes made below persist across calls and are not scoped to a single call.
        /// </summary>
        private HttpClient _client;
        private IHttpClientHelper _httpClientHelper;
        private IGarvenoLogService _garvenoLogService;
        /// <summary>
        /// Null until SetCredentialsAsync succeeds. Both token methods read it and fail with an
        /// ArgumentException if it is still null.
        /// </summary>
        private ApiSetting _credentialsInfo;

        public ContentApiRepository(string restUrl)
        {
            _client = new HttpClient { BaseAddress = new Uri(restUrl) };
            _httpClientHelper = new HttpClientHelper(_client);
        }

        /// <summary>
        /// Same client and helper setup as the other constructor, and also keeps the given log
        /// service.
        /// </summary>
        public ContentApiRepository(string restUrl, IGarvenoLogService garvenoLogService)
        {
            _client = new HttpClient { BaseAddress = new Uri(restUrl) };
            _httpClientHelper = new HttpClientHelper(_client);
            _garvenoLogService = garvenoLogService;
        }
        /** OAuth2 Endpoints **/
        public void SetCredentialsAsync(ApiSetting credentialsInfo)
        {
            // Failures, including the validation errors thrown just below, are caught and rethrown
            // as an ArgumentException prefixed with the method name.
            try
            {
                if (credentialsInfo == null || string.IsNullOrWhiteSpace(credentialsInfo.OAuthRestUrl) || string.IsNullOrWhiteSpace(credentialsInfo.RestUrl))
                    throw new ArgumentException("SetCredentialsAsync: OAuth and API urls can not be null or empty");

                // Only the two URLs and the client id and secret are checked. AuthProvider and
                // Grant_Type are stored as given, and the URLs are not applied to the client,
                // whose base address stays the one given to the constructor.
                if (string.IsNullOrWhiteSpace(credentialsInfo.Client_Id) || string.IsNullOrWhiteSpace(credentialsInfo.Client_Secret))
                    throw new ArgumentException("SetCredentialsAsync: Invalid credentials");

                _credentialsInfo = credentialsInfo;
                // AuthProvider is removed before it is added because Add appends another value
                // instead of replacing, so calling this again swaps the provider instead of
                // sending two.
                _client.DefaultRequestHeaders.Remove("AuthProvider");
                _client.DefaultRequestHeaders.Add("Accept", new string[] { "application/json" });
                _client.DefaultRequestHeaders.Add("AuthProvider", credentialsInfo.AuthProvider);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("SetCredentialsAsync: " + ex.Message);
            }
        }

        public void SetAuthentication(string accessToken)
        {
            // A null, empty or whitespace token throws an ArgumentException with no message. This
            // method does not wrap its errors.
            if (string.IsNullOrWhiteSpace(accessToken))
                throw new ArgumentException();

            // Accept is reset to JSON here, undoing the octet-stream value that GetSourceFile or
            // GetTranslatedFile leave on the shared client.
            _client.DefaultRequestHeaders.Remove("Accept");
            _client.DefaultRequestHeaders.Add("Accept", new string[] { "application/json" });
            // Removing first keeps a single Authorization value, so a refreshed token replaces the
            // old one.
            _client.DefaultRequestHeaders.Remove("Authorization");
            _client.DefaultRequestHeaders.Add("Authorization", "Bearer " + accessToken);
        }

        public async Task<Token> GetAccessToken()
        {
            try
            {
                // The key is lower-cased to "authprovider", and its value comes from the stored
                // settings.
                var dict = new Dictionary<string, string>
                {
                    {"AuthProvider".ToLower(), _credentialsInfo.AuthProvider},
                };
                // The path resolves against the client's base address, not against the stored
                // OAuthRestUrl.
                return await _httpClientHelper.PostRequest<Token>("oauth2/token", dict)
                        .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("GetAccessToken: " + ex.Message);
            }
        }

        public async Task<Token> GetAccessTokenAuthor2()
        {
            try
            {
                // The keys become "grant_type", "client_id" and "client_secret", and a list of
                // pairs keeps them in this order.
                var dict = new List<KeyValuePair<string, string>>
                {
                    { new KeyValuePair<string, string>("Grant_Type".ToLower(), _credentialsInfo.Grant_Type)},
                    { new KeyValuePair<string, string>("Client_Id".ToLower(), _credentialsInfo.Client_Id)},
                    { new KeyValuePair<string, string>("Client_Secret".ToLower(), _credentialsInfo.Client_Secret)}
                };

                // Goes through the helper's form-url post to "token" instead of the PostRequest
                // call the other methods use.
                return await _httpClientHelper.PostRequestFormUrl<Token>("token", dict)
                     .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("GetAccessTokenAuthor2: " + ex.Message);
            }
        }

        /** Job Management Endpoints **/
        public async Task<TranslationJob> PostTransactionJob(CreateJob createJob)
        {
            try
            {
                return await _httpClientHelper.PostRequest<TranslationJob>("jobs", createJob)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("PostTransactionJob: " + ex.Message);
            }
        }

        public async Task<TranslationJob> SubmitTransactionJob(string jobId, string providerId)
        {
            try
            {
                // The chosen provider is sent as the PUT body, wrapped in a Provider with only
                // ProviderId set.
                var provider = new Provider
                {
                    ProviderId = providerId
                };
                // jobId is concatenated unescaped, so it must already be valid inside a path
                // segment. The same holds for every other id parameter in this class.
                return await _httpClientHelper.PutRequest<TranslationJob>("jobs/"
                    + jobId + "/submit", provider)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("SubmitTransactionJob: " + ex.Message);
            }
        }

        public async Task<TranslationJob> SubmitCompleteTransactionJob(string jobId)
        {
            try
            {
                // The complete action sends no body.
                return await _httpClientHelper.PutRequest<TranslationJob>("jobs/"
                    + jobId + "/complete", null)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("SubmitCompleteTransactionJob: " + ex.Message);
            }
        }

        public async Task<TranslationJob> GetTransactionJob(string jobId)
        {
            try
            {
                return await _httpClientHelper.GetSingleItemRequest<TranslationJob>("jobs/" + jobId)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "GetTransactionJob " + jobId + ": " + ex.Message);
            }
        }

        public async Task<TranslationJob[]> GetTransactionJobs()
        {
            try
            {
                // ConfigureAwait(true) resumes on the captured context, unlike most calls here,
                // which pass false.
                return await _httpClientHelper.GetMultipleItemsRequest<TranslationJob>("jobs")
                    .ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("GetTransactionJobs: " + ex.Message);
            }
        }

        public async Task<bool> DeleteTransactionJob(string jobId)
        {
            try
            {
                // CancellationToken.None means the caller cannot cancel the delete. The helper's
                // bool result is returned unchanged.
                return await _httpClientHelper.DeleteRequest("jobs/" + jobId, CancellationToken.None)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "DeleteTransactionJob " + jobId + ": " + ex.Message);
            }
        }

        /** Translation Job Submission Endpoints **/

        public async Task<SourceContentKeyValue> PostSourceContent(string accessToken, string jobId, CreateSourceContent sourceContent)
        {
            try
            {
                return await _httpClientHelper.PostRequest<SourceContentKeyValue>("jobs/" + jobId + "/sourcecontent", sourceContent)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("PostSourceContent: " + ex.Message);
            }
        }

        public async Task<TranslationJob> PutJobArchive(string jobId)
        {
            try
            {
                return await _httpClientHelper.PutRequest<TranslationJob>("jobs/" + jobId + "/archive", null)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // A not-found is recognized only by the text "404" appearing in the caught
                // exception's message. Any other failure gets the generic message below.
                if (ex.Message.Contains("404"))
                {
                    throw new ArgumentException(
                        "The job " + jobId + " has been archive on Fenberio side, but it isn't archived on the translation provider due to the jobId not found!");
                }

                throw new ArgumentException(
                    "PutJobArchive jobId " + jobId + ": " + ex.Message);
            }
        }

        public async Task<TranslationJob> PutJobUnArchive(string jobId)
        {
            try
            {
                return await _httpClientHelper.PutRequest<TranslationJob>("jobs/" + jobId + "/unarchive", null)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Uses the same "404" text check as PutJobArchive.
                if (ex.Message.Contains("404"))
                {
                    throw new ArgumentException(
                        "The job " + jobId + " has been un-archive on Fenberio side, but it isn't un-archived on the translation provider due to the jobId not found!");
                }

                throw new ArgumentException(
                    "PutJobUnArchive jobId " + jobId + ": " + ex.Message);
            }
        }

        /** Translation Request Endpoints **/

        public async Task<TranslationRequest> GetRequests(string jobId)
        {
            try
            {
                // The requests path is read as one TranslationRequest object, not as an array.
                return await _httpClientHelper.GetSingleItemRequest<TranslationRequest>("jobs/" + jobId + "/requests")
                    .ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "GetRequests of jobId " + jobId + ": " + ex.Message);
            }
        }

        public async Task<Request> GetRequest(string jobId, string requestId)
        {
            try
            {
                return await _httpClientHelper.GetSingleItemRequest<Request>("jobs/"
                    + jobId + "/requests/" + requestId)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "GetRequest jobId/requestId " + jobId + "/"
                    + requestId + ": " + ex.Message);
            }
        }

        public async Task<TranslationRequest> PostRequestAdd(string jobId, CreateRequestKeyValue requestContent)
        {
            try
            {
                return await _httpClientHelper.PostRequest<TranslationRequest>("jobs/" + jobId + "/requests/add", requestContent)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "PostRequestAdd jobId " + jobId + ": " + ex.Message);
            }
        }

        public async Task<TranslationRequest> PostRequestAdds(string jobId, CreateRequestFileAndKeyValue requestContent)
        {
            try
            {
                // Posts to the same "requests/add" path as PostRequestAdd, but with a
                // file-and-key-value body, and reuses the PostRequestAdd error prefix.
                return await _httpClientHelper.PostRequest<TranslationRequest>("jobs/" + jobId + "/requests/add", requestContent)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "PostRequestAdd jobId " + jobId + ": " + ex.Message);
            }
        }

        public async Task<TranslationRequest> PostRequestAddFile(string jobId, CreateRequestFile requestAddFile)
        {
            try
            {
                return await _httpClientHelper.PostRequest<TranslationRequest>("jobs/" + jobId + "/requests/addfile", requestAddFile)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The message takes the request name and file id from the body, so a failed call
                // can be matched to its file.
                throw new ArgumentException(
                    "PostRequestAddFile jobId/requestId/fmsFileId "
                    + jobId + "/" + requestAddFile.RequestName + "/"
                    + requestAddFile.FmsFileId + ": " + ex.Message);
            }
        }

        public async Task<TranslationRequest> PutApproveTranslatedAssets(string jobId, ArrayOfRequestIds requestIds)
        {
            try
            {
                // The body is an ArrayOfRequestIds, serialized under "requestIds".
                return await _httpClientHelper.PutRequest<TranslationRequest>("jobs/" + jobId + "/requests/approve", requestIds)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "PutApproveTranslatedAssets: " + ex.Message);
            }
        }

        public async Task<Request[]> PutRejectTranslatedAssets(string jobId, ArrayOfRequestIdsNote rejectRequests)
        {
            try
            {
                // Rejection sends the ids with a note and, unlike approval, reads an array of
                // Request from the response.
                return await _httpClientHelper.PutRequest<Request[]>("jobs/" + jobId + "/requests/reject", rejectRequests)
                     .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "PutRejectTranslatedAssets jobId " + jobId + ": " + ex.Message);
            }
        }

        public async Task<SourceFile> PostSourceFile(SourceFile sourceFileInfo)
        {
            // retries counts extra attempts. With 3, the loop runs for i = 0 to 3, which gives up
            // to four posts with a one-second pause after each failed attempt except the last.
            int retries = 3;
            for (int i = 0; i <= retries; i++)
            {
                try
                {
                    // The file name is escaped before it goes into the query string, so characters
                    // such as "&" or spaces do not change the URL.
                    var sourceFile = await _httpClientHelper.PostRequest<SourceFile>("jobs/" + sourceFileInfo.JobId + "/sourcefiles?fileName=" + Uri.EscapeDataString(sourceFileInfo.Filename), null)
                        .ConfigureAwait(false);
                    // A null response is thrown here and caught by the general handler below, so
                    // it is retried like any other failure.
                    if (sourceFile == null)
                    {
                        throw new ArgumentException(
                            "PostSourceFile can not post Initiates uploading filename "
                            + sourceFileInfo.Filename + ", jobId "
                            + sourceFileInfo.JobId);
                    }
                    // The caller's file name is copied onto the returned object.
                    sourceFile.Filename = sourceFileInfo.Filename;
                    return sourceFile;
                }
                catch (TaskCanceledException ex)
                {
                    // HttpClient timeouts surface as TaskCanceledException. This branch differs
                    // from the general one only in its final message.
                    if (i == retries)
                    {
                        throw new ArgumentException(
                            "PostSourceFile Cancel exception --> file name: "
                            + sourceFileInfo.Filename + ", jobId/requestId "
                            + sourceFileInfo.JobId + ": " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    if (i == retries)
                    {
                        throw new ArgumentException(
                            "PostSourceFile --> file name: " + sourceFileInfo.Filename
                            + ", jobId/requestId "
                            + sourceFileInfo.JobId + ": " + ex.Message);
                    }
                }
                // Reached only after a failed attempt that was not the last, because a success
                // returns and the last failure throws.
                await Task.Delay(1000);
            }
            return null;
        }

        public async Task<object> PostUploadTusClientFile(SourceFile sourceFileInfo, byte[] sourceFile, int retries = 3)
        {
            // A new TUS client is made for each call, so its extra headers are not shared with
            // other uploads.
            var tusClient = new Helper.TusClient.TusClient();

            tusClient.AdditionalHeaders.Add("sastoken", sourceFileInfo.FmsSASToken);

            // 0x500000 is 5 × 1,048,576 = 5,242,880 bytes, written into the metadata as the
            // decimal string "5242880". The content type is fixed to text/xml whatever the bytes
            // are.
            var metaData = new (string key, string value)[] {
                ("name", sourceFileInfo.Filename),
                ("contentType", "text/xml"),
                ("chunkSize", $"{0x500000}")}; //5Mb of Chunk Size
            // The upload is created once, outside the retry loop, so a failure here is neither
            // retried nor wrapped.
            var fileUrl = await tusClient.CreateAsync(sourceFileInfo.FmsUploadUrl, sourceFile.Length, metaData);

            // Only TaskCanceledException is retried, with no pause between tries. With retries = 3
            // there are up to four upload attempts against the same fileUrl, and any other
            // exception escapes at once. A negative retries value skips the loop and returns null.
            for (int i = 0; i <= retries; i++)
            {
                try
                {
                    return await tusClient.UploadStreamAsync(fileUrl, sourceFile, 5d);
                }
                catch (TaskCanceledException ex)
                {
                    if (i == retries)
                    {
                        throw new ArgumentException(
                            "PostUploadTusClientFile jobId/fmsFileId " +
                             sourceFileInfo.JobId + "/" + sourceFileInfo.FileId
                            + ": " + ex.Message + " - Request Timeout");
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the SourceFile that the file store answers.
        /// </summary>
        public async Task<object> FmsPostSourceFile(SourceFile sourceFileInfo, byte[] sourceFile)
        {
            try
            {
                // Stays null unless the response succeeds and its body deserializes to an object.
                object result = null;
                var form = new MultipartFormDataContent();
                // A missing FmsPostMultipartUrl becomes "", which new Uri rejects. That error is
                // wrapped like the others below.
                var uri = new Uri(sourceFileInfo.FmsPostMultipartUrl ?? "");

                var content = new ByteArrayContent(sourceFile);
                // Sets the content type of the file part only. The form supplies its own multipart
                // header with a boundary.
                content.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data");

                // Path.GetFileName keeps only the last segment, so a Filename of "out/a.xml" is
                // sent as "a.xml".
                form.Add(content,
                    "file",
                    Path.GetFileName(sourceFileInfo.Filename));

                // A separate client is used for this upload and disposed afterwards, so the shared
                // client and its base address and auth headers stay as they are.
                var cancellationToken = new CancellationToken();

                HttpResponseMessage response;
                // The response is read after this client is disposed. PostAsync buffers the body
                // by default, so the content is still available.
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Add("sastoken", sourceFileInfo.FmsSASToken);
                    response = await client.PostAsync(uri, form, cancellationToken).ConfigureAwait(false);
                }
                if (response.IsSuccessStatusCode)
                {
                    // The continuation deserializes the body into a SourceFile, and a body of
                    // "null" leaves result null.
                    await response.Content.ReadAsStringAsync().ContinueWith(x =>
                    {
                        result = JsonConvert.DeserializeObject<SourceFile>(x.Result);
                    }, cancellationToken);
                }
                else
                {
                    // On failure the body text goes into the exception message. The
                    // HttpRequestException is then caught below and wrapped in an
                    // ArgumentException.
                    var message = await response.Content.ReadAsStringAsync();
                    response.Content?.Dispose();
                    throw new HttpRequestException(
                        $"{sourceFileInfo.FmsUploadUrl} failed with a status code : {response.StatusCode} and response content: {message}");
                }

                return result;
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "FmsPostSourceFile jobId/requestId " + sourceFileInfo.JobId
                                                             + ": " +
                    ex.Message);
            }
        }

        public async Task<Stream> GetSourceFile(string jobId, string fileId)
        {
            try
            {
                // Accept is switched to octet-stream on the shared client and left that way after
                // return, so later calls send it until SetAuthentication resets it.
                _client.DefaultRequestHeaders.Remove("Accept");
                _client.DefaultRequestHeaders.Add("Accept", new string[] { "application/octet-stream" });
                return await _httpClientHelper.GetFileStreamRequest<Stream>("jobs/"
                    + jobId + "/sourcefiles/" + fileId + "/retrieve").ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "GetSourceFile " + jobId + ": " + ex.Message);
            }
        }

        public async Task<Stream> GetTranslatedFile(string jobId, string requestId)
        {
            try
            {
                // Makes the same Accept switch as GetSourceFile. Here "retrievefile" is read as a
                // stream, whereas GetTranslationContent reads "retrieve" as an array of items.
                _client.DefaultRequestHeaders.Remove("Accept");
                _client.DefaultRequestHeaders.Add("Accept",
                    new string[] { "application/octet-stream" });
                return await _httpClientHelper.GetFileStreamRequest<Stream>("jobs/" + jobId + "/requests/"
                    + requestId + "/retrievefile").ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "GetTranslatedFile " + jobId + ": " + ex.Message);
            }
        }

        /** Status Update And Listeners Endpoints **/
        public async Task<StatusUpdate[]> GetJobStatusUpdates(string jobId)
        {
            try
            {
                // Updates for one job come back as an array. GetJobsStatusUpdates instead reads
                // the unscoped "statusupdates" path into one TranslationStatusUpdate.
                return await _httpClientHelper.GetMultipleItemsRequest<StatusUpdate>(
                        "jobs/" + jobId + "/statusupdates")
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "GetJobStatusUpdates " + jobId + ": " + ex.Message);
            }
        }

        public async Task<TranslationStatusUpdate> GetJobsStatusUpdates()
        {
            try
            {
                return await _httpClientHelper.GetSingleItemRequest<TranslationStatusUpdate>("statusupdates")
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("GetJobsStatusUpdates: " + ex.Message);
            }
        }

        public async Task<StatusUpdate> PutStatusupdatesAcknowledge(string updateId)
        {
            try
            {
                // Acknowledging sends no body.
                return await _httpClientHelper.PutRequest<StatusUpdate>("statusupdates/" + updateId + "/acknowledge", null)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "PutStatusupdatesAcknowledge: " + ex.Message);
            }
        }

        public async Task<Listener[]> GetListeners()
        {
            try
            {
                return await _httpClientHelper.GetMultipleItemsRequest<Listener>("statusupdates/listeners")
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("GetListeners: " + ex.Message);
            }
        }

        public async Task<Listener> PostAddListenerForJobsOrRequest(Listener listenerRequest)
        {
            try
            {
                return await _httpClientHelper.PostRequest<Listener>("statusupdates/listeners", listenerRequest)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "PostAddListenerForJobsOrRequest: " + ex.Message);
            }
        }

        public async Task<Listener> DeleteListener(string listenerId)
        {
            try
            {
                // Unlike DeleteTransactionJob, this uses the typed delete and returns the Listener
                // read from the response.
                return await _httpClientHelper.DeleteRequest<Listener>(
                        "statusupdates/listeners/" + listenerId, CancellationToken.None)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("DeleteListener " + listenerId + ": "
                                            + ex.Message);
            }
        }

        public async Task<Listener> GetListener(string listenerId)
        {
            try
            {
                return await _httpClientHelper.GetSingleItemRequest<Listener>(
                        "statusupdates/listeners/" + listenerId)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("GetListeners: " + ex.Message);
            }
        }

        public async Task<Listener> PutListener(Listener listener)
        {
            try
            {
                // The listener's own ListenerId picks the path and the whole listener is sent as
                // the body, so ListenerId must be set.
                return await _httpClientHelper.PutRequest<Listener>("statusupdates/listeners/"
                    + listener.ListenerId, listener)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "PutListener " + listener.ListenerId + ": " + ex.Message);
            }
        }

        /** Translation Content Endpoints **/

        public async Task<TranslationContent[]> GetTranslationContent(string jobId, string requestId)
        {
            try
            {
                return await _httpClientHelper.GetMultipleItemsRequest<TranslationContent>("jobs/" + jobId
                    + "/requests/" + requestId + "/retrieve").ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "GetTranslationContent jobId/requestId "
                    + jobId + "/" + requestId + ": " + ex.Message);
            }
        }

        /** Translation Memory Endpoint **/

        public async Task PutTranslationMemory(string jobId, CreateRequestUpdateTM createRequestUpdateTM)
        {
            try
            {
                // The response is read as object and discarded, so the task only signals that the
                // PUT completed.
                await _httpClientHelper.PutRequest<object>("jobs/" + jobId + "/tm/updatefile", createRequestUpdateTM)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "PutTranslationMemory jobId " + jobId + ": " + ex.Message);
            }
        }

        /** Providers Endpoint **/
        public async Task<Provider[]> GetProviders()
        {
            try
            {
                // The "providers" path is read as an array here, while GetTranslationProviders
                // reads the same path as one TranslationProvider.
                return await _httpClientHelper.GetMultipleItemsRequest<Provider>("providers")
                    .ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("GetProviders: " + ex.Message);
            }
        }

        public async Task<TranslationProvider> GetTranslationProviders()
        {
            try
            {
                return await _httpClientHelper.GetSingleItemRequest<TranslationProvider>("providers")
                    .ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("GetProviders: " + ex.Message);
            }
        }

        public async Task<Provider> GetProvider(string providerId)
        {
            try
            {
                return await _httpClientHelper.GetSingleItemRequest<Provider>("providers/" + providerId)
                    .ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("GetProvider: " + ex.Message);
            }
        }

        public async Task<SupportAsset> AddSupportAssetToJob(string jobId, CreateSupportAsset createSupportAsset)
        {
            try
            {
                // Posts the support asset to the job's supportassets path, and errors reuse the
                // PostRequestAdd prefix.
                return await _httpClientHelper.PostRequest<SupportAsset>("jobs/"
                     + jobId + "/supportassets", createSupportAsset)
                     .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(
                    "PostRequestAdd jobId " + jobId + ": " + ex.Message);
            }
        }
    }
}
