/*
 * Disposable pairing of an IEntityAutoSearch with a method that accepts a handler for
 * AutoSearchSelectionEventArgs.
 */
using System;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    public interface IAutoSearchStruct : IDisposable
    {
        void DisposableSubscribePopupContainerItemSelected(EventHandler<AutoSearchSelectionEventArgs> handler);

        IEntityAutoSearch EntityAutoSearch { get; }
    }
}
