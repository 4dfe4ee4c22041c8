/*
 * Sealed serializable fault built from a SerializerException, adding no fields beyond Message.
 */
using System;
using TalbeVia.CommonTypes.Exceptions;

namespace TalbeVia.Offline.Common.Faults
{
    [Serializable]
    public sealed class AASSerializerFault : AASBaseFault
    {
        public AASSerializerFault(SerializerException ex) {}
    }
}
