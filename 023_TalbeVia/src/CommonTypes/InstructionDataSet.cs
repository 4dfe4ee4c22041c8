/*
 * Holds the data of one instruction chain in five named tables built in code: instructions, files,
 * signatures, operations and marks. A generic base table adds the given columns, reports its row
 * class, and lets each table be indexed and enumerated as that class. Each concrete table
 * overrides NewRowFromBuilder so that NewRow yields its own row type, and each row class wraps the
 * cells in typed properties. The dataset's properties fetch the tables by name and cast them, so
 * they rely on the names the constructor registers. SetOriginalInstructionID writes one id into
 * the parent column of every instruction row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TalbeVia.CommonTypes
{
	/// <summary>
	/// Типизированный набор данных поручения: поручения цепочки, их файлы, подписи, операции и пометки.
	/// Таблицы и строки берутся по имени, поэтому Clone, Copy и Merge сохраняют типизированные таблицы.
	/// </summary>
	public class InstructionDataSet : DataSet
	{
		/// <summary>
		/// The base name becomes the DataSet name. The five tables are created here, so every
		/// instance starts with all of them present and empty. No relations, keys or constraints
		/// are added between the tables, so matching rows across them is left to the values in
		/// their columns.
		/// </summary>
		public InstructionDataSet()
			: base("InstructionDataSet")
		{
			// Each table's constructor passes the name that the properties below look up. A table
			// registered under a different name would make its property return null rather than
			// throw, because casting a null lookup result succeeds.
			Tables.Add(new InstructionsDataTable());
			Tables.Add(new FILESDataTable());
			Tables.Add(new INSTRUCTIONESIGNSDataTable());
			Tables.Add(new OperationsDataTable());
			Tables.Add(new MarkandsDataTable());
		}

		/// <summary> Таблица: поручения </summary>
		public InstructionsDataTable Instructions
		{
			// The lookup by name runs on every call, so the property returns whatever table is
			// registered as "Instructions" at that moment.
			get { return (InstructionsDataTable)Tables["Instructions"]; }
		}

		/// <summary> Таблица: файлы (версии) поручения </summary>
		public FILESDataTable FILES
		{
			get { return (FILESDataTable)Tables["FILES"]; }
		}

		/// <summary> Таблица: подписи поручений, по строке на поручение </summary>
		public INSTRUCTIONESIGNSDataTable INSTRUCTIONESIGNS
		{
			get { return (INSTRUCTIONESIGNSDataTable)Tables["INSTRUCTIONESIGNS"]; }
		}

		/// <summary> Таблица: операции над поручениями, по строке на поручение </summary>
		public OperationsDataTable Operations
		{
			get { return (OperationsDataTable)Tables["Operations"]; }
		}

		/// <summary> Таблица: пометки поручений </summary>
		public MarkandsDataTable Markands
		{
			get { return (MarkandsDataTable)Tables["Markands"]; }
		}

		/// <summary>
		/// Записывает исходное поручение родителем каждой строки поручений (так сервер находит
		/// поручение, к которому относится отчет).
		/// </summary>
		public void SetOriginalInstructionID(long instructionId)
		{
			// Each visited row gets the same value, overwriting any earlier parent. For example,
			// three rows and an id of 42 leave all three with F_ParentID 42, and an empty table is
			// left untouched. Each assignment changes the row's current version, so an unchanged
			// row becomes modified.
			foreach (InstructionsRow row in Instructions)
				row.F_ParentID = instructionId;
		}

		/// <summary> Таблица набора со строками типа TRow </summary>
		public abstract class TypedTable<TRow> : DataTable, IEnumerable<TRow> where TRow : DataRow
		{
			/// <summary>
			/// Columns are added in the order given, which fixes their ordinals. The table name
			/// passed to the base is the key the dataset's properties use.
			/// </summary>
			protected TypedTable(string tableName, params DataColumn[] columns)
				: base(tableName)
			{
				Columns.AddRange(columns);
			}

			/// <summary>
			/// Counts every row in the collection, so rows marked deleted but not yet accepted are
			/// included.
			/// </summary>
			public int Count
			{
				get { return Rows.Count; }
			}

			/// <summary>
			/// Casts the row at a position. A position outside 0 to Count minus 1 makes the row
			/// collection throw.
			/// </summary>
			public TRow this[int index]
			{
				get { return (TRow)Rows[index]; }
			}

			/// <summary>
			/// Must name the same class that the concrete table's NewRowFromBuilder creates, or the
			/// table reports a row type its rows don't have.
			/// </summary>
			protected override Type GetRowType()
			{
				return typeof(TRow);
			}

			public IEnumerator<TRow> GetEnumerator()
			{
				// The cast relies on every row having been built by the table's NewRowFromBuilder
				// override, which creates only TRow.
				return Rows.Cast<TRow>().GetEnumerator();
			}

			/// <summary>
			/// The non-generic path delegates to the generic one, so a plain foreach over the table
			/// as IEnumerable still yields typed rows.
			/// </summary>
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}

		/// <summary>
		/// All thirty-two columns keep the DataColumn defaults: nullable, no default value and not
		/// unique. A fresh row therefore holds DBNull in every cell.
		/// </summary>
		public class InstructionsDataTable : TypedTable<InstructionsRow>
		{
			public InstructionsDataTable()
				: base("Instructions",
					new DataColumn("F_ID", typeof(long)),
					new DataColumn("F_ClientID", typeof(long)),
					new DataColumn("F_ParentID", typeof(long)),
					new DataColumn("F_ObjectID", typeof(long)),
					new DataColumn("F_ATTACHEDDOCUMENT", typeof(long)),
					new DataColumn("F_Order", typeof(int)),
					new DataColumn("F_RECEIVER", typeof(long)),
					new DataColumn("F_Text", typeof(string)),
					new DataColumn("F_INSTRUCTIONSTATE", typeof(long)),
					new DataColumn("F_EXECAUDITOR", typeof(long)),
					new DataColumn("F_SendTypeID", typeof(int)),
					new DataColumn("F_INSTRUCTIONTYPE", typeof(long)),
					new DataColumn("F_ExecutionDate", typeof(DateTime)),
					new DataColumn("F_VersionCount", typeof(int)),
					new DataColumn("F_Subject", typeof(string)),
					new DataColumn("F_INITIATOR", typeof(long)),
					new DataColumn("F_Copies", typeof(string)),
					new DataColumn("F_INSTRUCTIONPRIORITY", typeof(long)),
					new DataColumn("F_ExecInterval", typeof(int)),
					new DataColumn("F_ExecIntervalType", typeof(byte)),
					new DataColumn("F_ConfMessage", typeof(string)),
					new DataColumn("F_TASK", typeof(long)),
					new DataColumn("F_REPORTRECEIVER", typeof(long)),
					new DataColumn("F_WORKER", typeof(long)),
					new DataColumn("F_StartDate", typeof(DateTime)),
					new DataColumn("F_INSTRUCTIONRESULT", typeof(long)),
					new DataColumn("F_ReportID", typeof(long)),
					new DataColumn("F_DeliveryNotice", typeof(string)),
					new DataColumn("F_NextChainID", typeof(long)),
					new DataColumn("F_ChildCount", typeof(int)),
					new DataColumn("F_OperationID", typeof(long)),
					new DataColumn("F_ERCID", typeof(long)))
			{
			}

			/// <summary>
			/// No primary key is set on this table, so duplicate F_ID values are accepted and
			/// lookups through Rows.Find aren't available.
			/// </summary>
			public DataColumn F_IDColumn
			{
				get { return Columns["F_ID"]; }
			}

			/// <summary>
			/// The new row stays detached until AddInstructionsRow is called, and its cells can be
			/// filled before that.
			/// </summary>
			public InstructionsRow NewInstructionsRow()
			{
				return (InstructionsRow)NewRow();
			}

			/// <summary>
			/// Attaches the row. The row collection refuses a row that already belongs to this
			/// table or to another one.
			/// </summary>
			public void AddInstructionsRow(InstructionsRow row)
			{
				Rows.Add(row);
			}

			/// <summary>
			/// NewRow calls this method. The casts in NewInstructionsRow and in the base indexer
			/// work only because it returns InstructionsRow.
			/// </summary>
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new InstructionsRow(builder);
			}
		}

		/// <summary>
		/// Each property reads or writes the cell named after it. The getters unbox straight to the
		/// column's type, so reading a DBNull cell throws InvalidCastException; check the matching
		/// Is...Null method first. Some columns lack an Is...Null or Set...Null helper. For those,
		/// the inherited IsNull(name) and assigning DBNull.Value through the indexer do the same
		/// work.
		/// </summary>
		public class InstructionsRow : DataRow
		{
			/// <summary>
			/// Internal, so code outside this assembly gets rows only through the table's NewRow.
			/// </summary>
			internal InstructionsRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			/// <summary>
			/// For example, on a fresh row F_ID throws and IsF_IDNull returns true. After setting
			/// F_ID to 7, the getter returns 7 and IsF_IDNull returns false.
			/// </summary>
			public long F_ID { get { return (long)this["F_ID"]; } set { this["F_ID"] = value; } }
			public bool IsF_IDNull() { return IsNull("F_ID"); }
			public void SetF_IDNull() { this["F_ID"] = DBNull.Value; }
			public long F_ClientID { get { return (long)this["F_ClientID"]; } set { this["F_ClientID"] = value; } }
			public long F_ParentID { get { return (long)this["F_ParentID"]; } set { this["F_ParentID"] = value; } }
			public bool IsF_ParentIDNull() { return IsNull("F_ParentID"); }
			public void SetF_ParentIDNull() { this["F_ParentID"] = DBNull.Value; }
			public long F_ObjectID { get { return (long)this["F_ObjectID"]; } set { this["F_ObjectID"] = value; } }
			public bool IsF_ObjectIDNull() { return IsNull("F_ObjectID"); }
			public void SetF_ObjectIDNull() { this["F_ObjectID"] = DBNull.Value; }
			public long F_ATTACHEDDOCUMENT { get { return (long)this["F_ATTACHEDDOCUMENT"]; } set { this["F_ATTACHEDDOCUMENT"] = value; } }
			public bool IsF_ATTACHEDDOCUMENTNull() { return IsNull("F_ATTACHEDDOCUMENT"); }
			public void SetF_ATTACHEDDOCUMENTNull() { this["F_ATTACHEDDOCUMENT"] = DBNull.Value; }
			public long F_ERCID { get { return (long)this["F_ERCID"]; } set { this["F_ERCID"] = value; } }
			public bool IsF_ERCIDNull() { return IsNull("F_ERCID"); }
			public void SetF_ERCIDNull() { this["F_ERCID"] = DBNull.Value; }
			public int F_Order { get { return (int)this["F_Order"]; } set { this["F_Order"] = value; } }
			public bool IsF_OrderNull() { return IsNull("F_Order"); }
			public void SetF_OrderNull() { this["F_Order"] = DBNull.Value; }
			public long F_RECEIVER { get { return (long)this["F_RECEIVER"]; } set { this["F_RECEIVER"] = value; } }
			public bool IsF_RECEIVERNull() { return IsNull("F_RECEIVER"); }
			public void SetF_RECEIVERNull() { this["F_RECEIVER"] = DBNull.Value; }
			/// <summary>
			/// String getters cast as well, so a DBNull text cell throws instead of returning null.
			/// An empty string counts as a stored value, not as null.
			/// </summary>
			public string F_Text { get { return (string)this["F_Text"]; } set { this["F_Text"] = value; } }
			public bool IsF_TextNull() { return IsNull("F_Text"); }
			public void SetF_TextNull() { this["F_Text"] = DBNull.Value; }
			public long F_INSTRUCTIONSTATE { get { return (long)this["F_INSTRUCTIONSTATE"]; } set { this["F_INSTRUCTIONSTATE"] = value; } }
			public bool IsF_INSTRUCTIONSTATENull() { return IsNull("F_INSTRUCTIONSTATE"); }
			public long F_EXECAUDITOR { get { return (long)this["F_EXECAUDITOR"]; } set { this["F_EXECAUDITOR"] = value; } }
			public bool IsF_EXECAUDITORNull() { return IsNull("F_EXECAUDITOR"); }
			public void SetF_EXECAUDITORNull() { this["F_EXECAUDITOR"] = DBNull.Value; }
			public int F_SendTypeID { get { return (int)this["F_SendTypeID"]; } set { this["F_SendTypeID"] = value; } }
			public bool IsF_SendTypeIDNull() { return IsNull("F_SendTypeID"); }
			public long F_INSTRUCTIONTYPE { get { return (long)this["F_INSTRUCTIONTYPE"]; } set { this["F_INSTRUCTIONTYPE"] = value; } }
			public bool IsF_INSTRUCTIONTYPENull() { return IsNull("F_INSTRUCTIONTYPE"); }
			public DateTime F_ExecutionDate { get { return (DateTime)this["F_ExecutionDate"]; } set { this["F_ExecutionDate"] = value; } }
			public bool IsF_ExecutionDateNull() { return IsNull("F_ExecutionDate"); }
			public void SetF_ExecutionDateNull() { this["F_ExecutionDate"] = DBNull.Value; }
			public int F_VersionCount { get { return (int)this["F_VersionCount"]; } set { this["F_VersionCount"] = value; } }
			public bool IsF_VersionCountNull() { return IsNull("F_VersionCount"); }
			public void SetF_VersionCountNull() { this["F_VersionCount"] = DBNull.Value; }
			public string F_Subject { get { return (string)this["F_Subject"]; } set { this["F_Subject"] = value; } }
			public bool IsF_SubjectNull() { return IsNull("F_Subject"); }
			public void SetF_SubjectNull() { this["F_Subject"] = DBNull.Value; }
			public long F_INITIATOR { get { return (long)this["F_INITIATOR"]; } set { this["F_INITIATOR"] = value; } }
			public bool IsF_INITIATORNull() { return IsNull("F_INITIATOR"); }
			public void SetF_INITIATORNull() { this["F_INITIATOR"] = DBNull.Value; }
			public string F_Copies { get { return (string)this["F_Copies"]; } set { this["F_Copies"] = value; } }
			public bool IsF_CopiesNull() { return IsNull("F_Copies"); }
			public void SetF_CopiesNull() { this["F_Copies"] = DBNull.Value; }
			public long F_INSTRUCTIONPRIORITY { get { return (long)this["F_INSTRUCTIONPRIORITY"]; } set { this["F_INSTRUCTIONPRIORITY"] = value; } }
			public bool IsF_INSTRUCTIONPRIORITYNull() { return IsNull("F_INSTRUCTIONPRIORITY"); }
			public int F_ExecInterval { get { return (int)this["F_ExecInterval"]; } set { this["F_ExecInterval"] = value; } }
			public bool IsF_ExecIntervalNull() { return IsNull("F_ExecInterval"); }
			public void SetF_ExecIntervalNull() { this["F_ExecInterval"] = DBNull.Value; }
			/// <summary>
			/// Unboxing needs the exact type, so the cell must hold a byte. The setter takes a
			/// byte, which keeps stored values within 0 to 255.
			/// </summary>
			public byte F_ExecIntervalType { get { return (byte)this["F_ExecIntervalType"]; } set { this["F_ExecIntervalType"] = value; } }
			public void SetF_ExecIntervalTypeNull() { this["F_ExecIntervalType"] = DBNull.Value; }
			public string F_ConfMessage { get { return (string)this["F_ConfMessage"]; } set { this["F_ConfMessage"] = value; } }
			public bool IsF_ConfMessageNull() { return IsNull("F_ConfMessage"); }
			public long F_TASK { get { return (long)this["F_TASK"]; } set { this["F_TASK"] = value; } }
			public bool IsF_TASKNull() { return IsNull("F_TASK"); }
			public void SetF_TASKNull() { this["F_TASK"] = DBNull.Value; }
			public long F_REPORTRECEIVER { get { return (long)this["F_REPORTRECEIVER"]; } set { this["F_REPORTRECEIVER"] = value; } }
			public bool IsF_REPORTRECEIVERNull() { return IsNull("F_REPORTRECEIVER"); }
			public void SetF_REPORTRECEIVERNull() { this["F_REPORTRECEIVER"] = DBNull.Value; }
			public long F_WORKER { get { return (long)this["F_WORKER"]; } set { this["F_WORKER"] = value; } }
			public bool IsF_WORKERNull() { return IsNull("F_WORKER"); }
			public void SetF_WORKERNull() { this["F_WORKER"] = DBNull.Value; }
			public DateTime F_StartDate { get { return (DateTime)this["F_StartDate"]; } set { this["F_StartDate"] = value; } }
			public void SetF_StartDateNull() { this["F_StartDate"] = DBNull.Value; }
			public long F_INSTRUCTIONRESULT { get { return (long)this["F_INSTRUCTIONRESULT"]; } set { this["F_INSTRUCTIONRESULT"] = value; } }
			public void SetF_INSTRUCTIONRESULTNull() { this["F_INSTRUCTIONRESULT"] = DBNull.Value; }
			public long F_ReportID { get { return (long)this["F_ReportID"]; } set { this["F_ReportID"] = value; } }
			public bool IsF_ReportIDNull() { return IsNull("F_ReportID"); }
			public void SetF_ReportIDNull() { this["F_ReportID"] = DBNull.Value; }
			public string F_DeliveryNotice { get { return (string)this["F_DeliveryNotice"]; } set { this["F_DeliveryNotice"] = value; } }
			public bool IsF_DeliveryNoticeNull() { return IsNull("F_DeliveryNotice"); }
			public long F_NextChainID { get { return (long)this["F_NextChainID"]; } set { this["F_NextChainID"] = value; } }
			public bool IsF_NextChainIDNull() { return IsNull("F_NextChainID"); }
			public void SetF_NextChainIDNull() { this["F_NextChainID"] = DBNull.Value; }
			public int F_ChildCount { get { return (int)this["F_ChildCount"]; } set { this["F_ChildCount"] = value; } }
			public void SetF_ChildCountNull() { this["F_ChildCount"] = DBNull.Value; }
			public long F_OperationID { get { return (long)this["F_OperationID"]; } set { this["F_OperationID"] = value; } }
		}

		/// <summary>
		/// The files table has a single F_FileID column and nothing that links its rows to a
		/// particular instruction row.
		/// </summary>
		public class FILESDataTable : TypedTable<FILESRow>
		{
			public FILESDataTable()
				: base("FILES",
					new DataColumn("F_FileID", typeof(long)))
			{
			}

			public FILESRow NewFILESRow()
			{
				return (FILESRow)NewRow();
			}

			public void AddFILESRow(FILESRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new FILESRow(builder);
			}
		}

		public class FILESRow : DataRow
		{
			internal FILESRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public long F_FileID { get { return (long)this["F_FileID"]; } set { this["F_FileID"] = value; } }
			public bool IsF_FileIDNull() { return IsNull("F_FileID"); }
		}

		/// <summary>
		/// Signature is stored as a byte array column, and SignatureVersion and SignDate sit in the
		/// same row next to it.
		/// </summary>
		public class INSTRUCTIONESIGNSDataTable : TypedTable<INSTRUCTIONESIGNSRow>
		{
			public INSTRUCTIONESIGNSDataTable()
				: base("INSTRUCTIONESIGNS",
					new DataColumn("Signature", typeof(byte[])),
					new DataColumn("SignatureVersion", typeof(int)),
					new DataColumn("SignDate", typeof(DateTime)))
			{
			}

			public INSTRUCTIONESIGNSRow NewINSTRUCTIONESIGNSRow()
			{
				return (INSTRUCTIONESIGNSRow)NewRow();
			}

			public void AddINSTRUCTIONESIGNSRow(INSTRUCTIONESIGNSRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new INSTRUCTIONESIGNSRow(builder);
			}
		}

		/// <summary>
		/// SignDate has no null helper, so on a row where it was never set it can only be tested
		/// with IsNull("SignDate").
		/// </summary>
		public class INSTRUCTIONESIGNSRow : DataRow
		{
			internal INSTRUCTIONESIGNSRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public byte[] Signature { get { return (byte[])this["Signature"]; } set { this["Signature"] = value; } }
			public bool IsSignatureNull() { return IsNull("Signature"); }
			public int SignatureVersion { get { return (int)this["SignatureVersion"]; } set { this["SignatureVersion"] = value; } }
			public bool IsSignatureVersionNull() { return IsNull("SignatureVersion"); }
			public DateTime SignDate { get { return (DateTime)this["SignDate"]; } set { this["SignDate"] = value; } }
		}

		/// <summary>
		/// InstructionID and TypeID are plain long columns with no relation to the Instructions
		/// table, so rows match by value only.
		/// </summary>
		public class OperationsDataTable : TypedTable<OperationsRow>
		{
			public OperationsDataTable()
				: base("Operations",
					new DataColumn("InstructionID", typeof(long)),
					new DataColumn("TypeID", typeof(long)),
					new DataColumn("Signature", typeof(byte[])),
					new DataColumn("SignatureVersion", typeof(int)))
			{
			}

			public OperationsRow NewOperationsRow()
			{
				return (OperationsRow)NewRow();
			}

			public void AddOperationsRow(OperationsRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new OperationsRow(builder);
			}
		}

		/// <summary>
		/// InstructionID and TypeID have no null helpers, so both getters throw on a row where they
		/// were left unset.
		/// </summary>
		public class OperationsRow : DataRow
		{
			internal OperationsRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public long InstructionID { get { return (long)this["InstructionID"]; } set { this["InstructionID"] = value; } }
			public long TypeID { get { return (long)this["TypeID"]; } set { this["TypeID"] = value; } }
			public byte[] Signature { get { return (byte[])this["Signature"]; } set { this["Signature"] = value; } }
			public bool IsSignatureNull() { return IsNull("Signature"); }
			public int SignatureVersion { get { return (int)this["SignatureVersion"]; } set { this["SignatureVersion"] = value; } }
			public bool IsSignatureVersionNull() { return IsNull("SignatureVersion"); }
		}

		/// <summary>
		/// Rows are tied to instructions only through InstructionIndex, an int column, while the
		/// instruction table's id columns are long.
		/// </summary>
		public class MarkandsDataTable : TypedTable<MarkandsRow>
		{
			public MarkandsDataTable()
				: base("Markands",
					new DataColumn("InstructionIndex", typeof(int)),
					new DataColumn("KeyID", typeof(long)),
					new DataColumn("Markant", typeof(byte[])),
					new DataColumn("UserID", typeof(long)))
			{
			}

			public MarkandsRow NewMarkandsRow()
			{
				return (MarkandsRow)NewRow();
			}

			public void AddMarkandsRow(MarkandsRow row)
			{
				Rows.Add(row);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new MarkandsRow(builder);
			}
		}

		/// <summary>
		/// None of the four properties has a null helper, and each getter throws on an unset cell.
		/// A row should therefore have every column assigned before it is read.
		/// </summary>
		public class MarkandsRow : DataRow
		{
			internal MarkandsRow(DataRowBuilder builder)
				: base(builder)
			{
			}

			public int InstructionIndex { get { return (int)this["InstructionIndex"]; } set { this["InstructionIndex"] = value; } }
			public long KeyID { get { return (long)this["KeyID"]; } set { this["KeyID"] = value; } }
			public byte[] Markant { get { return (byte[])this["Markant"]; } set { this["Markant"] = value; } }
			public long UserID { get { return (long)this["UserID"]; } set { this["UserID"] = value; } }
		}
	}
}
