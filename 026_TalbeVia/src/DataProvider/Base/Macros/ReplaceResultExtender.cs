/*
 * Tests the flags a macro replacement builds up. Every check requires SingleReplacement, meaning
 * one macro token made up the whole source string, and most then add a condition on how that macro
 * resolved.
 */
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.DataProvider.Base.Macros
{
    public static class ReplaceResultExtender
    {
        public static bool IsSafeSQL(this ReplaceResult result)
        {
            // For example, "%ID%" resolved into a command parameter gives SingleReplacement plus
            // Parameters, and this returns true.
            return ((result & ReplaceResult.SingleReplacement) != 0) &&
                   ((result & (ReplaceResult.Parameters | ReplaceResult.WrappedText)) != 0);
        }

        public static bool IsSafeValue(this ReplaceResult result)
        {
            return ((result & ReplaceResult.SingleReplacement) != 0) &&
                   ((result & ReplaceResult.ResolvedValue) != 0);
        }

        public static bool IsSafeData(this ReplaceResult result)
        {
            return (result & ReplaceResult.SingleReplacement) != 0;
        }
    }
}
