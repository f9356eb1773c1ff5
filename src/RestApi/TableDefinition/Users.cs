/*
 * Login record in which RemainingLicenses is a double, the only non-string field here, so its JSON
 * value must be a number or text that Newtonsoft can parse as one.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class Users : ClassDef
    {

        [JsonProperty("LOGIN_USERNAME")]
        public string LoginUsername { get; set; }

        [JsonProperty("REMAINING_LICENSES")]
        public double RemainingLicenses { get; set; }

        [JsonProperty("LOGIN_PASSWORD")]
        public string LoginPassword { get; set; }

    }
}
