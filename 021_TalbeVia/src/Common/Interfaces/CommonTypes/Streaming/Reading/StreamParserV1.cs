/*
 * Turns a binary stream into DataSet and DataTable objects and reports each step to a host as it
 * goes. Read loops over tokens: it reads a 16-bit tag, GetAction maps the tag to a state machine
 * action, and Shift moves the machine. The new state then picks which Read method takes that
 * token's payload from Reader. The fields currentName, currentDataSet, currentTable and
 * columnTypes carry context from one token to the next, so a data set and a table header must be
 * read before the tables and rows that rely on them. When the machine raises OnEnterState for a
 * completed state, the handler finishes the table or data set and clears that context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using log4net;
using System.Reflection;
using TalbeVia.CommonTypes.Streaming.Reading;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Reading
{
	internal class StreamParserV1 : StreamParserBase
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public const short ACCEPTABLE_FORMAT_VERSION = 1;

		/// <summary>
		/// Holds the parsing state. The constructor subscribes to its OnEnterState event so that
		/// completion callbacks run as the machine moves.
		/// </summary>
		private readonly ParserStateMachineV1 stateMachine = new ParserStateMachineV1();

		private string currentName;
		private DataSet currentDataSet;
		private DataTable currentTable;
		/// <summary>
		/// Type codes of the current table's columns, in column order. ReadRow sizes each row from
		/// its count, and ReadNotNullValues picks a decoder for each column from it.
		/// </summary>
		private List<Int16> columnTypes = new List<Int16>(128);

		public StreamParserV1(BinaryReader reader, IDataReadingHost host) : base(reader, host)
		{
			stateMachine.OnEnterState += new EventHandler<ParserStateMachineV1.StateEventArgs>(stateMachine_OnEnterState);
		}

		public override void Read()
		{
			// The loop ends only when the state machine reports a final state. A tag that maps to
			// no action throws, which leaves the loop without calling Host.OnCompleted.
			while(!stateMachine.IsFinal)
			{
				var cs = stateMachine.CurrentState;
				var action = GetAction();
				stateMachine.Shift(action);
				log.DebugFormat("Shift: OldState={0}, action={1}, NewState={2}", cs, action, stateMachine.CurrentState);

				// Dispatch uses the state after the shift, so the payload that is read belongs to
				// the token just consumed. Any other state reads nothing more.
				switch(stateMachine.CurrentState)
				{
				case ParserStateMachineV1.States.DataSetReading:
					ReadDataSet();
					break;
				case ParserStateMachineV1.States.NameReading:
					ReadName();
					break;
				case ParserStateMachineV1.States.DataTableReading:
					ReadTable();
					break;
				case ParserStateMachineV1.States.HeaderReading:
					ReadTableHeader();
					break;
				case ParserStateMachineV1.States.RowsReading:
					ReadRow();
					break;
				default:
					log.DebugFormat("Состояние бездействия: {0}", stateMachine.CurrentState);
					break;
				}
			}

			Host.OnCompleted();
		}

		private ParserStateMachineV1.Actions GetAction()
		{
			var tag = ReadTag();
			switch(tag)
			{
			case TokenNames.Name:
				return ParserStateMachineV1.Actions.Name;
			case TokenNames.DataSet:
				return ParserStateMachineV1.Actions.DataSet;
			case TokenNames.DataTable:
				return ParserStateMachineV1.Actions.DataTable;
			case TokenNames.ColumnHeader:
				// Column entries are read only inside a table header payload, so a ColumnHeader
				// tag on its own is rejected.
				throw new InvalidOperationException("Unexpected token ColumnHeader");
			case TokenNames.DataRow:
				return ParserStateMachineV1.Actions.DataRow;
			case TokenNames.TableHeader:
				return ParserStateMachineV1.Actions.TableHeader;
			case TokenNames.ENDTAG:
				return ParserStateMachineV1.Actions.EndTag;
			default:
				throw new InvalidOperationException("Unexpected token: " + tag);
			}
		}

		private Int16 ReadTag()
		{
			return Reader.ReadInt16();
		}

		private void ReadName()
		{
			currentName = Reader.ReadString();
		}

		private void ReadDataSet()
		{
			var name = string.Intern(Reader.ReadString());
			var ns = string.Intern(Reader.ReadString());
			currentDataSet = new DataSet(name) { Namespace = ns };

			// currentName is whatever the last Name token set. It is null if no Name token has
			// arrived since the previous data set completed.
			Host.OnDataSetStarted(currentName, currentDataSet);
		}

		private void ReadTable()
		{
			var name = string.Intern(Reader.ReadString());
			currentTable = new DataTable(name);
			currentDataSet.Tables.Add(currentTable);
		}

		private void ReadTableHeader()
		{
			// Clearing the list here means later rows decode with this table's types only.
			columnTypes.Clear();

			// An Int32 column count comes first. Each column then has a name string, an Int16 type
			// code and a Boolean AllowDBNull flag.
			for(int i = Reader.ReadInt32(), k = 0; k < i; k++)
			{
				var columnName = string.Intern(Reader.ReadString());
				var typeCode = Reader.ReadInt16();
				var allowDbNull = Reader.ReadBoolean();

				var column = currentTable.Columns.Add(columnName, DataTypes.GetType(typeCode));
				column.AllowDBNull = allowDbNull;
				columnTypes.Add(typeCode);
			}

			int pkCount = Reader.ReadInt32();
			// A key cannot have more columns than the table. For example, a table with 3 columns
			// allows 0 to 3 key names.
			if(pkCount < 0 || pkCount > currentTable.Columns.Count)
			{
				throw new InvalidOperationException("Invalid primary key column count: " + pkCount);
			}
			var list = new List<DataColumn>(pkCount);
			for(int i = 0; i < pkCount; i++)
			{
				string colName = string.Intern(Reader.ReadString());
				list.Add(currentTable.Columns[colName]);
			}

			if(list.Count > 0)
			{
				currentTable.PrimaryKey = list.ToArray();
			}

			Host.OnTableStarted(currentTable);
		}

		private void ReadRow()
		{
			var items = new Object[columnTypes.Count];
			var row_nullValues = new bool[columnTypes.Count];

			// Null markers must be read before the values, because the values section has entries
			// only for columns not marked null.
			ReadNullValues(row_nullValues, items);
			ReadNotNullValues(row_nullValues, items);

			var row = currentTable.Rows.Add(items);
			Host.OnDataRowAdded(currentTable, row);
		}

		private void ReadNotNullValues(bool[] nullValues, Object[] items)
		{
			for(int i = 0; i < items.Length; i++)
			{
				if(!nullValues[i])
				{
					switch(columnTypes[i])
					{
					case DataTypes.StringType:
						items[i] = string.Intern(Reader.ReadString());
						break;
					case DataTypes.Int32Type:
						items[i] = Reader.ReadInt32();
						break;
					case DataTypes.Int16Type:
						items[i] = Reader.ReadInt16();
						break;
					case DataTypes.Int64Type:
						items[i] = Reader.ReadInt64();
						break;
					case DataTypes.ByteType:
						items[i] = Reader.ReadByte();
						break;
					case DataTypes.GuidType:
						// A Guid is preceded by an Int32 length, which must be 16, the byte size
						// of a Guid.
						int bytesCount = Reader.ReadInt32();
						if(bytesCount != 16)
						{
							throw new InvalidOperationException("Invalid Guid length: " + bytesCount);
						}
						items[i] = new Guid(Reader.ReadBytes(bytesCount));
						break;
					case DataTypes.DecimalType:
						items[i] = Reader.ReadDecimal();
						break;
					case DataTypes.DoubleType:
						items[i] = Reader.ReadDouble();
						break;
					case DataTypes.DateTimeType:
						// Dates are stored as OLE Automation date doubles.
						items[i] = DateTime.FromOADate(Reader.ReadDouble());
						break;
					case DataTypes.BinaryArrayType:
						// null не может нажодиться здесь. null находится в строковом представлении.
						int datalength = Reader.ReadInt32();
						items[i] = ReadByteArray(datalength);
						break;
					default:
						throw new InvalidOperationException("Неподдерживаемый тип столбца " + columnTypes[i]);
					}
				}
			}
		}

		/// <summary>
		/// Reads an Int16 count followed by that many Int16 column indexes. For example, count 1
		/// with index 1 in a 3-column row sets items[1] to DBNull and leaves columns 0 and 2 to be
		/// read as values.
		/// </summary>
		private void ReadNullValues(bool[] nullValues, Object[] items)
		{
			Int16 length = Reader.ReadInt16();

			for(int i = 0; i < length; i++)
			{
				Int16 nullIndex = Reader.ReadInt16();
				if(nullIndex < 0 || nullIndex >= nullValues.Length)
				{
					throw new InvalidOperationException("Invalid null column index: " + nullIndex);
				}
				nullValues[nullIndex] = true;
				items[nullIndex] = DBNull.Value;
			}
		}

		private byte[] ReadByteArray(int length)
		{
			if(length < 0)
			{
				throw new InvalidOperationException("Invalid data length: " + length);
			}

			// A length of up to 81920 bytes is read in one call. Longer data is read in chunks:
			// 200000 bytes come as 81920, 81920 and 36160.
			const int chunkSize = 81920;
			if(length <= chunkSize)
			{
				return Reader.ReadBytes(length);
			}

			using(var buffer = new MemoryStream())
			{
				int remaining = length;
				while(remaining > 0)
				{
					int requested = Math.Min(remaining, chunkSize);
					var chunk = Reader.ReadBytes(requested);
					buffer.Write(chunk, 0, chunk.Length);
					remaining -= chunk.Length;
					// A short chunk means the stream has ended, so the bytes read so far are
					// returned, which is fewer than length.
					if(chunk.Length < requested)
					{
						break;
					}
				}
				return buffer.ToArray();
			}
		}

		private void stateMachine_OnEnterState(Object sender, ParserStateMachineV1.StateEventArgs e)
		{
			switch(e.State)
			{
			case ParserStateMachineV1.States.DataTableCompleted:
				// AcceptChanges marks the loaded rows Unchanged before the host receives the
				// finished table.
				currentTable.AcceptChanges();
				Host.OnTableCompleted(currentTable);
				currentTable = null;
				break;
			case ParserStateMachineV1.States.DataSetCompleted:
				Host.OnDataSetCompleted(currentName, currentDataSet);
				// Resets all context so that the next data set starts without a leftover name or
				// table.
				currentTable = null;
				currentDataSet = null;
				currentName = null;
				break;
			}
		}
	}
}
