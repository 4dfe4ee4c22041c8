/*
 * Rebuilds a FilterData from one filter row and its parameter rows. Columns are read through
 * helpers that turn a missing column or DBNull into 0 or null. The condition text is parsed as
 * XML, either as one SQLText element or as a list of FilterStr condition elements. Each parameter
 * row's semicolon-separated property strings are then folded into a FilterParameterInfo.
 * Parameters are read only after the condition text parses.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Xml;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Reads a filter back from its FILTER row and its FILTERPARAMETER rows, in the layout that
    /// CreateFilterRequest and UpdateFilterRequest store (ConditionText, Properties, LD3Properties).
    /// </summary>
    internal static class FilterUtils
    {
        /// <summary>
        /// Returns null when the condition text cannot be read.
        /// </summary>
        public static FilterData ParseFilterData(DataRow dataRow, DataRow[] paramRows)
        {
            // IsPersonal is derived from OwnerID: an OwnerID of 0, or a missing or null owner,
            // gives a shared filter.
            var data = new FilterData
            {
                ID = AsLong(dataRow, "ObjID"),
                InternalFilterID = AsLong(dataRow, "RefID"),
                FilterName = AsString(dataRow, "Name"),
                IsSQL = AsLong(dataRow, "IsSQL") != 0,
                OwnerID = AsLong(dataRow, "OwnerID"),
                IsPersonal = AsLong(dataRow, "OwnerID") != 0,
                TableID = AsLong(dataRow, "TableID"),
                Description = AsString(dataRow, "Comments")
            };
            // A null condition gives an empty SQLText for an SQL filter and no conditions for any
            // other filter.
            string text = AsString(dataRow, "ConditionText") ?? string.Empty;
            try
            {
                if (data.IsSQL)
                {
                    // The stored SQL text has its < and > unescaped, so they are escaped again
                    // before the element is read.
                    Match match = Regex.Match(text, "<SQLText>(.*)</SQLText>", RegexOptions.Singleline);
                    var doc = new XmlDocument();
                    // The greedy Singleline group spans from the first opening tag to the last
                    // closing tag. For example, "<SQLText>a < b</SQLText>" becomes "a &lt; b", and
                    // InnerText returns "a < b".
                    doc.LoadXml("<SQLText>" + (match.Success ? match.Groups[1].Value.Replace("<", "&lt;").Replace(">", "&gt;") : string.Empty) + "</SQLText>");
                    data.SQLText = doc.DocumentElement.InnerText;
                }
                else if (text.Length > 0)
                {
                    var doc = new XmlDocument();
                    doc.LoadXml(text);
                    // Only direct children named FilterStr are read, in document order. A missing
                    // numeric attribute reads as "", which Convert.ToInt32 rejects with
                    // FormatException, so the method returns null.
                    foreach (XmlElement element in doc.DocumentElement.SelectNodes("FilterStr"))
                    {
                        data.Conditions.Add(new FilterConditionInfo
                        {
                            RowNumber = Convert.ToInt32(element.GetAttribute("RowNum")),
                            TableName = element.GetAttribute("TableName"),
                            ColumnName = element.GetAttribute("ColumnName"),
                            RelOperID = (RelativeOperation)Convert.ToInt32(element.GetAttribute("RelOperID")),
                            ValueType = (OperandType)Convert.ToInt32(element.GetAttribute("ValueType")),
                            ValueData = element.GetAttribute("ValueData"),
                            LogOperID = element.HasAttribute("LogOperID") ? (LogicalOperation)Convert.ToInt32(element.GetAttribute("LogOperID")) : LogicalOperation.None
                        });
                    }
                }
            }
            catch (Exception e) when (e is XmlException || e is FormatException)
            {
                // Only XML and format errors become null. Any other exception, such as
                // OverflowException from a conversion, reaches the caller.
                return null;
            }

            // A null array is treated as no parameters.
            foreach (DataRow row in paramRows ?? new DataRow[0])
            {
                var parameter = new FilterParameterInfo
                {
                    FilterDatabaseID = AsLong(row, "ID"),
                    Number = row["Number"] is Guid ? GuidHelper.ConvertToInt((Guid)row["Number"]) : (int)AsLong(row, "Number"),
                    PhysicalName = AsString(row, "Name"),
                    DisplayLabel = AsString(row, "DisplayLabel"),
                    TypeDatabaseID = (DataType)AsLong(row, "DataTypeID"),
                    ControlClass = GetControlClassType(AsString(row, "ControlClass"))
                };
                // Both property strings are split as one list, and a null LD3Properties adds
                // nothing. If a key appears twice, the later value wins, so LD3Properties
                // overrides Properties. Parts without '=' (including empty ones) are skipped.
                foreach (string part in ((AsString(row, "Properties") ?? string.Empty) + ";" + AsString(row, "LD3Properties")).Split(';'))
                {
                    int eq = part.IndexOf('=');
                    if (eq < 0)
                        continue;
                    // The key is taken untrimmed before the first '=', and quotes are stripped
                    // from the value. For example, "InfoField='Name'" gives key InfoField and
                    // value Name. Unknown keys are ignored.
                    string value = part.Substring(eq + 1).Trim('\'');
                    switch (part.Substring(0, eq))
                    {
                        case "TableID": parameter.TableName = value; break;
                        // These conversions run outside the try, so a non-numeric value throws to
                        // the caller instead of producing null.
                        case "ListStyle": parameter.ListStyle = Convert.ToInt32(value); break;
                        case "KeyPressMode": parameter.AutoSearch = (FilterAutoSearchMode)Convert.ToInt32(value); break;
                        case "ShowFullPath": parameter.ShowFullPath = Convert.ToInt32(value); break;
                        case "InfoField": parameter.InfoField = value; break;
                        // Only the exact values "Multi" and "1" turn these flags on; anything else
                        // leaves them false.
                        case "MultiSelect": parameter.MultiSelect = value == "Multi"; break;
                        case "TypedParam": parameter.TypedParam = value == "1"; break;
                    }
                }
                data.Parameters.Add(parameter);
            }
            return data;
        }

        /// <summary>
        /// Any other name, including null from a missing column, maps to default(ControlClassType).
        /// </summary>
        private static ControlClassType GetControlClassType(string name)
        {
            switch (name)
            {
                case "TLDLblEdit": return ControlClassType.TLDLblEdit;
                case "TLDLblEditDate": return ControlClassType.TLDLblEditDate;
                case "TLDLblComboBox": return ControlClassType.TLDLblComboBox;
                case "TLDLblEditBtn": return ControlClassType.TLDLblEditBtn;
                case "TLDLblDateTimeEdit": return ControlClassType.TLDLblDateTimeEdit;
            }
            return default(ControlClassType);
        }

        private static long AsLong(DataRow row, string column)
        {
            // A missing column and DBNull both read as 0, so they cannot be told apart from a
            // stored zero.
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? Convert.ToInt64(row[column]) : 0;
        }

        private static string AsString(DataRow row, string column)
        {
            // A missing column and DBNull both read as null; callers that need text apply ??
            // string.Empty themselves.
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? row[column].ToString() : null;
        }
    }
}
