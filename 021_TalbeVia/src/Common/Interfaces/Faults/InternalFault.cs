/*
 * Serializable type built from a LoggedException; it keeps no fields of its own.
 */
using System;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.Faults
{
    [Serializable]
    public sealed class InternalFault
    {

        public InternalFault(LoggedException e)
        {
            
        }
    }
}
