using System;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.Faults {
    [Serializable]
    public sealed class OperationDeniedFault {

        /// <summary>
        /// Reason is not filled from the exception and stays null unless it is set afterwards.
        /// </summary>
        public OperationDeniedFault(OperationDeniedException e) {
        }

        public String Reason { get; set; }
    }
}
