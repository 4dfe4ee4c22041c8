using System;
using System.IO;
using System.Reflection;
using System.Threading;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;
using TalbeVia.CommonTypes.Streaming;

namespace TalbeVia.Common.Interfaces.CommonTypes.Streaming
{
    //Реализация потока данных
    //Дает возможность писать данные в неограниченный объем для последующего чтения
    //Говоря попросту - временный файл

    public abstract class DoubleStream : IDisposable
    {
        private TalbeVia.CommonTypes.Streaming.IStreamingMonitor _monitor;
        /// <summary>
        /// Monitor is never null, because a missing monitor is replaced by FakeMonitor.NoMonitor.
        /// </summary>
        protected DoubleStream(TalbeVia.CommonTypes.Streaming.IStreamingMonitor monitor) { _monitor = monitor ?? FakeMonitor.NoMonitor; }

        protected virtual Boolean MultipleReadAllowed { get { return false; } } //Обычная модель - последовательная запись затем последовательное чтение

        public Int64 Length { get; private set; }

        public Stream GetWriteStream()
        {
            if (_writeCompleted) throw new InternalServerException("Writing has been competed", log);
            CheckDisposed();
            var stream = CreateWriteStream();
            // Bytes held by the BufferedStream reach Write and Length only when it flushes. At the
            // latest that happens when it is disposed, which also completes writing.
            return stream.IsBuffered ? (Stream)stream : new BufferedStream(stream);
        }

        public Stream GetReadStream()
        {
            if (!_writeCompleted) throw new InternalServerException("Writing is not competed", log);
            if (!MultipleReadAllowed && _readStarted) throw new InternalServerException("Reading is started", log);
            CheckDisposed();
            var stream = CreateReadStream();
            _readStarted = true;
            return stream;
        }

        //Работает только для последовательного чтения. Считывает целиком все, что ему записано
        //Попросту считывает массив байтов
        public byte[] ToArray()
        {
            var buffer = new Byte[Length];

            // This counts as the read, so unless MultipleReadAllowed is true no further read
            // stream can be taken.
            using (var stream = GetReadStream())
            {
                // Length is cast to Int32, so this works only up to Int32.MaxValue bytes. Example
                // for 10 bytes read as 6 then 4: ptr goes 0, 6, 10 and remainingLen goes 10, 4, 0.
                var remainingLen = (Int32)Length;
                var ptr = 0;
                while (ptr < Length)
                {
                    var read = stream.Read(buffer, ptr, remainingLen);
                    // A zero read before Length is reached means the data is shorter than the
                    // counted length.
                    if (read <= 0) throw new InternalServerException("Unexpected end of stream", log);
                    ptr += read;
                    remainingLen -= read;
                }
            }

            return buffer;
        }

        public void Dispose()
        {
            // A second Dispose throws. Close waits until every write or read stream taken so far
            // has been disposed.
            CheckDisposed();
            _isDisposed = true;
            InternalDispose();
        }

        #region Закрытые и окультуренные сущности

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private volatile Boolean _writeCompleted;
        private volatile Boolean _readStarted;
        /// <summary>
        /// Starts at 1 for the owner. Each write or read stream adds one, and the owner's Dispose,
        /// the end of writing and the end of reading each take one. Close runs at zero. Example:
        /// owner 1, writer 2, writer disposed 1, reader 2, reader disposed 1, Dispose 0, Close.
        /// </summary>
        private int _useCounter = 1;
        private Boolean _isDisposed;

        protected TalbeVia.CommonTypes.Streaming.IStreamingMonitor Monitor { get { return _monitor; } }

        protected abstract Int32 Read(Byte[] buffer, Int32 offset, Int32 size);
        protected abstract void Write(Byte[] buffer, Int32 offset, Int32 size);
        protected abstract void Close();

        protected virtual WriteStream CreateWriteStream() { return new WriteStream(this); }
        protected virtual ReadStream CreateReadStream() { return new ReadStream(this); }

        private void AddRef() { Interlocked.Increment(ref _useCounter); }

        private void CompleteWriting()
        {
            _writeCompleted = true;
            var length = OnWriteComplete();
            // A negative result keeps the length counted from the writes.
            if (length >= 0) Length = length;
            InternalDispose();
        }

        protected virtual long OnWriteComplete() { return -1; }

        private void CompleteReading() { InternalDispose(); }

        private void InternalDispose()
        {
            var removed = Interlocked.Decrement(ref _useCounter);
            if (removed > 0) return;

            // Marked disposed once the count reaches zero, so later GetWriteStream, GetReadStream
            // and Dispose calls throw.
            _isDisposed = true;

            if (removed < 0) throw new InternalServerException("Already disposed and realeased!", log);

            Close();
        }

        private void CheckDisposed()
        {
            if (_isDisposed) throw new InternalServerException("Already disposed", log);
        }

        private void WriteInternal(Byte[] buffer, int offset, int count)
        {
            Write(buffer, offset, count);
            // Length grows only after Write returns, so a failed write leaves it unchanged.
            Length += count;
        }

        protected class WriteStream : Stream
        {
            private readonly DoubleStream _doubleStream;
            private Int32 _disposed;

            public WriteStream(DoubleStream doubleStream)
            {
                _doubleStream = doubleStream;
                _doubleStream.AddRef();
            }

            public override void Flush() { }
            public sealed override long Seek(long offset, SeekOrigin origin) { throw new NotImplementedException(); }
            public override void SetLength(long value) { throw new NotImplementedException(); }
            public sealed override int Read(Byte[] buffer, int offset, int count) { throw new NotImplementedException(); }
            public sealed override void Write(Byte[] buffer, Int32 offset, Int32 count) { _doubleStream.WriteInternal(buffer, offset, count); }

            public sealed override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public sealed override bool CanWrite { get { return true; } }
            public override long Length { get { return -1; } }
            public override long Position { get { return -1; } set { throw new NotImplementedException(); } }

            protected DoubleStream DoubleStream { get { return _doubleStream; } }

            protected sealed override void Dispose(bool disposing)
            {
                // The counter makes repeated Dispose calls on one write stream complete writing
                // and release its reference only once.
                if (disposing && Interlocked.Increment(ref _disposed) == 1) DoubleStream.CompleteWriting();
                base.Dispose(disposing);
            }

            public virtual Boolean IsBuffered { get { return false; } }
        }

        protected class ReadStream : Stream
        {
            private readonly DoubleStream _doubleStream;
            private Int32 _disposed;

            public ReadStream(DoubleStream doubleStream)
            {
                _doubleStream = doubleStream;
                _doubleStream.AddRef();
            }

            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotImplementedException(); }
            public override void SetLength(long value) { throw new NotImplementedException(); }
            public override int Read(Byte[] buffer, int offset, int count) { return DoubleStream.Read(buffer, offset, count); }
            public sealed override void Write(Byte[] buffer, Int32 offset, Int32 count) { throw new NotImplementedException(); }

            public sealed override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public sealed override bool CanWrite { get { return false; } }
            public override long Length { get { return DoubleStream.Length; } }
            public override long Position { get { return -1; } set { throw new NotImplementedException(); } }

            protected DoubleStream DoubleStream { get { return _doubleStream; } }

            protected sealed override void Dispose(bool disposing)
            {
                if (disposing && Interlocked.Increment(ref _disposed) == 1) DoubleStream.CompleteReading();
                base.Dispose(disposing);
            }
        }


        #endregion

    }
}
