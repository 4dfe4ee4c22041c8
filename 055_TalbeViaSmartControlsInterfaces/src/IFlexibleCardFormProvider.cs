/*
 * Supplies the selection and filter-editing forms used by flexible cards, returning interfaces
 * rather than concrete forms.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Интерфейс провайдера вызова форм выбора
    /// </summary>
    public interface IFlexibleCardFormProvider
    {
        /// <summary>
        /// Names the selectable object types as a string array. It also takes captions, a
        /// DataRow-keyed preselection, multiSelect and a document Guid.
        /// </summary>
        ISelectObjectsForm GetSelectObjectsForm(String[] objectTypes, String formCaption, String sourcePanelCaption, String targetPanelCaption,
                Dictionary<System.Data.DataRow, string> selectedObjects, Boolean multiSelect, Guid documentID);

        /// <summary>
        /// Differs from the first overload only in the object types, given as a string-keyed
        /// dictionary with an IConstraint for each type.
        /// </summary>
        ISelectObjectsForm GetSelectObjectsForm(IDictionary<string, IConstraint> objectTypes, string formCaption, string sourcePanelCaption,
                string targetPanelCaption, Dictionary<System.Data.DataRow, string> selectedObjects, bool multiSelect, Guid documentID);

        ISelectionForm GetSelectionForm(String objectType);

        /// <summary>
        /// Pairs an ICustomFilter with an IEntity to build the filter editor.
        /// </summary>
        ICustomFilterEditForm GetCustomFilterEditForm(ICustomFilter customFilter, IEntity entity);
    }
}
