/*
 * Manages the column layout of a DataTable for a table writer: columns can be added, removed,
 * marked temporary or made a primary key until CompleteHeader fixes the header. CompleteHeader
 * fires the creating-header callbacks while the header is still open, then sets the fixed flag and
 * fires the completed callbacks. After that point, edits through CheckHeaderOpen throw
 * OperationDeniedException until ReopenHeader is called. When temporary columns exist, a schema
 * clone taken at completion acts as a template, so RemoveTempColumns can drop them and
 * RestoreTempColumns can put them back at their old ordinals. ExportTo copies that temp state to
 * another writer of this kind before the base class copies callbacks.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using log4net;
using TalbeVia.Common.Interfaces.Data;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer.Interfaces.Data;

namespace TalbeVia.Server.DataLayer.Data
{
	using System.Collections;

	public abstract class DataTableHeaderWriter : TableWriterBase
	{
		/// <summary>
		/// Live header: every column query and edit in this class reads or changes this table's
		/// Columns collection.
		/// </summary>
		private DataTable _table;
		/// <summary>
		/// Schema-only clone made at completion, and only when temp columns exist; its ordinals
		/// drive RestoreTempColumns.
		/// </summary>
		private DataTable _tableTemplate;
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		protected DataTableHeaderWriter(DataWriterBase parent, DataTable table)
			: base(parent, table.TableName)
		{
			_table = table;
		}

		public override int ColumnsCount
		{
			get
			{
				return _table.Columns.Count;
			}
		}

		protected DataTable OwnTable
		{
			get
			{
				return _table;
			}
			set
			{
				_table = value;
			}
		}

		/// <summary>
		/// Names marked temporary, in call order; SetTempColumn adds without checking, so a name
		/// can appear twice, and RemoveColumn drops every copy.
		/// </summary>
		private List<string> _tempColumns = new List<string>();

		/// <summary>
		/// Set by CompleteHeader and cleared only by ReopenHeader; while true, every header edit
		/// routed through CheckHeaderOpen throws.
		/// </summary>
		private bool headerFixed;

		protected bool HeaderFixed
		{
			get
			{
				return headerFixed;
			}
		}

		protected void ReopenHeader()
		{
			headerFixed = false;
		}

		/// <summary>
		/// Does nothing while the header is open; once fixed it throws, naming the column when one
		/// is given and otherwise the action text.
		/// </summary>
		protected void CheckHeaderOpen(string name, string action)
		{
			if (headerFixed)
			{
				if (name != null)
				{
					throw new OperationDeniedException(log,"Try to modify column [{0}] of closed header [{1}]", name, DataTableName);
				}
				else
				{
					throw new OperationDeniedException(log, "Try to {0} closed header [{1}]", action, DataTableName);
				}
			}
		}

		public override void AddColumn(string name, Type toType)
		{
			log.DebugFormat("AddColumn. table={0}, name={1}, type={2}", _table.TableName, name, toType);
			CheckHeaderOpen(name, null);
			_table.Columns.Add(name, toType);
		}

		public override void SetTempColumn(string name)
		{
			log.DebugFormat("SetTempColumn. table={0}, name={1}", _table.TableName, name);
			CheckHeaderOpen(name, null);

			// The looked-up type is null when the name is absent (IndexOf gives -1), and the name
			// is recorded either way.
			var type = GetColumnType(_table.Columns.IndexOf(name));
			_tempColumns.Add(name);
		}

		public override void RemoveColumn(string name)
		{
			log.DebugFormat("RemoveColumn. table={0}, name={1}", _table.TableName, name);
			CheckHeaderOpen(name, null);
			// An unknown name is skipped rather than reported, and the name still leaves the temp
			// list.
			if (_table.Columns.Contains(name))
			{
				_table.Columns.Remove(name);
			}

			_tempColumns.RemoveAll(x => x == name);
		}

		public override void CompleteHeader()
		{
			log.DebugFormat("CompleteHeader. table={0}. Completing", _table.TableName);
			CheckHeaderOpen(null, "Complete Header");

			// These callbacks run before the flag is set, so they may still add or remove columns.
			FireOnCreatingHeader(this);

			log.DebugFormat("CompleteHeader. table={0}. Fixed.", _table.TableName);
			headerFixed = true;

			FireOnCompleteHeader(this);

			if (_tempColumns.Any())
			{
				// Cloned after the completed callbacks, so the template holds the final schema,
				// temp columns included, without rows.
				_tableTemplate = _table.Clone();
			}
			log.DebugFormat("CompleteHeader. table={0}. Completed.", _table.TableName);
		}

		/// <summary>
		/// Skips CheckHeaderOpen, so it works on a fixed header; columns already gone are skipped,
		/// making repeated calls harmless.
		/// </summary>
		public void RemoveTempColumns()
		{
			foreach (var column in _tempColumns)
			{
				if (_table.Columns.Contains(column))
				{
					_table.Columns.Remove(column);
				}
			}
		}

		public void RestoreTempColumns()
		{
			if (!_tempColumns.Any())
			{
				// With no temp columns no template was cloned, so there is nothing to restore.
				return;
			}
			// Temp columns are added back to the same table at their template positions.
			foreach (DataColumn column in _tableTemplate.Columns)
			{
				if (!_table.Columns.Contains(column.ColumnName))
				{
					// Example: template A,T,B with T temp at ordinal 1; after removal the table is
					// A,B, Add appends T, and SetOrdinal(1) gives A,T,B again. Only name and type
					// are carried back.
					_table.Columns.Add(column.ColumnName, column.DataType).SetOrdinal(column.Ordinal);
				}
			}
		}

		public override void SetPrimaryKey(IList<string> keyColumns)
		{
			// Every name must exist; the first missing one throws before PrimaryKey is assigned,
			// so the previous key stays in place.
			CheckHeaderOpen(null, "Set Primary Key");
			var nkeyColumns = new List<DataColumn>();
			foreach (var column in keyColumns)
			{
				var dataColumn = _table.Columns[column];
				if (dataColumn != null)
				{
					nkeyColumns.Add(dataColumn);
				}
				else
				{
					throw new InternalServerException(log,"Column for primary key is not found [{0}]", column);
				}
			}
			_table.PrimaryKey = nkeyColumns.ToArray();
		}

		public override bool ContainsColumn(string name)
		{
			return _table.Columns.Contains(name);
		}

		public override Type GetColumnType(int index)
		{
			// An out-of-range index gives null instead of an exception.
			if (index >= _table.Columns.Count || index < 0)
			{
				return null;
			}
			var column = _table.Columns[index];
			return column.DataType;
		}

		public override string GetColumnName(int index)
		{
			if (index >= _table.Columns.Count || index < 0)
			{
				return null;
			}
			var column = _table.Columns[index];
			return column.ColumnName;
		}

		public override int GetColumnIndex(string columnName)
		{
			// The string indexer gives null for an unknown name, which maps to -1.
			var column = _table.Columns[columnName];
			if (column != null)
			{
				return column.Ordinal;
			}
			return -1;
		}

		public override void ExportTo(TableWriterBase writer)
		{
			var headerWriter = writer as DataTableHeaderWriter;
			// The target gets its own list copy and template clone, replacing its temp state,
			// while the base call appends callbacks instead.
			headerWriter._tempColumns = new List<string>(_tempColumns);
			headerWriter._tableTemplate = _tableTemplate != null ? _tableTemplate.Clone() : null;

			base.ExportTo(writer);
		}
	}
}
