/*
 * Reads a container produced by MultiStreamOutput and splits it back into separate streams, each
 * stored in a new T that Count and OpenStream then expose. The constructor does all the parsing.
 * It checks the version, skips a two-byte field, then calls TryReadStream until the end marker.
 * Each stream arrives as Int32-length-prefixed chunks, which ReadChunk copies into the T's write
 * stream. Disposing the BinaryReader also closes inputStream. Any failure disposes every T created
 * so far and rethrows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalbeVia.Common.Interfaces.CommonTypes.Streaming;
using log4net;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.CommonTypes.MuitiStream
{
    public class MultiStreamInput<T> : IStreamList where T: DoubleStream, new()
    {
        private static readonly ILog log = LogManager.GetLogger( System.Reflection.MethodBase.GetCurrentMethod().DeclaringType );

        /// <summary>
        /// Every T goes in here as soon as it is created, so a failed constructor or Dispose
        /// releases it; src only gets streams that were read to the end.
        /// </summary>
        private DisposableList _toDispose = new DisposableList();
        private List<DoubleStream> src = new List<DoubleStream>();

        public MultiStreamInput( Stream inputStream )
        {
            try
            {
                using ( var reader = new BinaryReader( inputStream ) )
                {
                    var version = reader.ReadInt16();
                    if ( version != MultiStreamOutput.VERSION )
                        throw new InternalServerException( log, "Неизвестная версия {0}", version );

                    // Skips the STREAM_TAG that the writer puts right after the version.
                    var pad = reader.ReadInt16();
                    while ( TryReadStream( reader ) ){}
                }
            }
            catch ( Exception e )
            {
                _toDispose.Dispose();
                log.Error( "ctor", e );
                throw;
            }
        }

        private bool TryReadStream( BinaryReader reader )
        {
            var tag1 = reader.ReadInt16();
            var tag2 = reader.ReadInt16();
            
            // Only two tag pairs are valid: START_STREAM then a stream, or the END_FILE pair -1,
            // 0, which ends the loop. Anything else throws.
            if ( tag1 != MultiStreamOutput.START_STREAM )
            {
                if(tag1 != MultiStreamOutput.END_FILE_MARKER || tag2 != MultiStreamOutput.STREAM_TAG)
                    throw new InternalServerException(log, "Ожидался тэг конца файла" );
                return false;
            }

            var st = new T();
            _toDispose.Add( st );

            // One 16384-byte buffer is reused for every chunk of this stream, whatever each
            // chunk's length.
            byte[] buffer = new byte[0x4000];
            using ( var output = st.GetWriteStream() )
            {
                while ( true )
                {
                    // A zero length is END_STREAM, which ends this stream's chunks.
                    int len = reader.ReadInt32();
                    if ( len == 0 )
                        break;
                    ReadChunk( reader, len, buffer, output );
                }
            }

            src.Add( st );
            return true;
        }

        private static void ReadChunk( BinaryReader reader, int len, byte[] buffer, Stream output )
        {
            while ( len > 0 )
            {
                int rd = Math.Min( len, buffer.Length );
                rd = reader.Read( buffer, 0, rd );
                // Read can return fewer bytes than asked, hence the loop. Zero means the input
                // ended inside a chunk.
                if(rd == 0)
                    throw new InternalServerException("Неожиданный конец файла", log);
                output.Write( buffer, 0, rd );
                len -= rd;
            }
        }

        public void Dispose()
        {
            _toDispose.Dispose();
        }

        #region Implementation of IStreamList

        public int Count
        {
            get { return src.Count; }
        }

        public Stream OpenStream( int index )
        {
            return src[index].GetReadStream();
        } 

        #endregion
    }
}
