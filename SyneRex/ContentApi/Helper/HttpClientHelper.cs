/*
 * Wraps an HttpClient for a JSON API. Each public method picks a verb and body, and every request
 * goes through Answer, which returns only success responses and throws on any other. Send then
 * reads the body as text and deserializes it with Newtonsoft.Json. The boolean DeleteRequest and
 * GetFileStreamRequest read the response themselves instead of parsing JSON. Beyond the injected
 * client, no state is kept.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SyneRex.ContentApi.Helper
{
    public interface IHttpClientHelper
    {
        Task<T> PostRequest<T>(string path, object body);
        Task<T> PostRequestFormUrl<T>(string path, IEnumerable<KeyValuePair<string, string>> form);
        Task<T> PutRequest<T>(string path, object body);
        Task<T> GetSingleItemRequest<T>(string path);
        Task<T[]> GetMultipleItemsRequest<T>(string path);
        Task<bool> DeleteRequest(string path, CancellationToken cancellationToken);
        Task<T> DeleteRequest<T>(string path, CancellationToken cancellationToken);
        Task<T> GetFileStreamRequest<T>(string path) where T : Stream;
    }

    /// <summary>
    /// Sends JSON bodies over the given client (paths are relative to its base address) and reads
    /// JSON answers. An answer that is not a success throws an HttpRequestException whose message
    /// holds the path, the numeric status code and the answer's text.
    /// </summary>
    public class HttpClientHelper : IHttpClientHelper
    {
        /// <summary>
        /// Every call shares this client, and it is not disposed here, so its base address and
        /// default headers apply to all requests.
        /// </summary>
        private readonly HttpClient _client;

        public HttpClientHelper(HttpClient client)
        {
            _client = client;
        }

        public Task<T> PostRequest<T>(string path, object body)
        {
            // A null body sends no content at all rather than the JSON text null, because Json
            // returns null for it.
            return Send<T>(HttpMethod.Post, path, Json(body));
        }

        public Task<T> PostRequestFormUrl<T>(string path, IEnumerable<KeyValuePair<string, string>> form)
        {
            // Fields go url-encoded, for endpoints that take a form post instead of a JSON body.
            return Send<T>(HttpMethod.Post, path, new FormUrlEncodedContent(form));
        }

        public Task<T> PutRequest<T>(string path, object body)
        {
            return Send<T>(HttpMethod.Put, path, Json(body));
        }

        public Task<T> GetSingleItemRequest<T>(string path)
        {
            return Send<T>(HttpMethod.Get, path, null);
        }

        public Task<T[]> GetMultipleItemsRequest<T>(string path)
        {
            // Expects a JSON array; an empty answer gives null, not an empty array.
            return Send<T[]>(HttpMethod.Get, path, null);
        }

        public async Task<bool> DeleteRequest(string path, CancellationToken cancellationToken)
        {
            // A failing status throws from Answer, so a call that completes yields true.
            using (var response = await Answer(HttpMethod.Delete, path, null, cancellationToken).ConfigureAwait(false))
                return response.IsSuccessStatusCode;
        }

        public Task<T> DeleteRequest<T>(string path, CancellationToken cancellationToken)
        {
            return Send<T>(HttpMethod.Delete, path, null, cancellationToken);
        }

        public async Task<T> GetFileStreamRequest<T>(string path) where T : Stream
        {
            // The whole body is buffered into a MemoryStream, so the response can be disposed
            // before the caller reads the stream. The cast needs T to accept a MemoryStream.
            using (var response = await Answer(HttpMethod.Get, path, null, CancellationToken.None).ConfigureAwait(false))
                return (T)(Stream)new MemoryStream(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
        }

        private static HttpContent Json(object body)
        {
            return body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        private async Task<T> Send<T>(HttpMethod method, string path, HttpContent content, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var response = await Answer(method, path, content, cancellationToken).ConfigureAwait(false))
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // An empty or whitespace body gives default(T), so callers of a reference type
                // must allow null.
                return string.IsNullOrWhiteSpace(text) ? default(T) : JsonConvert.DeserializeObject<T>(text);
            }
        }

        private async Task<HttpResponseMessage> Answer(HttpMethod method, string path, HttpContent content, CancellationToken cancellationToken)
        {
            // Only DeleteRequest passes a caller's token; the other methods run with none.
            var response = await _client.SendAsync(new HttpRequestMessage(method, path) { Content = content }, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
                return response;
            // The text is read before disposal because content can't be read afterwards. The
            // status code is still held by the disposed response for the message.
            var message = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            response.Dispose();
            throw new HttpRequestException($"{path} failed with a status code : {(int)response.StatusCode} {response.StatusCode} and response content: {message}");
        }
    }
}
