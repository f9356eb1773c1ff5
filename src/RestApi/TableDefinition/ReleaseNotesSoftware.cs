/*
 * Release notes identified by the softwareReleasePackage key, which carries the primary-property
 * marker.
 */
using Newtonsoft.Json;


namespace RestApi.TableDefinition
{
    class ReleaseNotesSoftware : ReleaseNotesClassDef
    {

        [PrimaryProperty(true)]
        [JsonProperty("softwareReleasePackage")]
        public string SoftwareReleasePackage { get; set; }

    }

}
