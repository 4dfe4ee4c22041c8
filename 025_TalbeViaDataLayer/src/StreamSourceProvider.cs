/*
 * Exposes a fixed list of StreamSource objects as a StreamProvider. Each GetStreams call returns a
 * collection with its own copy of the list, and enumerating that collection opens each source's
 * stream one at a time.
 */
using System.IO;
using Talbevia.Client.CommonTypes.Connection;
using TalbeVia.Common.Interfaces.CommonTypes.MuitiStream;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVia.DataLayer
{
	public sealed class StreamSourceProvider : StreamProvider
	{
		public StreamSourceProvider(IEnumerable<StreamSource> streams)
		{
			// ToList copies the sequence once at construction, so later changes to the caller's
			// enumerable are not seen.
			_streams = streams.ToList();
		}

		public override IStreamCollection GetStreams()
		{
			return new Collection(this);
		}

		private readonly IList<StreamSource> _streams;

		private class Collection : IStreamCollection
		{
			public Collection(StreamSourceProvider owner)
			{
				_owner = owner;
				_streams = new List<StreamSource>(owner._streams);
			}

			public IEnumerator<Stream> GetEnumerator()
			{
				// Streams are opened as enumeration reaches them, so enumerating twice opens every
				// source twice.
				foreach (var source in _streams)
					yield return source.OpenStream();
			}

			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			#endregion

			#region IDisposable Members

			public void Dispose()
			{
				// Disposing a collection empties only its own copy of the list, so the provider
				// and other collections are unaffected.
				_streams.Clear();
			}

			#endregion

			private readonly StreamSourceProvider _owner;

			private readonly List<StreamSource> _streams;
		}
	}
}
