/*
 * Business object for the TABLE entity that reads table metadata through the data source and
 * shapes it into client-side DataTables. Column queries build an And group of attribute
 * constraints on the COLUMN entity, serialize it with ConstraintSave and pass the string to
 * DataSource.GetObjectsList. The results are copied into a detached clone of the returned table.
 * LoadTableLinks fetches the TABLELINK rows pointing at a table, then adds a row for the table
 * itself: from the first link through AddMainRow, or from the TABLE record through
 * AddAlternativeRow when no link exists. SelectColumnTypes maps a column's DataTypeID to a
 * filtered list of comparison operations built by CreateTypes.
 */
using System;
using System.Data;
using TalbeVia.BusinessObjects.Base;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.Repository;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Base.XmlSerialization;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Common.Interfaces.CommonTypes;
using Talbevia.Client.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Security.Client;
using TalbeVia.GuiBase;

namespace TalbeVia.BusinessObjects
{
	[EntityName("TABLE")]
	public class AbstractTable : ObjectList
	{
		public AbstractTable(DataRow objectData)
			: base(objectData)
		{
			log.Debug("Конструктор AbstrtactTable, принимающий строку данных");
		}
		public AbstractTable(long objectID)
			: base(objectID)
		{
			log.Debug("Конструктор AbstrtactTable, принимающий идентификатор");
		}

		/// <summary>
		/// Name of this object's content list, overriding the ObjectList member.
		/// </summary>
		protected override string ListName
		{
			get { return "TABLEFILTERS"; }
		}
		/// <summary>
		/// Appends a row for the table itself, copied from the first link row with its To side
		/// moved into the From columns, and returns the same DataTable it received. Nothing is
		/// added when content is empty or when the first row's ToTableID equals its FromTableID.
		/// </summary>
		public DataTable AddMainRow(long tableID, DataTable content)
		{
			// Constraints are removed first so that adding a row whose ID repeats an existing one
			// cannot raise a constraint error.
			content.Constraints.Clear();
			// A duplicate ID is only logged here; the row is still added below.
			DataRow[] rows = DataSetUtils.SelectEqual(content, "ID", tableID);
			if (rows.Length > 0)
				log.Warn("Попытка добавить в датасет запись с неуникальным идентификатором!");
			// Example: a first row with ToTableID 7 and FromTableID 3 gives a new row whose
			// FromTableID is 7.
			if (content.Rows.Count != 0 && !content.Rows[0]["ToTableID"].CompareByValue(content.Rows[0]["FromTableID"]))
			{
				DataRow row = content.NewRow();
				// Copying every value first means that columns not overwritten below, such as the
				// To side, keep the first link's values.
				row.ItemArray = content.Rows[0].ItemArray;
				row.Set("ID", tableID);
				row.Set("FromTableID", content.Rows[0]["ToTableID"]);
				row["FromTableName"] = content.Rows[0]["ToTableName"];
				row["FromTableDisplayLabel"] = content.Rows[0]["ToTableDisplayLabel"];
				content.Rows.Add(row);
			}
			return content;
		}

		/// <summary>
		/// Used when a table has no links: it adds one row whose From columns take NumericID, Name
		/// and DisplayLabel from the first TABLE row. Other columns keep their defaults, and an
		/// empty altContent leaves mainContent unchanged.
		/// </summary>
		private DataTable AddAlternativeRow(long tableID, DataTable mainContent, DataTable altContent)
		{
			if (altContent.Rows.Count != 0)
			{
				DataRow row = mainContent.NewRow();
				row.Set("ID", tableID);
				row.Set("FromTableID", altContent.Rows[0]["NumericID"]);
				row["FromTableName"] = altContent.Rows[0]["Name"];
				row["FromTableDisplayLabel"] = altContent.Rows[0]["DisplayLabel"];
				mainContent.Rows.Add(row);
			}
			return mainContent;
		}

		/// <summary>
		/// Returns the given table's columns whose GUIField equals "+".
		/// </summary>
		public DataTable CreateColumns(Guid tableID)
		{
			// With And, a column must belong to tableID and also carry GUIField "+" to be
			// returned.
			GroupConstraint groupEmpty = new GroupConstraint(ConstraintGroups.And);
			IEntity column = GetEntity("COLUMN");
			IAttribute attribute = column.GetAttribute("TableID");
			AttributeConstraint masterAttributeCompare = new AttributeConstraint(ConstraintOperations.Equal, attribute, tableID);
			groupEmpty.AddSubConstraint(masterAttributeCompare);
			IAttribute gui = column.GetAttribute("GUIField");
			AttributeConstraint guiCon = new AttributeConstraint(ConstraintOperations.Equal, gui, "+");
			groupEmpty.AddSubConstraint(guiCon);
			String constraint = groupEmpty.ConstraintSave();
			DataSet set = DataSource.GetObjectsList("COLUMN", -1, -1, GroupAttributes.FieldsOrder, null, constraint);
			// Clone copies only the schema. Each row is copied by value, so the returned rows
			// belong to temp, in the Added state, and not to the query's DataSet.
			DataTable temp = set.Tables[0].Clone();
			foreach (DataRow row in set.Tables[0].Rows)
			{
				DataRow newRow = temp.NewRow();
				newRow.ItemArray = row.ItemArray;
				temp.Rows.Add(newRow);
			}
			return temp;
		}
		/// <summary>
		/// Returns every column of the given table, with no GUIField condition, copied into a
		/// detached table in the same way.
		/// </summary>
		public DataTable CreateColumnType(Guid tableID)
		{
			GroupConstraint groupEmpty = new GroupConstraint(ConstraintGroups.And);
			IEntity column = GetEntity("COLUMN");
			IAttribute attribute = column.GetAttribute("TableID");
			AttributeConstraint masterAttributeCompare = new AttributeConstraint(ConstraintOperations.Equal, attribute, tableID);
			groupEmpty.AddSubConstraint(masterAttributeCompare);
			String constraint = groupEmpty.ConstraintSave();
			DataSet set = DataSource.GetObjectsList("COLUMN", -1, -1, GroupAttributes.FieldsOrder, null, constraint);
			DataTable temp = set.Tables[0].Clone();
			foreach (DataRow row in set.Tables[0].Rows)
			{
				DataRow newRow = temp.NewRow();
				newRow.ItemArray = row.ItemArray;
				temp.Rows.Add(newRow);
			}
			return temp;
		}


		/// <summary>
		/// Returns the FromTableID of the first row in links whose FromTableName equals name, as a
		/// Guid, or Guid.Empty when no row matches.
		/// </summary>
		public Guid SelectTableID(string name, DataTable links)
		{
			// A null name is treated as empty, and single quotes are doubled, so a'b becomes
			// 'a''b' inside the filter expression.
			DataRow[] rows = links.Select("FromTableName= '" + (name ?? string.Empty).Replace("'", "''") + "'");
			if (rows.Length != 0)
				return rows[0]["FromTableID"].GetGuid();
			else
				return Guid.Empty;
		}

		/// <summary>
		/// Returns the TABLELINK rows whose ToTableID equals tableID, plus a row for the table
		/// itself. It returns null when the result has no TABLELINK table, or when there are no
		/// links and no TABLE record is found.
		/// </summary>
		public DataTable LoadTableLinks(long tableID)
		{
			GroupConstraint groupEmpty = new GroupConstraint(ConstraintGroups.And);
			IEntity column = GetEntity("TABLELINK");
			IAttribute attribute = column.GetAttribute("ToTableID");
			AttributeConstraint masterAttributeCompare = new AttributeConstraint(ConstraintOperations.Equal, attribute, tableID);
			groupEmpty.AddSubConstraint(masterAttributeCompare);
			String constraint = groupEmpty.ConstraintSave();
			DataSet set = DataSource.GetObjectsList("TABLELINK", -1, -1, GroupAttributes.FieldsOrder, null, constraint);
			if (set.Tables.Contains("TABLELINK"))
			{
				if (set.Tables["TABLELINK"].Rows.Count != 0)
				{
					// AddMainRow changes set.Tables["TABLELINK"] in place, so its return value is
					// not needed.
					AddMainRow(tableID, set.Tables["TABLELINK"]);
					return set.Tables["TABLELINK"];
				}
				else
				{
					// With no links, the TABLE record with this ID is read with all attributes;
					// AddAlternativeRow takes NumericID, Name and DisplayLabel from it.
					column = GetEntity("TABLE");
					attribute = column.GetAttribute("ID");
					masterAttributeCompare = new AttributeConstraint(ConstraintOperations.Equal, attribute, tableID);
					// A single constraint is serialized through ConstraintSaver rather than as a
					// group.
					constraint = ConstraintSaver.ConstraintSave(masterAttributeCompare);
					DataSet tableSet = DataSource.GetObjectsList("TABLE", -1, -1, GroupAttributes.AllAttributes, null, constraint);
					if (tableSet != null && tableSet.Tables[0].Rows.Count != 0)
					{
						// The empty TABLELINK table supplies the schema and receives the one added
						// row.
						return AddAlternativeRow(tableID, set.Tables["TABLELINK"], tableSet.Tables[0]);
					}
				}
			}   
			return null;
		}
		/// <summary>
		/// Finds the column by table and name, then returns the comparison operations for its
		/// DataTypeID, or null when no column matches.
		/// </summary>
		public DataTable SelectColumnTypes(string columnName, Guid tableID)
		{
			GroupConstraint groupEmpty = new GroupConstraint(ConstraintGroups.And);
			IEntity column = GetEntity("COLUMN");
			IAttribute attribute = column.GetAttribute("TableID");
			AttributeConstraint masterAttributeCompare = new AttributeConstraint(ConstraintOperations.Equal, attribute, tableID);
			var attributeName = column.GetAttribute("Name");
			AttributeConstraint compareByName = new AttributeConstraint(ConstraintOperations.Equal, attributeName, columnName, false); 
			groupEmpty.AddSubConstraint(masterAttributeCompare);
			groupEmpty.AddSubConstraint(compareByName);
			String constraint = groupEmpty.ConstraintSave();
			DataSet set = DataSource.GetObjectsList("COLUMN", -1, -1, GroupAttributes.FieldsOrder, null, constraint);
			if (set.Tables[0].Rows.Count != 0)
			{
				// Only the first matching column is used. "2" keeps every operation; "5" keeps
				// TLDOperationWithoutField plus TLDUnaryOperation; any other value keeps
				// TLDRelativeOperation plus TLDUnaryOperation.
				string type = set.Tables[0].Rows[0]["DataTypeID"].ToString();
				switch (type)
				{
					case "2":
						return CreateTypes(string.Empty);
					case "5":
						return CreateTypes("TLDOperationWithoutField");
					default:
						return CreateTypes("TLDRelativeOperation");
				}
			}
			else
				return null;
		}
		/// <summary>
		/// Runs the same query as SelectColumnTypes, but returns the first column's raw DataTypeID
		/// text, or null when no column matches.
		/// </summary>
		public string SelectColumnType(string columnName, Guid tableID)
		{
			GroupConstraint groupEmpty = new GroupConstraint(ConstraintGroups.And);
			IEntity column = GetEntity("COLUMN");
			IAttribute attribute = column.GetAttribute("TableID");
			AttributeConstraint masterAttributeCompare = new AttributeConstraint(ConstraintOperations.Equal, attribute, tableID);
			var attributeName = column.GetAttribute("Name");
			AttributeConstraint compareByName = new AttributeConstraint(ConstraintOperations.Equal, attributeName, columnName, false);
			groupEmpty.AddSubConstraint(masterAttributeCompare);
			groupEmpty.AddSubConstraint(compareByName);
			String constraint = groupEmpty.ConstraintSave();
			DataSet set = DataSource.GetObjectsList("COLUMN", -1, -1, GroupAttributes.FieldsOrder, null, constraint);
			if (set.Tables[0].Rows.Count != 0)
			{
				return set.Tables[0].Rows[0]["DataTypeID"].ToString();
			}
			else
				return null;
		}

		/// <summary>
		/// Copies rows of the COMPARITIONOPERATIONS vocabulary into a new table with localized
		/// captions. A null or empty className keeps every row; otherwise the rows of that class
		/// and of TLDUnaryOperation are kept.
		/// </summary>
		public DataTable CreateTypes(string className)
		{
			DataTable table = VocabulariesLists.Instance["COMPARITIONOPERATIONS"]._GetContent();
			DataRow[] rows;
			if (!string.IsNullOrEmpty(className))
				rows = table.Select("ClassName = '" + className + "' OR ClassName = 'TLDUnaryOperation'");
			else
				rows = table.Select(); 
			// Captions are rewritten only on the copies in temp, so the vocabulary's own table is
			// left as it was.
			DataTable temp = table.Clone();
			foreach (DataRow tRow in rows)
			{
				DataRow row = temp.NewRow();
				row.ItemArray = tRow.ItemArray;
				// The caption text itself is the resource key looked up in the FormsGroup section.
				row["Caption"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", row["Caption"].ToString(), row["Caption"]);
				temp.Rows.Add(row);
			}
			return temp;
		}
		/// <summary>
		/// Builds an Or group that matches FILTER records owned by the current user or having no
		/// OwnerID. ObjectManager.Instance.CurrentUser must be set before it is called.
		/// </summary>
		public GroupConstraint ListFilterConstraint()
		{
			IEntity filter = GetEntity("FILTER");
			GroupConstraint constraint = new GroupConstraint(ConstraintGroups.Or);
			AttributeConstraint ownerId = new AttributeConstraint(ConstraintOperations.Equal, filter.GetAttribute("OwnerID"), ObjectManager.Instance.CurrentUser.UserID, true);
			AttributeConstraint empty = new AttributeConstraint(ConstraintOperations.IsNull, filter.GetAttribute("OwnerID"), null, true);
			constraint.AddSubConstraint(ownerId);
			constraint.AddSubConstraint(empty);
			return constraint; 
		}

		private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
