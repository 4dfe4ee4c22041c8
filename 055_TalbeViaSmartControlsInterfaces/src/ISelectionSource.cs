/*
 * A view that exposes its selection as SelectedObject and FullSelection, together with
 * SelectedCount. It raises SelectedObjectChanged and ItemActivate.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface ISelectionSource : IView
	{
        IViewableObject[] FullSelection { get; }
        event EventHandler ItemActivate;
        IDocumentViewDocument SelectedObject { get;}
        event EventHandler SelectedObjectChanged;

        /// <summary>
        /// Количество выделенных документов в гриде
        /// </summary>
        int SelectedCount { get; }

	}
}
