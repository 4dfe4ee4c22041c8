/*
 * Both classes expose the same "FaultSubCode" key, used for fault sub-codes in an exception's Data
 * dictionary.
 */
namespace TalbeVia.Common.Interfaces.Exceptions
{
	public static class AuthorizationConstants
	{
		public static string FaultSubCode = "FaultSubCode";
    }

	public class ExceptionConstants
	{
        public static string FaultSubCode = "FaultSubCode";
	}
} //namespace TalbeVia.Common.Interfaces.Exceptions
