/*
 * Holds the settings for a tree list of instructions: a data table, the names of the columns that
 * carry the node id, parent id and other per-row values, and the selection and focus state. The
 * constructor sets a table named INSTRUCTIONS, no hidden fields, Id and ParentId as the key
 * columns, and empty names for the filter and head columns. The remaining column names start as
 * null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Instructions
{
    public sealed class InstructionsTreeListViewModel
    {
        public InstructionsTreeListViewModel()
        {
            DataSource = new DataTable("INSTRUCTIONS");
            HiddenFields = new string[] { };
            IdFieldName = "Id";
            ParentIdFieldName = "ParentId";
            IsVisibleOnlyByFilterFieldName = string.Empty;
            HeadFieldName = string.Empty;
        }

        public DataTable DataSource { get; set; }

        public IEnumerable<Guid> SelectedNodesIDs { get; set; }

        public long FocusedNodeID { get; set; }

        public String[] HiddenFields { get; set; }

        public string IdFieldName { get; set; }

        public string ParentIdFieldName { get; set; }

        public string IsVisibleOnlyByFilterFieldName { get; set; }

        public string SheafTypeIdFieldName { get; set; }

        public string StateNameFieldName { get; set; }

        public string StateResourceNameFieldName { get; set; }

        public ISchemaProvider SchemaProvider { get; set; }

        public string IsUserAViewerFieldName { get; set; }

        public string HeadFieldName { get; set; }

        public string SpecialFlagsFieldName { get; set; }
    }
}
