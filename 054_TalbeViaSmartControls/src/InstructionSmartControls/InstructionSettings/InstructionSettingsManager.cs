using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;

using log4net;


namespace TalbeVia.SmartControls.InstructionSmartControls.InstructionSettings
{
    /// <summary>
    /// Reads and writes user settings kept separately for each instruction type.
    /// </summary>
    public class
        InstructionSettingsManager :
            InstructionSettingsProvider,
            IInstructionSettingsManager
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        public InstructionSettingsManager(Dictionary<DefModes, Dictionary<string, string>> defSystemValues) :
            base(defSystemValues)
        {
        }


        public InstructionSettingsManager() : base()
        {
        }


        /// <summary>
        /// Записывает в настройки строковое значение
        /// </summary>
        /// <param name="node">путь установки параметра, на верхнем уровне (оболочка)</param>
        /// <param name="instrTypeID">ID типа поручения</param>
        /// <param name="elem">имя параметра</param>
        /// <param name="value">значение</param>
        public void SetInstructionStringSetting(string node, string instrTypeID, string elem, string value)
        {
            // Each type gets its own section, keyed by node plus the formatted type ID.
            ConfigurationHelper.UserConfig.SetConfigurationString(node + FormatInstructionType(instrTypeID), elem, value);
        }


        /// <summary>
        /// Записывает в настройки bool значение
        /// </summary>
        /// <param name="node">путь установки параметра, на верхнем уровне (оболочка)</param>
        /// <param name="instrTypeID">ID типа поручения</param>
        /// <param name="elem">имя параметра</param>
        /// <param name="value">значение</param>
        public void SetInstructionBoolSetting(string node, string instrTypeID, string elem, bool value)
        {
            ConfigurationHelper.UserConfig.SetConfigurationBool(node + FormatInstructionType(instrTypeID), elem, value);
        }


        /// <summary>
        /// Сохранить последнее использованное значение параметра
        /// </summary>
        /// <param name="node">Путь установки параметра, на верхнем уровне (оболочка) </param>
        /// <param name="instrTypeID">ID типа поручения</param>
        /// <param name="elem">Название параметра</param>
        /// <param name="value">Значение</param>
        public void SetInstructionLastValueSettings(string node, string instrTypeID, string elem, string value)
        {
            // Saved in the same section under elem + "lastValue", for example "ExecutorlastValue".
            // This keeps it apart from the value written by SetInstructionStringSetting.
            ConfigurationHelper.UserConfig.SetConfigurationString(node + FormatInstructionType(instrTypeID), elem + "lastValue", value);
        }


        /// <summary>
        /// Returns "" for no values. If the first value has an empty ID, only its Text is returned
        /// and the rest are ignored. Otherwise entries are joined by ";", each as "id|text", or as
        /// bare text when its ID is empty. For example: "id1|A;id2|B". values is enumerated more
        /// than once.
        /// </summary>
        public static string FormatValues(IEnumerable<DefaultValueStruct> values)
        {
            if (!values.Any())
                return "";

            var header = values.First();
            if (header.ID == Guid.Empty)
                // Type = string
                return header.Text;

            var sb = new StringBuilder();
            foreach (var value in values)
            {
                if (sb.Length > 0)
                    sb.Append(";");
                if (value.ID == Guid.Empty)
                    sb.Append(value.Text);
                else
                {
                    sb.Append(CommonUtils.ConvertTo<string>(value.ID));
                    sb.Append("|");
                    sb.Append(value.Text);
                }
            }

            return sb.ToString();
        }
    }
}
