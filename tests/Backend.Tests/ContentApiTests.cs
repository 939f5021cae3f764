/*
 * Runs the content API client against a ContentApiServer that each test starts on its own port and
 * closes in Dispose. xUnit builds a new instance of the class for every test case, so each case
 * starts with no jobs, tokens or status updates. The first test walks a job through creation, file
 * upload, request, submit and read-back. The second checks how the client reports refused
 * credentials, an unknown job and an unknown token.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SyneRex.ContentApi.Models;
using SyneRex.ContentApi.Repositories;
using SyneRex.ContentApi.Services;
using TranslationPlatform;
using Xunit;

namespace Backend.Tests
{
    public class ContentApiTests : IDisposable
    {
        private readonly ContentApiServer _server;

        public ContentApiTests()
        {
            _server = new ContentApiServer(FreePort.Next());
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// The credentials are arbitrary because the server's token route hands a token to any POST
        /// without checking them. The OAuth URL is the same v1/ base that holds that route.
        /// </summary>
        private ApiSetting Setting() => new ApiSetting
        {
            RestUrl = _server.RestUrl, OAuthRestUrl = _server.RestUrl, Client_Id = "id", Client_Secret = "secret", Grant_Type = "client_credentials"
        };

        [Theory]
        [InlineData("0")]
        [InlineData("1")]
        public async Task JobWithAFileRequestIsTranslatedAndItsFileReadBack(string storageOption)
        {
            var service = new ContentApiService(Setting());
            string token = (await service.GetAccessTokenAuthor2(Setting())).AccessToken;
            var job = await service.PostTransactionJob(token, new CreateJob { JobName = "Docs", ProviderId = "provider-1" });
            var source = Encoding.UTF8.GetBytes("<Page Id=\"5\" Name=\"Start\" />");

            var file = await service.PostSourceFile(token, new SourceFile { JobId = job.JobId, Filename = "Start.xml" }, source, storageOption, null);
            // Uploading the same bytes directly through the repository must answer with the FileId
            // the source file already has.
            Assert.Equal(file.FileId, ((SourceFile)await new ContentApiRepository(_server.RestUrl).FmsPostSourceFile(file, source)).FileId);
            var added = await service.PostRequestAddFile(token, job.JobId, new CreateRequestFile
            {
                RequestName = "Start", SourceNativeId = "5", SourceNativeLanguageCode = "en", TargetNativeLanguageCodes = new[] { "fr" }.ToList(), FmsFileId = file.FileId
            });
            await service.SubmitTransactionJob(token, job.JobId, "provider-1");

            // Exactly one status update is expected because the server adds one per submit and
            // this server is new to the test. It has a single request id because there is one
            // target language, fr.
            var update = Assert.Single((await service.GetJobsStatusUpdates(token)).Embedded.StatusUpdates);
            var request = await service.GetRequest(token, job.JobId, Assert.Single(update.RequestIds));
            Assert.Equal(added.Embedded.Requests[0].RequestId, request.RequestId);
            Assert.Equal("AWARDED", request.StatusCode);
            // The source has no Property elements, so the server's marking of translatable text
            // changes nothing. It also has no XML declaration to prepend, and the element is
            // already written the way XDocument prints it, so the translated bytes equal the
            // source.
            Assert.Equal(source, await service.GetTranslatedFileAsBytes(token, job.JobId, request.RequestId));
        }

        [Fact]
        public async Task RepositoryRefusesBadCredentialsAndReportsAnUnknownJobOnArchive()
        {
            var service = new ContentApiService(Setting());
            // This setting has no client id or secret. The server grants tokens without any check
            // and none of its messages say "Invalid credentials", so the expected refusal is
            // raised on the client side.
            var refused = await Assert.ThrowsAsync<ArgumentException>(async () => await service.GetAccessTokenAuthor2(new ApiSetting { RestUrl = _server.RestUrl, OAuthRestUrl = _server.RestUrl }));
            Assert.Contains("Invalid credentials", refused.Message);

            string token = (await service.GetAccessTokenAuthor2(Setting())).AccessToken;
            // The server answers an unknown job with 404 and the message "not found", so the
            // "jobId not found" wording comes from the client.
            var missing = await Assert.ThrowsAsync<ArgumentException>(() => service.PutJobArchive(token, "no-such-job"));
            Assert.Contains("jobId not found", missing.Message);
            // The server answers a bearer token it never issued with 401 before running any route,
            // and the client's exception is expected to carry that status.
            var unauthorized = await Assert.ThrowsAsync<ArgumentException>(() => service.GetTransactionJob("not-a-token", "no-such-job"));
            Assert.Contains("401", unauthorized.Message);
        }
    }
}
