/*
 * A control passed to the form factory; Initialize receives both the plug-in form and the
 * composable form.
 */
using TalbeVia.Common.Client.Plugins.CustomComposing;

namespace TalbeVia.Common.Client.Plugins
{
	public interface IPluginControl
	{
		void Initialize(IPluginForm form, IComposableForm composableForm);
	}
}
