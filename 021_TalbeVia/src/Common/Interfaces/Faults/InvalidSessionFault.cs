/*
 * Serializable type built from an InvalidSessionException; it keeps no fields of its own.
 */
using System;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.Faults
{
    [Serializable]
    public sealed class InvalidSessionFault {

        public InvalidSessionFault(InvalidSessionException e) {
            
        }
    }
}
