/*
 * Flag values for a macro replacement result; combine with bitwise OR, and None means no flags.
 */
using System;

namespace TalbeVia.DataProvider.Base.Macros
{
    [Flags]
    public enum ReplaceResult
    {
        None = 0x00000000,
        Text = 0x00000001,
        Parameters = 0x00000002,
        WrappedText = 0x00000004,
        ResolvedValue = 0x00000008,
        SingleReplacement = 0x00000400
    }
}
