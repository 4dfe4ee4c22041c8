/*
 * A page category wrapper that exposes its pages, its name and a TagForButtons object.
 */
namespace TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon
{
	public interface IComposePageCategory
	{
		IComPageCollection Pages { get; }
		string Name { get; }
		object TagForButtons { get; }
	}
}
