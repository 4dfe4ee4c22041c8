/*
 * Serializable type built from an AuthenticationException; it declares no members holding
 * exception data.
 */
using System;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.Common.Interfaces.Faults
{
    [Serializable]
    public sealed class AuthenticationFault
    {
        public AuthenticationFault(AuthenticationException e)
        {
            
        }
    }
}
