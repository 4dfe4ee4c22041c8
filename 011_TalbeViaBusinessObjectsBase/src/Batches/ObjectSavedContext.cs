/*
 * Records an object as it was when its save was prepared, along with the batch's operation map,
 * its nested objects and the kind of save. This lets later steps compare with or restore the
 * earlier state.
 */
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Base.Batches
{
    /// <summary>
    /// Save context of a single object.
    /// </summary>
    internal class ObjectSavedContext
    {
        private readonly List<int> _operationMap;
        private readonly List<KeyValuePair<StorableObject, bool>> _nestedObjects;

        private readonly SaveOperationType _operationKind;
        private readonly ObjectState _state;
        private readonly CompoundKey _key;
        private readonly IEntity _entity;


        public ObjectSavedContext(List<int> operationMap, List<KeyValuePair<StorableObject, bool>> nestedObjects, StorableObject source, SaveOperationType operationKind)
        {
            // Both lists are stored as given, not copied, so a caller that changes them afterwards
            // also changes what OperationMap and NestedObjects return.
            _operationMap = operationMap;
            _nestedObjects = nestedObjects;
            _operationKind = operationKind;
            // State, key and entity are each read once here, so these properties keep what source
            // returned at construction even if source later returns other values.
            _state = source.State;
            _key = source.ModelKey;
            _entity = source.Entity;
        }

        public IList<int> OperationMap
        {
            get { return _operationMap; }
        }

        public IList<KeyValuePair<StorableObject, bool>> NestedObjects
        {
            get { return _nestedObjects; }
        }

        public ObjectState OriginalState
        {
            get { return _state; }
        }

        public CompoundKey OriginalKey
        {
            get { return _key; }
        }

        public IEntity OriginalEntity
        {
            get { return _entity; }
        }

        public SaveOperationType OperationKind
        {
            get { return _operationKind; }
        }
    }
}
