/*
 * Carries an instruction data set, an edit mode, the last update time the caller holds, and an
 * optional list of object data to return. On Execute it passes them with the session id to the
 * data manager's SaveInstruction and returns the result unchanged.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;


namespace TalbeVia.Offline.Tools.Requests
{
    public class SaveInstructionRequest : ICheckedRequest, IRequest
    {
        private InstructionDataSet _instructionDataSet;
        private InstructionEditType _mode;
        private DateTime _lastUpdateTime;
        private ObjectDataRequest[] _objectsToReturn;

        public ObjectDataRequest[] ObjectsToReturn
        {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        public InstructionDataSet DataSetInstr
        {
            get { return _instructionDataSet; }
            set { _instructionDataSet = value; }
        }

        public InstructionEditType Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        /// <summary>
        /// Leaves the return list null; Execute then sends null for it.
        /// </summary>
        public SaveInstructionRequest(InstructionDataSet dataSetInstr,
            InstructionEditType mode, DateTime lastUpdateTime)
        {
            _instructionDataSet = dataSetInstr;
            _mode = mode;
            _lastUpdateTime = lastUpdateTime;
        }

        /// <summary>
        /// Chains to the three-argument constructor, so the data set, mode and time are stored
        /// before the return list.
        /// </summary>
        public SaveInstructionRequest(InstructionDataSet dataSetInstr,
            InstructionEditType mode, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn)
            :this(dataSetInstr, mode, lastUpdateTime)
        {
            _objectsToReturn = objectsToReturn;
        }

        private SaveInstructionRequest()
        {
        }
        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The data set and return list go by reference, so caller edits made before Execute
            // runs are included.
            return dataManager.SaveInstruction(sessionId, _instructionDataSet,
                _mode, _lastUpdateTime, _objectsToReturn);
        }

        #endregion
    }
}
