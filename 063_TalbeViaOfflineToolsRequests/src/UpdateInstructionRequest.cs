/*
 * Describes an update of one instruction: its id, a string-keyed map of member values, the
 * caller's last update time and optional objects to return. Execute passes these with the session
 * id to the data manager's UpdateInstruction and returns its result.
 */
using System;
using System.Collections.Generic;
using TalbeVia.Offline.Requests;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests {
    public class UpdateInstructionRequest : ICheckedRequest {
        /// <summary>
        /// The incoming dictionary is turned into a SerializableDictionary through FromDictionary,
        /// so Members holds the serializable type rather than the caller's IDictionary.
        /// ObjectsToReturn stays null with this constructor.
        /// </summary>
        public UpdateInstructionRequest(int instructionID, IDictionary<string, object> members, DateTime lastUpdateTime) {
            _instructionID = instructionID;
            _members = SerializableDictionary<string, object>.FromDictionary(members);
            _lastUpdateTime = lastUpdateTime;
        }

        /// <summary>
        /// Runs the three-argument constructor first and only then sets the objects to return.
        /// </summary>
        public UpdateInstructionRequest(int instructionID, IDictionary<string, object> members, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn)
            : this(instructionID, members, lastUpdateTime) {
            _objectsToReturn = objectsToReturn;
        }

        private UpdateInstructionRequest() { }

        private int _instructionID;
        private SerializableDictionary<string, object> _members;
        private DateTime _lastUpdateTime;

        private ObjectDataRequest[] _objectsToReturn;
        public ObjectDataRequest[] ObjectsToReturn {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        public SerializableDictionary<string, object> Members {
            get { return _members; }
            set { _members = value; }
        }

        public int InstructionID {
            get { return _instructionID; }
            set { _instructionID = value; }
        }

        #region ICheckedRequest Members

        public DateTime LastUpdateTime {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        #endregion

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager) {
            return dataManager.UpdateInstruction(sessionId, _instructionID, _members, _lastUpdateTime, _objectsToReturn);
        }
        #endregion
    }
}
