using System;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    /// <summary>
    /// Testing result
    /// </summary>
    public sealed class TestResult
    {
        #region static

        /// <summary>
        /// Attribite test result
        /// </summary>
        public static TestResult AttributeTestResult(string testID, Severity severity, string tableName,
            string columnName, string entityName, string attributeName, string text, string detailedMessage)
        {
            // Attribute results keep IsMethodCheck at its default of false. The private
            // constructor never sets it, so the kind of result depends only on which factory is
            // called.
            return new TestResult(testID, severity, tableName, columnName, entityName, attributeName, text, detailedMessage);
        }

        /// <summary>
        /// Method test result
        /// </summary>
        public static TestResult MethodTestResult(string testID, Severity severity, string tableName,
            string columnName, string entityName, string attributeName, string text, string detailedDescription)
        {
            // This is the only place IsMethodCheck becomes true. The arguments are the same as for
            // attribute results, so readers must use this flag, not the filled-in fields, to tell
            // method checks from attribute checks.
            return new TestResult(testID, severity, tableName, columnName, entityName, attributeName, text, detailedDescription){IsMethodCheck = true};
        }

        #endregion static

        /// <summary>
        /// Is this error reporting about method. Otherwise attribute
        /// </summary>
        public bool IsMethodCheck { get; private set; }

        /// <summary>
        /// ID of the test
        /// </summary>
        public String TestID { get; private set; }

        /// <summary>
        /// Error severity
        /// </summary>
        public Severity Severity { get; private set; }

        /// <summary>
        /// Error table
        /// </summary>
        public String TableName { get; private set; }

        /// <summary>
        /// Error column
        /// </summary>
        public String ColumnName { get; private set; }

        /// <summary>
        /// Error entity
        /// </summary>
        public String EntityName { get; private set; }

        /// <summary>
        /// Error attribute
        /// </summary>
        public String AttributeName { get; private set; }

        /// <summary>
        /// Short description
        /// </summary>
        public String Text { get; private set; }

        /// <summary>
        /// Full description
        /// </summary>
        public String DetailedDescription { get; private set; }

        //Private
        private TestResult(string testID, Severity severity, string tableName, string columnName, string entityName,
            string attributeName, string text, string detailedDescription)
        {
            // Every field is set once here and has a private setter. A result cannot change after
            // it is created, and null arguments are stored as they are.
            TestID = testID;
            Severity = severity;
            TableName = tableName;
            ColumnName = columnName;
            EntityName = entityName;
            AttributeName = attributeName;
            Text = text;
            DetailedDescription = detailedDescription;
        }
    }
}
