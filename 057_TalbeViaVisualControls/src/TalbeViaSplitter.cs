/*
 * Splitter registered with the TalbeVia designer as Splitter in the simple-elements category; it
 * keeps the base Splitter behaviour and adds a hidden Control property that returns itself and an
 * always-empty ControllerType.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls
{
	/// <summary>
	/// Разделитель
	/// </summary>
    [TalbeViaCategory("Простые элементы")]
    [TalbeViaDisplayName("Разделитель")]
    [TalbeViaDescription("Элемент для отображения разделителя")]
    [TypeConverter(typeof(ControlConverter))]
    [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
    [TalbeViaVisualControl("Splitter")]
    public class TalbeViaSplitter : System.Windows.Forms.Splitter
    {
        /// <summary>
        /// Adds nothing beyond the base constructor.
        /// </summary>
        public TalbeViaSplitter() : base()
        {
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Основные свойства")]
        [DisplayName("Элемент управления")]
        [Browsable(false)]
        public Control Control
        {
            get { return this; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string ControllerType
        {
            // Assigned values are discarded, so reads always return an empty string.
            get { return ""; }
            set { }
        }
	}
}
