/*
 * Service record that adds one CAN timeout reload value, as a string, to the fields inherited from
 * ServiceInfoClassDef.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    class BmsService : ServiceInfoClassDef
    {
        #region PROPERTIES

        [JsonProperty("CANIN_C_Timeout_0x1B6_Reload_Value")]
        public string TimeoutReloadValue
        {
            get;
            set;
        }


        #endregion PROPERTIES
    }
}
