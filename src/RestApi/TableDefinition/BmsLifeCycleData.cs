/*
 * Maps a BMS life-cycle snapshot to JSON, on top of the header and HW_ID key from
 * LifeCycleInfoClassDef. The added fields fall into the four groups marked by the section
 * comments, and each group shares a key prefix (SOC_, BCF_, CM_, SDC_MEM_) that the C# names drop.
 * Every value is a string, so charge cycles, voltages and temperatures are neither parsed nor
 * range-checked here. A key absent from the JSON leaves its property null.
 */
using Newtonsoft.Json;

namespace RestApi.TableDefinition
{
    /// <summary>
    /// No property here is tagged primary, so GetNameOfPrimaryProperty returns the inherited
    /// "HW_ID".
    /// </summary>
    class BmsLifeCycleData : LifeCycleInfoClassDef
    {
        #region PROPERTIES

        // BMS_SOC
        [JsonProperty("SOC_Num_Charge_Cycles")]
        public string NumChargeCycles
        {
            get;
            set;
        }

        /// <summary>
        /// The raw state of charge is stored as the text the source sends, with no conversion.
        /// </summary>
        [JsonProperty("SOC_SOC_Raw")]
        public string SocRaw
        {
            get;
            set;
        }

        [JsonProperty("SOC_State_of_Health")]
        public string StateOfHealth
        {
            get;
            set;
        }

        /// <summary>
        /// The mAh unit appears only in the key; the property holds the number as text.
        /// </summary>
        [JsonProperty("SOC_FCC_mAh")]
        public string FccmAh
        {
            get;
            set;
        }


        // BMS_BALANCE_CFG
        [JsonProperty("BCF_C_Current_Calibration_Teached_Factor")]
        public string CurrentCalibrationTeachedFactor
        {
            // Calibration factors are text, so any numeric use needs parsing by the caller.
            get;
            set;
        }

        [JsonProperty("BCF_C_Voltage_Calibration_Teached_Factor")]
        public string VoltageCalibrationTeachedFactor
        {
            get;
            set;
        }


        // BMS_CONFIG_MGR
        [JsonProperty("CM_M_Lowest_Cell_Voltage")]
        public string LowestCellVoltage
        {
            // The CM_ group carries cell and pack voltages as text. No check is made that the
            // lowest value is below the highest, and no range check is made.
            get;
            set;
        }

        [JsonProperty("CM_M_Highest_Cell_Voltage")]
        public string HighestCellVoltage
        {
            get;
            set;
        }

        [JsonProperty("CM_PackVoltage")]
        public string PackVoltage
        {
            get;
            set;
        }

        [JsonProperty("CM_M_Level_of_Inbalance_V")]
        public string LevelOfInbalanceV
        {
            get;
            set;
        }


        // BMS_SDC
        [JsonProperty("SDC_MEM_Number_of_EEPROM_writes")]
        public string NumberOfEepromWrites
        {
            // This EEPROM write count uses a different key from the one in BcmLifeCycleData, so
            // the two classes cannot share a property for it.
            get;
            set;
        }

        /// <summary>
        /// The maximum and minimum FET temperatures are independent strings; nothing requires the
        /// minimum to be at or below the maximum.
        /// </summary>
        [JsonProperty("SDC_MEM_Temp_FET_Max_Ever")]
        public string TempFetMaxEver
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Temp_FET_Min_Ever")]
        public string TempFetMinEver
        {
            get;
            set;
        }

        /// <summary>
        /// Total power-on, active and charging times are stored independently, and no relation
        /// between them is checked.
        /// </summary>
        [JsonProperty("SDC_MEM_Time_PowerOn_Total")]
        public string TimePowerOnTotal
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Time_State_Active")]
        public string TimeStateActive
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Time_State_Charging")]
        public string TimeStateCharging
        {
            get;
            set;
        }

        /// <summary>
        /// Eleven current-level counters follow, numbered 1 to 11 in both key and property name.
        /// Key and name must stay aligned when the series changes.
        /// </summary>
        [JsonProperty("SDC_MEM_Curr_Level_Cntr_1")]
        public string CurrLevelCntr1
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Curr_Level_Cntr_2")]
        public string CurrLevelCntr2
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Curr_Level_Cntr_3")]
        public string CurrLevelCntr3
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Curr_Level_Cntr_4")]
        public string CurrLevelCntr4
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Curr_Level_Cntr_5")]
        public string CurrLevelCntr5
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Curr_Level_Cntr_6")]
        public string CurrLevelCntr6
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Curr_Level_Cntr_7")]
        public string CurrLevelCntr7
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Curr_Level_Cntr_8")]
        public string CurrLevelCntr8
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Curr_Level_Cntr_9")]
        public string CurrLevelCntr9
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Curr_Level_Cntr_10")]
        public string CurrLevelCntr10
        {
            get;
            set;
        }

        [JsonProperty("SDC_MEM_Curr_Level_Cntr_11")]
        public string CurrLevelCntr11
        {
            get;
            set;
        }
        #endregion PROPERTIES
    }
}
