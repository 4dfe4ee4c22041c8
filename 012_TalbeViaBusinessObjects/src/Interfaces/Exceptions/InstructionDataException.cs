/*
 * An InstructionException subclass that only forwards its constructors, so its Source is set to
 * "INSTRUCTION".
 */
using System;
using System.Runtime.Serialization;

using log4net;

namespace TalbeVia.BusinessObjects.Interfaces.Exceptions
{
    [Serializable]
    public class InstructionDataException : InstructionException
    {
        public InstructionDataException(String message, ILog log) : base(message, log) { }
        public InstructionDataException(String message, Exception innerException, ILog log) : base(message, innerException, log) { }
        protected InstructionDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
