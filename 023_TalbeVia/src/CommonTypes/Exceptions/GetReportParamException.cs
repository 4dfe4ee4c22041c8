/*
 * The exception for failures while getting report parameters, which sets Code to
 * "GetReportParamsError". It is not sealed, and the directory and file not-found exceptions derive
 * from it and overwrite Code after this constructor runs.
 */
using System;
using System.Runtime.Serialization;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.CommonTypes.Exceptions
{
    [Serializable]
    public class GetReportParamException : ReportException
    {
        public GetReportParamException(string message, ILog log) : base(message, log)
        {
            Code = "GetReportParamsError";
        }

        public GetReportParamException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
            Code = "GetReportParamsError";
        }

        /// <summary>
        /// This is the deserialization constructor. Code is assigned after the base call, so a
        /// deserialized instance gets the same code as a constructed one.
        /// </summary>
        private GetReportParamException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Code = "GetReportParamsError";
        }
    }
}
