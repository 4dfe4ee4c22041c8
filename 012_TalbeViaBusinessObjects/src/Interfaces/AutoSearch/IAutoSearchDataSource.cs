/*
 * Declares a disposable auto-search source. It returns at most maxItems matches for a text and
 * skips excluded entries, given either as strings or as Guid–string pairs.
 */
using System.Collections.Generic;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;

namespace TalbeVia.BusinessObjects.Interfaces.AutoSearch
{
	public interface IAutoSearchDataSource : System.IDisposable
	{
		IList<IAutoSearchItem> Search(string text, int maxItems, IList<string> exceptItems);
		IList<IAutoSearchItem> Search(string text, int maxItems, IEnumerable<KeyValuePair<System.Guid, string>> exceptItems);
	}
}
