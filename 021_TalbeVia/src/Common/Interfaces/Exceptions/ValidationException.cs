/*
 * Reports data that failed validation. The message is logged at Error level through
 * LoggedException, and Reason and Objects are carried through serialization by GetObjectData and
 * the protected constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// Данные не прошли проверку. Reason - код причины (ValidationFaultSubCodes),
    /// Objects - сообщения по идентификаторам объектов, не прошедших проверку.
    /// </summary>
    [Serializable]
    public class ValidationException : LoggedException
    {
        public ValidationException(string message, ILog log)
            : base(message, log)
        {
        }

        public ValidationException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
        }

        public ValidationException(ILog log, string format, params object[] args)
            : base(string.Format(format, args), log)
        {
        }

        /// <summary>
        /// Only this constructor sets Reason and Objects. The dictionary is kept by reference, so
        /// later changes by the caller show through Objects.
        /// </summary>
        public ValidationException(ILog log, string reason, Dictionary<long, string> objects, string message)
            : base(message, log)
        {
            Reason = reason;
            Objects = objects;
        }

        protected ValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Reason = info.GetString("Reason");
            // The GetValue type must match how GetObjectData stored Objects; a null dictionary
            // comes back as null.
            Objects = (Dictionary<long, string>)info.GetValue("Objects", typeof(Dictionary<long, string>));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Reason", Reason);
            // The explicit type lets a null Objects still be recorded with its declared type.
            info.AddValue("Objects", Objects, typeof(Dictionary<long, string>));
            base.GetObjectData(info, context);
        }

        public string Reason { get; set; }

        public Dictionary<long, string> Objects { get; set; }
    }
}
