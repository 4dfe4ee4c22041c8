/*
 * Business-layer exception that carries an ErrorReason code, Unknown by default. The code can be
 * given through the constructors or set later through ReasonCode. The class also exposes two
 * string constants for callers to use.
 */
using System;
using System.Runtime.Serialization;
using log4net;


namespace TalbeVia.BusinessObjects.Interfaces.Exceptions
{
    [Serializable]
    public class DocumentFileException : BusinessLayerException
    {
        public enum ErrorReason
        {
            Unknown,
            LockedByAnotherUser,
            NoViewRights,
            DocServer
        };

        public DocumentFileException(string message, ILog log) : base(message, log) { }
        /// <summary>
        /// Constructors without a reason parameter leave the code at Unknown.
        /// </summary>
        public DocumentFileException(string message, ErrorReason reasonCode, ILog log) : base(message, log) { _reasonCode = reasonCode; }
        public DocumentFileException(string message, Exception innerException, ILog log) : base(message, innerException, log) { }
        public DocumentFileException(string message, ErrorReason reasonCode, Exception innerException, ILog log) : base(message, innerException, log) { _reasonCode = reasonCode; }
        protected DocumentFileException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public const string FileNames = "FileNames";
        public const string FileName = "FileName";

        /// <summary>
        /// The initializer runs before any constructor body, so an explicit reasonCode assigned in
        /// the body replaces it.
        /// </summary>
        private ErrorReason _reasonCode = DocumentFileException.ErrorReason.Unknown;

        public ErrorReason ReasonCode
        {
            get { return _reasonCode; }
            set { _reasonCode = value; }
        }
    }
}
