/*
 * Holds the fixed key strings and default values used when reading the reading configuration:
 * nested groups of load modes, objects, fields, child entries and references, plus table and
 * column names.
 */
namespace TalbeVia.Server.Processing.Reading

{
    public class Constants

    {

        public const string ConfigFile = "ReadingConfig";

        public const string LoadModes = "LOADMODES";

        public const string LoadMode = "LOADMODE";

        /// <summary>
        /// LoadModeName, ObjectName, FieldName, ChildName and ReferenceName all hold "name", so
        /// each lookup relies on its surrounding group to tell them apart.
        /// </summary>
        public const string LoadModeName = "name";

        public const string Priority = "priority";

        public const string Objects = "OBJECTS";

        public const string ObjectName = "name";

        public const string Fields = "FIELDS";

        public const string FieldName = "name";

        /// <summary>
        /// Shares the key "priority" with Priority; DefaultPriority below is the value used when it
        /// is absent.
        /// </summary>
        public const string FieldPriority = "priority";

        public const string Childs = "CHILDS";

        public const string ChildName = "name";

        public const string Class = "class";

        public const string ParentRef = "parentRef";

        public const string References = "REFERENCES";

        public const string ReferenceName = "name";

        public const string ReferenceField = "refField";

        public const int DefaultPriority = 1;

        public const string DefaultFilter = "ID";

        public const string TableColumn = "TableName";

        public const string ColumnColumn = "Name";

        public const string VisibleColumn = "Visible";

        public const string BaseClassJoin = "obj";

        public const string RootTable = "LDObject";

        public const string IDField = "UID";

    }

}
