/*
 * Panel control for the TalbeVia designer that keeps its background picture in the DevExpress
 * appearance instead of the base BackgroundImage. The BackgroundImage property hides the inherited
 * one, writes to Appearance.Image and also passes the image to the converter field.
 * SaveBackGroundImage and SaveBackGroundImageString read from and write to that same converter,
 * and the static OnSetImage is handed to the converter as its callback.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Панель
    /// </summary>
    [TalbeViaVisualControl("Panel")]
    [TalbeViaCategory("Простые элементы")]
    [TalbeViaDisplayName("Панель")]
    [TalbeViaDescription("Элемент для отображения панели")]
    [TypeConverter(typeof(ControlConverter))]
    [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
    public class TalbeViaPanel : DevExpress.XtraEditors.PanelControl
    {
        /// <summary>
        /// One converter per panel, shared by the image setter and both Save properties and built
        /// with OnSetImage as its callback.
        /// </summary>
        private readonly ImageConverter imageSaver = new ImageConverter(OnSetImage);

        /// <summary>
        /// Assigns a loaded image to Appearance.Image when the control is this panel, else to the
        /// control's BackgroundImage.
        /// </summary>
        private static void OnSetImage(Control control, Image image)
        {
            TalbeViaPanel panel = control as TalbeViaPanel;
            if (panel != null)
                panel.Appearance.Image = image;
            else
                control.BackgroundImage = image;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Основные свойства")]
        [DisplayName("Элемент управления")]
        public Control Control
        {
            get { return this; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ControllerType
        {
            // Always empty, and the setter discards its value, so this panel reports no controller
            // type.
            get { return ""; }
            set { }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new Image BackgroundImage
        {
            // Reads back through Appearance.Image, so the hidden base BackgroundImage is not
            // consulted here.
            get { return Appearance.Image; }
            set
            {
                Appearance.Image = value;
                // The converter is also told of each new image, since both Save properties read
                // from it.
                imageSaver.OnSetImage(value);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] SaveBackGroundImage
        {
            get { return this.imageSaver.GetBytes(); }
            // The panel itself is passed so the converter has the control to apply the decoded
            // image to.
            set { this.imageSaver.SetBytes(this, value); }
        }

        /// <summary>
        /// Unlike the byte form, this property carries no attribute hiding it from designer
        /// serialization.
        /// </summary>
        public string[] SaveBackGroundImageString
        {
            get { return this.imageSaver.GetString(); }
            set { this.imageSaver.SetString(this, value); }
        }
	}
}
