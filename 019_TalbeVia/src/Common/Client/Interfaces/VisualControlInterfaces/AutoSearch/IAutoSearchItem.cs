/*
 * One auto-search suggestion keyed by a CompoundKey, with entity name and display texts; Check
 * tests typed text, with or without a list of excluded items.
 */
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch
{
    public interface IAutoSearchItem
    {
        CompoundKey Id { get; }
        string EntityName { get; }
        string DisplayText { get; }

        bool Check(string text, IList<string> exceptItems);

        bool Check(string text);

        string AdvancedText { get; }
    }
}
