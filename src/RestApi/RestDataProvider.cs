/*
 * A singleton REST client that maps table, file-folder and trigger types to relative URL paths on
 * one web API, and offers blocking JSON and file operations against them. The static instance
 * builds a single HttpClient once, sets its base address and Accept headers, and fills the
 * type-to-path map; every method then looks up typeof(T) in that map and sends a relative request.
 * Authorization is set on the shared client's default headers, so it must be set before calls that
 * need it and applies to every later call. Writes and triggers report success as a bool, while
 * reads and file transfers throw on a non-OK status.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Reflection;
using System.Text;

namespace RestApi
{
    class RestDataProvider
    {
        /// <summary>
        /// Created during static initialization, so every caller of Client shares this one
        /// instance, its HttpClient and its headers.
        /// </summary>
        private static RestDataProvider defaultClient = new RestDataProvider();
        /// <summary>
        /// Shared by every request; because headers are set on DefaultRequestHeaders, changing them
        /// affects all later calls from any caller.
        /// </summary>
        protected HttpClient client;
        public static RestDataProvider Client { get => defaultClient; }
        /// <summary>
        /// Keys are exact types, so a subclass of a registered type finds no path; a type not
        /// registered here leaves path null in every lookup.
        /// </summary>
        Dictionary<Type, string> paths = new Dictionary<Type, string>();
        internal Dictionary<Type, string> Paths { get => paths; }
        /// <summary>
        /// Set to ignore nulls in the constructor; used by Post, Update and two of the Get
        /// overloads, but not by SendMail or the other deserializing calls.
        /// </summary>
        JsonSerializerSettings jsonSerializationSettings = new JsonSerializerSettings();


        /// <summary>
        /// Protected so the instance is normally reached through Client; derived classes can still
        /// build their own.
        /// </summary>
        protected RestDataProvider()
        {
            // SecurityProtocol is process-wide, so this affects every ServicePointManager-based
            // connection in the process, not only this client.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            client = new HttpClient();
            // Relative paths below resolve against this base; with standard URI resolution the
            // base must end in '/', or its last segment is replaced by the request path.
            client.BaseAddress = new Uri(Environment.GetEnvironmentVariable("ENABLE_API_URL") ?? "https://api.vendor.example/enableApi/");
            jsonSerializationSettings.NullValueHandling = NullValueHandling.Ignore;

            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            // Octet-stream is accepted as well so DownloadFile can receive binary content with the
            // same client.
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/octet-stream"));

            paths.Add(typeof(TableDefinition.AccessControl), "database/ET_Licenses/Access_Control");
            paths.Add(typeof(TableDefinition.Bcm), "database/Emerge/BCM");
            paths.Add(typeof(TableDefinition.BcmLifeCycleData), "database/ET_Snapshots/BCM_LifeCycleData");
            paths.Add(typeof(TableDefinition.BcmService), "database/ET_Snapshots/BCM_Service");
            paths.Add(typeof(TableDefinition.Bms), "database/Emerge/BMS");
            paths.Add(typeof(TableDefinition.BmsLifeCycleData), "database/ET_Snapshots/BMS_LifeCycleData");
            paths.Add(typeof(TableDefinition.BmsService), "database/ET_Snapshots/BMS_Service");
            paths.Add(typeof(TableDefinition.BuildIndex), "database/Emerge/BuildIndex");
            paths.Add(typeof(TableDefinition.LicenseRequest), "database/ET_Licenses/License_Request");
            paths.Add(typeof(TableDefinition.PE), "database/Emerge/PE");
            paths.Add(typeof(TableDefinition.PELifeCycleData), "database/ET_Snapshots/PE_LifeCycleData");
            paths.Add(typeof(TableDefinition.PEService), "database/ET_Snapshots/PE_Service");
            paths.Add(typeof(TableDefinition.ReleaseNotesEnableTool), "database/ET_Licenses/ReleaseNotesEnableTool");
            paths.Add(typeof(TableDefinition.ReleasedToolVersions), "database/ET_Licenses/ReleasedToolVersions");
            paths.Add(typeof(TableDefinition.ReleaseNotesSoftware), "database/ET_Licenses/ReleaseNotesSoftware");
            paths.Add(typeof(TableDefinition.SessionSetup), "database/ET_Licenses/Session_Setup");
            paths.Add(typeof(TableDefinition.SDKBuilds), "database/Emerge/SDK_BUILDS");
            paths.Add(typeof(TableDefinition.SDKLicensing), "database/ET_Licenses/SDK_Licensing");
            paths.Add(typeof(TableDefinition.SDKErrorReporting), "database/ET_Snapshots/SDK_ErrorReporting");
            paths.Add(typeof(TableDefinition.ReleaseNotesSdk), "database/ET_Licenses/ReleaseNotesSdk");
            paths.Add(typeof(TableDefinition.Users), "database/Emerge/USERS");

            paths.Add(typeof(TableDefinition.FileSoftwareReleases), "public/SoftwareReleases");
            paths.Add(typeof(TableDefinition.FileEnableToolReleases), "public/EnableToolReleases");
            paths.Add(typeof(TableDefinition.FileSdkBuildFolder), "public/BuildFolder");
            paths.Add(typeof(TableDefinition.FileSdkErrorReportLogs), "public/Uploads/SDK_ErrorReport_Logs");
            paths.Add(typeof(TableDefinition.FileSdkReleases), "public/SDK_Releases");
            paths.Add(typeof(TableDefinition.FileUploads), "public/Uploads");

            paths.Add(typeof(TableDefinition.ForceCacheUpdate), "public/forceCacheUpdate");
            paths.Add(typeof(TableDefinition.ForceFileUpdate), "public/forceFileUpdate");

            // Two types share the same endpoint here; Dictionary.Add only rejects duplicate keys,
            // not duplicate values.
            paths.Add(typeof(TableDefinition.EcuLicenseInfo), "eculicensing");
            paths.Add(typeof(TableDefinition.EcuLicenseRequest), "eculicensing");

            paths.Add(typeof(TableDefinition.EcuLicenseTemplate), "eculicensing/template");

        }

        /// <summary>
        /// Removing first keeps exactly one Authorization header, since Add would otherwise append
        /// a second value; the string is passed through as given, scheme included.
        /// </summary>
        public void SetAuthorization(string AuthorizationString)
        {
            if (client.DefaultRequestHeaders.Contains("Authorization"))
            {
                client.DefaultRequestHeaders.Remove("Authorization");
            }
            client.DefaultRequestHeaders.Add("Authorization", AuthorizationString);
        }

        /// <summary>
        /// Only 200 counts as success, so a 201 or 204 reply also yields false; transport failures
        /// surface as AggregateException from .Result.
        /// </summary>
        public bool Post<T>(T value) where T : TableDefinition.ClassDef
        {
            // An unregistered T leaves path null, and Uri.EscapeUriString then throws
            // ArgumentNullException.
            paths.TryGetValue(typeof(T), out string path);
            string escapedPath = Uri.EscapeUriString(path);
            HttpContent content = new StringContent(JsonConvert.SerializeObject(value, jsonSerializationSettings));
            // StringContent defaults to text/plain with a charset; removing and re-adding replaces
            // it with a bare application/json.
            content.Headers.Remove("Content-Type");
            content.Headers.Add("Content-Type", "application/json");
            HttpResponseMessage response = client.PostAsync(escapedPath, content).Result;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds path?keyName=..&amp;keyValue=.. with each value data-escaped, e.g. keyName "Id"
        /// and keyValue "a b" give "?keyName=Id&amp;keyValue=a%20b", then sends the JSON body as
        /// PUT.
        /// </summary>
        public bool Update<T>(string keyName, string keyValue, T value) where T : TableDefinition.ClassDef
        {
            paths.TryGetValue(typeof(T), out string path);
            // Unlike the single-argument overload, missing keys throw here rather than returning
            // false.
            if (keyName == null || keyName.Equals("") || keyValue == null || keyValue.Equals("")) throw new ArgumentException("keyName or keyValue must be set!");
            StringBuilder url = new StringBuilder(path);
            url.AppendFormat("?keyName={0}&keyValue={1}", Uri.EscapeDataString(keyName), Uri.EscapeDataString(keyValue));
            string escapedPath = url.ToString();
            // No Content-Type replacement here, so the body keeps StringContent's default
            // text/plain header.
            HttpContent content = new StringContent(JsonConvert.SerializeObject(value, jsonSerializationSettings));
            HttpResponseMessage response = client.PutAsync(escapedPath, content).Result;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Update table entry of API call
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Update<T>(T value) where T : TableDefinition.ClassDef
        {
            // The key name and value come from the entity itself, so the entity's primary property
            // must be filled before calling; otherwise false is returned without a request.
            string name = value.GetNameOfPrimaryProperty();
            string valuename = value.GetValueOfPrimaryProperty();
            if (name != null && name != "" && valuename != null && valuename != "")
            {
                return Update<T>(name, valuename, value);
            }
            else return false;
        }

        [Obsolete("Will be removed in upcoming versions of REST API. Please use normal GET requests. Only stays in the code as long as we depend on DongleID")]
        public T GetLike<T>(string keyName, string keyValue) where T : TableDefinition.ClassDef, new()
        {
            // Same flow as Get<T>(keyName, keyValue), except values are not data-escaped
            // individually and a literal % follows keyValue before the whole URL is escaped.
            T ret = default(T);
            paths.TryGetValue(typeof(T), out string path);

            // Empty or null keys return default(T), which is null for these class types, not an
            // empty instance.
            if (keyName == null || keyName.Equals("") || keyValue == null || keyValue.Equals("")) return default(T);

            StringBuilder url = new StringBuilder(path);
            url.AppendFormat("?keyName={0}&keyValue={1}%", keyName, keyValue);
            string escapedPath = Uri.EscapeUriString(url.ToString());
            HttpResponseMessage response = client.GetAsync(escapedPath).Result;
            // The body is read once for the debug output and read again below for deserialization.
            Debug.Print(response.Content.ReadAsStringAsync().Result);
            if (response.StatusCode == HttpStatusCode.OK) ret = JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
            else throw new Exception("REST API invalid response: " + response.StatusCode.ToString());

            // A JSON body of null deserializes to null; it is replaced by an empty instance so
            // callers get a non-null result on success.
            if (ret == null) ret = new T();

            return ret;
        }

        /// <summary>
        /// Get EcuLicensing Templates
        /// </summary>
        /// <param name="filterParams"></param>
        /// <returns></returns>
        public List<TableDefinition.EcuLicenseTemplate> GetEcuLicensingTemplates(TableDefinition.EcuLicenseTemplate filterParams)
        {
            // EcuType is required and goes first as ?ecuType=; every other non-empty property of
            // filterParams is appended as &tag=value, using its JsonProperty name as the tag.
            paths.TryGetValue(typeof(TableDefinition.EcuLicenseTemplate), out string path);
            List<TableDefinition.EcuLicenseTemplate> ret = new List<TableDefinition.EcuLicenseTemplate>();

            StringBuilder url = new StringBuilder(path);
            // Checked before the reflection loop, so a missing EcuType fails without a request.
            if (filterParams.EcuType == null || filterParams.EcuType.Equals("")) throw new ArgumentException("EcuType must be specified!");
            url.AppendFormat("?ecuType={0}", filterParams.EcuType);

            #region add filters
            Type templateParamType = (typeof(TableDefinition.EcuLicenseTemplate));
            PropertyInfo[] templateProps = templateParamType.GetProperties();
            foreach (PropertyInfo templateProp in templateProps)
            {
                // Assumes every public property of EcuLicenseTemplate carries a JsonProperty
                // attribute; the tag is read before the EcuType skip.
                JsonPropertyAttribute json = (JsonPropertyAttribute)System.Attribute.GetCustomAttribute(templateProp, typeof(JsonPropertyAttribute));
                string templatePropertyTag = json.PropertyName;
                if (templateProp.Name.Equals("EcuType"))
                {
                    continue;  //already handled
                }
                // Only null and empty strings are skipped; non-string values never equal "", so
                // e.g. an integer 0 is still sent. Example: EcuType "X" plus a property tagged
                // "ver" with "2" gives "eculicensing/template?ecuType=X&ver=2".
                if (templateProp.GetValue(filterParams) != null && !templateProp.GetValue(filterParams).Equals(""))
                {
                    url.AppendFormat("&{0}={1}", templatePropertyTag, templateProp.GetValue(filterParams));
                }
            }
            #endregion

            // Escaping the whole URL at the end leaves the & and = separators intact while
            // encoding spaces and similar characters in values.
            string escapedPath = Uri.EscapeUriString(url.ToString());
            HttpResponseMessage response = client.GetAsync(escapedPath).Result;
            Debug.Print(response.Content.ReadAsStringAsync().Result);
            if (response.StatusCode == HttpStatusCode.OK) ret = JsonConvert.DeserializeObject<List<TableDefinition.EcuLicenseTemplate>>(response.Content.ReadAsStringAsync().Result);
            else throw new Exception("REST API invalid response: " + response.StatusCode.ToString());

            // A null JSON body becomes an empty list, so success never returns null.
            if (ret == null) ret = new List<TableDefinition.EcuLicenseTemplate>();

            return ret;
        }


        /// <summary>
        /// Read table entry of API call
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="keyName"></param>
        /// <param name="keyValue"></param>
        /// <returns></returns>
        public T Get<T>(string keyName, string keyValue) where T : TableDefinition.ClassDef, new()
        {
            // Returns the single entity whose keyName column equals keyValue; non-OK throws, empty
            // keys return null.
            T ret = default(T);
            paths.TryGetValue(typeof(T), out string path);

            if (keyName == null || keyName.Equals("") || keyValue == null || keyValue.Equals("")) return default(T);

            StringBuilder url = new StringBuilder(path);
            // Values are data-escaped before joining, so reserved characters such as & or = in a
            // key cannot split the query; the finished string is therefore not escaped again.
            url.AppendFormat("?keyName={0}&keyValue={1}", Uri.EscapeDataString(keyName), Uri.EscapeDataString(keyValue));
            string escapedPath = url.ToString();
            HttpResponseMessage response = client.GetAsync(escapedPath).Result;
            if (response.StatusCode == HttpStatusCode.OK) ret = JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
            else throw new Exception("REST API invalid response: " + response.StatusCode.ToString());

            if (ret == null) ret = new T();

            return ret;
        }

        public T GetFromDatabase<T>(string keyValue) where T : TableDefinition.ClassDef, new()
        {
            // The throwaway instance only supplies the primary property name; an empty keyValue
            // makes Get return null.
            T def = new T(); //We need an instance to read the name of the primary property
            string name = def.GetNameOfPrimaryProperty();
            return Get<T>(name, keyValue);
        }

        /// <summary>
        /// Read table entry of API call
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T Get<T>(string key) where T : TableDefinition.ClassDef, new()
        {
            // Addresses the entity by path segment, e.g. key "42" gives "<path>/42", instead of a
            // query string.
            T ret = default(T);
            paths.TryGetValue(typeof(T), out string path);

            // Null or empty key returns null without a request.
            if (key == null || key.Equals("")) return default(T);

            StringBuilder url = new StringBuilder(path);
            url.AppendFormat("/{0}", key);
            string escapedPath = Uri.EscapeUriString(url.ToString());
            HttpResponseMessage response = client.GetAsync(escapedPath).Result;
            // Unlike the keyName overload, this one deserializes with the null-ignoring settings.
            if (response.StatusCode == HttpStatusCode.OK) ret = JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result, jsonSerializationSettings);
            else throw new Exception("REST API invalid response: " + response.StatusCode.ToString());

            if (ret == null) ret = new T();

            return ret;
        }

        /// <summary>
        /// Sends a mail message via the API
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool SendMail(System.Net.Mail.MailMessage msg)
        {
            // Serialized with default settings and sent with StringContent's default text/plain
            // type; only 200 yields true.
            string path = @"mail/send";
            string escapedPath = Uri.EscapeUriString(path);
            var json = JsonConvert.SerializeObject(msg);
            HttpContent content = new StringContent(json);
            HttpResponseMessage response = client.PostAsync(escapedPath, content).Result;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Read table list of API table name
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public List<T> Get<T>() where T : TableDefinition.ClassDef
        {
            // Fetches the whole table for T as a list; an unregistered T fails in EscapeUriString,
            // non-OK throws.
            paths.TryGetValue(typeof(T), out string path);
            path = Uri.EscapeUriString(path);
            HttpResponseMessage response = client.GetAsync(path).Result;
            List<T> ret;
            if (response.StatusCode == HttpStatusCode.OK) ret = JsonConvert.DeserializeObject<List<T>>(response.Content.ReadAsStringAsync().Result);
            else throw new Exception("REST API invalid response: " + response.StatusCode.ToString());

            // A JSON null body becomes an empty list.
            if (ret == null) ret = new List<T>();

            return ret;
        }

        /// <summary>
        /// Gets a list of all directories and files of given path (additional path given from user)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="additionalPath"></param>
        /// <returns></returns>
        public T GetContentList<T>(string additionalPath) where T : TableDefinition.DirectoryInfoDef, new()
        {
            // Lists a folder under T's base path; additionalPath is joined with '/', e.g.
            // FileUploads with "abc" requests "public/Uploads/abc".
            T ret = default(T);
            paths.TryGetValue(typeof(T), out string path);

            // Null or empty additionalPath lists the base folder itself.
            if (additionalPath != null && !additionalPath.Equals("")) path = path + "/" + additionalPath;

            string escapedPath = Uri.EscapeUriString(path);
            HttpResponseMessage response = client.GetAsync(escapedPath).Result;
            if (response.StatusCode == HttpStatusCode.OK) ret = JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result, jsonSerializationSettings);
            else throw new Exception("REST API invalid response: " + response.StatusCode.ToString());

            if (ret == null) ret = new T();

            return ret;
        }


        /// <summary>
        /// Download file specified in API call
        /// </summary>
        /// <param name="remotePath"></param>
        /// <param name="localPath"></param>
        /// <returns></returns>
        public void DownloadFile(string remotePath, string localPath)
        {
            // remotePath is sent as given, relative to the base address, without the type-to-path
            // map.
            string path = Uri.EscapeUriString(remotePath);
            HttpResponseMessage response = client.GetAsync(path).Result;
            // The status is checked before the local file is created, so a failed request leaves
            // an existing local file untouched.
            if (response.StatusCode != HttpStatusCode.OK) throw new Exception("REST API invalid response: " + response.StatusCode.ToString());
            using (Stream responseStream = response.Content.ReadAsStreamAsync().Result)
            {
                FileInfo file = new FileInfo(localPath);
                // FileInfo.Create truncates an existing file, so a successful download overwrites
                // it.
                using (FileStream fileStream = file.Create())
                {
                    responseStream.CopyTo(fileStream);
                }
            }
        }

        /// <summary>
        /// Uploads a file, to the specified remote path
        /// </summary>
        /// <param name="remotePath"></param>
        /// <param name="localPath"></param>
        /// <returns></returns>
        public void UploadFile(string remotePath, string localPath)
        {
            // remotePath goes straight to the request, relative to the base address; a missing
            // local file throws from OpenRead before any request.
            string path = Uri.EscapeUriString(remotePath);
            FileInfo file = new FileInfo(localPath);
            // The request is sent inside the using block so the stream stays open until PostAsync
            // has read it.
            using (FileStream fileStream = file.OpenRead())
            {
                HttpContent content = new StreamContent(fileStream);
                // Length comes from FileInfo, so the file should not change size between opening
                // and sending.
                content.Headers.ContentLength = file.Length;
                content.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
                HttpResponseMessage response = client.PostAsync(path, content).Result;
                if (response.StatusCode != HttpStatusCode.OK) throw new Exception("REST API invalid response: " + response.StatusCode.ToString());
            }
        }


        /// <summary>
        /// Trigger an update of the server
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public bool Trigger<T>() where T : TableDefinition.TriggerDef
        {
            // A plain GET on the trigger type's path; only 200 returns true, other statuses return
            // false rather than throwing.
            paths.TryGetValue(typeof(T), out string path);
            path = Uri.EscapeUriString(path);
            HttpResponseMessage response = client.GetAsync(path).Result;
            if (response.StatusCode == HttpStatusCode.OK) return true;
            else return false;
        }

        /// <summary>
        /// Trigger an update of the server
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public bool TriggerPost<T>(string cachePath) where T : TableDefinition.ForceFileUpdate
        {
            // Posts cachePath as the raw request body; lookup is by exact type, so a subclass of
            // ForceFileUpdate finds no path.
            paths.TryGetValue(typeof(T), out string path);
            path = Uri.EscapeUriString(path);

            //content-type: text/plain
            HttpContent content = new StringContent(cachePath);
            // Replaces StringContent's default text/plain with charset by a bare text/plain value.
            content.Headers.Remove("Content-Type");
            content.Headers.Add("Content-Type", "text/plain");

            HttpResponseMessage response = client.PostAsync(path, content).Result;
            if (response.StatusCode == HttpStatusCode.OK) return true;
            else return false;
        }


        /// <summary>
        /// Delete stuff
        /// </summary>
        /// <param name="LicenseRequest"></param>
        /// <returns></returns>
        public bool Delete(TableDefinition.LicenseRequest LicenseRequest)
        {
            // Sends DELETE to the License_Request path plus "/" and the request's
            // SequentialNumber, e.g. ".../License_Request/17".
            paths.TryGetValue(typeof(TableDefinition.LicenseRequest), out string path);
            string escapedPath = Uri.EscapeUriString(path);
            escapedPath += @"/";
            // Appended after escaping, so this segment is not passed through EscapeUriString.
            escapedPath += LicenseRequest.SequentialNumber;
            HttpResponseMessage response = client.DeleteAsync(escapedPath).Result;
            // Only 200 counts as deleted; 204 or 404 both return false.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
