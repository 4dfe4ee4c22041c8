/*
 * Maps a WCF fault to a client report exception by the fault code name, passing the message, the
 * original fault and the logger along. Unknown codes fall back to a general report exception.
 */
using System;
using System.ServiceModel;

using log4net;

using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Client.Core.LogUtil;
using TalbeVia.Common.Interfaces.Exceptions;

namespace Talbevia.Client.CommonTypes.Exceptions
{
    public static class ReportExceptionsTranslator
    {

        public static Exception Translate(FaultException e, ILog log)
        {
            if (e.Code.Name == "TemplateDirNotFound")
            {
                return new GetReportParamDirNotFoundException(e.Message, e, log);
            }
            if (e.Code.Name == "TemplateFileNotFound")
            {
                return new GetReportParamFileNotFoundException(e.Message, e, log);
            }
            // Shares the exception type of the template-file case, so only the message tells the
            // two apart.
            if (e.Code.Name == "GetReportParamsError")
            {
                return new GetReportParamFileNotFoundException(e.Message, e, log);
            }
            if (e.Code.Name == "CreateReport")
            {
                return new CreateReportException(e.Message, e, log);
            }

            // Any code name not matched exactly, case included, by the checks above ends here.
            return new ReportException(e.Message, e, log);
        }
    }
}
