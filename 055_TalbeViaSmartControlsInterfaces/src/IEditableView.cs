/*
 * Extends IView with an edit cycle. BeginEdit reports success as a bool, while CancelEdit, EndEdit
 * and Save return nothing. IsEdited is read-only, and the parent object and its archive flag are
 * settable.
 */
using System;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IEditableView : IView
    {
        Boolean IsEdited { get; }
        Boolean IsArchiveParentObject { get; set; }
        IBusinessObject ParentObject { get; set; }

        bool BeginEdit();
        void CancelEdit();
        void EndEdit();

        void Save();
    }
}
