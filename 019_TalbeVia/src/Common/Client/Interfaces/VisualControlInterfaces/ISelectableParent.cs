/*
 * Defines the three-way SavedResult outcome and IViewContainer, a view that reports whether
 * storing is needed and links to its form container.
 */
using System.Windows.Forms;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.VisualControls.BusinessObjectCards;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    public enum SavedResult { Success, Failed, Canceled }

    public interface IViewContainer
    {
        bool NeedStoring();

        IFormContainer FormContainer { get; }
    }
}
