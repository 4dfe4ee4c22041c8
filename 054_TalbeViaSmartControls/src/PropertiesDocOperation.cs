/*
 * Shows a read-only summary of a DocOperationItem: DisplayData copies the item's state name and
 * its named attributes into the text boxes laid out inside pnlHolder, and DataControl hands that
 * panel to the base class. Only the comment memo can be edited, and only between BeginEdit and
 * EndEdit. HasChanges compares the memo with the "Comments" attribute, and ApplyChanges writes the
 * memo back to it. ObjectChanged redraws the fields when the object changes outside a display
 * pass, and each display attaches spell checking to the memo.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;
using DevExpress.XtraSpellChecker;
using TalbeVia.Repository;
using log4net;
using System.Reflection;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Контрол свойств операции.
    /// </summary>
    public partial class PropertiesDocOperation : ProcessorView, INewArchitecture
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public PropertiesDocOperation()
        {
            log.Debug("Конструктор, вход");
            InitializeComponent();
            DisplayedObject = null;
            // The paint handler is attached once here rather than in DisplayData, so displaying
            // the item again does not add the handler a second time.
            txtComment.Paint += WinFormsUtils.TransparentTextEditPaint;
            log.Debug("Конструктор, выход");
        }

        /// <summary>
        /// Отобразить данные.
        /// </summary>
        protected override void DisplayData()
        {
            log.Debug("Метод DisplayData, вход");
            var DocOperation = DisplayedObject as DocOperationItem;
            // Any other type, and null, returns early. The fields keep whatever text they had, and
            // base.DisplayData is not reached.
            if (DocOperation == null)
            {
                return;
            }
            lblObjectType.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "DocOperation");
            // The type field reuses the resource string just placed in the header, so both show
            // the same text.
            txtDocType.Text = lblObjectType.Text;
            txtStateName.Text = DocOperation.StateName;
            txtDocName.Text = DocOperation.Attributes.GetString("DocName");
            txtVisorName.Text = DocOperation.Attributes.GetString("VisorName");
            txtPosition.Text = DocOperation.Attributes.GetString("Position");
            txtDepartment.Text = DocOperation.Attributes.GetString("Department");
            txtLastEditDateTime.Text = DocOperation.Attributes.GetString("LastEditDateTime");
            txtLastEditor.Text = DocOperation.Attributes.GetString("LastEditor");
            txtOperTypeDisplay.Text = DocOperation.Attributes.GetString("OperTypeDisplayName");
            txtSignDate.Text = DocOperation.Attributes.GetString("SignDate");
            txtComment.Text = DocOperation.Attributes.GetString("Comments");
            // The ID is read as a long and printed as a plain number; for example, 42 shows as
            // "42".
            txtIdentifier.Text = DocOperation.Attributes.GetLong("ID").ToString();

            base.DisplayData();

            // MemoEdit is registered before initialisation so that txtComment, a MemoEdit, is
            // matched to a checker type.
            SpellCheckerHelper.Instance.RegisterType(typeof(MemoEdit), SpellCheckerHelper.SpellCheckerControlType.MemoEdit);

            spellCheckers = SpellCheckerHelper.Instance.InitSpellCheckingForControls(new List<Control>
                                                                                         {
                                                                                             txtComment
                                                                                         });

            // A null or empty result adds nothing to ToDispose.
            if (spellCheckers != null && spellCheckers.Count > 0)
            {
                spellCheckers.ForEach(p => ToDispose.Add(p));
            }
            log.Debug("Метод DisplayData, выход");
        }

        /// <summary>
        /// Реакция на изменение данных объекта.
        /// </summary>
        /// <param name="members">Измененные члены.</param>
        protected override void ObjectChanged(IList<IDataMember> members)
        {
            base.ObjectChanged(members);
            // A refresh happens only when IsDisplaying is false, so changes raised during a
            // display pass do not start another one.
            if (!IsDisplaying)
            {
                DisplayData();
            }
        }

        /// <summary>
        /// Начать редактирование.
        /// </summary>
        public override void BeginEdit()
        {
            // Only the comment is unlocked; every other editor stays read-only as set in
            // InitializeComponent.
            txtComment.Properties.ReadOnly = false;
        }

        /// <summary>
        /// Редактирование закончено.
        /// </summary>
        public override void EndEdit()
        {
            txtComment.Properties.ReadOnly = true;
        }

        /// <summary>
        /// Проверить поля контрола (используется для проверки заполнения обязательных полей).
        /// </summary>
        /// <returns>Правильность заполнения.</returns>
        public override bool ValidateControl()
        {
            return true;
        }

        /// <summary>
        /// Проверить, внесены ли изменения.
        /// </summary>
        /// <returns>Есть ли несохраненные изменения.</returns>
        public override bool HasChanges()
        {
            var operation = DisplayedObject as IBusinessObject;

            // Plain string inequality: if the attribute is "Note" and the memo still reads "Note",
            // this returns false; after editing the memo to "Note2", it returns true.
            return operation.Attributes.GetString("Comments") != txtComment.Text;
        }

        /// <summary>
        /// Применить изменения.
        /// </summary>
        public override void ApplyChanges()
        {
            ((IBusinessObject)DisplayedObject).Attributes["Comments"] = txtComment.Text;
        }

        // логгирование
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Освободить занятые ресурсы.
        /// </summary>
        /// <param name="disposing">Освобождать ли управляемые ресурсы.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                log.Debug("Dispose");
                DisplayedObject = null;
                log.Debug("Dispose, return");
            }
        }

        protected override string LoadMode
        {
            get
            {
                log.Debug("Свойство LoadMode, get");
                // The base class receives this fixed mode string, and each read is logged at debug
                // level.
                return "AllAttributes";
            }
        }

        protected override Control DataControl
        {
            // pnlHolder fills the whole control and starts hidden in InitializeComponent; the base
            // class treats it as the data area.
            get { return pnlHolder; }
        }
    }
}
