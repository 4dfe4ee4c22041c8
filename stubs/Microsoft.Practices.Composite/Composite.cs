// Stand-in for Microsoft.Practices.Composite: event data, module contract and the regions namespace.
using System;

namespace Microsoft.Practices.Composite.Events
{
	/// <summary>
	/// Event arguments that carry one value.
	/// </summary>
	public class DataEventArgs<TData> : EventArgs
	{
		public DataEventArgs(TData value)
		{
			Value = value;
		}

		public TData Value { get; private set; }
	}
}

namespace Microsoft.Practices.Composite.Modularity
{
	/// <summary>
	/// A module that registers its services when it is initialized.
	/// </summary>
	public interface IModule
	{
		void Initialize();
	}

	/// <summary>
	/// Names a module class.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ModuleAttribute : Attribute
	{
		public string ModuleName { get; set; }
	}
}

namespace Microsoft.Practices.Composite.Regions
{
	/// <summary>
	/// The regions of a shell, found by name (the namespace the region names are kept for).
	/// </summary>
	public interface IRegionManager
	{
	}
}
