/*
 * Carries an instruction data set, an optional edit mode, the last update time the caller holds,
 * and an optional list of object data to return. Four public constructors chain down to the
 * two-argument one, which sets the instruction and time. The others add the mode, the return list,
 * or both. Execute picks a SendInstruction overload depending on whether a mode was given.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;

using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;

namespace TalbeVia.Offline.Tools.Requests
{
    public class SendInstructionRequest : ICheckedRequest, IRequest
    {
        private InstructionDataSet _instructionDataSet;
        /// <summary>
        /// Null means no mode was supplied. Only the constructors that take a mode, or the setter,
        /// give it a value.
        /// </summary>
        private InstructionEditType? _mode;
        private DateTime _lastUpdateTime;
        private ObjectDataRequest[] _objectsToReturn;

        public ObjectDataRequest[] ObjectsToReturn
        {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        public InstructionDataSet Instruction
        {
            get { return _instructionDataSet; }
            set { _instructionDataSet = value; }
        }

        public InstructionEditType? Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }


        private SendInstructionRequest()
        {
        }

        /// <summary>
        /// Chains to the two-argument constructor, so the instruction and time are set first and
        /// the mode afterward.
        /// </summary>
        public SendInstructionRequest(InstructionDataSet instruction, InstructionEditType mode, DateTime lastUpdateTime)
            :this(instruction, lastUpdateTime)
        {
            _mode = mode;
        }

        /// <summary>
        /// Example: this call runs three constructors, the two-argument one, then the one that sets
        /// the mode, then this one, which stores the return list. All four values end up set.
        /// </summary>
        public SendInstructionRequest(InstructionDataSet instruction, InstructionEditType mode, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn)
            :this(instruction, mode, lastUpdateTime)
        {
            _objectsToReturn = objectsToReturn;
        }

        /// <summary>
        /// Base of the chain. It leaves the mode and the return list null, so Execute takes the
        /// overload without a mode.
        /// </summary>
        public SendInstructionRequest(InstructionDataSet instruction, DateTime lastUpdateTime)
        {
            _instructionDataSet = instruction;
            _lastUpdateTime = lastUpdateTime;
        }

        /// <summary>
        /// Same as the base constructor, plus the return list; the mode stays null.
        /// </summary>
        public SendInstructionRequest(InstructionDataSet instruction, DateTime lastUpdateTime, ObjectDataRequest[] objectsToReturn)
            : this(instruction, lastUpdateTime)
        {
            _objectsToReturn = objectsToReturn;
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            RequestResult res = null;
            // With a mode, the overload that takes it is called. Without one, the mode argument is
            // omitted entirely rather than sent as a default.
            if (_mode.HasValue)
            {
                res = dataManager.SendInstruction(sessionId, _instructionDataSet, _mode.Value,
                    _lastUpdateTime, _objectsToReturn);
            }
            else
            {
                res = dataManager.SendInstruction(sessionId, _instructionDataSet, 
                    _lastUpdateTime, _objectsToReturn);
            }
            return res;
        }

        #endregion
    }
}
