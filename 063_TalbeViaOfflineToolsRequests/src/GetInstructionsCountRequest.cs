/*
 * Holds an instruction type, a document ID and a constraint string and, in Execute, passes them
 * with the session ID to IDataManager.GetInstructionsCount, returning that result.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class GetInstructionsCountRequest:IRequest
    {
        private InstructionType _instructionType;
        private string _constraint;
        /// <summary>
        /// This field has no property, so outside code can neither read nor change it after
        /// construction, and only the constructor sets it.
        /// </summary>
        private long _documentID;

        public InstructionType InstructionType
        {
            get { return _instructionType; }
            set { _instructionType = value; }
        }

        public string Constraint
        {
            get { return _constraint; }
            set { _constraint = value; }
        }

        public GetInstructionsCountRequest(InstructionType instructionType, long documentID, string constraint)
        {
            _instructionType = instructionType;
            _constraint = constraint;
            _documentID = documentID;
        }

        private GetInstructionsCountRequest()
        {
        }

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            // The document ID goes before the constraint, matching the constructor.
            return dataManager.GetInstructionsCount(sessionId, _instructionType, _documentID, _constraint);
        }
    }
}
