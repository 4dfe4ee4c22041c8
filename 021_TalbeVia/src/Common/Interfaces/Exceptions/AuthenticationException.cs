/*
 * Exception for authentication failures that hands its message and ILog to LoggedException.
 * Constructors take a plain message, a composite format string with arguments, or an inner
 * exception. One overload also records an AuthenticationFaultSubCodes value. The serialization
 * constructor defers entirely to the base class.
 */
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Common.Interfaces.Exceptions
{
    /// <summary>
    /// The sub-code travels through the base Exception's Data dictionary.
    /// </summary>
    [System.Serializable]
    public class AuthenticationException : LoggedException
    {      
        public AuthenticationException(string message, ILog log) : base(message, log)
        {
        }
        /// <summary>
        /// string.Format runs before the base constructor, so a format string whose placeholders
        /// exceed the supplied args throws FormatException instead of creating this exception.
        /// </summary>
        public AuthenticationException(ILog log, string format, params object[] args)
            : base(string.Format(format, args), log)
        {
        }
        public AuthenticationException(ILog log, AuthenticationFaultSubCodes faultSubCode,
                                       string format, params object[] args)
            : base(string.Format(format, args), log)
        {
            // None is skipped, so Data gets no sub-code entry unless a specific code is given. The
            // enum member name is stored rather than its number.
            if (faultSubCode != AuthenticationFaultSubCodes.None)
                Data.Add(AuthorizationConstants.FaultSubCode, faultSubCode.ToString());
        }

        public AuthenticationException(string message, System.Exception innerException, ILog log) : base(message, innerException, log)
        {
        }

        protected AuthenticationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    } //AuthenticationException
}//namespace TalbeVia.Common.Interfaces.Exceptions
