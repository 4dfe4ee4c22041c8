using System;

namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Назначает типу контрола собственный локализатор: ActivatorType - тип ILocalizerActivator
	/// с открытым конструктором без параметров.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class LocalizerAttribute : Attribute
	{
		public LocalizerAttribute(Type activatorType)
		{
			ActivatorType = activatorType;
		}

		public Type ActivatorType { get; private set; }
	}
}
