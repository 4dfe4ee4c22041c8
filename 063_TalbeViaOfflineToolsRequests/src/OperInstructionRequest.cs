/*
 * Carries an instruction data set together with an edit mode, edit options, the last update time
 * the caller holds, and an optional list of object data to return. On Execute it hands all five
 * values to the data manager's OperInstruction with the session id and returns the result
 * unchanged.
 */
using System;
using TalbeVia.CommonTypes;

using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Client;
using TalbeVia.Offline.Common;


namespace TalbeVia.Offline.Tools.Requests
{
    public class OperInstructionRequest : ICheckedRequest, IRequest
    {
        private InstructionDataSet _dataSetInstr;
        private InstructionEditType _mode;
        private InstructionEditTypeOptions _options;
        private DateTime _lastUpdateTime;
        private ObjectDataRequest[] _objectsToReturn;

        public ObjectDataRequest[] ObjectsToReturn
        {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        public InstructionDataSet DataSetInstr
        {
            get { return _dataSetInstr; }
            set { _dataSetInstr = value; }
        }

        public InstructionEditType Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public InstructionEditTypeOptions Options
        {
            get { return _options; }
            set { _options = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        /// <summary>
        /// Leaves the list of objects to return null, and Execute then sends null for it.
        /// </summary>
        public OperInstructionRequest(InstructionDataSet dataSetInstr,
            InstructionEditType mode, InstructionEditTypeOptions options, DateTime lastUpdateTime)
        {
            _dataSetInstr = dataSetInstr;
            _mode = mode;
            _options = options;
            _lastUpdateTime = lastUpdateTime;
        }

        /// <summary>
        /// Chains to the four-argument constructor, so the data set, mode, options and time are
        /// stored before the return list is set.
        /// </summary>
        public OperInstructionRequest(InstructionDataSet dataSetInstr,
            InstructionEditType mode, InstructionEditTypeOptions options, DateTime lastUpdateTime,
            ObjectDataRequest[] objectsToReturn)
            :this(dataSetInstr, mode, options, lastUpdateTime)
        {
            _objectsToReturn = objectsToReturn;
        }

        private OperInstructionRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The data set is passed by reference, so whatever the caller changes in it before
            // Execute runs is what the data manager sees.
            return dataManager.OperInstruction(sessionId, _dataSetInstr, _mode, _options, _lastUpdateTime, _objectsToReturn);
        }

        #endregion
    }
}
