/*
 * Marks an invalid UI operation as a GuiException subtype with no own state; each constructor
 * forwards its arguments unchanged to GuiException.
 */
using System;
using System.Runtime.Serialization;

using log4net;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Exceptions {
   [Serializable()]
   public class InvalidUIOperationException : GuiException {
      public InvalidUIOperationException(string message, ILog log) : base(message, log) {}

      /// <summary>
      /// Formatting, and any FormatException from it, happens in GuiException.
      /// </summary>
      public InvalidUIOperationException(ILog log, string format, params object[] args)
         : base(log, format, args) {
      }


      // This constructor is needed for serialization.
      public InvalidUIOperationException(SerializationInfo info, StreamingContext context) : base(info, context) {  }
   }
}
