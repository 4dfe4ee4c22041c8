/*
 * ReportingException subtype named for a missing template; it holds no fields, and every
 * constructor forwards its arguments straight to the base.
 */
using System;
using System.Runtime.Serialization;
using log4net;

namespace TalbeVia.Reporting.Common.Exceptions
{
    [Serializable]
    public class ReportingTemplateNotFoundException : ReportingException
    {
        public ReportingTemplateNotFoundException(string message, ILog log)
            : base(message, log)
        {
        }

        public ReportingTemplateNotFoundException(string message, Exception inner, ILog log)
            : base(message, inner, log)
        {
        }

        /// <summary>
        /// Passes format and args on unformatted; ReportingException formats them, so an explicitly
        /// null args array surfaces as ArgumentNullException from String.Format.
        /// </summary>
        public ReportingTemplateNotFoundException(ILog log, string format, params object[] args)
            : base(log, format, args)
        {
        }

        protected ReportingTemplateNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
