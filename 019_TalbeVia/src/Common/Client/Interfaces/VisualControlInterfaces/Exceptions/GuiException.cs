/*
 * Exception for GUI-layer errors; each constructor forwards message, optional inner exception and
 * log4net logger to LoggedException, adding no state.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using log4net;

using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Exceptions {
   [Serializable()]
   public class GuiException : LoggedException {
      public GuiException(string message, ILog log) : base(message, log) {}

      /// <summary>
      /// Builds the message with string.Format first, so mismatched placeholders throw
      /// FormatException before the base constructor runs.
      /// </summary>
      public GuiException(ILog log, string format, params object[] args)
         : this(string.Format(format, args), log) {
      }

      public GuiException(string message, Exception innerException, ILog log)
         : base(message, innerException, log) {
      }

      // This constructor is needed for serialization.
      public GuiException(SerializationInfo info, StreamingContext context) : base(info, context) {  }
   }
}
