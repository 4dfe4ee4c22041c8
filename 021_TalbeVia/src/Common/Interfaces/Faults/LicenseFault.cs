/*
 * Serializable type built from a LicenceException; it declares no members holding exception data.
 */
using System;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.Faults
{
    [Serializable]
    public sealed class LicenseFault
    {
        public LicenseFault(LicenceException e)
        {
            
        }
    }
}
