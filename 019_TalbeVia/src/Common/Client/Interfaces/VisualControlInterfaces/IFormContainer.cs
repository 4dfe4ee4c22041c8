/*
 * Form host: tells whether storing is needed, exposes displayed and sub-displayed objects with a
 * change event, the application, save and close actions, a ForceSaving switch, and a Saved event;
 * InvokeAndWait runs a function with a message and returns its result.
 */
using System;
using System.Windows.Forms;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    public interface IFormContainer
    {
        bool NeedStoring();

        IDocumentViewDocument DisplayedObject { get; }
        IDocumentViewDocument SubDisplayedObject { get; }

        event EventHandler SubDisplayedObjectChanged;

        IApplication Application { get; }

        bool ForceSaving { get; set; }

        void Save();
        void SaveAndClose();
        void Close();

        T InvokeAndWait<T>(Func<T> action, string message);

        event EventHandler<SavedEventArgs> Saved;
    }
}
