/*
 * Two day categories; Holiday, listed first, is the zero default value.
 */
namespace TalbeVia.Client.Core.Utils
{
	public enum ExclusiveDayType
	{
		Holiday,
		Weekday
	}
}
