/*
 * A client plug-in: it has an Initialize call and a list of form names, and its OnFormCreated
 * receives a created composable form.
 */
using System.Collections.Generic;
using TalbeVia.Common.Client.Plugins.CustomComposing;

namespace TalbeVia.Common.Client.Plugins
{
	public interface IClientPlugin
	{
		void Initialize();
		void OnFormCreated(IComposableForm form);
		IEnumerable<string> FormNames { get; }
	}
}
