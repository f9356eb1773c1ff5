/*
 * Release notes identified by the SDK_Version key, which is marked as the primary property.
 */
using Newtonsoft.Json;


namespace RestApi.TableDefinition
{
    class ReleaseNotesSdk : ReleaseNotesClassDef
    {

        [PrimaryProperty(true)]
        [JsonProperty("SDK_Version")]
        public string SdkVersion { get; set; }

    }

}
