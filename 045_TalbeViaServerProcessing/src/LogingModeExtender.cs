/*
 * Extension methods that test whether the Success or Error flag is set in a LoggingMode value,
 * ignoring any other flags.
 */
namespace TalbeVia.Server.Processing
{
    public static class LogingModeExtender
    {
        public static bool LogSucessEnabled(this LoggingMode mode)
        {
            return (mode & LoggingMode.Success) != 0;
        }

        public static bool LogErrorEnabled(this LoggingMode mode)
        {
            return (mode & LoggingMode.Error) != 0;    
        }
    }


}
