/*
 * Exceptions raised by the security client carry a SecurityResult code and, optionally, a
 * read-only copy of user details. When no message is supplied, the text comes from
 * ResourceProvider.Instance through GetErrorMessage. SecurityConfigurationException marks errors
 * in setting up the library.
 */
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Security.Client.Interfaces;
using System.Collections.Generic;
using System;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Security.Client
{
    public class SecurityClientException : LoggedException
    {
        public SecurityResult ErrorCode { get; private set; }
        public ReadOnlyDictionary<string, string> UserDetails { get; private set; }

        public SecurityClientException(SecurityResult errorCode, log4net.ILog log)
            : base(GetErrorMessage(errorCode), log)
        {
            ErrorCode = errorCode;
        }
        /// <summary>
        /// A null or empty message falls back to the code's text for the exception message, but the
        /// log line records the message argument exactly as it was passed, even if empty.
        /// </summary>
        public SecurityClientException(SecurityResult errorCode, string message, log4net.ILog log)
            : base(string.IsNullOrEmpty(message) ? GetErrorMessage(errorCode) : message, log)
        {
            ErrorCode = errorCode;
            if (log != null)
            {
                log.ErrorFormat("errorCode {0}, message `{1}`", errorCode, message);
            }
        }
        /// <summary>
        /// Chains to the message overload, so the error is logged before the details are wrapped.
        /// UserDetails stays null when no details are given.
        /// </summary>
        public SecurityClientException(SecurityResult errorCode, string message, IDictionary<string, string> userDetails, log4net.ILog log)
            : this(errorCode, message, log)
        {
            if (userDetails != null)
            {
                UserDetails = new ReadOnlyDictionary<string, string>(userDetails);
            }
        }
        public SecurityClientException(SecurityResult errorCode, Exception innerException, log4net.ILog log)
            : base(GetErrorMessage(errorCode), innerException, log)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Keeps the inner exception's message rather than the text for the new code, and carries
        /// its user details over so they survive being wrapped again.
        /// </summary>
        public SecurityClientException(SecurityResult errorCode, SecurityClientException innerException, log4net.ILog log)
            : base(innerException.Message, innerException, log)
        {
            ErrorCode = errorCode;

            if (innerException.UserDetails != null)
            {
                UserDetails = new ReadOnlyDictionary<string, string>(innerException.UserDetails.Source);
            }
        }

        /// <summary>
        /// With the default provider this returns just the enum name, for example
        /// SS_RES_CONTEXT_DYNALOAD gives "SS_RES_CONTEXT_DYNALOAD". A provider type named in
        /// configuration can replace that text.
        /// </summary>
        public static string GetErrorMessage(SecurityResult errorCode)
        {
            return ResourceProvider.Instance.GetMessage(errorCode);    
        }
    }

    /// <summary>
    /// Ошибка при конфигурации библиотеки
    /// </summary>
    public class SecurityConfigurationException : SecurityClientException
    {
        /// <summary>
        /// None of these constructors reaches a base constructor that sets UserDetails, so it stays
        /// null for this type.
        /// </summary>
        public SecurityConfigurationException(SecurityResult errorCode, log4net.ILog log)
            : base(errorCode, log) {}

        public SecurityConfigurationException(SecurityResult errorCode, string message, log4net.ILog log)
            : base(errorCode, message, log) { }

        public SecurityConfigurationException(SecurityResult errorCode, Exception innerException, log4net.ILog log)
            : base(errorCode, innerException, log) {}
    }

}
