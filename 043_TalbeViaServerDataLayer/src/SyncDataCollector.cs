/*
 * Receives the callbacks of one request and holds what arrives, so callers can read it after
 * ProcessRequest returns. Row data goes to the default DataSetWriter, whose Flushed event imports
 * each flush into Data. Counts arrive through TakeCount and keyed light data through
 * TakeDataLight. Completed or Canceled set a LazyEvent, and WaitForCompletion blocks on that
 * event.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

using log4net;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.Data;

namespace TalbeVia.Server.DataLayer
{
	/// <summary>
	/// Реализует механизм синхронной загрузки данных
	/// </summary>
	public class SyncDataCollector : IServerDataReceiver
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region Fields

	    private IDataWriter _parentWriter;

		private DataSet _data;
		/// <summary>
		/// Both Completed and Canceled set this, so IsCompleted does not tell a finished request
		/// from a refused one.
		/// </summary>
		private readonly LazyEvent _isCompleted = new LazyEvent();

		#endregion Fields

        #region Constructors

	    public SyncDataCollector()
	    {
			var datawriter = new DataSetWriter();
			datawriter.Flushed += writer_AfterFlush;
			_parentWriter = datawriter;
	    }

	    public SyncDataCollector(IDataWriter parentWriter)
	    {
		    // No Flushed handler is attached here, so Data stays null, because only
		    // writer_AfterFlush assigns _data.
		    _parentWriter = parentWriter;
	    }

	    #endregion Constructors

		#region Properties

		public int DataCount { get; private set; }

		public DataSet Data
		{
			get
			{
				return _data;
			}
			private set
			{
				_data = value;
			}
		}

		public IDictionary<CompoundKey, ILightData> DataLight { get; private set;}

		public bool IsCompleted
		{
			get
			{
				return _isCompleted.IsCompleted;
			}
		}

		#endregion Properties

	    public DataTable DataTable
		{
			get
			{
				// Throws unless Data holds exactly one table, whereas Item below logs and returns
				// null in the same case.
				if ((Data == null) || (Data.Tables.Count != 1))
				{
					throw new LoggedException("DataSet пустой или не содержит ровно одну таблицу", log);
				}

				return Data.Tables[0];
			}
		}

		/// <summary>
		/// Reads a single cell. Returns null, with an error logged, unless the request has
		/// completed and Data holds exactly one table with exactly one row.
		/// </summary>
		public object Item(string name)
		{
			if (!IsCompleted)
			{
				log.Error("Выполнение запроса не завершено!");
				return null;
			}

			if (Data == null)
			{
				log.Error("Нет данных!");
				return null;
			}

			if (Data.Tables.Count != 1)
			{
				log.Error("Ожидалась одна таблица в DataSet, имеется " + Data.Tables.Count);
				return null;
			}

			DataTable dt = Data.Tables[0];
			if (dt.Rows.Count != 1)
			{
				log.Error("Ожидалась одна запись в таблице, имеется " + dt.Rows.Count);
				return null;
			}

			return CommonUtils.GetCell(dt.Rows[0], name);
		}

		public int TakeCount(long requestID, string dataSetName, string tableName, int count)
		{
			DataCount = count;
			return DataCount;
		}

		public IDataWriter GetDataWriter(long requestID)
		{
			return _parentWriter;
		}

		public void TakeDataLight(long requestID, IDictionary<CompoundKey, ILightData> data)
		{
			DataLight = data;
		}

		public void Canceled(long requestID)
		{
			_isCompleted.Complete();
		}

		public void Completed(long requestID)
		{
			_isCompleted.Complete();
		}

		/// <summary>
		/// Nothing happens on acceptance; completion is signalled only through Completed or
		/// Canceled.
		/// </summary>
		public void RequestAccepted(Guid requestGuid, long requestID)
		{
			
		}

		private void writer_AfterFlush(object sender, DataSetWriterEventArgs e)
		{
			// _data is passed by ref so Import can assign it on each flush.
			DataSetWriter.Import(e, ref _data);
		}

		internal void WaitForCompletion()
		{
			_isCompleted.WaitForComplete();
		}
	}
}
