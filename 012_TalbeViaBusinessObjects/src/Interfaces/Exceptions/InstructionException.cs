/*
 * Defines InstructionException, whose message constructors set Source to "INSTRUCTION", plus
 * several related exceptions. The classes that derive from InstructionException inherit that
 * Source. Those that derive directly from BusinessLayerException keep whatever Source the base
 * gives them. A catch of InstructionException therefore covers only the first group.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.BusinessObjects.Interfaces.Exceptions
{
    [Serializable]
    public class InstructionException : BusinessLayerException
    {
        public InstructionException(string message, ILog log) : base(message, log)
        {
            // Setting Source replaces the value the runtime would otherwise derive from the
            // throwing code. The serialization constructor does not set it, so there it comes from
            // the serialized data.
            Source = "INSTRUCTION";
        }

        public InstructionException(string message, Exception innerException, ILog log) : base(message, innerException, log)
        {
            Source = "INSTRUCTION";
        }

        // This constructor is needed for serialization.
        protected InstructionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Inherits the "INSTRUCTION" Source from InstructionException.
    /// </summary>
    public class AttachmentNotDefindedExeption : InstructionException
    {
        public AttachmentNotDefindedExeption(string message, ILog log) : base(message, log) { }
        public AttachmentNotDefindedExeption(string message, Exception innerException, ILog log) : base(message, innerException, log) { }

        // This constructor is needed for serialization.
        protected AttachmentNotDefindedExeption(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Derives from BusinessLayerException, not InstructionException, so Source is not set here and
    /// a catch of InstructionException does not catch it.
    /// </summary>
    public class DocumentNotFounException : BusinessLayerException
    {
        public DocumentNotFounException(string message, ILog log) : base(message, log) { }
        public DocumentNotFounException(ILog log, String format, params object[] args) : base(log, format, args) { }
        public DocumentNotFounException(string message, Exception innerException, ILog log) : base(message, innerException, log) { }
        // This constructor is needed for serialization.
        protected DocumentNotFounException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Base of ReceiveDataException, so catching this type catches both. Its simple name matches
    /// System.IO.InvalidDataException, so code that imports both namespaces must qualify it.
    /// </summary>
    [Serializable]
    public class InvalidDataException : BusinessLayerException
    {
        public InvalidDataException(string message, ILog log) : base(message, log) { }
        public InvalidDataException(ILog log, String format, params object[] args) : base(log, format, args) { }
        public InvalidDataException(string message, Exception innerException, ILog log) : base(message, innerException, log) { }
        protected InvalidDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Adds nothing to InvalidDataException beyond a distinct type for catch clauses.
    /// </summary>
    [Serializable]
    public class ReceiveDataException : InvalidDataException
    {
        public ReceiveDataException(string message, ILog log) : base(message, log) { }
        public ReceiveDataException(ILog log, String format, params object[] args) : base(log, format, args) { }
        public ReceiveDataException(string message, Exception innerException, ILog log) : base(message, innerException, log) { }
        protected ReceiveDataException(SerializationInfo info, StreamingContext context) :base(info, context){ }
    }

    /// <summary>
    /// Inherits the "INSTRUCTION" Source.
    /// </summary>
    public class DocumentFileNotFoundException : InstructionException
    {
        public DocumentFileNotFoundException(string message, ILog log) : base(message, log) { }
        public DocumentFileNotFoundException(string message, Exception innerException, ILog log) : base(message, innerException, log) { }
        // This constructor is needed for serialization.
        protected DocumentFileNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Inherits the "INSTRUCTION" Source.
    /// </summary>
    public class InstructionReceverListExistException : InstructionException
    {
        public InstructionReceverListExistException(string message, ILog log) : base(message, log) { }
        public InstructionReceverListExistException(string message, Exception innerException, ILog log) : base(message, innerException, log) { }
        // This constructor is needed for serialization.
        protected InstructionReceverListExistException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
