/*
 * Exception subtype whose three constructors forward a logger, a message or format with arguments,
 * and an optional inner exception to DocumentServerProviderException.
 */
using System;
using log4net;

namespace TalbeVia.DocumentServer.Client.Exception {
	public class UnsupportedVersionException : DocumentServerProviderException {
		public UnsupportedVersionException(ILog log, String format, params object[] prms)
			: base(log, format, prms) { }
		public UnsupportedVersionException(String msg, ILog log)
			: base(msg, log) { }
		public UnsupportedVersionException(String msg, System.Exception innerException, ILog log)
			: base(msg, innerException, log) { }
	}
}
