/*
 * Holds a release date and one note text per language key. ReleaseNotesEnableTool, ReleaseNotesSdk
 * and ReleaseNotesSoftware extend it, each with a version field marked as primary.
 */
using Newtonsoft.Json;


namespace RestApi.TableDefinition
{
    class ReleaseNotesClassDef : ClassDef
    {

        [JsonProperty("releaseDate")]
        public string ReleaseDate { get; set; }

        [JsonProperty("en")]
        public string EN { get; set; }

        [JsonProperty("de")]
        public string DE { get; set; }

        [JsonProperty("fr")]
        public string FR { get; set; }

        [JsonProperty("es")]
        public string ES { get; set; }

    }
}
