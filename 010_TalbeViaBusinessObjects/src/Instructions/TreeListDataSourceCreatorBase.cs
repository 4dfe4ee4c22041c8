/*
 * Builds an instruction tree-list view model from either an object list or an instruction array.
 * Each public Create method stores its input in _source, then the shared internal path checks its
 * runtime type and calls one of two abstract CreateTreeDataTable overloads that derived classes
 * implement. The resulting DataTable is wrapped with the names of its id, parent, viewer,
 * sheaf-type, head and flag columns, a list of hidden fields and a display schema. Column names
 * merge a fixed list with every attribute of the INSTRUCTION schema and are computed once per
 * instance.
 */
namespace TalbeVia.BusinessObjects.Instructions
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Base;
    using Interfaces;
    using CommonTypes.Utils;
    using Common.Interfaces.CommonTypes.Utils;
    using Utils;
    using TalbeVia.GuiBase;
    using TalbeVia.Repository;

    public abstract class TreeListDataSourceCreatorBase : ITreeListDataSourceCreator
    {
        /// <summary>
        /// External type for spec flags; placed here because
        /// it possibly will be reused outside this class
        /// </summary>
        [Flags]
        public enum SpecialFlags
        {
            /// <summary>
            /// Zero means no flag is set; the other members combine bitwise, e.g.
            /// ProjectWithoutReceivers | HeadContinue is 0x9.
            /// </summary>
            Default = 0x0,

            ProjectWithoutReceivers = 0x1,

            VisibleOnlyByForwardFilter = 0x2,

            /// <summary>Строка - продолжение поручения (серым); value not given by any source; next free value.</summary>
            InstructionContinue = 0x4,

            /// <summary>Заголовок строки - продолжение (курсивом); value not given by any source; next free value.</summary>
            HeadContinue = 0x8
        }

        /// <summary>
        /// Members after GroupFan count up from 1, so GroupChain is 2 and NoticeRedirected is 12.
        /// </summary>
        public enum ViewSheafTypes
        {
            GroupFan = 1,
            GroupChain,
            GroupSingle,
            InstrToResp,
            InstrToCoExec,
            Project,
            Report,
            Notice,
            InstrToRespRedirected,
            InstrToCoExecRedirected,
            ReportRedirected,
            NoticeRedirected
        }

        /// <summary>
        /// Implicit members continue from the previous value, so RedirectCoExecSheafType is 2
        /// through CopySheafType at 5; no member takes 6, 7, 10, 11 or 14.
        /// </summary>
        public enum SheafTypes
        {
            ReportSheafType = 1,
            RedirectCoExecSheafType,
            RepeatSheafType,
            CoExecSheafType,
            CopySheafType,
            MainMsgSheafType = 8,
            CoExecMsgSheafType = 9,
            NoticeSheafType = 12,
            ReplaceSheafType = 13,
            RedirectMainMsgSheafType = 15
        }

        /// <summary>
        /// These names are shared by the table layout, the view model's field names and the display
        /// schema, so they must stay in step.
        /// </summary>
        protected const string IdColumnName = "ID";

        protected const string ParentIdColumnName = "ParentID";

        protected const string IsUserAViewerColumnName = "IsUserAViewer";

        protected const string HeadColumnName = "Head";

        protected const string SpecFlagColumnName = "SpecFlag";


        // Holds either IObjectList or IInstruction[]
        private object _source;

        /// <summary>
        /// Null until ColumnNames is first read; after that the same array is returned for the life
        /// of the instance.
        /// </summary>
        private string[] _columnNames = null;

        /// <summary>
        /// Gets the attribute names for columns, starting at index 1
        /// </summary>
        protected string[] ColumnNames
        {
            get
            {
                if (_columnNames == null)
                {
                    // Fixed names go in first; the HashSet drops any schema attribute with the
                    // same name, so each column appears once.
                    HashSet<string> attributes = new HashSet<string> { "CreateDateTime", "StateName", "ReceiverName", "SheafTypeID", "Priority", "StartDate", "HasNotesResName", "RespReceiverResName", "StateNameResName", "PriorityResName" };

                    // The schema is read through the current session's repository manager, so this
                    // getter needs an active session context.
                    var allAttributes = SchemaBuilder.CreateSchema("INSTRUCTION", 
                                                                    "AllAttributes", 
                                                                    "AllAttributes", 
                                                                    SessionContext.CurrentContext.RepositoryManager);
                    foreach (var attr in allAttributes.Values)
                        attributes.Add(attr.Name);

                    _columnNames = attributes.ToArray();
                }
                return _columnNames;
            }
        }


        /// <summary>
        /// Creates InstructionsTreeListViewModel from IObjectList, that holds Instructions
        /// </summary>
        /// <param name="instructionsList"></param>
        /// <param name="info"></param>
        /// <param name="fullRebuild"></param>
        /// <returns></returns>
        public InstructionsTreeListViewModel CreateFromObjectList(IObjectList instructionsList, IInstructionTreeInfoProvider info, bool fullRebuild)
        {
            _source = instructionsList;
            return CreateTreeListViewModelInternal(info, fullRebuild);
        }

        /// <summary>
        /// Creates InstructionsTreeListViewModel from IInstruction array
        /// </summary>
        /// <param name="instructions"></param>
        /// <param name="info"></param>
        /// <param name="fullRebuild"></param>
        /// <returns></returns>
        public InstructionsTreeListViewModel CreateFromInstructions(IInstruction[] instructions, IInstructionTreeInfoProvider info, bool fullRebuild)
        {
            _source = instructions;
            return CreateTreeListViewModelInternal(info, fullRebuild);
        }

        private InstructionsTreeListViewModel CreateTreeListViewModelInternal(IInstructionTreeInfoProvider info, bool fullRebuild)
        {
            DataTable dataTable = null;

            // If _source is neither type, for example a null array, dataTable stays null and the
            // view model gets a null DataSource.
            if (_source is IObjectList)
                dataTable = CreateTreeDataTable(_source as IObjectList, info, fullRebuild);
            else if (_source is IInstruction[])
                dataTable = CreateTreeDataTable(_source as IInstruction[], info, fullRebuild);

            InstructionsTreeListViewModel result = new InstructionsTreeListViewModel()
            {
                DataSource = dataTable,
                HiddenFields = new[] {IdColumnName, ParentIdColumnName, IsUserAViewerColumnName, SpecFlagColumnName, "SheafTypeID", "SendTypeID", "Creator", "CurEditorName", "StateNameResName", "PriorityResName", "HasNotesResName", "RespReceiverResName"},
                IdFieldName = IdColumnName,
                ParentIdFieldName = ParentIdColumnName,
                IsUserAViewerFieldName = IsUserAViewerColumnName,
                SheafTypeIdFieldName = "SheafTypeID",
                HeadFieldName = HeadColumnName,
                SpecialFlagsFieldName = SpecFlagColumnName,
                SchemaProvider = CreateDisplaySchema()
            };

            return result;
        }

        private ISchemaProvider CreateDisplaySchema()
        {
            // Only ColumnNames entries present in the INSTRUCTION schema get display attributes;
            // other fixed names are skipped.
            Dictionary<string, AttributeInfo> provider = new Dictionary<string, AttributeInfo>();

            var allAttributes = SchemaBuilder.CreateSchema("INSTRUCTION", "AllAttributes", "AllAttributes", SessionContext.CurrentContext.RepositoryManager);
            foreach (var columnName in ColumnNames)
            {
                if (allAttributes.ContainsKey(columnName))
                    provider.Add(columnName, allAttributes[columnName]);
            }

            // Enumerable.Min needs at least one matched column; with none it throws.
            int minIndex = provider.Values.Min(x => x.Index);

            string headDisplay = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colHeadInstructionTree");
            // Head gets an index one below the smallest, e.g. 2 when the smallest is 3, so it
            // sorts ahead of every other column by index.
            AttributeInfo head = new AttributeInfo(headDisplay, typeof(string), string.Empty, minIndex - 1, HeadColumnName, true, AttributeFlagsEx.Default);
            provider.Add(HeadColumnName, head);

            return new PlainSchemaProvider(provider);
        }

        /// <summary>
        /// Builds empty ds table for improved ASAP performance
        /// </summary>
        /// <param name="instructionEntity">Entity of realm</param>
        /// <returns>DataTable</returns>
        protected virtual DataTable CreateEmptyTable(IEntity instructionEntity)
        {
            DataTable data = new DataTable("INSTRUCTIONS");
            // ID and ParentID share the type derived from the entity's ID attribute, so parent
            // links compare with ids of the same type.
            var typeIndex = TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools.GetColumnType(instructionEntity.GetAttribute(IdColumnName));
            var idIndex = data.Columns.Add(IdColumnName, typeIndex);
            idIndex.Unique = true;
            // With ID as primary key, adding a row whose ID already exists raises a
            // ConstraintException, so every row needs a distinct ID.
            data.PrimaryKey = new DataColumn[] { idIndex };

            data.Columns.Add(ParentIdColumnName, typeIndex);
            // Columns.Add(name) creates a string column; its DataType is switched to bool while
            // the table still holds no rows.
            var isUserAViewerIndex = data.Columns.Add(IsUserAViewerColumnName);
            isUserAViewerIndex.DataType = typeof(bool);

            var specFlag = data.Columns.Add(SpecFlagColumnName);
            specFlag.DataType = typeof(SpecialFlags);

            // Attribute columns keep the default string type, whatever type the schema gives them.
            foreach (string columnName in ColumnNames)
            {
                data.Columns.Add(columnName);
            }


            return data;
        }

        /// <summary>
        /// Filters data set to return a filtered table
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="filterExpression"></param>
        /// <returns></returns>
        protected static DataTable ApplyFilterToTable(DataTable dataTable, string filterExpression)
        {
            // Rows come back in the table's current order, filtered by the DataTable expression
            // syntax.
            var rows = dataTable.Select(filterExpression);
            // An empty match returns an empty table with the original schema, because
            // CopyToDataTable throws when there are no rows.
            if (rows.Length == 0)
                return dataTable.Clone();

            // CopyToDataTable builds a new table from the matched rows, leaving the source table
            // unchanged.
            var result = rows.CopyToDataTable();

            return result;
        }


        #region Implementation of ITreeListDataSourceCreator

        /// <summary>
        /// Derived classes build the table for each input kind; the result becomes the view model's
        /// DataSource.
        /// </summary>
        protected abstract DataTable CreateTreeDataTable
            (IObjectList instructionsList,
             IInstructionTreeInfoProvider info,
             bool fullRebuild
            );

        protected abstract DataTable CreateTreeDataTable(IInstruction[] instructions, IInstructionTreeInfoProvider info, bool fullRebuild);

        #endregion
    }
}
