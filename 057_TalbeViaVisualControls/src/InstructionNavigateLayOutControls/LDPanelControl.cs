using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.GuiBase.Interfaces;


namespace TalbeVia.VisualControls.InstructionNavigateLayOutControls
{
    /// <summary>
    /// Панель разметки карточки поручения: прокрутка содержимого и признак привязки к данным.
    /// </summary>
    public class LDPanelControl : PanelControl, IDataBindableControl
    {
        private bool boundToData = true;

        [Category("Основные свойства")]
        [DefaultValue(true)]
        [Description("Привязан ли элемент к данным")]
        public bool BoundToData
        {
            get { return boundToData; }
            set { boundToData = value; }
        }

        /// <summary>
        /// Прокручивать ли содержимое панели
        /// </summary>
        [Category("Основные свойства")]
        public bool autoScroll
        {
            get { return AutoScroll; }
            set { AutoScroll = value; }
        }

        /// <summary>
        /// Сообщать ли о прокрутке колесом мыши событием Scroll
        /// </summary>
        [DefaultValue(false)]
        public bool FireScrollEventOnMouseWheel { get; set; }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (FireScrollEventOnMouseWheel)
            {
                OnScroll(new ScrollEventArgs(ScrollEventType.ThumbPosition, VerticalScroll.Value, ScrollOrientation.VerticalScroll));
            }
        }
    }
}
