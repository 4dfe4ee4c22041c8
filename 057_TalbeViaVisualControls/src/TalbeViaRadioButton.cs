/*
 * Radio button for the TalbeVia visual designer: its attributes register it as RadioButton, and it
 * adds a Control property that returns itself plus an always-empty ControllerType, both hidden
 * from the property grid and from designer serialization.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// The TalbeVia attributes place this control in the toolbox's simple-elements category with
    /// its display name and description.
    /// </summary>
    [TypeConverter(typeof(ControlConverter))]
    [TalbeViaVisualControl("RadioButton")]
    [TalbeViaCategory("Простые элементы")]
    [TalbeViaDisplayName("Переключатель")]
    [TalbeViaDescription("Элемент переключатель")]
    [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
    public class TalbeViaRadioButton : RadioButton
    {
        [Category("Основные свойства")]
        [DisplayName("Элемент управления")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Control Control
        {
            // Returns the instance itself, giving callers a plain Control reference to this radio
            // button.
            get { return this; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ControllerType
        {
            // Always empty; the setter ignores any assigned value.
            get { return ""; }
            set { }
        }
    }
}
