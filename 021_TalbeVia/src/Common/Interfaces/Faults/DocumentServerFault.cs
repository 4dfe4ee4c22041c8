/*
 * Serializable type built from a DocServerException; it declares no members holding exception
 * data.
 */
using System;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.Faults
{
    [Serializable]
    public sealed class DocumentServerFault
    {

        public DocumentServerFault(DocServerException e)
        {
            
        }
    }
}
