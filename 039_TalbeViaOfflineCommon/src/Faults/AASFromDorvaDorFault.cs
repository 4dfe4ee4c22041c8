/*
 * Serializable fault that can wrap a second fault object, typed only as object, in AppServerFault.
 * The KnownType list names the TalbeVia.Common.Interfaces fault types that a data contract
 * serializer may meet in that untyped slot. A type outside the list stored there can fail to
 * serialize under that serializer.
 */
using System;
using System.Runtime.Serialization;

namespace TalbeVia.Offline.Common.Faults
{
    [Serializable]
    [KnownType(typeof (TalbeVia.Common.Interfaces.Faults.AuthenticationFault))]
    [KnownType(typeof (TalbeVia.Common.Interfaces.Faults.ReportFault))]
    [KnownType(typeof (TalbeVia.Common.Interfaces.Faults.ValidationFault))]
    [KnownType(typeof (TalbeVia.Common.Interfaces.Faults.LicenseManagerFault))]
    [KnownType(typeof (TalbeVia.Common.Interfaces.Faults.LockFault))]
    [KnownType(typeof (TalbeVia.Common.Interfaces.Faults.DocumentServerFault))]
    [KnownType(typeof (TalbeVia.Common.Interfaces.Faults.InternalFault))]
    [KnownType(typeof (TalbeVia.Common.Interfaces.Faults.AccessDeniedFault))]
    [KnownType(typeof (TalbeVia.Common.Interfaces.Faults.InvalidSessionFault))]
    [KnownType(typeof (TalbeVia.Common.Interfaces.Faults.LicenseFault))]
    public sealed class AASFromDorvaDorFault : AASBaseFault
    {
        public AASFromDorvaDorFault(Exception ex)
        {
        }

        /// <summary>
        /// Only this overload fills AppServerFault; the single-argument one leaves it null.
        /// </summary>
        public AASFromDorvaDorFault(Exception ex, object appServerFault)
        {
            AppServerFault = appServerFault;
        }

        public object AppServerFault { get; set; }
    }
}
