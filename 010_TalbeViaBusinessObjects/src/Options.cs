using System;
using System.Data;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;

namespace TalbeVia.BusinessObjects
{
	public static class Options
	{
        #region GetBool methods
        public static bool GetBool(string name)
        {
            // A missing or unconvertible value reads as false.
            return GetBool(name, false);
        }
        public static bool GetBool(string name, bool defaultValue)
        {
            return CommonUtils.ConvertToBool(GetValue(name), defaultValue);
        }
        #endregion

        #region GetValue methods
	    public static string GetValue(string name)
        {
            return GetValue(name, "", false);
        }
        public static string GetValue(string name, string defaultValue)
        {
            return GetValue(name, defaultValue, false);
        }
        public static string GetValue(string name, string defaultValue, bool getServerValueOnly)
        {
            IObjectList vocabulary = VocabulariesLists.Instance["OPTIONS"];
            return GetDictionaryValue(name, defaultValue, vocabulary, getServerValueOnly);
        }
        #endregion

        #region Private functions
        private static string GetDictionaryValue(string parameterName, string defaultValue, IObjectList dictionary, bool getServerValueOnly)
        {
            // An empty string here means the local config has no value, which later decides
            // whether the options list value wins.
            string value = ConfigurationHelper.AppConfig.GetConfigurationString(
                            "Parameters", parameterName, "Value", string.Empty);
            //we get the default value from app config file
            string defValue = string.IsNullOrEmpty(value) ? defaultValue : value;
            // Without the options list or a matching row, the local value wins over the caller
            // default.
            if (dictionary == null) return defValue;

            DataTable dataTable = dictionary._GetContent();
            if (dataTable == null) return defValue;

            // Single quotes are doubled so a name containing an apostrophe stays one string
            // literal in the Select filter; a null name matches an empty Name.
            string escapedName = (parameterName ?? string.Empty).Replace("'", "''");
            DataRow[] dtRows = dataTable.Select(string.Format("{0} = '{1}'", "Name", escapedName));
            if (dtRows == null || dtRows.Length <= 0) return defValue;
            
            // Only the first matching row counts when several rows share a name.
            object defaultOptionsValue = dtRows[0]["Value"];
            string globalOnly = dtRows[0]["GlobalOnly"] as string;
            
            // If there is value in Options and if it is allowable to get only Global options values (i.e., it is not allowable to get local settings)
            if (globalOnly == "+" || getServerValueOnly) 
                return defaultOptionsValue.ToString();
            // If there is no values in both local and global sources
            if (value == string.Empty)
                return defaultOptionsValue.ToString();
            // If there is value in Options and if this value is reassigned in local App config file
            return value;
        }
        #endregion

        public static int GetValueInt(string name)
        {
            var stringRes = GetValue(name);
            int intRes;
            // A missing or non-numeric value leaves the result at zero, since TryParse sets it to
            // zero on failure.
            Int32.TryParse(stringRes, out intRes);
            return intRes;
        }
    }
}
