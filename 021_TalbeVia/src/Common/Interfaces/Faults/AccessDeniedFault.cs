/*
 * Serializable fault that carries over the Data dictionary of the AccessDeniedException it is
 * built from.
 */
using System;
using System.Collections;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.Faults {
    [Serializable]
    public sealed class AccessDeniedFault {

        public AccessDeniedFault( AccessDeniedException e ) {
            Data = e.Data;
        }

        public IDictionary Data { get; set; }
    }
}
