/*
 * Pairs a tool name, marked as the primary property, with its current release version, both held
 * as JSON strings.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class ReleasedToolVersions: ClassDef
    {
        [PrimaryProperty(true)]
        [JsonProperty("ToolName")]
        public string ToolName { get; set; }

        [JsonProperty("CurrentReleaseVersion")]
        public string CurrentReleaseVersion { get; set; }
    }


}
