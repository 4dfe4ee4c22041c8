/*
 * Writes test results to a UTF-8 text report, one line per result, sorted by table, entity, column
 * and attribute name. Each line starts with the test ID and severity. It then names whichever
 * table, column, entity, attribute or method the result concerns, and ends with its text and
 * detailed description. The layout depends on which of TableName and EntityName are set and on
 * IsMethodCheck.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces;
using System.IO;


namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Providers {
    public sealed class ReportBuilder : IReportBuilder {

        public void CreateReport(IEnumerable<TestResult> results, string fileName) {

            // With no results the method returns before opening the file, so no report is created
            // and any existing file at fileName is left untouched.
            if (!results.Any()) {
                return;
            }

            // The default string comparer sorts null before any non-null name, so results without
            // a table name come first.
            var items = results.OrderBy(r => r.TableName).ThenBy(r => r.EntityName).ThenBy(r => r.ColumnName).ThenBy(r => r.AttributeName);

            // Passing false for append overwrites an existing file rather than adding to it.
            using (var writer = new StreamWriter(fileName, false, Encoding.UTF8)) {

                foreach (var item in items) {

                    if (string.IsNullOrEmpty(item.TableName)) {

                        if (string.IsNullOrEmpty(item.EntityName)) {
                            // Results with neither a table nor an entity name carry only the
                            // general text.
                            writer.WriteLine("{0}: {1}: {2}. {3}.", item.TestID, item.Severity, item.Text, item.DetailedDescription);
                        } else if (item.IsMethodCheck) {
                            writer.WriteLine("{0}: {1}: entity `{2}`, method `{3}`: {4}. {5}.", item.TestID, item.Severity, item.EntityName, item.AttributeName, item.Text, item.DetailedDescription);
                        } else {
                            writer.WriteLine("{0}: {1}: entity `{2}`, attribute `{3}`: {4}. {5}.", item.TestID, item.Severity, item.EntityName, item.AttributeName, item.Text, item.DetailedDescription);
                        }

                    } else {

                        if (string.IsNullOrEmpty(item.EntityName)) {
                            // A table and column result with no entity attached.
                            writer.WriteLine("{0}: {1}: table `{2}`, column `{3}`: {4}. {5}.", item.TestID, item.Severity, item.TableName, item.ColumnName, item.Text, item.DetailedDescription);

                        } else if (item.IsMethodCheck) {
                            writer.WriteLine("{0}: {1}: entity `{2}`, method `{3}`: {4}. {5}.", item.TestID, item.Severity, item.EntityName, item.AttributeName, item.Text, item.DetailedDescription);

                        } else {
                            // An entity attribute mapped to a table column names all four items.
                            writer.WriteLine("{0}: {1}: entity `{2}`, attribute `{3}`, table `{4}`, column `{5}`: {6}. {7}.", item.TestID, item.Severity, item.EntityName, item.AttributeName, item.TableName, item.ColumnName, item.Text, item.DetailedDescription);
                        }
                    }
                }
            }
        }
    }
}
