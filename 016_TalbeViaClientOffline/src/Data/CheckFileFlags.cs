/*
 * Bit flags for file checks; each member is a distinct bit, so IncludeMain | ThrowOnMissingFile
 * combines to 0x11.
 */
using System;

namespace TalbeVia.Client.Offline.Data
{
    [Flags]
    public enum CheckFileFlags
    {
       IncludeMain = 0x01,
       IncludeTemp = 0x02,
       DeleteOnHashMismatch =0x04,
       ThrowOnHashMismatch = 0x08,
       ThrowOnMissingFile = 0x10,
    }
}
