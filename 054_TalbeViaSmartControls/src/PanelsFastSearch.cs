using System;
using System.Windows.Forms;
using System.Drawing;
using TalbeVia.VisualControls;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Панель быстрого поиска
    /// </summary>
    public partial class PanelsFastSearch : UserControl
    {
        /// <summary>
        /// Ширина контрола с кнопками FastSearchButtonNext и FastSearchButtonLast
        /// </summary>
        private int delta;

        /// <summary>
        /// сохраненный цвет фона SaveBackColor
        /// </summary>
        private Color SaveBackColor;
        /// <summary>
        /// сохраненный цвет текста SaveForeColor
        /// </summary>
        private Color SaveForeColor;
        /// <summary>
        /// цвет фона при внесении значения nullText в FindText
        /// </summary>
        private Color nullBackColor;
        /// <summary>
        /// цвет текста при внесении значения nullText в FindText
        /// </summary>
        private Color nullForeColor;
        /// <summary>
        /// значение, которое вносится в FindText как начальное и как сбрасываемое
        /// </summary>
        private string nullText;
        /// <summary>
        /// Сосотояние клавиши Shift
        /// </summary>
        private bool flShift;
        public delegate void OnSearchNextHandler(object sender, PanelFastSearchEventArgs e);
        event OnSearchNextHandler OnSearchNextEvent;
        /// <summary>
        /// событие на нажатии кнопки btnNext
        /// источник события klik() nextButton
        /// </summary>
        public event OnSearchNextHandler OnSearchNext
        {
            // Subscriptions go to a private field, so only this control can raise the event.
            add { OnSearchNextEvent += value; }
            remove { OnSearchNextEvent -= value; }
        }
        public delegate void OnSearchLastHandler(object sender, PanelFastSearchEventArgs e);
        private event OnSearchLastHandler OnSearchLastEvent;
        /// <summary>
        /// событие на нажатии кнопки btnLast
        /// источник события klik() lastButton
        /// </summary>
        public event OnSearchLastHandler OnSearchLast
        {
            add { this.OnSearchLastEvent += value; }
            remove { this.OnSearchLastEvent -= value; }
        }
        public PanelsFastSearch()
        {
            InitializeComponent();
        }

        /// <summary>
        /// инициализация работы с текстом
        /// </summary>
        private void InitPanelsFastSearch()
        {
            SaveForeColor = FindText.ForeColor;
            nullForeColor = Color.LightGray;
        }

        /// <summary>
        /// вычисление завимисмого прибавления удаления со сменой размера контрола
        /// </summary>
        /// <returns>ширина контрола с кнопками FastSearchButtonNext и FastSearchButtonLast</returns>
        private int Delta()
        {
            return ClientRectangle.Width - (btnNext.Width * 2 + 10);
        }

        /// <summary>
        /// блокирование кнопок пердачи значений
        /// </summary>
        /// <param name="enabled">состояние кнопок</param>
        private void enabledButtons(bool enabled)
        {
            this.btnLast.Enabled = enabled;
            this.btnNext.Enabled = enabled;
        }

        /// <summary>
        /// загрузка панели FastSearchButtons
        /// </summary>
        private void PanelsFastSearch_Load(object sender, EventArgs e)
        {
            nullForeColor = System.Drawing.SystemColors.GrayText;
            // This is the gap between the box and the space left after both buttons, measured once
            // at Load. With a client width of 250 and 23-pixel buttons, Delta() is 250 - 56 = 194,
            // so a 191-wide box gives a gap of 3.
            delta = Delta() - FindText.Width;//устанавливает ширину  кнопок сдвигов
            // With no NullText set yet, this leaves the box empty.
            SetText("");//сбрасывет строку
            // These tooltips are set at Load and overwrite any values assigned to the properties
            // before then.
            ToolTextNextButton = "Поиск следующего значения (F3)";
            ToolTextLastButton = "Поиск предыдущего значения (Shift+F3)";
            ToolFindText = "Введите текст для поиска";

        }
        private void PanelsFastSearch_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the Load gap as the panel resizes: at a client width of 300 the box becomes
            // 300 - 56 - 3 = 241. Until Load has run the gap is 0, so the box takes all of
            // Delta().
            FindText.Width = Delta() - delta;
        }

        /// <summary>
        /// обработка события кнопки tnNext
        /// При нажатии кнопки в klik() передается btnNext как источник события
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNext_Click(object sender, EventArgs e)
        {
            if (this.OnSearchNextEvent != null)
            {
                PanelFastSearchEventArgs panelFastSearchEventArgs = new PanelFastSearchEventArgs(FindText.Text);
                this.OnSearchNextEvent(this, panelFastSearchEventArgs);
            }
        }

        private void btnLast_Click(object sender, EventArgs e)
        {
            if (this.OnSearchLastEvent != null)
            {
                PanelFastSearchEventArgs panelFastSearchEventArgs = new PanelFastSearchEventArgs(FindText.Text);
                this.OnSearchLastEvent(this, panelFastSearchEventArgs);
            }
        }


        private void FindText_TextChanged(object sender, EventArgs e)
        {
            if ((sender is TextBox))
            {
                TextBox textBox = (sender as TextBox);
                // The placeholder counts as empty, so the buttons stay disabled while it shows.
                if (this.IsTextEmpty)
                {
                    this.enabledButtons(false);
                }
                else
                {
                    this.enabledButtons(true);
                }
                this.SetText(textBox.Text);
            }
        }

        private void FindText_KeyPress(object sender, KeyPressEventArgs e)
        {
            char nums = e.KeyChar;
        }

        /// <summary>
        /// обработка нажатия клавиш в FindText
        /// </summary>
        private void FindText_KeyDown(object sender, KeyEventArgs e)
        {
            // Runs on every key, Shift included, so the placeholder is gone before the typed
            // character reaches the box.
            if (this.FindText.Text.Equals(nullText))
            {
                this.FindText.Clear();
            }
            Keys keyCode = e.KeyCode;
            // The flag follows the real Shift state, so F3 pressed with Shift held raises the
            // previous-match event.
            flShift = e.Shift;
            if (keyCode == Keys.ShiftKey)
            {
                return;
            }

            // Enter and F3 raise the events whether or not the box is empty; IsTextEmpty disables
            // only the buttons.
            if ((keyCode == Keys.F3 && !flShift) || keyCode == Keys.Return)
            {
                if (this.OnSearchNextEvent != null)
                {
                    PanelFastSearchEventArgs panelFastSearchEventArgs = new PanelFastSearchEventArgs(FindText.Text);
                    this.OnSearchNextEvent(this, panelFastSearchEventArgs);
                }
            }
            if ((keyCode == Keys.F3 && flShift))
            {
                flShift = false;
                if (this.OnSearchLastEvent != null)
                {
                    PanelFastSearchEventArgs panelFastSearchEventArgs = new PanelFastSearchEventArgs(FindText.Text);
                    this.OnSearchLastEvent(this, panelFastSearchEventArgs);
                }
            }
            // The flag is cleared after each key and read again from the Shift state on the next
            // one.
            flShift = false;
        }

        /// <summary>
        /// строка на панели быстрого поиска
        /// </summary>
        public override String Text
        {
            get
            {
                // The placeholder reads as an empty string, so callers never get it back as search
                // text.
                if (!IsTextEmpty)
                {
                    return FindText.Text;
                }
                else
                {
                    return String.Empty;
                }
            }
            // The value is written as given, with no placeholder check.
            set { FindText.Text = value; }
        }

        /// <summary>
        /// установка иконки кнопки btnNext
        /// </summary>
        public Icon SetImageButtonNext
        {
            set { this.setImageButton(btnNext.Name, value); }
        }

        /// <summary>
        /// установка иконки кнопки btnLast
        /// </summary>
        public Icon SetImageButtonLast
        {
            set { this.setImageButton(btnLast.Name, value); }
        }

        /// <summary>
        /// строка по которой сбрасывается содержимое тексового поля
        /// </summary>
        public String NullText
        {
            get { return this.nullText; }
            set
            {
                // Setting a non-empty NullText does not put it into the box; it appears when the
                // box loses focus while empty. A null or empty NullText clears the box instead.
                this.nullText = value;
                this.SetText(value);
            }
        }

        /// <summary>
        /// цвет текста при установке значения nullText
        /// </summary>
        public Color NullForeColor { get { return this.nullForeColor; } set { this.nullForeColor = value; } }

        /// <summary>
        /// цвет фона при установке значения nullText
        /// </summary>
        public Color NullBackColor { get { return this.nullBackColor; } set { this.nullBackColor = value; } }

        /// <summary>
        /// проверка: является ли текст в тестовом поле FindText
        /// пустым, равным nullText или null
        /// </summary>
        public virtual Boolean IsTextEmpty
        {
            // FindText.Text is never null, so Equals works even when nullText is null.
            get { return FindText.Text.Equals(nullText) || String.IsNullOrEmpty(FindText.Text); }
        }

        /// <summary>
        /// текст подсказки для кнопки btnNext
        /// </summary>
        public String ToolTextNextButton
        {
            get { return toolTip1.GetToolTip(this.btnNext); }
            set { toolTip1.SetToolTip(this.btnNext, value); }
        }

        /// <summary>
        /// текст подсказки для кнопки btnLast
        /// </summary>
        public String ToolTextLastButton
        {
            get { return toolTip1.GetToolTip(this.btnLast); }
            set { toolTip1.SetToolTip(this.btnLast, value); }
        }

        /// <summary>
        /// текст подсказки для FindText
        /// </summary>
        public String ToolFindText
        {
            get { return toolTip1.GetToolTip(this.FindText); }
            set { toolTip1.SetToolTip(this.FindText, value); }
        }

        /// <summary>
        /// сохранение значка на кнопке
        /// </summary>
        /// <param name="ButtonName">имя кнопки</param>
        /// <param name="image">значок</param>
        protected virtual void setImageButton(String ButtonName, Icon image)
        {
            // Only direct children of this panel with that Name are found; for any other control
            // the call does nothing.
            if (this.Controls[ButtonName] is TalbeViaButton)
            {
                TalbeViaButton button = this.Controls[ButtonName] as TalbeViaButton;
                // Replacing the image stored under the button's name keeps one image per button,
                // however often the icon is set.
                if (this.imageList1.Images.ContainsKey(ButtonName))
                {
                    this.imageList1.Images.RemoveByKey(ButtonName);
                }
                this.imageList1.Images.Add(ButtonName, image);
                // The index is read back by key after the add, because RemoveByKey shifts the
                // indexes of the images that follow the removed one.
                button.ImageIndex = this.imageList1.Images.IndexOfKey(ButtonName);
            }
        }

        /// <summary>
        /// проверка на внесение значения в тектовое поле FindText
        /// </summary>
        /// <param name="text">текст из тестового поля FindText</param>
        protected virtual void SetText(String text)
        {
            if (String.IsNullOrEmpty(nullText))
            {
                FindText.Text = text != nullText ? text : String.Empty;
                FindText.ForeColor = SaveForeColor;
            }
            else
            {
                if (!String.IsNullOrEmpty(FindText.Text) && !FindText.Text.Equals(nullText))
                {
                    FindText.ForeColor = SaveForeColor;
                }
            }
        }

        private void FindText_Enter(object sender, EventArgs e)
        {
            // The placeholder is removed on focus so typing starts in an empty box; the change
            // also raises TextChanged.
            if (FindText.Text.Equals(nullText))
            {
                FindText.Clear();
                FindText.ForeColor = nullForeColor;
            }
        }

        private void FindText_Leave(object sender, EventArgs e)
        {
            if (FindText.Text.Length == 0)
            {
                // With no NullText set, this leaves the box empty.
                FindText.Text = nullText;
                FindText.ForeColor = SaveForeColor;
            }
        }

        private void PanelsFastSearch_Resize(object sender, EventArgs e)
        {
            // The buttons follow the right edge: at width 250, btnNext sits at 226 and btnLast at
            // 197.
            this.btnNext.Left = this.Width - 24;
            this.btnLast.Left = this.btnNext.Left - 29;
        }

    }
}
