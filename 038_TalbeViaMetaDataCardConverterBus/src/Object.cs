/*
 * Holds one object's ID, name and display label, read by column name from the current row of an
 * open data reader.
 */
using System;
using System.Data;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{
    internal class Object
    {
        public decimal ID;
        public string Name;
        public string DisplayLabel;

        public Object(IDataReader reader)
        {
            // Convert.ToDecimal accepts whichever numeric type the provider returns for ID.
            ID = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ID")));
            Name = reader.GetString(reader.GetOrdinal("Name"));
            DisplayLabel = CommonUtils.ConvertTo<string>(reader["DisplayLabel"]);
        }
    }
}
