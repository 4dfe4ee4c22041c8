/*
 * Shows the receivers of the displayed instruction as a wrapped row of read-only hyperlink editors
 * inside ldPanel1, and raises its own events when one of them is hovered, pressed, entered, left
 * or double-clicked. RecieverListFill rebuilds the links from a ReceiverCollection, painting red
 * any receiver lacking read access to a document file and, in executive mode, making the first one
 * bold; SetExecutiveFont and SetFocusOnReciever refill from
 * InstructionDataProvider.SelectedUserRows. Each link's Tag holds its receiver Guid, which the
 * handlers pass to the data provider and use to select the matching tab page. On every paint,
 * DoRecieversValidate checks that the first receiver is a user and shifts the panel to leave room
 * for the error icon when it is not.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraTab;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;
using TalbeVia.VisualControls.InstructionSimpleControls;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public partial class LDRecieversList : LDAdvancedInputBox
    {
        public LDRecieversList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised on hover and also on every mouse press on a link; subscribers receive this list
        /// as sender, not the link itself.
        /// </summary>
        public event EventHandler LD_HypeLinkMouseHover;
        protected virtual void ld_HypeLinkMouseHover(EventArgs e)
        {
            if (LD_HypeLinkMouseHover != null)
                LD_HypeLinkMouseHover(this, e);
        }

        /// <summary>
        /// Responsible wires this to both the link and its inner control, so a hover over either
        /// one reaches subscribers.
        /// </summary>
        void recieverHyperLink_MouseHover(object sender, EventArgs e)
        {
            ld_HypeLinkMouseHover(e);
        }

        void LDHyperLinkEdit_MouseDown(object sender, MouseEventArgs e)
        {
            // The link's Tag, a receiver Guid, is handed to the data provider before the event
            // fires, so the receivers' shortcut menu refers to the pressed receiver.
            if (sender is Control && InstructionDataProvider != null)
            {
                InstructionDataProvider.SetLastRecieverShortcutMenuOfReceivers((sender as Control).Tag);
            }
            ld_HypeLinkMouseHover(e);
        }

        public event EventHandler LD_HypeLinkEnter;
        protected virtual void ld_HypeLinkEnter(EventArgs e)
        {
            if (LD_HypeLinkEnter != null)
                LD_HypeLinkEnter(this, e);
        }


        /// <summary>
        /// Когда фокус перешёл на LDHyperLinkEdit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void recieverHyperLink_Enter(object sender, EventArgs e)
        {
			// Same bookkeeping as on mouse down, so reaching a link by keyboard also records the
			// current receiver.
			if (sender is Control && InstructionDataProvider != null)
            {
				InstructionDataProvider.SetLastRecieverShortcutMenuOfReceivers((sender as Control).Tag);
            }
            // Tab syncing applies only to the link or its inner mask box; any other sender just
            // raises LD_HypeLinkEnter.
            if (sender is LDHyperLinkEdit || sender is TextBoxMaskBox)
            {
                if (InstructionDataProvider != null && InstructionDataProvider.mainPageControl.Visible)
                {
                    object parentPageContainer = InstructionDataProvider.mainPageControl.Parent;
                    bool isXtraPageControl = parentPageContainer is XtraTabPage;

                    // Only when the main page control sits on an XtraTabPage is there a tab
                    // control whose pages can be matched against the receiver Guid.
                    if (isXtraPageControl)
                    {
                        XtraTabControl senderTabControl = (parentPageContainer as XtraTabPage).TabControl;
                        object objSenderID = (sender as Control).Tag;
                        // A Tag that is not a Guid becomes Guid.Empty, which matches only a page
                        // tagged with Guid.Empty.
                        Guid senderID = objSenderID is Guid ? (Guid)objSenderID : Guid.Empty;
                        // Stays -1 only when the tab control has no pages, so the fallback below
                        // never reads TabPages[0] from an empty collection.
                        int indexer = -1;

                        foreach (XtraTabPage page in senderTabControl.TabPages)
                        {
                            // Reset on each page, so after the loop 0 means pages were scanned
                            // without a match and 1 means a page was selected.
                            indexer = 0;
                            if (page.Tag is Guid && (Guid)page.Tag == senderID)
                            {
                                indexer = 1;
                                senderTabControl.SelectedTabPage = page;
                                break;
                            }
                        }
                        // два случая:
                        // 1. ID не равен Guid.Empty и страницу найти не получится
                        // 2. ID равен Guid.Empty - запуск перед инициализацией
                        if (indexer == 0)
                        {
							// With no matching page, the first tab is shown.
							senderTabControl.SelectedTabPage = senderTabControl.TabPages[0];
                        }
                    }
                }


            }
            ld_HypeLinkEnter(e);
        }

        /// <summary>
        /// Когда фокус ушёл с LDHyperLinkEdit
        /// </summary>
        public event EventHandler LD_HypeLinkLeave;
        protected virtual void ld_HypeLinkLeave(EventArgs e)
        {
            if (LD_HypeLinkLeave != null)
                LD_HypeLinkLeave(this, e);
        }
        /// <summary>
        /// Wired only to the outer link, so focus leaving the inner control alone does not raise
        /// LD_HypeLinkLeave.
        /// </summary>
        void recieverHyperLink_Leave(object sender, EventArgs e)
        {
            ld_HypeLinkLeave(e);
        }
        public event EventHandler LD_HypeLinkDoubleClick;
        protected virtual void ld_HypeLinkDoubleClick(EventArgs e)
        {
            if (LD_HypeLinkDoubleClick != null)
                LD_HypeLinkDoubleClick(this, e);
        }
        void recieverHyperLink_DoubleClick(object sender, EventArgs e)
        {
            // The whole link text is selected before subscribers see the double click.
            if (sender is LDHyperLinkEdit) (sender as LDHyperLinkEdit).SelectAll();
            ld_HypeLinkDoubleClick(e);
        }
        public bool ExecutiveOn
        {
            get
            {
                // At design time there is no data provider to read, so false is returned instead.
                if (DesignMode) return false;
                var instruction = InstructionDataProvider.DisplayedInstructionObject;
                return instruction.IsExecutiveOn;
            }
        }
        public bool FirstRecieverIsCorrect
        {
            get
            {
                if (DesignMode) return false;
                // Outside executive mode any first receiver is acceptable, so the validation rule
                // passes.
                if (!ExecutiveOn) return true;
                var instruction = InstructionDataProvider.DisplayedInstructionObject;
                return instruction.ReceiverList.FirstReceiverType == "User";
            }
        }

        /// <summary>
        /// Outside executive mode the answer is false; a listed receiver qualifies only if its Type
        /// is "User"; an ID not in the list yields true.
        /// </summary>
        public bool CanFirstReciever(Guid receiverId)
        {
            if (DesignMode) return false;
            if (!ExecutiveOn) return false;
            var instruction = InstructionDataProvider.DisplayedInstructionObject;
            foreach (var reciever in instruction.ReceiverList)
            {
                if (receiverId.Equals(reciever.ID))
                    return reciever.Type == "User";
            }
            return true;
        }
        public bool IsFirstReciever(Guid receiverId)
        {
            if (DesignMode) return false;
            // The loop body returns on its first pass, so only the first receiver is compared and
            // an empty list gives false.
            var instruction = InstructionDataProvider.DisplayedInstructionObject;
            foreach (var reciever in instruction.ReceiverList)
            {
                return receiverId.Equals(reciever.ID);
            }
            return false;
        }

        /// <summary>
        /// Linear search of the panel's links by Tag; returns null when no link carries the ID, for
        /// example before the list is filled.
        /// </summary>
        public Control GetRecieverControlByID(Guid recieverid)
        {
            foreach (Control item in ldPanel1.Controls)
            {
                if (item.Tag != null && item.Tag.Equals(recieverid)) return item;
            }
            return null;
        }

        /// <summary>
        /// Заполняет список получателей
        /// </summary>
        /// <param name="users">список соответствующих получающих(тех, которые показываются сейчас)</param>
        /// <param name="filesInDocument">список файлов в документе</param>
        public void RecieverListFill(ReceiverCollection users, IObjectList filesInDocument)
        {
            var idp = InstructionDataProvider;
            var recieverListPanel = ldPanel1;
            // Disposing a child removes it from its parent, so the walk runs from the end to keep
            // the indices still to visit valid.
            for (int i = recieverListPanel.Controls.Count - 1; i >= 0; i--)
                recieverListPanel.Controls[i].Dispose();
            recieverListPanel.Controls.Clear();
            // This scroll bar is never added to the panel; only its Width is read, to reserve
            // space a vertical scroll bar would need.
            var vert = new DevExpress.XtraEditors.VScrollBar();
            // дефолтное начертание шрифта для обычного пользователя - нормально
            //для исполнителя - полужирное
            bool isExec = idp.DisplayedInstructionObject.IsExecutiveOn;
            var fStyle = isExec ? FontStyle.Underline | FontStyle.Bold : FontStyle.Underline;
            // The full collection goes onto CurrentRight's Tag; CurrentRight is also the control
            // the validation rule is attached to.
            CurrentRight.Tag = users;
            LDHyperLinkEdit recieverHyperLink;
            int spaseXY = 1;// промежуток между элементами по X
            int lineY = 1;
            int x = 0;
            int currentLineYPos = lineY;
            int panelX = recieverListPanel.Width;
            int scrollBarX = vert.Width;
            int num = 0;
            foreach (var item in users)
            {
                num++;
                var id = item.ID;
                // For example, the third receiver named Ann gives the text "3: Ann;".
                var text = num + ": " + item.Name + ";";
                var fc = recieverListPanel.ForeColor;
                // A single file whose parent file does not grant read access turns the receiver
                // red; each item must be a FileVersion or the cast throws.
                foreach (IBusinessObject file in filesInDocument)
                {
                    DocumentFile parentFile = ((FileVersion)file).GetParentFile(
                        TalbeVia.CommonTypes.ServerTypes.GroupAttributes.GroupAttrAssignTo);
                    AccessState readAccessState = parentFile.GetReadAccessState(id);
                    if (readAccessState != AccessState.Granted)
                    {
                        fc = Color.Red;
                        break;
                    }
                }

                // Receivers with personal instruction attributes get an image key, which makes
                // Responsible show an icon and reserve width for it.
                if (idp.DisplayedInstructionObject.PersonalInstructions.GetRecieverAttributes(id) != null)
                {
                    // personalInstruction for this user exists
                    recieverHyperLink = new Responsible(this, text, fStyle,
                        "(16) gotPersonal", fc);
                }
                else
                {
                    recieverHyperLink = new Responsible(this, text, fStyle, null, fc);
                }
                recieverHyperLink.Tag = item.ID;
                recieverHyperLink.innerControl.Tag = recieverHyperLink.Tag;
                // Wraps when the link would cross the panel width minus the scroll bar; e.g. panel
                // 400, bar 17, x 300, link 100: 300+100+1 = 401 > 383, so x returns to 0 and y
                // grows by link height plus 1.
                if (x + recieverHyperLink.Width + spaseXY > panelX - scrollBarX)
                {
                    x = 0;
                    currentLineYPos = currentLineYPos + recieverHyperLink.Height + lineY;
                }
                recieverHyperLink.Location = new Point(x + spaseXY, currentLineYPos);
                recieverListPanel.Controls.Add(recieverHyperLink);

                x = recieverHyperLink.Location.X + recieverHyperLink.Width;
                // Reset after the first link, so only the first receiver can be bold.
                fStyle = FontStyle.Underline;

            }
            // File rights are checked once, after all links exist, and skipped when the document
            // has no files.
            if (filesInDocument.Count > 0) { idp.CheckFileRights(); }

            Refresh();
        }


        public void DoRecieversValidate()
        {
            // The loop breaks after its first pass, so validation runs once when any link exists
            // and not at all for an empty list.
            foreach (Control item in ldPanel1.Controls)
            {
                var vRightWitdh = 16;
                var incWidth = 1;
                // проверяем первого в списке
                executiveValidationProvider.SetValidationRule(CurrentRight, executiveValidationRule);
                executiveValidationRule.FirstRecieverIsCorrect = FirstRecieverIsCorrect;
                if (executiveValidationProvider.Validate())
                {
                    // Valid: panel sits 1 pixel in; with a 300-wide container it spans 298.
                    ldPanel1.Location = new Point(incWidth, ldPanel1.Location.Y);
                    ldPanel1.Width = ldPanelControl1.Width - 2 * incWidth;
                }
                else
                {
                    // Invalid: panel starts 17 pixels in to clear the 16-pixel error icon; with a
                    // 300-wide container it spans 282.
                    ldPanel1.Location = new Point(vRightWitdh + incWidth, ldPanel1.Location.Y);
                    ldPanel1.Width = ldPanelControl1.Width - vRightWitdh - 2 * incWidth;
                }
                break;
            }
        }

        /// <summary>
        /// Validation and the panel shift are redone on every paint, so the layout follows the
        /// current receivers and executive state.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DoRecieversValidate();
        }

        public void SetFocusOnReciever(Guid id)
        {
            // Hidden during the refill; it becomes visible again only if a link with this ID is
            // found, otherwise it stays hidden.
            Visible = false;
            // As in SetExecutiveFont, a null selection fills an empty list.
            this.RecieverListFill(InstructionDataProvider.SelectedUserRows ?? new ReceiverCollection(), instructionDataProvider.DisplayedInstructionObject["FILES"]);
            foreach (Control c in ldPanel1.Controls)
            {
                if (c is LDHyperLinkEdit)
                {
                    var hyperlink = c as LDHyperLinkEdit;
                    // RecieverListFill sets every link's Tag from a receiver ID, so unboxing it as
                    // Guid holds for these links.
                    if ((Guid)hyperlink.Tag == id)
                    {
                        Visible = true;
                        hyperlink.Focus();
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Refilling recomputes fonts and colors, since bold depends on IsExecutiveOn read at fill
        /// time.
        /// </summary>
        public void SetExecutiveFont()
        {
            var users = InstructionDataProvider.SelectedUserRows;
            if (users == null)
                users = new ReceiverCollection();
            this.RecieverListFill(users, instructionDataProvider.DisplayedInstructionObject["FILES"]);
        }

        #region  Valid-in signs control


        /// <summary>
        /// The result depends only on the flag, not on the control or value; DoRecieversValidate
        /// sets the flag before each validation.
        /// </summary>
        public class ExecutiveValidationRule : ValidationRule
        {
            public bool FirstRecieverIsCorrect = true;
            public ExecutiveValidationRule()
            {
                ErrorText = TalbeViaResourceManager.Instance.GetString(
                    "MessagesGroup", "InstractionMsgErrorRecieverNotUser");
                ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
            }
            public override bool Validate(Control control, object value)
            {
                return this.FirstRecieverIsCorrect;
            }
        }                  


        /// <summary>
        /// One instance serves all validations; its flag is overwritten on every
        /// DoRecieversValidate call.
        /// </summary>
        protected ExecutiveValidationRule executiveValidationRule = new ExecutiveValidationRule();

        #endregion


        /// <summary>
        /// Builds one read-only receiver link, sized to its text and wired to the owning list's
        /// handlers.
        /// </summary>
        private class Responsible : LDHyperLinkEdit
        {
            public Responsible(LDRecieversList control, string text, FontStyle fontStyle, string imageName,
                Color foreColor)
            {
                var idp = control.InstructionDataProvider;
                this.BorderStyle = BorderStyles.NoBorder;
                this.BackColor = Color.Transparent;
                this.ForeColor = foreColor;
                this.Properties.LinkColor = this.ForeColor;
                this.Font = new Font(this.Font, fontStyle);
                Properties.TextEditStyle = TextEditStyles.Standard;
                Properties.Appearance.Options.UseTextOptions = true;
                Properties.Appearance.TextOptions.Trimming = Trimming.EllipsisCharacter;
                Properties.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
                Properties.Appearance.TextOptions.VAlignment = VertAlignment.Bottom;
                Properties.AppearanceReadOnly.Options.UseTextOptions = true;
                Properties.AppearanceReadOnly.TextOptions.Trimming = Trimming.EllipsisCharacter;
                Properties.AppearanceReadOnly.TextOptions.WordWrap = WordWrap.NoWrap;
                Properties.Appearance.TextOptions.VAlignment = VertAlignment.Bottom;
                Properties.ReadOnly = true;
                Properties.HideSelection = true;

                var lithLevelCenter = HorzAlignment.Near;
                Properties.ImageAlignment = lithLevelCenter;
                var miner = new PictureBox { Size = new Size(16, 16) };
                var winGDItoBa = 0;

                // Loaded unconditionally so the picture box has an image, then replaced when a key
                // is given and cleared again further down when none is.
                miner.Image = idp.GetSmallImageByKey("(16) gotPersonal");

                if (imageName != null && imageName != "")
                {
                    miner.Image = idp.GetSmallImageByKey(imageName);
                    this.LinkImage = miner;
                    // Space for the icon, twice its preferred width, is reserved only when an
                    // image key is given.
                    winGDItoBa = miner.PreferredSize.Width * 2;
                }

                Properties.Image = miner.Image;

                // Each link gets the receivers' shortcut menu; the pressed or focused link's Tag
                // tells the provider which receiver it concerns.
                idp.RibbonPanel.Manager.SetPopupContextMenu(this, idp.GetShortcutMenuOfReceivers());

                this.Text = text;
                // An unparented Label measures the text in the link's font; e.g. 250 plus 32 for
                // an icon gives 282, while anything over 300 is capped at 300.
                var transform = new Label { AutoSize = true, Font = new Font(Font, fontStyle), Text = Text };
                var wght = transform.PreferredSize.Width + winGDItoBa;
                if (wght > 300)
                    wght = 300;
                // Height follows the 16-pixel picture box, with AutoHeight turned off so the
                // editor keeps it.
                this.Size = new Size(wght, miner.Height);

                Properties.AutoHeight = false;
                if (string.IsNullOrEmpty(imageName))
                    Properties.Image = null;

                // Handlers are hooked on both the outer link and its inner control, so events from
                // either part reach the list.
                this.MouseHover += control.recieverHyperLink_MouseHover;
                this.innerControl.MouseHover += control.recieverHyperLink_MouseHover;
                this.Enter += control.recieverHyperLink_Enter;
                this.innerControl.Enter += control.recieverHyperLink_Enter;
                this.Leave += control.recieverHyperLink_Leave;
                this.DoubleClick += control.recieverHyperLink_DoubleClick;
                this.innerControl.DoubleClick += control.recieverHyperLink_DoubleClick;
                this.MouseDown +=new MouseEventHandler(control.LDHyperLinkEdit_MouseDown);
                this.innerControl.MouseDown += new MouseEventHandler(control.LDHyperLinkEdit_MouseDown);
            }
        }
    }
}
