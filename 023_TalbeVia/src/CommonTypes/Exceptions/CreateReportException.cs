/*
 * A sealed report-creation exception that passes its message, inner exception and logger to
 * ReportException, then sets Code to "CreateReport" in each constructor.
 */
using System;
using System.Runtime.Serialization;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.CommonTypes.Exceptions
{
    [Serializable]
    public sealed class CreateReportException : ReportException
    {
        public CreateReportException(string message, ILog log) : base(message, log)
        {
            Code = "CreateReport";
        }

        public CreateReportException(string message, Exception createReportException, ILog log)
            : base(message, createReportException, log)
        {
            Code = "CreateReport";
        }

        /// <summary>
        /// This is the deserialization constructor. Code is assigned after the base call, so a
        /// deserialized instance carries "CreateReport" whatever the base restored.
        /// </summary>
        private CreateReportException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Code = "CreateReport";
        }
    }
}
