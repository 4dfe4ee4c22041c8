using System;
using System.Data;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming.Reading
{
	/// <summary>
	/// Turns host callbacks into public events. An event with no subscribers is skipped.
	/// </summary>
	public sealed class DataAccumulator : IDataReadingHost, IDataStreamReader
	{
		/// <summary>
		/// <para>Вызывается при обнаружении ошибки в структуре данных</para>
		/// </summary>
		public event EventHandler<FailureEventArgs> Failed;
		/// <summary>
		/// Вызывается в момент получения заголовка <see cref="DataSet"/>.<br/>
		/// Строки загружены не будут!
		/// </summary>
		public event EventHandler<DataSetEventArgs> DataSetStarted; 
		/// <summary>
		/// Вызывается после получения последней строки во всех вложенных таблицах
		/// </summary>
		public event EventHandler<DataSetEventArgs> DataSetCompleted;
		/// <summary>
		/// Вызывается в момент получения заголовка <see cref="DataTable"/>.<br/>
		/// Строки в <see cref="DataTable.Rows"/> не загружены! 
		/// </summary>
		public event EventHandler<DataTableEventArgs> DataTableStarted;
		/// <summary>
		/// Вызывается после получения последней строки таблицы.
		/// Все строки есть в <see cref="DataTable.Rows"/>
		/// </summary>
		public event EventHandler<DataTableEventArgs> DataTableCompleted;
		/// <summary>
		/// Вызывается одновременно с добавлением строки в таблицу <see cref="DataRow.Table"/>
		/// </summary>
		public event EventHandler<DataRowEventArgs> RowsReceived;
		/// <summary>
		/// Вызывается когда окончательно целиком массив данных или запрос
		/// </summary>
		public event EventHandler Completed;

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Stays null until SetEventSender is called. While it is null, every event except Failed
		/// reports this accumulator as its sender.
		/// </summary>
		private object sender;

		internal void SetEventSender(object reader)
		{
			sender = reader;
		}
		/// <summary>
		/// Failed always reports this accumulator as sender, never the reader. A null error is
		/// replaced with a LoggedArgumentNullException, so handlers never receive a null exception.
		/// </summary>
		internal void SetFailure(Exception error)
		{
			if (Failed != null)
				Failed(this, new FailureEventArgs(error ?? new LoggedArgumentNullException(log, "Исключение должно быть передано, но не передалось")));
		}

		void IDataReadingHost.OnDataSetStarted(string name, DataSet ds)
		{
			if (DataSetStarted != null)
				DataSetStarted(sender ?? this, new DataSetEventArgs { Data = ds, Name = name });
		}
		void IDataReadingHost.OnTableStarted(DataTable table)
		{
			if (DataTableStarted != null)
				DataTableStarted(sender ?? this, new DataTableEventArgs { Table = table });
		}
		/// <summary>
		/// Each row is raised on its own, so Rows always holds a one-element array.
		/// </summary>
		void IDataReadingHost.OnDataRowAdded(DataTable table, DataRow row)
		{
			if (RowsReceived != null)
				RowsReceived(sender ?? this, new DataRowEventArgs { Rows = new[] { row } });
		}
		void IDataReadingHost.OnTableCompleted(DataTable table)
		{
			if (DataTableCompleted != null)
				DataTableCompleted(sender ?? this, new DataTableEventArgs { Table = table });
		}
		void IDataReadingHost.OnDataSetCompleted(string name, DataSet ds)
		{
			if (DataSetCompleted != null)
				DataSetCompleted(sender ?? this, new DataSetEventArgs { Data = ds, Name = name });
		}
		void IDataReadingHost.OnCompleted()
		{
			if (Completed != null)
				Completed(sender ?? this, EventArgs.Empty);
		}
	}
}
