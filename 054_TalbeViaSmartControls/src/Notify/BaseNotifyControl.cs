/*
 * Shows DevExpress alert windows with truncated texts, two extra caption lines drawn by hand, and
 * a click rule that depends on where the cursor is. Show trims the texts, and the base control
 * then raises BeforeFormShow, where the new form gets its size, opacity and event handlers. Shown
 * measures the custom-button area, MouseMove classifies the cursor zone, and MouseClick uses that
 * zone to raise AlertClick by hand. The last form and its closing location are held in static
 * properties, so they are shared by every instance: the next window opens where the last one
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Alerter;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.Notify
{
    public abstract class BaseNotifyControl : AlertControl
    {
        /// <summary>
        /// Backs Opacity; 0 gives a fully opaque window (1.0).
        /// </summary>
        private int _transparency = 0;

        public bool SingleWindow { get; set; }

        #region private properties

        /// <summary>
        /// Stays Point.Empty until the first window closes, so the first window uses the default
        /// placement.
        /// </summary>
        private static Point LastFormLocation { get; set; }

        /// <summary>
        /// Written by MouseMove and read by MouseClick, so a click acts on the zone from the most
        /// recent move.
        /// </summary>
        private CursorZoneType CurrentCursorZone { get; set; }

        /// <summary>
        /// Width is the right edge of the rightmost custom button, and Height is the y where the
        /// button strip begins; Size.Empty means no buttons have been measured yet.
        /// </summary>
        private Size CustomButtonsZone { get; set; }

        /// <summary>
        /// Set by the AlertClick event and cleared after every mouse click, so one click never
        /// raises AlertClick twice.
        /// </summary>
        private bool AlertClickRaised { get; set; }
        /// <summary>
        /// The most recently shown form across all instances. It is cleared on FormClosed and used
        /// by Close and by SingleWindow.
        /// </summary>
        private static AlertForm CurrentAlertForm { get; set; }

        #endregion

        #region properties

        public Size Size { get; set; }

        /// <summary>
        /// The integer subtraction runs before the double division; for example, Transparency 30
        /// gives (100-30)/100d = 0.7.
        /// </summary>
        private double Opacity
        {
            get
            {
                return ((100 - _transparency) / 100d);
            }
        }

        public int Transparency
        {
            get
            {
                return _transparency;
            }
            set
            {
                // Values above 80 throw, so the window never drops below 0.2 opacity.
                if (value > 80)
                {
                    throw new Exception("Значение должно быть в пределах от 0 до 80");
                }
                _transparency = value;
            }
        }

        private string Caption { get; set; }

        public int CaptionMaxLength { get; set; }

        public Font CaptionFont { get; set; }

        private string Caption2 { get; set; }

        public int Caption2MaxLength { get; set; }

        public Font Caption2Font { get; set; }

        public int SubjectMaxLength { get; set; }

        private Font _subjectFont;

        public Font SubjectFont
        {
            get
            {
                return _subjectFont;
            }
            set
            {
                _subjectFont = value;
                AppearanceCaption.Font = _subjectFont;
            }
        }

        public int TextMaxLength { get; set; }

        private Font _textFont;

        public Font TextFont
        {
            get
            {
                return _textFont;
            }
            set
            {
                _textFont = value;
                AppearanceText.Font = _textFont;
                // TextFont must not be set to null, because its family and size are read here to
                // build the underlined hot-track font.
                AppearanceHotTrackedText.Font = new Font(_textFont.FontFamily, _textFont.Size, FontStyle.Underline);
            }
        }
        #endregion

        protected BaseNotifyControl()
        {
            // подписка на событие отрисации уведомления
            BeforeFormShow += NotifyWindow_BeforeFormShow;
        }

        #region event's handlers
        void NotifyWindow_BeforeFormShow(object sender, AlertFormEventArgs e)
        {
            // запоминаем последнюю форму
            CurrentAlertForm = (AlertForm)e.AlertForm;

            // Clears the shared reference once the window is gone, so Close and SingleWindow skip
            // it.
            CurrentAlertForm.FormClosed += CurrentAlertForm_FormClosed;
            // определим по необходимости размер окна 
            if (Size != Size.Empty)
            {
                // Size.Empty keeps the size that the base control picked.
                CurrentAlertForm.Size = Size;
            }

            // если есть вв. прозрачность
            CurrentAlertForm.OpacityLevel = Opacity;

            // переопределение отрисовки
            CurrentAlertForm.Paint += CurrentAlertForm_Paint;

            // устанавливаем координаты закрытия последнего окна       
            CurrentAlertForm.FormClosing += CurrentAlertForm_FormClosing;

            // подписываемся на клики внутри окна
            CurrentAlertForm.MouseClick += CurrentAlertForm_MouseClick;

            // подписываемся на мувы
            CurrentAlertForm.MouseMove += CurrentAlertForm_MouseMove;

            // подписываемся на загрузку извещения
            CurrentAlertForm.Shown += CurrentAlertForm_Shown;
            // подписка на событие
            AlertClick += NotifyWindow_AlertClick;
        }

        void CurrentAlertForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            CurrentAlertForm = null;
        }

        /// <summary>
        /// Predefined buttons such as close are left out; the result keeps the order of the
        /// collection.
        /// </summary>
        protected List<AlertButton> GetCustomButtons(AlertForm currentForm)
        {
            //пользовательские кнопки на форме
            return currentForm.Buttons.Cast<AlertButton>().Where(alertButton => !alertButton.Predefined).ToList();
        }

        void CurrentAlertForm_Shown(object sender, EventArgs e)
        {
            // расчитываем размеры // что б можно было курсор подвести и не закрывалась
            var currentForm = (AlertForm)sender;
            // Sets the close-button hint from the "FormsGroup" resources each time a window
            // appears.
            currentForm.Buttons.CloseButton.Hint = TalbeViaResourceManager.Instance.GetString("FormsGroup", "NotifyBtnCloseHint");
            
            if (LastFormLocation!=Point.Empty)
            {
                //установим его на то же место где было последнее пользовательское окно
                currentForm.Location = LastFormLocation;
            }

            // Finds the rightmost custom button by X and the tallest height. For example, buttons
            // at X=5 and X=30 with width 20 and height 16 give a zone width of 50, and on a form
            // 100 high a Height of 100-18=82.
            AlertButton lastButton = null;
            int maxHeight = 0;
            var customButtons = GetCustomButtons(currentForm);
            foreach (var customButton in customButtons)
            {
                if (lastButton != null && customButton.Bounds.Location.X > lastButton.Bounds.Location.X)
                {
                    lastButton = customButton;
                }
                else
                {
                    if (lastButton == null)
                    {
                        lastButton = customButton;
                    }
                }
                if (customButton.Bounds.Height > maxHeight)
                {
                    maxHeight = customButton.Bounds.Height;
                }
            }

            // With no custom buttons, CustomButtonsZone keeps whatever value it held before.
            if (lastButton == null) return;
            maxHeight = maxHeight + 2;
            CustomButtonsZone = new Size(lastButton.Bounds.Location.X + lastButton.Bounds.Size.Width, currentForm.Height - maxHeight); // кнопки пользовательские.
        }
        /// <summary>
        /// Records that the base control raised AlertClick itself, so the MouseClick that follows
        /// does not raise it again.
        /// </summary>
        void NotifyWindow_AlertClick(object sender, AlertClickEventArgs e)
        {
            // подписываемся на клик по извещению
            // взводим дополнительный флаг обработки

            AlertClickRaised = true;
        }

        void CurrentAlertForm_MouseMove(object sender, MouseEventArgs e)
        {
            var currentForm = (AlertForm)sender;
            // определим зону мува
            if (e.Y < 12)
            {
                // The top 12 pixels count as the caption strip.
                CurrentCursorZone = CursorZoneType.Caption;
            }
            else
            {
                // Any x within the close button's width plus 3 pixels of the right edge counts as
                // the close button.
                if (e.X > currentForm.Width - currentForm.Buttons.CloseButton.Bounds.Size.Width - 3)
                {
                    CurrentCursorZone = CursorZoneType.CloseButton;
                }
                else
                {
                    if (CustomButtonsZone != Size.Empty)
                    {
                        // The custom-button zone is the lower-left rectangle below
                        // CustomButtonsZone.Height and left of its Width.
                        if (e.Y>= CustomButtonsZone.Height && e.X<=CustomButtonsZone.Width)
                        {
                            // выбрана зона с кнопками пользователя
                            CurrentCursorZone = CursorZoneType.CustomButtons;
                        }
                        else
                        {
                            CurrentCursorZone = CursorZoneType.AlertClick;
                        }
                    }
                    else
                    {
                        CurrentCursorZone = CursorZoneType.AlertClick;
                    }
                }
            }
            UpdateForm();
        }

        void CurrentAlertForm_MouseClick(object sender, MouseEventArgs e)
        {
            // вызовем событие клика для уведомления вручную,
            // если курсор над формой но не в зоне кнопок пользователя
            if (CurrentCursorZone == CursorZoneType.AlertClick && !AlertClickRaised)
            {
                // The event is raised with no sender data when the base control did not raise it
                // for this click.
                RaiseAlertClick(null, null);
            }
            AlertClickRaised = false;
        }

        void CurrentAlertForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            var currentForm = (AlertForm) sender;
            // Stored statically so that the next window of any instance opens here.
            LastFormLocation = currentForm.Location;
            // Detaches the hand-drawn captions before the form is torn down.
            currentForm.Paint -= CurrentAlertForm_Paint;
        }

        void CurrentAlertForm_Paint(object sender, PaintEventArgs e)
        {
            if (!string.IsNullOrEmpty(Caption))
            {
                // CaptionFont must be set whenever Caption is non-empty. Caption starts at x=5 and
                // Caption2 at x=55, and both end at x=342.
                e.Graphics.DrawString(Caption, CaptionFont, Brushes.Black,
                                      new RectangleF(new PointF(5, 3), new SizeF(337, 50)));
            }
            if (!string.IsNullOrEmpty(Caption2))
            {
                e.Graphics.DrawString(Caption2, Caption2Font, Brushes.Black,
                                      new RectangleF(new PointF(55, 3), new SizeF(287, 50)));
            }
        }

        private void UpdateForm()
        {
        }

        #endregion

        #region protected oeprations
        protected void Close()
        {
            // Only the most recently shown window is closed, even if it belongs to another
            // instance.
            if (CurrentAlertForm != null)
            {
                CurrentAlertForm.Close();
            }
        }

        protected bool Show(string caption, string caption2, string subject, string text, Image image)
        {
            // SingleWindow closes the previous window, which the static reference shares across
            // instances, before the new one opens.
            if (SingleWindow)
            {
                if (CurrentAlertForm!=null)
                {
                    CurrentAlertForm.Close();
                }
            }
            // проверка на длину и соответсвенное сообщение.
            Caption = caption;
            if (Caption != null && CaptionMaxLength > 0 && Caption.Length > CaptionMaxLength)
            {
                // A limit of 0 or less disables the cut. For example, a limit of 10 on a
                // 15-character caption keeps 10 characters and adds "...", giving 13.
                Caption = Caption.Substring(0, CaptionMaxLength) + "...";
            }
            Caption2 = caption2;
            if (Caption2 != null && Caption2MaxLength > 0 && Caption2.Length > Caption2MaxLength)
            {
                Caption2 = Caption2.Substring(0, Caption2MaxLength) + "...";
            }
            if (subject != null && SubjectMaxLength > 0 && subject.Length > SubjectMaxLength)
            {
                subject = subject.Substring(0, SubjectMaxLength) + "...";
            }
            if (text != null && TextMaxLength > 0 && text.Length > TextMaxLength)
            {
                text = text.Substring(0, TextMaxLength) + "...";
            }

            // Only subject and text go to the base alert; Caption and Caption2 are painted by the
            // Paint handler.
            var info = new AlertInfo(subject, text, image);
            // Passing a null owner leaves placement to the base control until Shown moves the form
            // to LastFormLocation.
            Show(null, info);
            return true;
        }
        #endregion

        #region cursor zone type

        /// <summary>
        /// Unknown is the default value, so the zone stays Unknown until the first mouse move.
        /// </summary>
        private enum CursorZoneType
        {

            Unknown,
            Caption,
            CloseButton,
            AlertClick,

            CustomButtons
        }
        #endregion

    }
}
