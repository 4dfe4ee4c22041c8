using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.SmartControls.Interfaces;
using System.Drawing;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// <b>Гиперссылка.</b>   Визуальный компонент на базе DevExpress LabelControl,
    /// который показывает выпадающее меню по нажатии кнопки мыши.
    /// </summary>
    public class HyperLinkButton : DevExpress.XtraEditors.LabelControl
    {
        #region Внутренные переменные
        private System.ComponentModel.IContainer components;
        private static readonly DateTime ZeroTime = new DateTime(0); //Время для сравнения.

        private System.Windows.Forms.ContextMenuStrip DropDownItems;
        private DateTime ClosedTime = ZeroTime;
        private System.Collections.Generic.Dictionary<string, EventHandler> _dropDownsEventHandlers = new System.Collections.Generic.Dictionary<string, EventHandler>();
        #endregion //Внутренные переменные

        #region Конструктор
        ///<summary>
        /// Конструктор.
        ///</summary>
        public HyperLinkButton()
        {
            InitializeComponent();

            // The underlined font and highlight colour make the label look like a hyperlink. Both
            // constructors apply the same look.
            this.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Underline);
            this.Appearance.ForeColor = System.Drawing.SystemColors.MenuHighlight;
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="container">Контейнер для добавленного компонента.</param>
        public HyperLinkButton(System.ComponentModel.IContainer container)
        {
            // The control is registered with the container before initialization, so disposing the
            // container also disposes this control.
            container.Add(this);
            InitializeComponent();

            this.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Underline);
            this.Appearance.ForeColor = System.Drawing.SystemColors.MenuHighlight;
        }

        #endregion //Конструктор

        #region Функции
        /// <summary>
        /// Выбранный элемент.
        /// </summary>
        /// <param name="index">Индекс элемента меню.</param>
        /// <returns>Элемент</returns>
        public System.Windows.Forms.ToolStripItem SelectedItem(int index)
        {
            // An index at or past the item count returns null instead of throwing.
            if (DropDownItems.Items.Count > index)
            {
                return DropDownItems.Items[index];
            }
            return null;
        }

        /// <summary>
        /// Выбранный элемент.
        /// </summary>
        /// <param name="key">Имя элемента меню.</param>
        /// <returns>Элемент</returns>
        public System.Windows.Forms.ToolStripItem SelectedItem(string key)
        {
            // This looks up an item by its Name, not by its displayed text.
            return DropDownItems.Items[key];
        }
        /// <summary>
        /// Очистка всех видов и меню.
        /// </summary>
        public void ClearDropDownItems()
        {
            DropDownItems.Items.Clear();
            // A new dictionary replaces the old one, so the handlers recorded for removed items
            // are dropped together with the items.
            _dropDownsEventHandlers = new System.Collections.Generic.Dictionary<string, EventHandler>();
        }
        /// <summary>
        /// Добавление вида и привязки события.
        /// </summary>
        /// <param name="text">Название вида.</param>
        /// <param name="handler">Событие.</param>
        public void AddDropDownItemAndHandle(string text, EventHandler handler)
        {
            // The handler is attached to the created item here and is also stored in the
            // dictionary, keyed by text.
            DropDownItems.Items.Add(text, null, handler);
            // Adding the same text twice creates two menu items, but only the first handler is
            // recorded for that text.
            if (! _dropDownsEventHandlers.ContainsKey(text))
            {
                _dropDownsEventHandlers.Add(text, handler);
            }
        }
        /// <summary>
        /// Добавление любого типа элемента.
        /// </summary>
        /// <param name="strip">Элемент.</param>
        public void AddDropDownItemAndHandle(System.Windows.Forms.ToolStripItem strip)
        {
            DropDownItems.Items.Add(strip);
        }
        /// <summary>
        /// Вставка любого типа элемента.
        /// </summary>
        /// <param name="index">Индекс.</param>
        /// <param name="strip">Элемент.</param>
        public void InsertDropDownItemAndHandle(int index, System.Windows.Forms.ToolStripItem strip)
        {
            // The index follows ToolStripItemCollection.Insert rules, so it must lie between 0 and
            // the current item count.
            DropDownItems.Items.Insert(index, strip);
        }

        /// <summary>
        /// Добавление разделителя в список вкладок.
        /// </summary>
        public void AddSeparator()
        {
            DropDownItems.Items.Add(new ToolStripSeparator());
        }

        /// <summary>
        /// Вставка разделителя в список вкладок.
        /// </summary>
        /// <param name="index">Индекс.</param>
        public void InsertSeparator(int index)
        {
            // The separator goes in at the given position, and later items shift down by one.
            DropDownItems.Items.Insert(index, new ToolStripSeparator());
        }
        #endregion //Функции

        #region События
        /// <summary>
        /// Отрисовка меню.
        /// </summary>
        /// <param name="mevent">Аргументы.</param>
        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            // The menu shown is whatever ContextMenuStrip holds. InitializeComponent sets it to
            // DropDownItems, so assigning another strip replaces the items added through this
            // class. Nothing opens while the control is disabled or the menu is empty.
            if (Enabled && ContextMenuStrip != null && ContextMenuStrip.Items.Count > 0)
            {
                // The menu opens at the label's bottom-left corner, directly under the text.
                ContextMenuStrip.Show(this, new System.Drawing.Point(0, this.Height));
            }
            base.OnMouseUp(mevent);
        }
        #endregion //События

        #region Component Designer generated code

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.DropDownItems = new System.Windows.Forms.ContextMenuStrip(components);
            this.SuspendLayout();
            // 
            // DropDownItems
            // 
            this.DropDownItems.Name = "DropDownItems";
            this.DropDownItems.Size = new System.Drawing.Size(61, 4);
            this.ContextMenuStrip = this.DropDownItems;


            this.ResumeLayout(false);
        }
        #endregion
    }
}
