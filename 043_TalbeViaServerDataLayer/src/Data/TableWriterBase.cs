/*
 * Base class for table writers that keeps three callback lists and fans header, flush and row
 * events out to them. RegisterCallback puts every sink on the table list, which receives header
 * and flush events. When the sink asks for data, it also goes on the row-writer or the row-reader
 * list, chosen by IsRowWriter. For each row, row writers get the raw array and can veto it;
 * readers then see it only through a read-only IList wrapper. Subclasses supply column, row and
 * flush operations, and ExportTo appends this writer's callbacks to another writer.
 */
using System.Collections;
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.Data;
using TalbeVia.Server.DataLayer.Interfaces.Data;
namespace TalbeVia.Server.DataLayer.Data
{
	using System;
	using log4net;
	using Interfaces.Data;
	using System.Linq;
	public abstract class TableWriterBase : IDataTableWriter
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Read-only IList view over the current row array: reads pass to the array and every
		/// mutator throws NotSupportedException, so reader callbacks cannot change values.
		/// </summary>
		private class ReadonlyList : IList
		{
			public object[] Row
			{
				get;
				set;
			}

			public IEnumerator GetEnumerator()
			{
				return Row.GetEnumerator();
			}

			public void CopyTo(Array array, int index)
			{
				Row.CopyTo(array, index);

			}

			public int Count
			{
				get { return Row.Length;  }
			}

			public object SyncRoot
			{
				get { return Row.SyncRoot; }
			}

			public bool IsSynchronized
			{
				get { return Row.IsSynchronized; }
			}

			public int Add(object value)
			{
				throw new NotSupportedException();
			}

			public bool Contains(object value)
			{
				return Row.Contains(value);
			}

			public void Clear()
			{
				throw new NotSupportedException();
			}

			public int IndexOf(object value)
			{
                return Array.IndexOf(Row, value);
			}

			public void Insert(int index, object value)
			{
				throw new NotSupportedException();
			}

			public void Remove(object value)
			{
				throw new NotSupportedException();
			}

			public void RemoveAt(int index)
			{
				throw new NotSupportedException();
			}

 			public object this[int index]
			{
				get { return Row[index]; }
				set
				{
                    throw new NotSupportedException();
				}
			}

			public bool IsReadOnly
			{
				get { return true; }
			}

			public bool IsFixedSize
			{
				get { return true; }
			}
		}

		/// <summary>
		/// One wrapper reused for every row; Row is set only while reader callbacks run, so a
		/// reader must not keep the list past OnRow.
		/// </summary>
		private readonly ReadonlyList _rowWrapper = new ReadonlyList();

		/// <summary>
		/// Lists are created on first registration; null means no sink of that kind.
		/// </summary>
		private List<IDataWriterCallback> _dataWriterCallback;
		private List<IDataWriterCallback> _dataReaderCallback;

		private List<IDataWriterCallback> _tableCallback;

		private DataWriterBase _owner;
		private string _name;

		protected TableWriterBase(DataWriterBase owner, string name)
		{
			_owner = owner;
			_name = name;
		}

		protected DataWriterBase Parent
		{
			get
			{
				return _owner;
			}
		}

		/// <summary>
		/// Example: a sink with IsRowWriter true and informOnDataLoad true lands in
		/// _dataWriterCallback and _tableCallback; with informOnDataLoad false it lands only in
		/// _tableCallback. Registering the same sink twice adds it twice.
		/// </summary>
		public virtual void RegisterCallback(bool informOnDataLoad, IDataWriterCallback eventSink)
		{
			if (informOnDataLoad)
			{
				if (eventSink.IsRowWriter)
				{
					if (_dataWriterCallback == null)
					{
						_dataWriterCallback = new List<IDataWriterCallback>();
					}
					_dataWriterCallback.Add(eventSink);
				}
				else
				{
					if (_dataReaderCallback == null)
					{
						_dataReaderCallback = new List<IDataWriterCallback>();
					}
					_dataReaderCallback.Add(eventSink);
				}
			}
			if (_tableCallback == null)
			{
				_tableCallback = new List<IDataWriterCallback>();
			}
			_tableCallback.Add(eventSink);
		}

		/// <summary>
		/// Appends rather than replaces, so the target shares these sink objects and calling this
		/// twice duplicates them.
		/// </summary>
		public virtual void ExportTo(TableWriterBase writer)
		{
			if (_dataWriterCallback != null)
			{
				if (writer._dataWriterCallback == null)
				{
					writer._dataWriterCallback = new List<IDataWriterCallback>();
				}
				writer._dataWriterCallback.AddRange(_dataWriterCallback);
			}
			if (_dataReaderCallback != null)
			{
				if (writer._dataReaderCallback == null)
				{
					writer._dataReaderCallback = new List<IDataWriterCallback>();

				}
				writer._dataReaderCallback.AddRange(_dataReaderCallback);
			}
			if (_tableCallback != null)
			{
				if (writer._tableCallback == null)
				{
					writer._tableCallback = new List<IDataWriterCallback>();
				}
				writer._tableCallback.AddRange(_tableCallback);
			}
		}

		/// <summary>
		/// Sinks are called in registration order; a throwing sink stops the loop and propagates.
		/// </summary>
		protected void FireOnCompleteHeader(IDataTableWriter _this)
		{
			if (_tableCallback != null)
			{
				for (int i = 0; i < _tableCallback.Count; i++)
				{
					_tableCallback[i].OnHeaderCompleted(_this);
				}
			}
		}

		protected void FireOnCreatingHeader(IDataTableWriter _this)
		{
			if (_tableCallback != null)
			{
				for (int i = 0; i < _tableCallback.Count; i++)
				{
					_tableCallback[i].OnCreatingHeader(_this);
				}
			}
		}

		/// <summary>
		/// Stops at the first sink that returns anything but OK, logs it and returns that result,
		/// so later sinks are not asked; OK means all agreed or none are registered.
		/// </summary>
		protected FlushResult FireFlush(IDataTableWriter _this)
		{
			if (_tableCallback != null)
			{
				for (int i = 0; i < _tableCallback.Count; i++)
				{
					FlushResult stopReason = _tableCallback[i].OnFlush(_this);
					if (stopReason != FlushResult.OK)
					{
						log.InfoFormat("Flush blocked. table={0}",_name);
						return stopReason;
					}
				}
			}
			return FlushResult.OK;
		}

		/// <summary>
		/// Same stop-at-first-refusal rule as FireFlush, applied to chunk flushes.
		/// </summary>
		protected FlushResult FireChunkFlush(IDataTableWriter _this)
		{
			if (_tableCallback != null)
			{
				for (int i = 0; i < _tableCallback.Count; i++)
				{
					FlushResult stopReason = _tableCallback[i].OnFlushChunk(_this);
					if (stopReason != FlushResult.OK)
					{
						log.InfoFormat("Flush blocked. table={0}", _name);
						return stopReason;
					}
				}
			}
			return FlushResult.OK;
		}

		/// <summary>
		/// Phase one lets row writers veto: the first false returns false before any reader sees
		/// the row. Phase two gives readers the row, and their results are ignored.
		/// </summary>
		protected bool FireOnRow(object[] row, IDataTableWriter _this)
		{
			if (_dataWriterCallback != null)
			{
				for (int i = 0; i < _dataWriterCallback.Count; i++)
				{
					if (!_dataWriterCallback[i].OnRow(_this, row))
					{
						log.InfoFormat("FireOnRow blocked. table={0}", _name);
						return false;
					}
				}
			}
			// Writers run first and share this array, so any change they make is what the readers
			// see.
			_rowWrapper.Row = row;
			if (_dataReaderCallback != null)
			{
				for (int i = 0; i < _dataReaderCallback.Count; i++)
				{
					_dataReaderCallback[i].OnRow(_this, _rowWrapper);
				}
			}
			// Cleared so the shared wrapper holds no row between calls.
			_rowWrapper.Row = null;
			return true;
		}
		public abstract void AddColumn(string name, Type toType);

		public abstract void RemoveColumn(string name);

		public abstract void SetTempColumn(string name);

		public abstract void SetPrimaryKey(IList<string> keyColumns);

		public abstract void CompleteHeader();

		public abstract int ColumnsCount { get; }

		public abstract bool ContainsColumn(string name);

		public abstract int GetColumnIndex(string columnName);

		public abstract Type GetColumnType(int index);

		public abstract string GetColumnName(int index);

		public abstract void LoadDataRow(object[] row);

		public abstract FlushResult FlushChunk();

		public abstract FlushResult FinalFlush();

		#region Implementations of IDataTableWriter

		/// <summary>
		/// Explicit implementation exposing the owning data writer to callers of the interface.
		/// </summary>
		IDataWriter IDataTableWriter.Owner
		{
			get
			{
				return Parent;
			}
		}

		public string DataTableName
		{
			get
			{
				return _name;
			}
		}

		#endregion
	}
}
