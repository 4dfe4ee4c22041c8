/*
 * Disposable control reporting its focus state and raising GotFocus and LostFocus.
 */
using System;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch
{
    public interface ISelectableControl : IDisposable
    {
        bool IsFocused { get; }

        event EventHandler GotFocus;

        event EventHandler LostFocus;
    }
}
