using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TalbeVia.Reporting.Common;
using FastReport;
using FastReport.Data;

namespace TalbeVia.Reporting.Server
{
    static class ParametersParser
    {
        private static readonly Regex CollectionRegex = new Regex(@"/\*#\s*(?<colName>\w+\.?\w+)\s*IN\s*(?<paramName>\w+)\s*\*/", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private const string ParamName = @"paramName";
        private const string ColName = @"colName";
        /// <summary>
        /// Accepts a comma-separated list of numbers, single-quoted strings (optional N prefix,
        /// doubled quotes allowed) or NULL, e.g. `1, -2.5, N'ab', NULL`; an empty or
        /// whitespace-only value also matches.
        /// </summary>
        private static readonly Regex CollectionValueRegex = new Regex(@"^\s*(?:(?:-?\d+(?:\.\d+)?|N?'(?:[^'\\]|'')*'|NULL)(?:\s*,\s*(?:-?\d+(?:\.\d+)?|N?'(?:[^'\\]|'')*'|NULL))*)?\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        
        public static void ParseAndSet(Report report, IEnumerable<ReportParameter> parameters)
        {
            foreach (var reportParameter in parameters)
            {
                // Collections are not skipped after the SQL rewrite: they still fall through to
                // Parse, so the report parameter also receives the raw string.
                if (IsCollection(reportParameter))
                {
                    ParseCollectionAndSet(report, reportParameter);
                }

                var value = Parse(reportParameter);
                report.Report.SetParameterValue(reportParameter.Title, value);
            }
        }

        private static void ParseCollectionAndSet(Report report, ReportParameter parameter)
        {
            // A null value bypasses the check.
            if (parameter.Value != null && !CollectionValueRegex.IsMatch(parameter.Value))
            {
                throw new Exception("Недопустимое значение параметра-коллекции");
            }

            foreach (var fr in report.Report.Dictionary.AllObjects)
            {
                var ds = fr as TableDataSource;
                if (ds != null && !string.IsNullOrEmpty(ds.SelectCommand))
                {
                    var cmd = ds.SelectCommand;
                    // Only markers whose captured parameter name equals this parameter's Title are
                    // replaced; the comparison is case-sensitive.
                    foreach (Match matchItem in CollectionRegex.Matches(cmd))
                    {
                        var name = matchItem.Groups[ParamName].Value;
                        var column = matchItem.Groups[ColName].Value;
                        if (parameter.Title == name)
                        {
                            // Replace swaps every identical copy of the marker text at once; e.g.
                            // with value `1,2` the marker becomes ` AND t.Id IN (1,2) `.
                            cmd = cmd.Replace(matchItem.Value, string.Format(" AND {0} IN ({1}) ", column, parameter.Value));
                        }
                    }
                    ds.SelectCommand = cmd;
                }
            }
        }

        private static bool IsCollection(ReportParameter parameter)
        {
            // Matches any type name ending in COLLECTION regardless of case, e.g. `IntCollection`.
            return parameter.Type.ToUpperInvariant().EndsWith("COLLECTION");
        }

        private static object Parse(ReportParameter paramater)
        {
            // All collection variants collapse into the single COLLECTION case; other types match
            // on their upper-cased name.
            switch (IsCollection(paramater) ? "COLLECTION" : paramater.Type.ToUpperInvariant())
            {
                case "COLLECTION":
                    return paramater.Value ?? "";
                case "DOUBLE":
                    double d;
                    // Here and in the other numeric cases, a failed TryParse leaves the default
                    // zero, and parsing uses the current culture.
                    double.TryParse(paramater.Value, out d);
                    return d;
                case "DATETIME":
                    DateTime date;
                    DateTime.TryParse(paramater.Value, out date);
                    // A failed parse yields DateTime.MinValue, which is replaced with 1 January
                    // 1900.
                    return date != DateTime.MinValue ? date : new DateTime(1900, 1, 1);
                case "GUID":
                    Guid guid;
                    Guid.TryParse(paramater.Value, out guid);
                    return guid;
                case "STRING":
                    return paramater.Value ?? "";
                case "BYTE":
                    byte b;
                    byte.TryParse(paramater.Value, out b);
                    return b;
                case "CHAR":
                    // Only the first character of the value is kept.
                    return !string.IsNullOrEmpty(paramater.Value) ? paramater.Value[0] : '\0';
                case "DECIMAL":
                    decimal dec;
                    decimal.TryParse(paramater.Value, out dec);
                    return dec;
                case "SHORT":
                    Int16 sh;
                    Int16.TryParse(paramater.Value, out sh);
                    return sh;
                case "INT":
                    int i;
                    int.TryParse(paramater.Value, out i);
                    return i;
                case "LONG":
                    Int64 lng;
                    Int64.TryParse(paramater.Value, out lng);
                    return lng;
                case "BOOL":
                    byte bol;
                    // BOOL is read as a byte, so `1` gives true, while `0`, `true` or any
                    // unparsable text gives false.
                    byte.TryParse(paramater.Value, out bol);
                    return bol > 0;
                default:
                    throw new Exception("Нет такого типа для конвертирования");
            }
        }
    }
}
