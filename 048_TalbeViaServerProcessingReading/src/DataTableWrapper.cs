/*
 * Forwards every table-writer operation to a wrapped TableWriterBase while presenting its own
 * owner and name through the base constructor. Column setup, row loading, flushing and callback
 * registration all go straight to the wrapped writer, so the wrapper keeps no table state of its
 * own. The IDataSetTableWriter members are implemented explicitly and reach the wrapped writer
 * only when it also implements that interface.
 */
using System;

using System.Collections.Generic;




using TalbeVia.Server.DataLayer.Data;

using TalbeVia.Server.DataLayer.Interfaces.Data;

using System.Data;



namespace TalbeVia.Server.Processing.Reading

{
    public sealed class DataTableWrapper : TableWriterBase, IDataSetTableWriter

    {

        /// <summary>
        /// Target of all forwarding; assigned only in the constructor and not checked, so a null
        /// value fails at the first forwarded call.
        /// </summary>
        private TableWriterBase _actual;



        /// <summary>
        /// Owner and name go to the base class, while actual receives all column, row and flush
        /// calls.
        /// </summary>
        public DataTableWrapper(DataWriterBase owner, string name, TableWriterBase actual)

            : base(owner, name)

        {

            _actual = actual;

        }



        public override void AddColumn(string name, Type toType)

        {

            _actual.AddColumn(name, toType);

        }



        public override void RemoveColumn(string name)

        {

            _actual.RemoveColumn(name);

        }



        public override void SetTempColumn(string name)

        {

            _actual.SetTempColumn(name);

        }



        public override void SetPrimaryKey(IList<string> keyColumns)

        {

            _actual.SetPrimaryKey(keyColumns);

        }



        public override void CompleteHeader()

        {

            _actual.CompleteHeader();

        }



        public override int ColumnsCount

        {

            get { return _actual.ColumnsCount; }

        }



        public override bool ContainsColumn(string name)

        {

            return _actual.ContainsColumn(name);

        }



        public override int GetColumnIndex(string columnName)

        {

            return _actual.GetColumnIndex(columnName);

        }



        public override Type GetColumnType(int index)

        {

            return _actual.GetColumnType(index);

        }



        public override string GetColumnName(int index)

        {

            return _actual.GetColumnName(index);

        }



        public override void LoadDataRow(object[] row)

        {

            _actual.LoadDataRow(row);

        }



        /// <summary>
        /// Flush results come back from the wrapped writer unchanged, so callers see its chunking
        /// behaviour directly.
        /// </summary>
        public override FlushResult FlushChunk()

        {

            return _actual.FlushChunk();

        }



        public override FlushResult FinalFlush()

        {

            return _actual.FinalFlush();

        }



        public override void RegisterCallback(bool informOnDataLoad, IDataWriterCallback eventSink)

        {

            _actual.RegisterCallback(informOnDataLoad, eventSink);

        }



        DataTable IDataSetTableWriter.Table

        {

            get 

            {

                // The soft cast means a wrapped writer without IDataSetTableWriter yields null
                // here instead of throwing.
                var actual = _actual as IDataSetTableWriter;

                return actual != null ? actual.Table : null;

            }

        }



        void IDataSetTableWriter.Attach(DataTable table)

        {

            var actual = _actual as IDataSetTableWriter;

            // Without the interface on the wrapped writer, Attach silently does nothing and the
            // table stays unattached.
            if (actual != null)

            {

                actual.Attach(table);

            }

        }

    }



}
