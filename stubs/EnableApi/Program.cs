// Stand-in for the vendor's "enableApi" REST server, which cannot be had here. It is NO licence server:
// every request to the licence tables (Session_Setup, SDK_Licensing, License_Request, Access_Control)
// and to eculicensing is answered 403 Forbidden, always. Everything else is served from what the calls
// stored under the data folder: tables as JSON files, files as files, mails as JSON files.
// Start: mono EnableApi.exe <prefix> <data folder>, e.g. mono EnableApi.exe http://127.0.0.1:5380/enableApi/ /tmp/api
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EnableApi
{
    internal static class Program
    {
        private static readonly string[] LicensePaths =
        {
            "database/ET_Licenses/Session_Setup", "database/ET_Licenses/SDK_Licensing",
            "database/ET_Licenses/License_Request", "database/ET_Licenses/Access_Control"
        };

        private static readonly object StoreLock = new object();
        private static string _root;
        private static string _basePath;

        private static void Main(string[] args)
        {
            var prefix = args[0].EndsWith("/") ? args[0] : args[0] + "/";
            _root = Path.GetFullPath(args[1]);
            _basePath = new Uri(prefix).AbsolutePath;
            Directory.CreateDirectory(_root);

            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("enableApi stand-in listening on " + prefix + ", data in " + _root);
            while (true)
            {
                var context = listener.GetContext();
                Task.Run(() => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                int status;
                byte[] body;
                lock (StoreLock)
                {
                    status = Answer(context.Request, out body);
                }
                response.StatusCode = status;
                if (body != null)
                {
                    response.ContentLength64 = body.Length;
                    response.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                response.StatusCode = 500;
            }
            response.Close();
        }

        private static int Answer(HttpListenerRequest request, out byte[] body)
        {
            body = null;
            var absolutePath = request.Url.AbsolutePath;
            if (!absolutePath.StartsWith(_basePath)) return 404;
            var path = string.Join("/", Uri.UnescapeDataString(absolutePath.Substring(_basePath.Length))
                .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
            var segments = path.Split('/');
            var method = request.HttpMethod;

            if (LicensePaths.Contains(path) || segments[0] == "eculicensing") return 403;

            if (segments[0] == "database" && segments.Length == 3)
            {
                return Table(method, Path.Combine(_root, "database", segments[1], segments[2] + ".json"),
                    request.QueryString["keyName"], request.QueryString["keyValue"], ReadText(request), out body);
            }
            if (path == "public/forceCacheUpdate" && method == "GET") return 200;
            if (path == "public/forceFileUpdate" && method == "POST")
            {
                var stored = LocalPath(ReadText(request).Trim());
                return File.Exists(stored) || Directory.Exists(stored) ? 200 : 404;
            }
            if (path == "mail/send" && method == "POST") return Mail(ReadText(request));
            if (segments[0] == "public") return PublicFile(method, path, request, out body);
            return 404;
        }

        private static int Table(string method, string tableFile, string keyName, string keyValue, string text, out byte[] body)
        {
            body = null;
            var rows = File.Exists(tableFile) ? JArray.Parse(File.ReadAllText(tableFile)) : new JArray();
            var match = keyName == null ? null : rows.OfType<JObject>().FirstOrDefault(row => Matches(row, keyName, keyValue));
            switch (method)
            {
                case "GET":
                    body = Json(keyName == null ? rows : (JToken)match ?? JValue.CreateNull());
                    return 200;
                case "POST":
                    rows.Add(JObject.Parse(text));
                    break;
                case "PUT":
                    if (match == null) return 404;
                    foreach (var property in JObject.Parse(text).Properties())
                    {
                        match[property.Name] = property.Value;
                    }
                    break;
                default:
                    return 404;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(tableFile));
            File.WriteAllText(tableFile, rows.ToString());
            return 200;
        }

        private static bool Matches(JObject row, string keyName, string keyValue)
        {
            var value = row[keyName] is JValue field ? field.ToString() : null;
            if (value == null || keyValue == null) return false;
            return keyValue.EndsWith("%")
                ? value.StartsWith(keyValue.Substring(0, keyValue.Length - 1), StringComparison.Ordinal)
                : value == keyValue;
        }

        private static int PublicFile(string method, string path, HttpListenerRequest request, out byte[] body)
        {
            body = null;
            var local = LocalPath(path);
            if (method == "POST")
            {
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                using (var file = File.Create(local))
                {
                    request.InputStream.CopyTo(file);
                }
                return 200;
            }
            if (method != "GET") return 404;
            if (Directory.Exists(local))
            {
                var files = Directory.GetFiles(local, "*", SearchOption.AllDirectories)
                    .Select(file => file.Substring(_root.Length + 1).Replace(Path.DirectorySeparatorChar, '/'));
                body = Json(new JObject { ["directoryContent"] = new JArray(files) });
                return 200;
            }
            if (!File.Exists(local)) return 404;
            body = File.ReadAllBytes(local);
            return 200;
        }

        private static int Mail(string text)
        {
            var message = JObject.Parse(text);
            var to = message["To"] as JArray;
            if (to == null || !to.Any(address => !string.IsNullOrWhiteSpace((string)address["Address"]))) return 400;
            var folder = Path.Combine(_root, "mail");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd_HHmmss_") + Guid.NewGuid().ToString("N") + ".json"), text);
            return 200;
        }

        private static string LocalPath(string apiPath)
        {
            return Path.Combine(new[] { _root }.Concat(apiPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        private static string ReadText(HttpListenerRequest request)
        {
            if (!request.HasEntityBody) return "";
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static byte[] Json(JToken token)
        {
            return Encoding.UTF8.GetBytes(token.ToString(Formatting.None));
        }
    }
}
