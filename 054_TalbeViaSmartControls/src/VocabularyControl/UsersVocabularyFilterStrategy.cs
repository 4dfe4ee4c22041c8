/*
 * Builds a row-filter expression that limits a users vocabulary to departments. BuildFilter always
 * starts with an Actual = '+' clause and joins any further clause to it with AND. A RecursiveTree
 * argument adds an IN clause covering a department and all its descendants. TryGetTable accepts
 * that argument's table as a DataTable or a DataView. Otherwise a SelectedTreeObject argument adds
 * an equality on that one department.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;

namespace TalbeVia.SmartControls.VocabularyControl
{
  public class UsersVocabularyFilterStrategy : VocabularyFilterStrategyBase
  {
    public UsersVocabularyFilterStrategy() : base("DEPARTMENTS")
    { 
    }

    public override string BuildFilter(IDictionary<string, object> arguments, DataTable table1)
    {
      // With neither argument present, the result is only this clause.
      List<string> strs = new List<string>(arguments.Count) { "(Actual = '+' ) " };

      object obj;
      // RecursiveTree wins even if its value is not the expected tuple or has no table; then no
      // department clause is added and SelectedTreeObject is ignored.
      if (arguments.TryGetValue("RecursiveTree", out obj))
      {
        var tup = obj as Tuple<IDocumentViewDocument, object>;
        DataTable dataTable;
        if (tup != null && TryGetTable(tup.Item2, out dataTable))
        {
          strs.Add(BuildResursiveTreeFilter(tup.Item1, dataTable));
        }
      }
      else if (arguments.TryGetValue("SelectedTreeObject", out obj))
      {
        strs.Add("("+AttributeConstraint.Equal("DepartmentID", ((IDocumentViewDocument)obj).UID).BuildFilter(table1)+")");
      }

      return string.Join(" AND ", strs);
    }

    public override string GroupTitle
    {
      get
      {
        return TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGroupTitleDepartment");
      }
    }

    public override string GroupedAttribute
    {
      get { return "DepartmentID"; }
    }

    public override string MainVocabularyName
    {
      get { return "USERS"; }
    }

    private string BuildResursiveTreeFilter(IDocumentViewDocument doc, DataTable table)
    {
      StringBuilder builder = new StringBuilder();
      builder.AppendFormat("({0} IN (", "DepartmentID");
      var ids = new List<long> { doc.ID };
      // Breadth-first walk: the list grows while being read, so children join later. Root 1 with
      // child 2 and grandchild 3 gives "(DepartmentID IN (1,2,3))".
      for (int i = 0; i < ids.Count; i++)
      {
        var id = ids[i];
        builder.AppendFormat("{0},", id);
        var relatives = table.SelectEqual("ParentID", id);
        ids.AddRange(relatives.Select(dataRow => dataRow.AsLong("ID")));
      }
      // Drops the trailing comma; the root id guarantees one exists.
      builder.Length -= 1;
      builder.Append("))");
      return builder.ToString();
    }

    private bool TryGetTable(object obj, out DataTable table)
    {
      table = null;
      if (obj == null)
      {
        return false;
      }
      if (obj is DataTable)
      {
        table = (DataTable)obj;
      }
      else if (obj is DataView)
      {
        table = ((DataView)obj).Table;
      }
      // Any other type, or a DataView without a table, yields false.
      return (table != null);
    }
  }
}
