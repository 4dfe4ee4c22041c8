/*
 * Exception for denied operations that carries an optional Reason string alongside the message,
 * and hands the message, inner exception and ILog to LoggedException. Overloads without a reason
 * chain to ones that pass null. Format overloads build the message with string.Format first.
 * Reason survives serialization because GetObjectData writes it and the serialization constructor
 * reads it back under the same key.
 */
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    [System.Serializable]
    public class OperationDeniedException : LoggedException
    {      
        public OperationDeniedException(string message, ILog log)
            : this(null,message, log)
        {
        }

        public OperationDeniedException(string message, System.Exception inner, ILog log)
            :this(null, message, inner, log)
        {
            // The chained constructor has already set Reason to null. When the inner exception is
            // itself an OperationDeniedException, its Reason is copied up so it is not lost in the
            // wrapping.
            var ode = inner as OperationDeniedException;
            if (ode != null)
            {
                Reason = ode.Reason;
            }
        }

        public OperationDeniedException(ILog log, string format, params object[] args) : this(null, string.Format(format, args), log)
        {
        }

        public OperationDeniedException(string reason, string message, ILog log) : base(message, log)
        {
            Reason = reason;
        }

        public OperationDeniedException(string reason, string message, System.Exception inner, ILog log)
            : base(message, inner, log)
        {
            Reason = reason;
        }

        public OperationDeniedException(string reason, ILog log, string format, params object[] args) : this(reason, string.Format(format, args), log)
        {
        }

        protected OperationDeniedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // The key must match the "Reason" key written in GetObjectData.
            Reason = info.GetString("Reason");
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Reason", Reason);
            base.GetObjectData(info, context);
        }

        public string Reason { get; set; }
    } //OperationDeniedException
} //namespace TalbeVia.Common.Interfaces.Exceptions
