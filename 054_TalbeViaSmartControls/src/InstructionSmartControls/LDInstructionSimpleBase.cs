using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using TalbeVia.BusinessObjects;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.InstructionSimpleControls;
using System;
using System.ComponentModel;
using DevExpress.XtraSpellChecker;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    /// <summary>
    /// Базовый класс для пользовательского элемента данных поручения
    /// </summary>
    public class LDInstructionSimpleBase : LDUserControl
    {
        /// <summary>
        /// Отображаемое поручение
        /// </summary>
        protected Instruction displayedInstructionObject;

        /// <summary>
        /// Средства проверки орфографии
        /// </summary>
        protected List<SpellChecker> spellCheckers;

        private IContainer components;

        #region .ctr

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public LDInstructionSimpleBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Конструктор для поручения
        /// </summary>
        /// <param name="instruction">Поручение</param>
        public LDInstructionSimpleBase(Instruction instruction)
        {
            InitializeComponent();
            
            // Only this constructor sets Tag. The parameterless one leaves it null, so code
            // unboxing Tag as a Guid must allow for both.
            Tag = Guid.Empty;

            displayedInstructionObject = instruction;
        }

        #endregion

        #region Методы

        #region Public

        /// <summary>
        /// Метод загрузки данных
        /// </summary>
        public virtual void LoadData()
        {            
        }

        /// <summary>
        /// Метод для получения PageControl-а на закладке пользовательского элемента данных поручений
        /// </summary>
        /// <param name="ControlNameConst">Имя элемента</param>
        /// <returns></returns>
        public virtual object GetMailTabPageControl(string ControlNameConst)
        {
            // The base has no named controls and returns null for every name. Derived classes
            // override this, and callers that cast the result must allow for null.
            return null;
        }

        #endregion

        #region Protected

        /// <summary>
        /// Метод производит отображение как Label для указанного dateEdit
        /// </summary>
        /// <param name="dateEdit"></param>
        protected void DisplayDateEditAsLabel(LDDateEdit dateEdit)
        {
            dateEdit.Properties.ReadOnly = true;
            dateEdit.Properties.BorderStyle = BorderStyles.Default;
            dateEdit.Properties.ShowDropDown = ShowDropDown.Never;

            // A date edit can have no buttons, so the count is checked before index 0 is used.
            // Only the first button is hidden and disabled; any others stay.
            if (dateEdit.Properties.Buttons.Count > 0)
            {
                dateEdit.Properties.Buttons[0].Visible = false;
                dateEdit.Properties.Buttons[0].Enabled = false;
            }

            // A transparent back color lets the parent show through, so with the button hidden the
            // value reads as plain text.
            dateEdit.BackColor = Color.Transparent;
        }

        #endregion

        #endregion

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // LDInstructionSimpleBase
            // 
            this.Name = "LDInstructionSimpleBase";
            this.Size = new System.Drawing.Size(518, 428);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
