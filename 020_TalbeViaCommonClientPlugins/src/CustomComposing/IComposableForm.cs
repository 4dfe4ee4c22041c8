/*
 * Exposes a form to plug-ins for composition: its ribbon model, name, underlying IForm, and a
 * lookup of services by interface type.
 */
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;

namespace TalbeVia.Common.Client.Plugins.CustomComposing
{
	public interface IComposableForm
	{
		IComRibbon Ribbon { get; }
		string Name { get; }
		IForm Form { get; }

		object GetServiceByType(System.Type interfaceType);
	}
}
