/*
 * Decodes a binary stream, optionally GZip or Deflate compressed, into DataSet and DataTable
 * objects and reports them to a host. The constructor reads an Int32 word of option flags. If a
 * compression flag is set, it replaces Reader with one that reads through a decompressor, so
 * everything after that word is decompressed. Read then runs the token loop: each 16-bit tag
 * becomes a state machine action, and the resulting state decides which method reads the payload.
 * Fields hold the current name, data set, table and column types between tokens. The OnEnterState
 * handler closes out tables and data sets and clears that context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using log4net;
using TalbeVia.CommonTypes.Streaming.Reading;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Reading
{
	internal class StreamParserV2 : StreamParserBase, IDisposable
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public const short ACCEPTABLE_FORMAT_VERSION = 2;

		private readonly ParserStateMachineV1 stateMachine = new ParserStateMachineV1();

		private string currentName;
		private DataSet currentDataSet;
		private DataTable currentTable;
		private List<Int16> columnTypes = new List<Int16>(128);

		public StreamParserV2(BinaryReader reader, IDataReadingHost host) : base(reader, host)
		{
			// This word is read with the reader passed in, before any decompression is set up, so
			// it is never compressed.
			var formatOptions = (StreamFormatOptions)Reader.ReadInt32();

			Stream genericStream = null;

			// GZip is tested first, so a stream with both flags set is treated as GZip.
			if((formatOptions & StreamFormatOptions.GZip) != 0)
			{
				// With leaveOpen set to false, disposing the decompressor also closes the
				// underlying stream.
				genericStream = new GZipStream(reader.BaseStream, CompressionMode.Decompress, false);
			}
			else if((formatOptions & StreamFormatOptions.Deflate) != 0)
			{
				genericStream = new DeflateStream(reader.BaseStream, CompressionMode.Decompress, false);
			}

			if(genericStream != null)
			{
				// From here on, Reader decodes strings as UTF-8 from the decompressed bytes.
				// Without a compression flag the reader passed in stays in use.
				Reader = new BinaryReader(genericStream, Encoding.UTF8);
			}

			stateMachine.OnEnterState += new EventHandler<ParserStateMachineV1.StateEventArgs>(stateMachine_OnEnterState);
		}

		public override void Read()
		{
			// Runs until the machine is final. An unknown tag throws out of the loop, so
			// Host.OnCompleted is not called.
			while(!stateMachine.IsFinal)
			{
				var cs = stateMachine.CurrentState;
				var action = GetAction();
				stateMachine.Shift(action);
				log.DebugFormat("Shift: OldState={0}, action={1}, NewState={2}", cs, action, stateMachine.CurrentState);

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
			// Each tag is an Int16. ColumnHeader and any unlisted value throw instead of returning
			// an action.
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
			// Interned so that a name repeated across data sets shares one string instance.
			currentName = string.Intern(Reader.ReadString());
		}

		private void ReadDataSet()
		{
			var name = string.Intern(Reader.ReadString());
			var ns = string.Intern(Reader.ReadString());
			currentDataSet = new DataSet(name) { Namespace = ns };

			// The host receives the new, still empty data set together with the name from the last
			// Name token, which may be null.
			Host.OnDataSetStarted(currentName, currentDataSet);
		}

		private void ReadTable()
		{
			var name = string.Intern(Reader.ReadString());
			currentTable = new DataTable(name);
			// The table is added to currentDataSet, which only ReadDataSet sets. A DataSet token
			// must therefore be processed before any DataTable token.
			currentDataSet.Tables.Add(currentTable);
		}

		private void ReadTableHeader()
		{
			columnTypes.Clear();

			for(int i = Reader.ReadInt32(), k = 0; k < i; k++)
			{
				var columnName = string.Intern(Reader.ReadString());
				var typeCode = Reader.ReadInt16();
				var allowDbNull = Reader.ReadBoolean();

				var column = currentTable.Columns.Add(columnName, DataTypes.GetType(typeCode));
				column.AllowDBNull = allowDbNull;
				columnTypes.Add(typeCode);
			}

			// After the columns come an Int32 key count and that many column names. The count is
			// checked against the columns just added.
			int pkCount = Reader.ReadInt32();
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
				// When the key count is zero, the table is left without a primary key.
				currentTable.PrimaryKey = list.ToArray();
			}

			Host.OnTableStarted(currentTable);
		}

		private void ReadRow()
		{
			// Both arrays get one slot per header column, so each row has exactly as many items as
			// the last header declared.
			var items = new Object[columnTypes.Count];
			var row_nullValues = new bool[columnTypes.Count];

			ReadNullValues(row_nullValues, items);
			ReadNotNullValues(row_nullValues, items);

			var row = currentTable.Rows.Add(items);
			Host.OnDataRowAdded(currentTable, row);
		}

		/// <summary>
		/// Walks the columns in order and reads a value only for columns not marked null, choosing
		/// the format from the column's type code. An unknown code throws.
		/// </summary>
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
						int bytesCount = Reader.ReadInt32();
						if(bytesCount != 16)
						{
							throw new InvalidOperationException("Invalid Guid length: " + bytesCount);
						}
						// The 16 bytes become the Guid through its byte-array constructor.
						items[i] = new Guid(Reader.ReadBytes(bytesCount));
						break;
					case DataTypes.DecimalType:
						items[i] = Reader.ReadDecimal();
						break;
					case DataTypes.DoubleType:
						items[i] = Reader.ReadDouble();
						break;
					case DataTypes.DateTimeType:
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

		private void ReadNullValues(bool[] nullValues, Object[] items)
		{
			// A count of 0 means the row has no nulls, and every column is then read as a value.
			Int16 length = Reader.ReadInt16();

			for(int i = 0; i < length; i++)
			{
				Int16 nullIndex = Reader.ReadInt16();
				// Indexes are checked against the row width. With 4 columns, only 0 to 3 are
				// accepted.
				if(nullIndex < 0 || nullIndex >= nullValues.Length)
				{
					throw new InvalidOperationException("Invalid null column index: " + nullIndex);
				}
				nullValues[nullIndex] = true;
				items[nullIndex] = DBNull.Value;
			}
		}

		/// <summary>
		/// Rejects negative lengths. Otherwise it returns up to length bytes, buffering in
		/// 81920-byte chunks when the data is longer than one chunk.
		/// </summary>
		private byte[] ReadByteArray(int length)
		{
			if(length < 0)
			{
				throw new InvalidOperationException("Invalid data length: " + length);
			}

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
					// A short chunk means the stream has ended. The loop stops and returns only
					// the bytes that were available.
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
				// AcceptChanges sets every loaded row to Unchanged before the table is handed to
				// the host.
				currentTable.AcceptChanges();
				Host.OnTableCompleted(currentTable);
				currentTable = null;
				break;
			case ParserStateMachineV1.States.DataSetCompleted:
				// The host receives the same name and data set that were passed to
				// OnDataSetStarted. After that, all context is cleared for the next data set.
				Host.OnDataSetCompleted(currentName, currentDataSet);
				currentTable = null;
				currentDataSet = null;
				currentName = null;
				break;
			}
		}
		
		#region Implementation of IDisposable

		/// <summary>
		/// If a decompressor was set up, disposing Reader disposes it too. Because it was created
		/// with leaveOpen false, that also closes the base stream.
		/// </summary>
		public void Dispose()
		{
			Reader.Dispose();
		}

		#endregion
	}
}
