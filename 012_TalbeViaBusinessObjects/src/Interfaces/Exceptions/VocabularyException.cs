/*
 * Sets Source to "INSTRUCTION" as InstructionException does, but derives from
 * BusinessLayerException directly. A catch of InstructionException does not catch it, and being
 * sealed it has no subclasses.
 */
using System;
using System.Runtime.Serialization;
using log4net;


namespace TalbeVia.BusinessObjects.Interfaces.Exceptions
{
    [Serializable]
    public sealed class VocabularyException : BusinessLayerException
    {
        public VocabularyException(string message, ILog log) : base(message, log)
        {
            Source = "INSTRUCTION";
        }

        public VocabularyException(string message, Exception innerException, ILog log) : base(message, innerException, log)
        {
            Source = "INSTRUCTION";
        }

        // This constructor is needed for serialization.
        protected VocabularyException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
