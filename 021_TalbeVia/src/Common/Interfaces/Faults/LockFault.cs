/*
 * Serializable fault that records the lock details of a LockException. The constructor copies the
 * user, editor and object identifiers and the entity name into settable properties backed by
 * private fields.
 */
using System;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.Faults {
    [Serializable]
    public sealed class LockFault {
        private long _objectId;
        private long _userId;
        private long _editorId;

        private string _entityName;

        /// <summary>
        /// The values are copied once, at construction, so later changes to the exception do not
        /// reach this object.
        /// </summary>
        public LockFault(LockException e) {
            UserID = e.UserID;
            EditorID = e.EditorID;
            ObjectID = e.ObjectID;
            EntityName = e.EntityName;
        }

        public long ObjectID {
            get { return _objectId; }
            set { _objectId = value; }
        }

        public long UserID {
            get { return _userId; }
            set { _userId = value; }
        }

        public long EditorID {
            get { return _editorId; }
            set { _editorId = value; }
        }

        public string EntityName {
            get { return _entityName; }
            set { _entityName = value; }
        }

    }
}
