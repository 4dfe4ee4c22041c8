/*
 * Handles a missing template directory. The base constructor first sets Code to
 * "GetReportParamsError", and this constructor then overwrites it with "TemplateDirNotFound".
 */
using System;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.CommonTypes.Exceptions
{
    [Serializable]
    public sealed class GetReportParamDirNotFoundException : GetReportParamException
    {
        public GetReportParamDirNotFoundException(string message, ILog log) : base(message, log)
        {
            Code = "TemplateDirNotFound";
        }

        public GetReportParamDirNotFoundException(string message, Exception innerException, ILog log)
            : base(message, innerException, log)
        {
            Code = "TemplateDirNotFound";
        }
    }
}
