/*
 * Holds production data shared by ECU license records, templates and requests: production date
 * parts, project and variant IDs, hardware info codes, a hardware magic code and tracking data.
 * Most items are paired with a text description under a separate key. No property is tagged
 * primary, so each derived type supplies its own key or has none.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    /// <summary>
    /// GetNameOfPrimaryProperty throws with a count of 0 on this type itself, since it has no
    /// tagged property.
    /// </summary>
    class EcuLicenseProdInfoClassDef : ClassDef
    {
        #region PROPERTIES
        /// <summary>
        /// Year, month and day are three separate strings; no combined date is built or checked
        /// here.
        /// </summary>
        [JsonProperty("PROD_M_Prod_Year")]
        public string ProdYear
        {
            get;
            set;
        }

        [JsonProperty("PROD_M_Prod_Month")]
        public string ProdMonth
        {
            get;
            set;
        }

        [JsonProperty("PROD_M_Prod_Day")]
        public string ProdDay
        {
            get;
            set;
        }

        /// <summary>
        /// Keys containing spaces are valid JSON names. Most values below have a matching key
        /// ending in " Description" that holds their text form.
        /// </summary>
        [JsonProperty("Production Date Description")]
        public string ProductionDateDescription
        {
            get;
            set;
        }

        [JsonProperty("Project ID")]
        public string ProjectID
        {
            get;
            set;
        }

        [JsonProperty("Project ID Description")]
        public string ProjectDescription
        {
            get;
            set;
        }

        [JsonProperty("Variant ID")]
        public string VariantID
        {
            get;
            set;
        }

        [JsonProperty("Variant ID Description")]
        public string VariantDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Info codes 4 and 5 each pair a raw value with a description stored under the same key
        /// plus " Description".
        /// </summary>
        [JsonProperty("PROD_C_HW_PROD_INFO_4")]
        public string HWInfo4
        {
            get;
            set;
        }

        [JsonProperty("PROD_C_HW_PROD_INFO_4 Description")]
        public string HWInfo4Description
        {
            get;
            set;
        }

        [JsonProperty("PROD_C_HW_PROD_INFO_5")]
        public string HWInfo5
        {
            get;
            set;
        }

        [JsonProperty("PROD_C_HW_PROD_INFO_5 Description")]
        public string HWInfo5Description
        {
            get;
            set;
        }

        [JsonProperty("HW Magic Code")]
        public string HWMagicCode
        {
            get;
            set;
        }

        [JsonProperty("HW Magic Code Description")]
        public string HWMagicCodeDescription
        {
            get;
            set;
        }

        /// <summary>
        /// The tracking number and its description are plain strings.
        /// </summary>
        [JsonProperty("TrackingNumber")]
        public string TrackingNumber
        {
            get;
            set;
        }

        [JsonProperty("TrackingDescription")]
        public string TrackingDescription
        {
            get;
            set;
        }
        #endregion PROPERTIES
    }
}
