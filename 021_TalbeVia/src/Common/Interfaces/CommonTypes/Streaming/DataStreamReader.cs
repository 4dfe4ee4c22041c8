using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using log4net;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming.Reading;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming
{
    /// <summary>
    /// Reads a versioned stream and forwards the parser's events through the accumulator, so
    /// handlers added here or on the accumulator get the same events.
    /// </summary>
    public class DataStreamReader : IDisposable, IDataStreamReader
    {
        private readonly Stream _stream;
        private readonly BinaryReader _reader;
        private readonly DataAccumulator _accumulator;
        private bool disposed;

        public DataStreamReader(Stream inputStream)
            : this(inputStream, new DataAccumulator())
        {
            // Only this constructor makes the reader the event sender. An accumulator passed to
            // the other constructor keeps whatever sender it already had.
            _accumulator.SetEventSender(this);
        }

        public DataStreamReader(Stream inputStream, DataAccumulator accumulator)
        {
            if (inputStream == null) throw new LoggedArgumentNullException("Input stream is required", "inputStream", log);
            _stream = inputStream;
            _accumulator = accumulator ?? new DataAccumulator();
            _reader = new BinaryReader(_stream, Encoding.UTF8);
        }

        public void Read()
        {
            StreamParserBase parser = null;
            try
            {
                parser = DetectStreamFormat();
                parser.Read();
                // The stream is closed only after the parser finishes. If format detection or
                // parsing throws, the stream stays open and the caller's Dispose must close it.
                _stream.Dispose();
                disposed = true;
            }
            finally
            {
                // The parser is still null here when format detection threw, and the cast then
                // yields null.
                var disposable = parser as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        public IList<DataSet> ReadDataSets()
        {
            var dataSets = new List<DataSet>();
            // Completed data sets are collected in arrival order while Read runs. If none
            // completes, the returned list is empty.
            DataSetCompleted += (s, o) => dataSets.Add(o.Data);

            Read();

            return dataSets;
        }

        public event EventHandler<DataSetEventArgs> DataSetStarted
        {
            add { _accumulator.DataSetStarted += value; }
            remove { _accumulator.DataSetStarted -= value; }
        }

        public event EventHandler<DataSetEventArgs> DataSetCompleted
        {
            add { _accumulator.DataSetCompleted += value; }
            remove { _accumulator.DataSetCompleted -= value; }
        }

        public event EventHandler<DataTableEventArgs> DataTableStarted
        {
            add { _accumulator.DataTableStarted += value; }
            remove { _accumulator.DataTableStarted -= value; }
        }

        public event EventHandler<DataTableEventArgs> DataTableCompleted
        {
            add { _accumulator.DataTableCompleted += value; }
            remove { _accumulator.DataTableCompleted -= value; }
        }

        public event EventHandler<DataRowEventArgs> RowsReceived
        {
            add { _accumulator.RowsReceived += value; }
            remove { _accumulator.RowsReceived -= value; }
        }

        private StreamParserBase DetectStreamFormat()
        {
            StreamParserBase result;
            // The first Int16 of the stream selects the format. Values other than 1 and 2 are
            // rejected before any data is parsed.
            var version = _reader.ReadInt16();
            switch (version)
            {
                case StreamParserV1.ACCEPTABLE_FORMAT_VERSION: result = new StreamParserV1(_reader, _accumulator); break;
                case StreamParserV2.ACCEPTABLE_FORMAT_VERSION: result = new StreamParserV2(_reader, _accumulator); break;
                default: throw new OperationDeniedException(log, "Неподдерживаемый формат данных: {0}", version);
            }
            return result;
        }

        public void Dispose()
        {
            try
            {
                // The flag is set before closing. A failure to close is only logged as a warning
                // and never rethrown.
                disposed = true;
                _stream.Dispose();
            }
            catch (Exception ex)
            {
                log.Warn("Dispose", ex);
            }
        }

        private static Stream DumpStream(Stream stream, String fileName)
        {
            using (var fileOut = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                stream.CopyTo(fileOut);
            }
            return new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
