/*
 * Serializable type built from a LicenseManagerException; it keeps no fields of its own.
 */
using System;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.Faults {
    [Serializable]
    public sealed class LicenseManagerFault {

        public LicenseManagerFault(LicenseManagerException e) {
            
        }
    }
}
