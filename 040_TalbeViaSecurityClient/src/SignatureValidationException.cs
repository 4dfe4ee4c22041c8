/*
 * Exception type for signature validation failures; each constructor passes the result code, an
 * optional message or inner exception, and the logger unchanged to SecurityClientException.
 */
using System;

namespace TalbeVia.Security.Client
{
	class SignatureValidationException: SecurityClientException
	{
		public SignatureValidationException(SecurityResult errorCode, log4net.ILog log)
			: base(errorCode, log) { }

		public SignatureValidationException(SecurityResult errorCode, string message, log4net.ILog log)
			: base(errorCode, message, log) { }

		public SignatureValidationException(SecurityResult errorCode, Exception innerException, log4net.ILog log)
			: base(errorCode, innerException, log) {}
	}
}
