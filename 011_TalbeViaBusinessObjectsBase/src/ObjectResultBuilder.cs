/*
 * Wraps a batch result, together with the saved-context map and the root object's context, into an
 * ObjectBatchResult marked with true.
 */
using TalbeVia.BusinessObjects.Base.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.Base
{
	internal class ObjectResultBuilder
	{
		private readonly ObjectSavedContext _root;
        private readonly Dictionary<StorableObject, ObjectSavedContext> _objectSavedContexts;
        private StorableObject _rootObject;

        public ObjectResultBuilder(
            StorableObject root,
            Dictionary<StorableObject, ObjectSavedContext> objectSavedContexts)
		{
			// The dictionary indexer throws KeyNotFoundException if the root has no saved context.
			_root = objectSavedContexts[root];
            _rootObject = root;
            _objectSavedContexts = objectSavedContexts;
		}

		public ObjectBatchResult GetResult(BatchResult result)
		{
            return new ObjectBatchResult(_root, _objectSavedContexts, result, true, _rootObject);
		}
	}
}
