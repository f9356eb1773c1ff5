/*
 * Record that holds a directory's entries as a list of strings under directoryContent.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class DirectoryInfoDef : ClassDef
    {
        [JsonProperty("directoryContent")]
        public List<string> directoryContent;
    }
}
