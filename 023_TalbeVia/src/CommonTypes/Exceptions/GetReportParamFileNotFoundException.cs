/*
 * Handles a missing template file. The base constructor first sets Code to "GetReportParamsError",
 * and this constructor then overwrites it with "TemplateFileNotFound".
 */
using System;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.CommonTypes.Exceptions
{
    [Serializable]
    public sealed class GetReportParamFileNotFoundException : GetReportParamException
    {
        public GetReportParamFileNotFoundException(string message, ILog log) : base(message, log)
        {
            Code = "TemplateFileNotFound";
        }

        public GetReportParamFileNotFoundException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
            Code = "TemplateFileNotFound";
        }
    }
}
