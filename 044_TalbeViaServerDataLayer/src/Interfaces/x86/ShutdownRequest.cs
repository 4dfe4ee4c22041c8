/*
 * Empty serializable message whose meaning comes only from its type.
 */
using System;

namespace TalbeVia.Server.DataLayer.Interfaces.x86
{
    [Serializable]
    public sealed class ShutdownRequest
    {
    }
}
