/*
 * Disposable search returning auto-search items for text, with a maxItems limit and excluded
 * items.
 */
using System;
using System.Collections.Generic;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch
{
    public interface INamesRecognition : IDisposable
    {
        IList<IAutoSearchItem> Search(string text, int maxItems, IList<string> exceptItems);
    }
}
