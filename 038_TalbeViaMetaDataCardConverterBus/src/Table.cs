/*
 * Holds one table's identity, built either from a data reader row or from explicit values, plus
 * the columns registered on it. Each constructor sets the identity fields and then parses the
 * default-fields text into ListDefaultFields, which maps each field id to its zero-based position.
 * Columns are keyed by their UName, and GetColumn upper-cases the name it looks up. Duplicate
 * default fields and duplicate columns are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data;

using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic
{

    public class Table
    {
        /// <summary>
        /// Keyed by Column.UName; the first column with a given name wins.
        /// </summary>
        private readonly IDictionary<string, Column> columns = new Dictionary<string, Column>();

        public readonly string Name;
        public readonly string DisplayLabel;
        public readonly decimal ID;
        public readonly string DefaultFields;

        /// <summary>
        /// Holds at most one entry, this table's own name, and only when default fields were
        /// supplied.
        /// </summary>
        private readonly Dictionary<string, string> tablesAndDefaultFields = new Dictionary<string, string>();
        /// <summary>
        /// Field id to visible index, filled by CalculateVisibleIndex; empty when there are no
        /// default fields.
        /// </summary>
        public readonly Dictionary<string, int> ListDefaultFields = new Dictionary<string, int>();

        [Obsolete("Use Table(decimal id, string name, string displayLabel, string defaultFields) instead")]
        public Table(IDataReader reader)
        {
            // A null TableName falls back to the Name column; either value is upper-cased.
            if (reader.IsDBNull(reader.GetOrdinal("TableName")))
                Name = reader.GetString(reader.GetOrdinal("Name")).ToUpper();
            else
                Name = reader.GetString(reader.GetOrdinal("TableName")).ToUpper();

            if (!reader.IsDBNull(reader.GetOrdinal("DisplayLabel")))
                DisplayLabel = reader.GetString(reader.GetOrdinal("DisplayLabel"));

            // Convert.ToDecimal accepts whatever numeric type the provider returns for ID.
            ID = Convert.ToDecimal(reader.GetValue(reader.GetOrdinal("ID")));

            if (!reader.IsDBNull(reader.GetOrdinal("DefaultFields")))
            {
                DefaultFields = reader.GetString(reader.GetOrdinal("DefaultFields"));
                tablesAndDefaultFields.Add(Name, DefaultFields);
            }

            CalculateVisibleIndex();
        }

        public Table(decimal id, string name, string displayLabel, string defaultFields)
        {
            ID = id;
            // Unlike the reader constructor, the name is stored as given and is not upper-cased.
            Name = name;
            DisplayLabel = displayLabel;

            // Null or empty input leaves DefaultFields null and ListDefaultFields empty.
            if (!string.IsNullOrEmpty(defaultFields))
            {
                DefaultFields = defaultFields;
                tablesAndDefaultFields.Add(Name, DefaultFields);
            }

            CalculateVisibleIndex();
        }

        /// <summary>
        /// Splits the text on double quotes and takes the odd-indexed pieces, which lie between
        /// quote pairs. For "A","B" the split gives ["", "A", ",", "B", ""], so i=1 maps A to 0 and
        /// i=3 maps B to 1.
        /// </summary>
        private void CalculateVisibleIndex()
        {
            foreach (var kvp in tablesAndDefaultFields)
            {
                var tableName = kvp.Key;
                var defaultFieltds = kvp.Value;
                
                var defaultFieldsIDarr = defaultFieltds.Split(char.Parse("\""));
                var cntInd = 0;

                for (var i = 1; i < defaultFieldsIDarr.Length; i = i + 2)
                {
                    var defaultFieldIDvalue = defaultFieldsIDarr[i]; 

                    // A repeated id is logged and skipped without taking an index, so the indexes
                    // stay contiguous.
                    if (ListDefaultFields.ContainsKey(defaultFieldIDvalue))
                    {
                        log.Warn(@"В таблице " + "LDDEFAULTFIELDS" + " в поле " + "DefaultFields" + " для таблицы " + tableName + " несколько раз встречается поле по умолчанию " + defaultFieldIDvalue );
                        continue;
                    }

                    ListDefaultFields.Add(defaultFieldIDvalue, cntInd);
                    cntInd++;    
                }       
            }
        }

        public ICollection<Column> Columns
        {
            get { return columns.Values; }
        }

        public IList<string> PKeyColumns
        {
            // The order follows dictionary enumeration, not any key position.
            get { return columns.Values.Where(x => x.PKey).Select(x => x.UName).ToList(); }
        }

        public void AddColumn(Column column)
        {
            if (!columns.ContainsKey(column.UName))
                columns.Add(column.UName, column);
            else
                log.Error("В таблице " + Name + " определено несколько столбцов с именем " + column.UName);
        }

        public Column GetColumn(string name)
        {
            Column col;
            // Returns null when no column matches.
            columns.TryGetValue(name.ToUpper(), out col);
            return col;
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);       

    }
}
