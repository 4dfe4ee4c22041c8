/*
 * A DevExpress group panel that the designer attributes register as a simple grouping element. It
 * returns itself as its Control, and its ControllerType always reads as an empty string.
 */
using System.Windows.Forms;
using System.ComponentModel;
using TalbeVia.VisualControls.Interfaces;
using System.Windows.Forms.Design;
using DevExpress.XtraEditors;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Панель группировки элементов
    /// </summary>
    [TalbeViaDisplayName("Панель группировки")]
    [TalbeViaVisualControl(@"GroupBox")]
    [TalbeViaCategory(@"Простые элементы")]
    [TalbeViaDescription("Элемент для отображения панели группировки")]
    [TypeConverter(typeof(ControlConverter))]
    [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
    public class TalbeViaGroupBox : GroupControl
    {
        [Category("Основные свойства"), 
         DisplayName("Элемент управления"),
		  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)]
        public Control Control
        {
            // Returns this panel, so code that asks for the underlying control gets the same
            // instance.
            get { return this; }
        }

		  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)]
		  public string ControllerType
		  {
			get { return ""; }
			// Assignments are discarded, so the getter stays an empty string.
			set {}
		  }

    }

}
