/*
 * Adds a typed GetService<T> that casts GetServiceByType's result, so a mismatched type throws
 * InvalidCastException.
 */
namespace TalbeVia.Common.Client.Plugins.CustomComposing
{
	public static class IComposableFormHelper
	{
		public static T GetService<T>(this IComposableForm form)
		{
			return (T)form.GetServiceByType(typeof (T));
		}
	}
}
