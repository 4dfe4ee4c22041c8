/*
 * Holds two fixed Version constants as shared read-only static fields.
 */
using System;
namespace TalbeVia.Server.DataLayer.Interfaces
{
    public static class VersionData
    {
        public static readonly Version GuidVersion = new Version(2, 0, 8, 27);
        public static readonly Version NativeKeysVersion2 = new Version(3, 2);
    }
}
