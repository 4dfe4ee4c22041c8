/*
 * Exposes several source streams as one read-only, forward-only Stream that serializes them into
 * the container format MultiStreamInput parses. The output starts with the version and a pad
 * short. Each source then gets START_STREAM and STREAM_TAG, its data as chunks each led by an
 * Int32 length, and a zero Int32 as END_STREAM. The file ends with END_FILE. Read builds these
 * bytes lazily from the enumerator. Bytes that do not fit the caller's buffer wait in _pending and
 * go out first on the next call. Seeking, writing and Length throw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using log4net;

namespace TalbeVia.Common.Interfaces.CommonTypes.MuitiStream
{
    public sealed class MultiStreamOutput : Stream
    {
        private static readonly ILog log = LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );
        private const int BUFFER_MIN = 1024;
        private const int MIN_READ_THRESHOLD = 128;
        public const short START_STREAM = 0x5A5A;
        public const short STREAM_TAG = 0;
        public const short END_FILE_MARKER = -1;
        /// <summary>
        /// Written as four bytes, FF FF 00 00 with BitConverter on a little-endian machine, which
        /// the reader sees as the shorts END_FILE_MARKER (-1) and STREAM_TAG (0).
        /// </summary>
        public const int END_FILE = 0xFFFF;
        public const int END_STREAM = 0;
        public const short VERSION = 1;

        private static readonly byte[] _version = BitConverter.GetBytes( MultiStreamOutput.VERSION );
        private static readonly byte[] _endOfStream = BitConverter.GetBytes( MultiStreamOutput.END_STREAM );
        private static readonly byte[] _endOfFile = BitConverter.GetBytes( MultiStreamOutput.END_FILE );
        private static readonly byte[] _startStream = BitConverter.GetBytes( START_STREAM );
        private static readonly byte[] _streamTag = BitConverter.GetBytes( STREAM_TAG );

        private IStreamCollection _provider;
        private Stream _current;
        private IEnumerator<Stream> _point;

        private long _position;

        /// <summary>
        /// Framing and data already produced but not yet returned. It is drained at the start of
        /// every Read.
        /// </summary>
        private List<byte> _pending = new List<byte>( BUFFER_MIN + 256 );

        public MultiStreamOutput( StreamProvider provider )
        {
            _provider = provider.GetStreams();
            _point = _provider.GetEnumerator();
            _pending.AddRange( _version );
            _pending.AddRange( BitConverter.GetBytes( STREAM_TAG ) );
            // The first stream's opening tags, or END_FILE if there are no streams, are queued
            // here, so even an empty collection yields a complete file.
            if ( MoveNext(true) )
            {
                _pending.AddRange(_startStream);
                _pending.AddRange(_streamTag);
            }
            else
            {
                _pending.AddRange(_endOfFile);
            }
        }

        /// <summary>
        /// Disposes the finished current stream, except on the first call, and advances. When the
        /// enumerator runs out, _current stays null, which ends ReadImpl's loop. Later calls return
        /// false at once.
        /// </summary>
        private bool MoveNext( bool first )
        {
            if ( !first )
            {
                if ( _current == null )
                    return false;
                _current.Dispose();
                _current = null;
            }
            if ( !_point.MoveNext() )
                return false;
            _current = _point.Current;
            return true;
        }

        /// <summary>
        /// Releases the open source stream and the collection. Either may already be null.
        /// </summary>
        public override void Close()
        {
            base.Close();
            if ( _current != null )
            {
                _current.Dispose();
                _current = null;
            }
            if ( _provider != null )
            {
                _provider.Dispose();
                _provider = null;
            }
        }

        public override void Flush()
        {}

        public override long Seek( long offset, SeekOrigin origin )
        {
            throw new NotImplementedException();
        }

        public override void SetLength( long value )
        {
            throw new NotImplementedException();
        }

        public override int Read( byte[] buffer, int offset, int count )
        {
            log.Debug("Read");
            int written = ReadImpl( buffer, offset, count );
            // Position counts only the bytes handed to callers.
            _position += written;
            return written;
        }

        private int ReadImpl( byte[] buffer, int offset, int count )
        {
            int written = WritePending( buffer, offset, count );
            offset += written;
            count -= written;
            if ( _current == null )
                return written;
            if(count <= 0)
                return written;

            byte[] temp;
            for(; _current != null && count > 0;)
            {
                // With under 128 bytes of room, the code reads up to 1024 bytes into a temporary
                // array and queues the framed result in _pending. It returns whatever fits. For
                // example, with count 100 and 1024 bytes read, it queues 4 + 1024 bytes, returns
                // 100, and leaves 928 pending.
                if ( count < MIN_READ_THRESHOLD )
                {
                    temp = new byte[BUFFER_MIN];
                    int rd = _current.Read(temp, 0, BUFFER_MIN);

                    if(rd == 0)
                    {
                        _pending.AddRange(_endOfStream);
                        if ( MoveNext(false) )
                        {
                            _pending.AddRange(_startStream);
                            _pending.AddRange(_streamTag);
                        }
                        else
                        {
                            _pending.AddRange(_endOfFile);
                        }
                    }
                    else
                    {
                        _pending.AddRange(BitConverter.GetBytes(rd));
                        _pending.AddRange(new ByteRange(temp,rd));
                    }
                    rd = WritePending( buffer, offset, count );
                    written += rd;
                    return written;
                }
                // With more room, data goes straight into the caller's buffer after a 4-byte gap
                // for the length prefix. For example, count 4096 reads up to 4092 bytes.
                int len = _current.Read( buffer, offset + 4, count - 4 );
                if ( len == 0 )
                {
                    // These writes skip _pending. They add at most 8 bytes, which fits because
                    // this path needs count of at least 128 and the failed read used none of it.
                    WriteBlock(_endOfStream, buffer, ref offset, ref count, ref written);
                    if ( MoveNext(false) )
                    {
                        WriteBlock(_startStream, buffer, ref offset, ref count, ref written);
                        WriteBlock(_streamTag, buffer, ref offset, ref count, ref written);
                    }
                    else
                    {
                        WriteBlock(_endOfFile, buffer, ref offset, ref count, ref written);
                    }
                }
                else
                {
                    // Fills the 4-byte gap with the chunk length, then moves past prefix and data.
                    // With len 4092, offset and written grow by 4096.
                    byte[] lengthBytes = BitConverter.GetBytes(len);
                    Buffer.BlockCopy( lengthBytes, 0, buffer, offset, lengthBytes.Length );
                    len += 4;
                    offset += len;
                    count -= len;
                    written += len;
                }
            }
            return written;
        }

        private void WriteBlock(byte[] source, byte[] target, ref int offset, ref int count, ref int read)
        {
            Buffer.BlockCopy( source, 0, target, offset, source.Length );
            offset += source.Length;
            count -= source.Length;
            read += source.Length;
        }

        /// <summary>
        /// Copies at most count queued bytes into the caller's buffer and removes them from the
        /// front of the queue.
        /// </summary>
        private int WritePending( byte[] buffer, int offset, int count )
        {
            if ( _pending.Count == 0 )
                return 0;
            int len = _pending.Count;
            if ( len > count )
                len = count;
            _pending.CopyTo( 0, buffer, offset, len );
            _pending.RemoveRange( 0, len );
            return len;
        }

        public override void Write( byte[] buffer, int offset, int count )
        {
            throw new NotImplementedException();
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override long Length
        {
            get { throw new NotImplementedException(); }
        }

        public override long Position
        {
            get
            {
                return _position;
            }
            set { throw new NotImplementedException(); }
        }
    }
}
