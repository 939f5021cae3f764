/*
 * Implements the client side of a tus upload, and the calls must come in order. CreateAsync POSTs
 * the total length and metadata to a creation URL and returns the absolute upload URL from the
 * Location header. UploadStreamAsync then PATCHes that URL from offset zero, moving ahead by
 * whatever offset the server reports. Every request carries the Tus-Resumable header and all
 * AdditionalHeaders, which callers set before either call. Each method creates and disposes its
 * own HttpClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SyneRex.ContentApi.Helper.TusClient
{
    /// <summary>
    /// Uploads a file by the tus resumable upload protocol (version 1.0.0): CreateAsync makes the
    /// upload and gives its URL, UploadStreamAsync sends the bytes in chunks by PATCH requests.
    /// </summary>
    public class TusClient
    {
        private const string TusVersion = "1.0.0";

        public Dictionary<string, string> AdditionalHeaders { get; } = new Dictionary<string, string>();

        public async Task<string> CreateAsync(string url, long uploadLength, params (string key, string value)[] metadata)
        {
            var request = NewRequest(HttpMethod.Post, url);
            request.Headers.Add("Upload-Length", uploadLength.ToString());
            // Each pair becomes its key, a space and the base64 of the value's UTF-8 bytes, with
            // pairs joined by commas; with no metadata the header value is empty.
            request.Headers.Add("Upload-Metadata", string.Join(",", metadata.Select(m => m.key + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(m.value)))));
            // Creation sends no file bytes; they follow in the PATCH requests.
            request.Content = new ByteArrayContent(new byte[0]);
            using (var client = new HttpClient())
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode || response.Headers.Location == null)
                    throw new HttpRequestException($"tus create at {url} failed with a status code : {(int)response.StatusCode}");
                // A relative Location is resolved against the creation URL, and an absolute one is
                // kept as it is.
                return new Uri(new Uri(url), response.Headers.Location).ToString();
            }
        }

        /// <summary>Sends the bytes in chunks of chunkSizeMb megabytes; gives the final offset.</summary>
        public async Task<long> UploadStreamAsync(string url, byte[] data, double chunkSizeMb)
        {
            // Megabytes become bytes: 0.5 gives 524288.
            var chunkSize = (int)(chunkSizeMb * 1024 * 1024);
            long offset = 0;
            using (var client = new HttpClient())
            {
                while (offset < data.Length)
                {
                    var request = NewRequest(new HttpMethod("PATCH"), url);
                    request.Headers.Add("Upload-Offset", offset.ToString());
                    // The last chunk takes what is left. With 1,200,000 bytes and 524288-byte
                    // chunks, the loop sends 524288, 524288 and then 151424 bytes.
                    request.Content = new ByteArrayContent(data, (int)offset, (int)Math.Min(chunkSize, data.Length - offset));
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/offset+octet-stream");
                    using (var response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        if (!response.IsSuccessStatusCode || !response.Headers.TryGetValues("Upload-Offset", out var values))
                            throw new HttpRequestException($"tus upload to {url} failed with a status code : {(int)response.StatusCode}");
                        // The next offset comes from the server, not from a local count, so a
                        // chunk the server took only in part is sent again from where it stopped.
                        offset = long.Parse(values.First());
                    }
                }
            }
            // When the loop ends this is at least data.Length; for empty data it is 0 and no PATCH
            // is sent.
            return offset;
        }

        private HttpRequestMessage NewRequest(HttpMethod method, string url)
        {
            var request = new HttpRequestMessage(method, url);
            request.Headers.Add("Tus-Resumable", TusVersion);
            foreach (var header in AdditionalHeaders)
                request.Headers.Add(header.Key, header.Value);
            return request;
        }
    }
}
