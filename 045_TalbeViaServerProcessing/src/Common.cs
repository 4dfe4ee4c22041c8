/*
 * Wraps a detached copy of a data row, and converts string-valued dictionaries into object-valued
 * ones.
 */
using TalbeVia.CommonTypes;
using System.Collections.Generic;
using System.Data;

namespace TalbeVia.Server.Processing
{
    public class DataObject
    {
        private DataRow _data;

        public DataObject(DataRow data)
        {
            // NewRow gives a row with the source table's schema that is not added to the table,
            // and the copied value array means assigning a field in one row does not change the
            // other.
            _data = data.Table.NewRow();
            _data.ItemArray = data.ItemArray.Clone() as object[];
        }

        public DataRow Attributes
        {
            get
            {
                return _data;
            }
        }
    }

    public static class DictionaryExtenders
    {
        public static IDictionary<string, object> AsObjects(this IDictionary<string, string> members)
        {
            // Null input yields null rather than an empty dictionary.
            if (members == null)
            {
                return null;
            }
            var r = new Dictionary<string, object>();

            foreach (var member in members)
            {
                r.Add(member.Key, member.Value);
            }

            return r;
        }
    }
}
