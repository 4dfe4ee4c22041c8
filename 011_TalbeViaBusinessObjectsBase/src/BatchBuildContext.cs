/*
 * Tracks the objects visited and the streams attached while a batch request is being built, then
 * turns them into a result builder. TryCreateContext gives each StorableObject one
 * ObjectBatchContext, and Operations reads straight from the request. Complete comes last: it
 * saves every recorded context and passes the results on with the root.
 */
using System.Collections.Generic;
using System.Linq;
using Talbevia.Client.CommonTypes.Connection;
using TalbeVia.BusinessObjects.Base.Batches;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Base
{
    public sealed class BatchBuildContext
    {
        private readonly BatchRequest _request;
        private readonly Dictionary<StorableObject, ObjectBatchContext> _processedObjects = new Dictionary<StorableObject, ObjectBatchContext>();
        private readonly List<StreamSource> _streams = new List<StreamSource>();

        public BatchBuildContext(BatchRequest request)
        {
            _request = request;
        }

        internal IList<BatchOperation> Operations
        {
            get { return _request.Operations; }
        }

        internal bool TryCreateContext(StorableObject obj, out ObjectBatchContext context)
        {
            // If the object already has a context, this returns false along with that context, so
            // an object reached twice is handled only once.
            if (_processedObjects.TryGetValue(obj, out context)) return false;
            context = new ObjectBatchContext(this);
            _processedObjects.Add(obj, context);
            return true;
        }

        internal IList<StreamSource> Streams
        {
            get
            {
                // This returns null instead of an empty list when no stream has been attached.
                return _streams.Count == 0 ? null : _streams;
            }
        }

        internal int AttachStream(StreamSource source)
        {
            _streams.Add(source);
            // The returned index is the stream's position in the list: the first stream gets 0 and
            // the second gets 1.
            return _streams.Count - 1;
        }

        internal ObjectResultBuilder Complete(StorableObject root)
        {
            // Save runs once for each recorded context, with that context's own object as the
            // argument.
            var objects = _processedObjects.ToDictionary(kv => kv.Key, kv => kv.Value.Save(kv.Key));
            return new ObjectResultBuilder(root, objects);
        }
    }
}
