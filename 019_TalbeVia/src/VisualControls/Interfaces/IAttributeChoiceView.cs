/*
 * Choice editor for an attribute: filter, source child, columns, display type, and the set of
 * available values.
 */
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Repository;

namespace TalbeVia.VisualControls.Interfaces
{
    public interface IAttributeChoiceView : IAttributeView, IControlledView
    {
        Common.Client.Interfaces.BusinessObjectInterfaces.ICustomFilter Filter { get; set; }
        IChild SourceChild { get; set; }
        IAttributeColumnsCollection AttributeColumns { get; set; }
        /// <summary>
        /// Values can come from this callback, or be set directly from values or an object list
        /// through SetAvailableValues, or be cleared with ClearAvailableValues; OpenSelectDialog
        /// returns an ISelectDialogResult.
        /// </summary>
        GetAttributeValueListDelegate GetVariants { get; set; }
        ListDisplayingType ListVisualType { get; set; }
        void SetOldValue(System.Collections.Generic.IList<AttributeValue> oldValue);
        void ClearAvailableValues();
        void SetAvailableValues(System.Collections.Generic.IEnumerable<AttributeValue> values);
        void SetAvailableValues(BusinessObjects.Interfaces.IObjectList objectList);
        ISelectDialogResult OpenSelectDialog();
    }
}
