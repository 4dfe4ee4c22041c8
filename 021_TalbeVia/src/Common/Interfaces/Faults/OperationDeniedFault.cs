/*
 * Serializable fault that keeps only the Reason text of the OperationDeniedException it is built
 * from.
 */
using System;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.Faults {
    [Serializable]
    public sealed class OperationDeniedFault {

        public OperationDeniedFault(OperationDeniedException e) {
            Reason = e.Reason;
        }

        public String Reason { get; set; }
    }
}
