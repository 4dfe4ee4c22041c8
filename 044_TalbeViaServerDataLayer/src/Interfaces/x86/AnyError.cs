/*
 * Serializable holder for a single error message string.
 */
using System;

namespace TalbeVia.Server.DataLayer.Interfaces.x86
{
    [Serializable]
    public sealed class AnyError
    {
        public string ErrorMessage { get; set; }
    }
}
