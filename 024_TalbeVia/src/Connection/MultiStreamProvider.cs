/*
 * Supplies the streams of one request in order: first the request bytes as a read-only
 * MemoryStream, then each attached source opened in turn. Every GetStreams call yields a new
 * collection. Each stream that collection hands out is recorded, so disposing the collection
 * disposes all of them. Streams open only as the enumeration advances, so sources that are never
 * reached are never opened.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Talbevia.Client.CommonTypes.Connection;
using TalbeVia.Common.Interfaces.CommonTypes.MuitiStream;

namespace TalbeVia.Connection
{
    /// <summary>
    /// Источник потоков запроса: сначала текст запроса, затем прикрепленные потоки
    /// </summary>
    internal sealed class MultiStreamProvider : StreamProvider
    {
        private readonly byte[] _requestBytes;
        private readonly IList<StreamSource> _streams;

        public MultiStreamProvider(byte[] requestBytes, IEnumerable<StreamSource> streams)
        {
            _requestBytes = requestBytes;
            // A null sequence becomes an empty list. ToList copies the sequence, so later changes
            // to the caller's collection do not affect this provider.
            _streams = streams == null ? new List<StreamSource>() : streams.ToList();
        }

        public override IStreamCollection GetStreams()
        {
            return new Collection(this);
        }

        private sealed class Collection : IStreamCollection
        {
            private readonly MultiStreamProvider _owner;
            private readonly List<Stream> _opened = new List<Stream>();

            public Collection(MultiStreamProvider owner)
            {
                _owner = owner;
            }

            public IEnumerator<Stream> GetEnumerator()
            {
                // Enumerating the collection twice opens new streams each time and records them as
                // well; all of them are disposed together.
                yield return Open(new MemoryStream(_owner._requestBytes, false));
                foreach (var source in _owner._streams)
                    yield return Open(source.OpenStream());
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public void Dispose()
            {
                foreach (var stream in _opened)
                    stream.Dispose();
                // Clearing the list after disposal means a second Dispose does nothing more.
                _opened.Clear();
            }

            private Stream Open(Stream stream)
            {
                _opened.Add(stream);
                return stream;
            }
        }
    }
}
