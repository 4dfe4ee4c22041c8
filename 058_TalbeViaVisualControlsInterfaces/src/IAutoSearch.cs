/*
 * Auto-search contract that combines search settings and disposal with detaching, starting and
 * stopping a search, popup item selection and popup state.
 */
using System;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;

namespace TalbeVia.VisualControls.Interfaces
{
    public interface IAutoSearch : ISearchSettings, IDisposable
    {
        void Detach();

        event EventHandler StartSearching;
        void StopSearch();

        event EventHandler<AutoSearchSelectionEventArgs> PopupItemSelected;
        bool PopupIsOpen { get; }
    }
}
