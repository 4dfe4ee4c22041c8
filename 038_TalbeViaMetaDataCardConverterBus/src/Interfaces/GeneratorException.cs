using System;

using TalbeVia.Common.Interfaces.Exceptions;

using log4net;

namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    /// <summary>
    /// Highlevel RGen error
    /// </summary>
    public class GeneratorException : LoggedException
    {
        /// <summary> .ctor </summary>
        public GeneratorException(string message, ILog log) : base(message, log) { }

        /// <summary> .ctor </summary>
        public GeneratorException(ILog log, string format, params object[] args) : base(String.Format(format, args), log) { }
    }
}
