/*
 * Disposable document picker shown over an owner window, exposing the selected document and the
 * folder business object.
 */
using System;
using System.Windows.Forms;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    public interface ISelectDocumentForm : IDisposable
    {
        IDocumentViewDocument SelectedObject { get; }
        IBusinessObject FolderSelectedObject { get; }
        DialogResult ShowDialogForeground(IWin32Window ownerForm);
    }
}
