/*
 * Release notes identified by the ET_Version key, which is marked as the primary property.
 */
using Newtonsoft.Json;


namespace RestApi.TableDefinition
{
    class ReleaseNotesEnableTool : ReleaseNotesClassDef
    {

        [PrimaryProperty(true)]
        [JsonProperty("ET_Version")]
        public string ETVersion { get; set; }

    }

}
