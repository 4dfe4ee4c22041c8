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
    public class InstructionStateException : InstructionException
    {
        public InstructionStateException(String message, ILog log) : base(message, log) { }
        public InstructionStateException(String message, Exception innerException, ILog log) : base(message, innerException, log) { }
        protected InstructionStateException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
