/*
 * Event arguments wrapping one DataTable, exposing its owning DataSet and name, with a
 * BlockReading flag a handler can set.
 */
using System;
using System.Data;

namespace TalbeVia.Server.DataLayer.Interfaces.Data
{
	public class DataSetWriterEventArgs : EventArgs
	{
		public DataSetWriterEventArgs(DataTable data)
		{
			_table = data;
		}

		public bool BlockReading { get; set; }

		public DataSet Data
		{
			// Null when the table belongs to no DataSet.
			get { return _table.DataSet;  }
		}

		public string TableName 
		{ 
			get { return _table.TableName; } 
		}

		public DataTable Table
		{
			get { return _table; }
		}

		private DataTable _table;
	}
}
