/*
 * Disposable journal picker shown as a dialog over an owner window, exposing the selected business
 * object.
 */
using System;
using System.Windows.Forms;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    public interface ISelectJournalForm : IDisposable
    {
        IBusinessObject SelectedObject { get; }
        DialogResult ShowDialog(IWin32Window ownerForm);
    }
}
