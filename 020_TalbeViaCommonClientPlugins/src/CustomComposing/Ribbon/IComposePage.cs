/*
 * A ribbon page wrapper that exposes its groups, its name and a TagForButtons object.
 */
namespace TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon
{
	public interface IComposePage
	{
		IComGroupCollection Groups { get; }
		string Name { get; }
		object TagForButtons { get; }
	}
}
