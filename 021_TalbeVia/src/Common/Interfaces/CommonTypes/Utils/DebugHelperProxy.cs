/*
 * Exposes DebugHelper's IsInteractive and ExceptionOnFail flags publicly, reading and writing them
 * directly on DebugHelper.
 */
namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    public static class DebugHelperProxy
    {
        public static bool IsInteractive
        {
            get { return DebugHelper.IsInteractive; }
            set { DebugHelper.IsInteractive = value; }
        }

        public static bool ExceptionOnFail
        {
            get { return DebugHelper.ExceptionOnFail; }
            set { DebugHelper.ExceptionOnFail = value; }
        }
    }
}
