// Replacement for the translation platform's REST content API (not the platform's code): an
// HttpListener on 127.0.0.1 that serves the routes SyneRex.ContentApi's repository calls and keeps
// jobs, requests, files and status updates in memory. The translator's part is a plain stand-in:
// a submitted job's requests are delivered at once, each text value of the source file marked with
// the target language ("[sv] Welcome") as the translation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TranslationPlatform
{
    public class ContentApiServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private readonly Dictionary<string, JObject> _jobs = new Dictionary<string, JObject>();
        private readonly Dictionary<string, JObject> _requests = new Dictionary<string, JObject>();
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, long> _uploadLengths = new Dictionary<string, long>();
        private readonly List<JObject> _updates = new List<JObject>();
        private readonly Dictionary<string, JObject> _listeners = new Dictionary<string, JObject>();
        private readonly List<Tuple<string, Regex, Func<Match, HttpListenerContext, object>>> _routes;

        public static readonly JObject[] Providers =
        {
            new JObject { ["ProviderId"] = "provider-1", ["ProviderName"] = "Machine of this host" }
        };

        /// <summary>Listens on http://127.0.0.1:{port}/; the content API's base URL is that plus "v1/".</summary>
        public ContentApiServer(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _routes = new List<Tuple<string, Regex, Func<Match, HttpListenerContext, object>>>();
            Route("POST", "v1/(oauth2/)?token", (m, c) => Token());
            Route("POST", "v1/jobs", (m, c) => NewJob(Body(c)));
            Route("GET", "v1/jobs", (m, c) => _jobs.Values.ToArray());
            Route("GET", "v1/jobs/([^/]+)", (m, c) => Job(m));
            Route("DELETE", "v1/jobs/([^/]+)", (m, c) => { Job(m); _jobs.Remove(m.Groups[1].Value); return new JObject(); });
            Route("PUT", "v1/jobs/([^/]+)/submit", (m, c) => Submit(Job(m)));
            Route("PUT", "v1/jobs/([^/]+)/(complete|archive|unarchive)", (m, c) => SetStatus(Job(m), m.Groups[2].Value == "complete" ? "COMPLETED" : Job(m)["StatusCode"].ToString(), m.Groups[2].Value));
            Route("POST", "v1/jobs/([^/]+)/requests/(add|addfile)", (m, c) => AddRequests(Job(m), Body(c)));
            Route("GET", "v1/jobs/([^/]+)/requests", (m, c) => Embedded("requests", RequestsOf(Job(m))));
            Route("PUT", "v1/jobs/([^/]+)/requests/(approve|reject)", (m, c) => Review(Job(m), Body(c), m.Groups[2].Value == "approve"));
            Route("GET", "v1/jobs/([^/]+)/requests/([^/]+)", (m, c) => Request(m));
            Route("GET", "v1/jobs/([^/]+)/requests/([^/]+)/retrievefile", (m, c) => _files[(string)Request(m)["TargetFmsFileId"] ?? throw new KeyNotFoundException()]);
            Route("GET", "v1/jobs/([^/]+)/requests/([^/]+)/retrieve", (m, c) => Delivered(Request(m)));
            Route("POST", "v1/jobs/([^/]+)/sourcefiles", (m, c) => NewSourceFile(Job(m), c.Request.QueryString["fileName"]));
            Route("GET", "v1/jobs/([^/]+)/sourcefiles/([^/]+)/retrieve", (m, c) => _files[m.Groups[2].Value]);
            Route("POST", "v1/jobs/([^/]+)/(supportassets|sourcecontent)", (m, c) => { Job(m); return Body(c); });
            Route("PUT", "v1/jobs/([^/]+)/tm/updatefile", (m, c) => { Job(m)["TranslationMemory"] = Body(c); return Job(m); });
            Route("GET", "v1/jobs/([^/]+)/statusupdates", (m, c) => _updates.Where(u => u["JobId"].ToString() == m.Groups[1].Value).ToArray());
            Route("GET", "v1/statusupdates", (m, c) => Embedded("statusUpdates", _updates));
            Route("PUT", "v1/statusupdates/([^/]+)/acknowledge", (m, c) => Acknowledge(m.Groups[1].Value));
            Route("GET", "v1/statusupdates/listeners", (m, c) => _listeners.Values.ToArray());
            Route("POST", "v1/statusupdates/listeners", (m, c) => { var l = Body(c); l["ListenerId"] = NewId(); _listeners[l["ListenerId"].ToString()] = l; return l; });
            Route("GET", "v1/statusupdates/listeners/([^/]+)", (m, c) => Found(_listeners, m.Groups[1].Value));
            Route("PUT", "v1/statusupdates/listeners/([^/]+)", (m, c) => { Found(_listeners, m.Groups[1].Value); return _listeners[m.Groups[1].Value] = Body(c); });
            Route("DELETE", "v1/statusupdates/listeners/([^/]+)", (m, c) => { var l = Found(_listeners, m.Groups[1].Value); _listeners.Remove(m.Groups[1].Value); return l; });
            Route("GET", "v1/providers", (m, c) => Embedded("providers", Providers));
            Route("GET", "v1/providers/([^/]+)", (m, c) => Providers.FirstOrDefault(p => p["ProviderId"].ToString() == m.Groups[1].Value) ?? throw new KeyNotFoundException());
            Route("POST", "fms/tus", (m, c) => NewUpload(c));
            Route("PATCH", "fms/tus/([^/]+)", (m, c) => Patch(m.Groups[1].Value, c));
            Route("POST", "fms/multipart/([^/]+)", (m, c) => Multipart(m.Groups[1].Value, c));
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string BaseUrl { get; }

        public string RestUrl => BaseUrl + "v1/";

        public void Dispose()
        {
            _listener.Close();
        }

        private void Route(string method, string pattern, Func<Match, HttpListenerContext, object> handler)
        {
            _routes.Add(Tuple.Create(method, new Regex("^/" + pattern + "$"), handler));
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath;
                var route = _routes.Select(r => Tuple.Create(r, r.Item2.Match(path))).FirstOrDefault(r => r.Item1.Item1 == context.Request.HttpMethod && r.Item2.Success);
                if (route == null)
                    throw new KeyNotFoundException();
                if (path.StartsWith("/v1/") && !path.EndsWith("token") && !Authorized(context.Request))
                {
                    Write(response, 401, "{\"message\":\"missing or unknown access token\"}");
                    return;
                }
                object result;
                lock (_lock)
                    result = route.Item1.Item3(route.Item2, context);
                if (result is byte[] bytes)
                {
                    response.ContentType = "application/octet-stream";
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                    response.Close();
                }
                else if (result is int status)
                    Write(response, status, "");
                else
                    Write(response, 200, JsonConvert.SerializeObject(result));
            }
            catch (KeyNotFoundException)
            {
                Write(response, 404, "{\"message\":\"not found\"}");
            }
            catch (Exception e)
            {
                Write(response, 400, JsonConvert.SerializeObject(new { message = e.Message }));
            }
        }

        private static void Write(HttpListenerResponse response, int status, string json)
        {
            response.StatusCode = status;
            var bytes = Encoding.UTF8.GetBytes(json);
            if (bytes.Length > 0)
                response.ContentType = "application/json";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private bool Authorized(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"] ?? "";
            lock (_lock)
                return header.StartsWith("Bearer ") && _tokens.Contains(header.Substring(7));
        }

        private static JObject Body(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                var text = reader.ReadToEnd();
                return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
            }
        }

        private static string NewId() => Guid.NewGuid().ToString("N");

        private static JObject Embedded(string name, IEnumerable<JObject> items) => new JObject { ["_embedded"] = new JObject { [name] = new JArray(items) } };

        private static JObject Found(Dictionary<string, JObject> items, string id) => items.TryGetValue(id, out var item) ? item : throw new KeyNotFoundException();

        private static string Text(JObject item, string name) => (string)item.GetValue(name, StringComparison.OrdinalIgnoreCase);

        private JObject Token()
        {
            var token = NewId();
            _tokens.Add(token);
            return new JObject { ["access_token"] = token, ["token_type"] = "Bearer" };
        }

        private JObject Job(Match match) => Found(_jobs, match.Groups[1].Value);

        private JObject Request(Match match)
        {
            var request = Found(_requests, match.Groups[2].Value);
            return request["JobId"].ToString() == Job(match)["JobId"].ToString() ? request : throw new KeyNotFoundException();
        }

        private IEnumerable<JObject> RequestsOf(JObject job) => _requests.Values.Where(r => r["JobId"].ToString() == job["JobId"].ToString());

        private JObject NewJob(JObject job)
        {
            if (string.IsNullOrEmpty(Text(job, "JobName")))
                throw new ArgumentException("jobName is required");
            job["JobId"] = NewId();
            job["StatusCode"] = "CREATED";
            _jobs[job["JobId"].ToString()] = job;
            return job;
        }

        private JObject SetStatus(JObject job, string status, string action)
        {
            job["StatusCode"] = status;
            job["Archived"] = action == "archive" || (action != "unarchive" && (bool?)job["Archived"] == true);
            return job;
        }

        /// <summary>One request per target language of the added file.</summary>
        private JObject AddRequests(JObject job, JObject body)
        {
            var fileId = Text(body, "FmsFileId");
            if (fileId == null || !_files.ContainsKey(fileId))
                throw new ArgumentException("fmsFileId names no uploaded file");
            var targets = (JArray)body.GetValue("TargetNativeLanguageCodes", StringComparison.OrdinalIgnoreCase) ?? new JArray();
            var targetIds = body.GetValue("TargetNativeIds", StringComparison.OrdinalIgnoreCase) as JArray;
            var added = targets.Select((language, i) => new JObject
            {
                ["RequestId"] = NewId(),
                ["JobId"] = job["JobId"],
                ["RequestName"] = Text(body, "RequestName"),
                ["SourceNativeId"] = Text(body, "SourceNativeId"),
                ["SourceNativeLanguageCode"] = Text(body, "SourceNativeLanguageCode"),
                ["TargetNativeLanguageCode"] = language,
                ["TargetNativeId"] = targetIds != null && i < targetIds.Count ? targetIds[i] : null,
                ["FmsFileId"] = fileId,
                ["StatusCode"] = "CREATED"
            }).ToList();
            foreach (var request in added)
                _requests[request["RequestId"].ToString()] = request;
            return Embedded("requests", added);
        }

        /// <summary>
        /// The translator's stand-in: every request is delivered at once, its translation the source
        /// file with each text value marked with the target language, and a status update tells of
        /// the job's progress.
        /// </summary>
        private JObject Submit(JObject job)
        {
            var requests = RequestsOf(job).ToList();
            if (requests.Count == 0)
                throw new ArgumentException("a job without requests can not be submitted");
            foreach (var request in requests)
            {
                request["StatusCode"] = "AWARDED";
                var translation = NewId();
                _files[translation] = Translate(_files[request["FmsFileId"].ToString()], Text(request, "TargetNativeLanguageCode"));
                request["TargetFmsFileId"] = translation;
            }
            job["StatusCode"] = "IN_PROGRESS";
            _updates.Add(new JObject
            {
                ["UpdateId"] = NewId(),
                ["JobId"] = job["JobId"],
                ["RequestIds"] = new JArray(requests.Select(r => r["RequestId"])),
                ["StatusCode"] = "IN_PROGRESS",
                ["UpdateTime"] = DateTime.UtcNow,
                ["HasError"] = false
            });
            return job;
        }

        /// <summary>A request's delivered translation as content: none before the job is submitted.</summary>
        private JArray Delivered(JObject request)
        {
            var file = (string)request["TargetFmsFileId"];
            return file == null ? new JArray() : new JArray(new JObject
            {
                ["RequestId"] = request["RequestId"],
                ["TargetNativeLanguageCode"] = request["TargetNativeLanguageCode"],
                ["Content"] = Encoding.UTF8.GetString(_files[file])
            });
        }

        /// <summary>The file with "[language] " before the data of each property to translate.</summary>
        private static byte[] Translate(byte[] file, string language)
        {
            var document = XDocument.Load(new MemoryStream(file));
            foreach (var text in document.Descendants("Property").Where(p => (string)p.Attribute("Translate") == "true")
                .Elements("Data").SelectMany(d => d.Nodes()).OfType<XText>())
                text.Value = "[" + language + "] " + text.Value;
            return new UTF8Encoding(false).GetBytes(document.Declaration + document.ToString());
        }

        private JToken Review(JObject job, JObject body, bool approve)
        {
            var ids = (JArray)body.GetValue("requestIds", StringComparison.OrdinalIgnoreCase) ?? new JArray();
            var reviewed = RequestsOf(job).Where(r => ids.Any(id => id.ToString() == r["RequestId"].ToString())).ToList();
            foreach (var request in reviewed)
                request["StatusCode"] = approve ? "COMPLETED" : "REJECTED";
            return approve ? (JToken)Embedded("requests", reviewed) : new JArray(reviewed);
        }

        private JObject Acknowledge(string updateId)
        {
            var update = _updates.FirstOrDefault(u => u["UpdateId"].ToString() == updateId) ?? throw new KeyNotFoundException();
            _updates.Remove(update);
            return update;
        }

        private JObject NewSourceFile(JObject job, string fileName)
        {
            var fileId = NewId();
            return new JObject
            {
                ["JobId"] = job["JobId"],
                ["Filename"] = fileName,
                ["FileId"] = fileId,
                ["FmsSASToken"] = fileId,
                ["FmsUploadUrl"] = BaseUrl + "fms/tus",
                ["FmsPostMultipartUrl"] = BaseUrl + "fms/multipart/" + fileId
            };
        }

        /// <summary>tus creation: the upload's id is the file id carried by its SAS token.</summary>
        private int NewUpload(HttpListenerContext context)
        {
            var fileId = context.Request.Headers["sastoken"] ?? throw new ArgumentException("sastoken header is required");
            _uploadLengths[fileId] = long.Parse(context.Request.Headers["Upload-Length"]);
            _files[fileId] = new byte[0];
            context.Response.AddHeader("Location", "/fms/tus/" + fileId);
            return 201;
        }

        /// <summary>
        /// This stub answers as a tus server does: 409 when Upload-Offset differs from the bytes
        /// held, otherwise 204 with the new Upload-Offset. Unlike tus, it does not check the
        /// Tus-Resumable header or the application/offset+octet-stream content type that tus
        /// requires of every PATCH.
        /// </summary>
        private int Patch(string fileId, HttpListenerContext context)
        {
            var file = _files.TryGetValue(fileId, out var bytes) ? bytes : throw new KeyNotFoundException();
            if (long.Parse(context.Request.Headers["Upload-Offset"]) != file.Length)
                return 409;
            var chunk = new MemoryStream();
            context.Request.InputStream.CopyTo(chunk);
            _files[fileId] = file.Concat(chunk.ToArray()).Take((int)_uploadLengths[fileId]).ToArray();
            context.Response.AddHeader("Upload-Offset", _files[fileId].Length.ToString());
            return 204;
        }

        /// <summary>A multipart post: the file is the first part's content.</summary>
        private JObject Multipart(string fileId, HttpListenerContext context)
        {
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            var boundary = Encoding.ASCII.GetBytes("--" + context.Request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None)[1].Trim('"'));
            var data = body.ToArray();
            int start = IndexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"), IndexOf(data, boundary, 0)) + 4;
            int end = IndexOf(data, boundary, start) - 2;
            _files[fileId] = data.Skip(start).Take(end - start).ToArray();
            return new JObject { ["FileId"] = fileId };
        }

        private static int IndexOf(byte[] data, byte[] part, int from)
        {
            for (int i = from; i <= data.Length - part.Length; i++)
                if (!part.Where((b, j) => data[i + j] != b).Any())
                    return i;
            throw new ArgumentException("malformed multipart body");
        }
    }
}
