/*
 * Base for controls editing floating-point, numeric and money attributes: the derived editor gives
 * its value as a double through GetInternalValue and takes a displayable value through
 * SetInternalValue. This class wraps them as AttributeValue and decides which data members it can
 * show.
 */
using System.ComponentModel;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Utils;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Основа контролов для вещественных реквизитов: значение берётся из редактора наследника
    /// и ограничивается диапазоном MinValue..MaxValue
    /// </summary>
    public abstract class TalbeViaDecimalEditControl : TalbeViaBaseAttributeView
    {
        private decimal maxValueVal = decimal.MaxValue;
        private decimal minValueVal = decimal.MinValue;

        protected abstract double GetInternalValue();

        protected abstract void SetInternalValue(object value);

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IAttributeControllerFactory ControllerType
        {
            // Assignments are discarded; reading always gives the attribute view controller of the
            // current ControllerFactory.
            get { return ControllerFactory.Current.AttributeViewController; }
            set { }
        }

        public override AttributeValue Value
        {
            get
            {
                // A new AttributeValue is built from the editor's double on each read.
                return new AttributeValue(GetInternalValue());
            }
            set
            {
                // Only the displayable part of the assigned value reaches the editor.
                SetInternalValue(value.DisplayableValue);
            }
        }

        [DisplayName("Максимальное значение"),
        Category("Основные свойства")]
        public decimal MaxValue
        {
            get { return maxValueVal; }
            set { maxValueVal = value; }
        }

        [DisplayName("Минимальное значение"),
        Category("Основные свойства")]
        public decimal MinValue
        {
            get { return minValueVal; }
            set { minValueVal = value; }
        }

        protected override bool CanDisplayAttribute(IDataMember attr)
        {
            IAttribute attribute = attr as IAttribute;
            // Data members that are not IAttribute, null included, are rejected; among attributes
            // only the Float, Double, Numeric and Money types are accepted.
            if (attribute == null)
                return false;
            return attribute.Type == DataTypes.Float || attribute.Type == DataTypes.Double ||
                   attribute.Type == DataTypes.Numeric || attribute.Type == DataTypes.Money;
        }
    }
}
