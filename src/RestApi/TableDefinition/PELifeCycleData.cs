/*
 * Maps one JSON record of life-cycle counters onto a class that extends LifeCycleInfoClassDef,
 * binding each property to its key through a Newtonsoft JsonProperty attribute. Every field is a
 * string, so distances, ampere-hours, times and counts arrive as text and need parsing before any
 * arithmetic. The attribute string decides which key is read and written, not the C# property
 * name, so either can be renamed without touching the other.
 */
using Newtonsoft.Json;


namespace RestApi.TableDefinition
{
    class PELifeCycleData : LifeCycleInfoClassDef
    {
        [JsonProperty("APP_Disp_Total_Distance")]
        public string AppDispTotalDistance { get; set; }

        [JsonProperty("SYS_INFO_Ah_Pos")]
        public string SysInfoAhPos { get; set; }

        [JsonProperty("SYS_INFO_Ah_Neg")]
        public string SysInfoAhNeg { get; set; }

        [JsonProperty("SYS_INFO_Consumption_Ave_Total")]
        public string SysInfoConsumptionAveTotal { get; set; }

        [JsonProperty("SYS_INFO_M_Meas_Consumption_Mode_Eco")]
        public string SysInfoMMeasConsumptionModeEco { get; set; }

        [JsonProperty("SYS_INFO_M_Meas_Consumption_Mode_Custom")]
        public string SysInfoMMeasConsumptionModeCustom { get; set; }

        [JsonProperty("SYS_INFO_M_Meas_Consumption_Mode_Sport")]
        public string SysInfoMMeasConsumptionModeSport { get; set; }

        [JsonProperty("SYS_INFO_M_Meas_Consumption_Mode_Wheely")]
        public string SysInfoMMeasConsumptionModeWheely { get; set; }

        /// <summary>
        /// From here on the C# names drop the SYS_INFO_MEM prefix of their keys, so code that looks
        /// up properties by name must use the shortened form.
        /// </summary>
        [JsonProperty("SYS_INFO_MEM_Time_PowerOn_Total")]
        public string TimePowerOnTotal { get; set; }

        [JsonProperty("SYS_INFO_MEM_Time_Driving_Total")]
        public string TimeDrivingTotal { get; set; }

        [JsonProperty("SYS_INFO_MEM_Time_Driving_Mode_Eco")]
        public string TimeDrivingModeEco { get; set; }

        [JsonProperty("SYS_INFO_MEM_Time_Driving_Mode_Custom")]
        public string TimeDrivingModeCustom { get; set; }

        [JsonProperty("SYS_INFO_MEM_Time_Driving_Mode_Sport")]
        public string TimeDrivingModeSport { get; set; }

        [JsonProperty("SYS_INFO_MEM_Time_Driving_Mode_Wheely")]
        public string TimeDrivingModeWheely { get; set; }

        [JsonProperty("SYS_INFO_MEM_Num_Rotor_Incr_Total")]
        public string NumRotorIncrTotal { get; set; }

        /// <summary>
        /// The key string here is spelled differently from the property name. Serialization matches
        /// the key exactly as written in the attribute, so incoming data is matched against that
        /// string, not against EeepromWriteCycles.
        /// </summary>
        [JsonProperty("SDC_MEM_Num_EEEPROM_Write_Cylces")]
        public string EeepromWriteCycles { get; set; }

        [JsonProperty("SDC_MEM_EEEPROM_Active_Page")]
        public string EeepromActivePage { get; set; }

        [JsonProperty("SDC_MEM_DC_Voltage_Max")]
        public string DCVoltageMax { get; set; }

        [JsonProperty("SDC_MEM_DC_Current_Max")]
        public string DCCurrentMax { get; set; }

        [JsonProperty("SDC_MEM_AC_Current_Max")]
        public string ACCurrentMax { get; set; }

        [JsonProperty("SDC_MEM_Time_Derating_TEMP_FET")]
        public string TimeDeratingTempFet { get; set; }

        [JsonProperty("SDC_MEM_Num_FET_Temp_Cycles_60_100")]
        public string NumFetTempCycles { get; set; }
    }
}
