/*
 * Gives one stored object its own view of a batch whose operations all live in a shared list on a
 * BatchBuildContext. Adding an operation through Operations appends it to that shared list and
 * records its index in _operationMap. Reads go back through the map, so this view sees only its
 * own operations, in the order added. Nested contexts requested through TryCreateContext are
 * logged with their success flag. Save hands the index map and that log to an ObjectSavedContext.
 */
using System;
using System.Collections.Generic;

using Talbevia.Client.CommonTypes.Connection;
using TalbeVia.BusinessObjects.Base.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;

namespace TalbeVia.BusinessObjects.Base
{
    public class ObjectBatchContext
    {
        /// <summary>
        /// Append-only IList over the owner's mapped slice of the shared operation list.
        /// </summary>
        private class OperWrapper : IList<BatchOperation>
        {
            private ObjectBatchContext _owner;

            public OperWrapper(ObjectBatchContext owner)
            {
                _owner = owner;
            }

            public IEnumerator<BatchOperation> GetEnumerator()
            {
                foreach (int opindex in _owner._operationMap)
                {
                    // The map holds shared-list indexes, so each step indexes the build context's
                    // list. Example: map [2, 5] yields shared operations 2 and 5.
                    yield return _owner._owner.Operations[opindex];
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public void Add(BatchOperation item)
            {
                _owner._owner.Operations.Add(item);
                // The appended item is last in the shared list, so its index is Count - 1.
                _owner._operationMap.Add(_owner._owner.Operations.Count - 1);
            }

            public void Clear()
            {
                // Clear, Remove, Insert, RemoveAt and the setter all throw. Only appending is
                // allowed, which keeps every recorded index pointing at the same operation.
                throw new NotSupportedException();
            }

            public bool Contains(BatchOperation item)
            {
                System.Diagnostics.Debug.Assert(_owner._operationMap != null);
                System.Diagnostics.Debug.Assert(_owner.Operations != null);

                // The owner's Operations is this wrapper, so this uses the IndexOf below:
                // reference equality within this context only.
                int index = _owner.Operations.IndexOf(item);
                return index >= 0;
            }

            public void CopyTo(BatchOperation[] array, int arrayIndex)
            {
                // Copies in map order, starting at arrayIndex.
                foreach (var op in this)
                {
                    array[arrayIndex++] = op;
                }
            }

            public bool Remove(BatchOperation item)
            {
                throw new NotSupportedException();
            }

            public int Count
            {
                get { return _owner._operationMap.Count; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            public int IndexOf(BatchOperation item)
            {
                // Position i is relative to this context, not the shared list.
                for (int i = 0; i < Count; ++i)
                {
                    if (object.ReferenceEquals(this[i], item))
                        return i;
                }
                return -1;
            }

            public void Insert(int index, BatchOperation item)
            {
                throw new NotSupportedException();
            }

            public void RemoveAt(int index)
            {
                throw new NotSupportedException();
            }

            public BatchOperation this[int index]
            {
                get { return _owner._owner.Operations[_owner._operationMap[index]]; }
                set { throw new NotSupportedException(); }
            }
        }

        private BatchBuildContext   _owner;
        private readonly OperWrapper _wrapper;

        private List<int> _operationMap = new List<int>();
        /// <summary>
        /// Each entry pairs a nested object with whether creating its context succeeded; failed
        /// attempts are kept too.
        /// </summary>
        private List<KeyValuePair<StorableObject, bool>> _nestedObjects = new List<KeyValuePair<StorableObject, bool>>();

        internal ObjectBatchContext(BatchBuildContext owner)
        {
            _owner = owner;
            _wrapper = new OperWrapper(this);
        }

        public SaveOperationType OperationKind { get; set; }
        public long ContainerOperation { get; private set; }

        public IList<BatchOperation> Operations
        {
            get { return _wrapper; }
        }

        public int AttachStream(StreamSource source)
        {
            return _owner.AttachStream(source);
        }

        public bool TryCreateContext(StorableObject obj, out ObjectBatchContext context)
        {
            // Creation is delegated to the build context; this context only records the outcome.
            var retVal = _owner.TryCreateContext(obj, out context);
            _nestedObjects.Add(new KeyValuePair<StorableObject, bool>(obj, retVal));
            return retVal;
        }

        public bool TryCreateChildContext(StorableObject obj, out ObjectBatchContext context, long containerOperation)
        {
            var retVal = TryCreateContext(obj, out context);
            // The container operation is set only when a context was created; on failure the out
            // value is left as the build context returned it.
            if(retVal)
            {
                context.ContainerOperation = containerOperation;
            }

            return retVal;
        }

        public ObjectBatchContext CreateContext()
        {
            // The new context shares the build context but, unlike TryCreateContext, is not
            // recorded in _nestedObjects.
            return new ObjectBatchContext(_owner);
        }

        public ObjectBatchContext CreateContext(long containerOperation)
        {
            var result = CreateContext();
            result.ContainerOperation = containerOperation;

            return result;
        }

        internal ObjectSavedContext Save(StorableObject source)
        {
            return new ObjectSavedContext(_operationMap, _nestedObjects, source, OperationKind);
        }

        public long GetReferenceID()
        {
            // Requires at least one added operation, otherwise indexing the map throws. The ID is
            // the first operation's shared index plus one. Example: shared index 4 gives LocalID
            // 5.
            Operations[0].LocalID = _operationMap[0] + 1;
            return Operations[0].LocalID;
        }
    }
}
