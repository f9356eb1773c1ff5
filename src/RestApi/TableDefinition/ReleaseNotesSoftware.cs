using Newtonsoft.Json;


namespace RestApi.TableDefinition
{
    class ReleaseNotesSoftware : RestApi.TableDefinition.ReleaseNotesClassDef
    {

        [PrimaryProperty(true)]
        [JsonProperty("softwareReleasePackage")]
        public string SoftwareReleasePackage { get; set; }

    }

}
