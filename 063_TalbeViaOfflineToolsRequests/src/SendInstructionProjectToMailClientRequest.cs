/*
 * Carries an instruction data set, the last update time the caller holds, and an optional list of
 * object data to return. On Execute it asks the data manager to send the instruction project to
 * the mail client and returns the result unchanged.
 */
using System;
using TalbeVia.CommonTypes;

using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;

namespace TalbeVia.Offline.Tools.Requests
{
    public class SendInstructionProjectToMailClientRequest : ICheckedRequest, IRequest
    {
        private InstructionDataSet _instruction;
        private DateTime _lastUpdateTime;
        private ObjectDataRequest[] _objectsToReturn;

        public ObjectDataRequest[] ObjectsToReturn
        {
            get { return _objectsToReturn; }
            set { _objectsToReturn = value; }
        }

        public InstructionDataSet Instruction
        {
            get { return _instruction; }
            set { _instruction = value; }
        }

        public DateTime LastUpdateTime
        {
            get { return _lastUpdateTime; }
            set { _lastUpdateTime = value; }
        }

        public SendInstructionProjectToMailClientRequest(InstructionDataSet instruction, DateTime lastUpdateTime)
        {
            _instruction = instruction;
            _lastUpdateTime = lastUpdateTime;
        }

        /// <summary>
        /// Chains to the two-argument constructor, which stores the instruction and time, and then
        /// keeps the return list by reference.
        /// </summary>
        public SendInstructionProjectToMailClientRequest(InstructionDataSet instruction, DateTime lastUpdateTime, ObjectDataRequest[] objectToReturn)
            :this(instruction, lastUpdateTime)
        {
            _objectsToReturn = objectToReturn;
        }

        private SendInstructionProjectToMailClientRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // After the two-argument constructor, null is sent for the return list.
            return dataManager.SendInstructionProjectToMailClient(sessionId, _instruction, _lastUpdateTime, _objectsToReturn);
        }

        #endregion
    }
}
