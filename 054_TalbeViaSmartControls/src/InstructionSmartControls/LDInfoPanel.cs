/*
 * Builds a read-only rich-text sentence describing how the displayed instruction relates to its
 * relation object, and turns the names in it into clickable links. OnLoad picks a sentence layout
 * from the page type and appends the pieces through RichTextAdd. RichTextAdd inserts each piece at
 * the caret, wraps link pieces in hyperlinks and records a LinkObject for each one in _links, in
 * document order. Mouse clicks store the clicked document position. A hyperlink click then runs
 * the matching LinkObject's default action, while a right click shows the shared info-panel
 * shortcut menu relabelled for a report or an instruction.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Office.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Diagnostics;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls.InstructionSimpleControls;
using MailPageType = TalbeVia.CommonConstants.InstructionConstants.MailPageType;
using Document = DevExpress.XtraRichEdit.API.Native.Document;

using log4net;

using System.Reflection;

namespace TalbeVia.SmartControls.InstructionSmartControls 
{
	public class LDInfoPanel : LDUserControl
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

	    /// <summary>
	    /// Shown in place of a person's name whenever OnLoad finds no relation object, so the
	    /// sentence still reads with a visible placeholder.
	    /// </summary>
	    private const string noReference = @" <Cсылка на RelationObject пустая> ";
		private const string hardSpace = @"\~";
        /// <summary>
        /// Full date-and-time format for execution, acceptance and deadline dates; timeFormat is
        /// used alone when the deadline falls on the current day.
        /// </summary>
        private const string dateFormat = @"dd.MM.yyyy HH:mm";
        private const string timeFormat = @"HH:mm";

	    /// <summary>
	    /// Remembers one link inserted into the panel: its text, its document span, the kind of
	    /// action it triggers and the GUID of the object it points to. The form data provider is
	    /// kept so the action can reach the window manager and the info-panel shortcut menu.
	    /// </summary>
	    private class LinkObject
		{
			private readonly IInstructionFormDataProvider _form;
			private string _text;
			private int _position, _length;
			private enumLinkActionType _linkType;
			private Guid _guid;
			// The open handler attached to each menu item, so the next popup replaces it.
			private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<BarItem, ItemClickEventHandler> _openItemClicks = new System.Runtime.CompilerServices.ConditionalWeakTable<BarItem, ItemClickEventHandler>();

			public LinkObject(IInstructionFormDataProvider dataProvider, string text, int position, int length, enumLinkActionType linkActionType, Guid guid)
			{
				_text = text;
				_position = position;
				_length = length;
				_linkType = linkActionType;
				_guid = guid;
	   		    _form = dataProvider;
			}

			/// <summary>
			/// The span is inclusive at both ends: a link at position 5 with length 5 covers
			/// positions 5 through 10.
			/// </summary>
			int leftBound { get { return _position; } }
			int rightBound { get { return _position + _length; } }

			public bool positionInLink(int pos)
			{
				return pos >= leftBound && pos <= rightBound;
			}

			/// <summary>
			/// Action types other than RelationObjectRun and UserProperties, including Null, do
			/// nothing here.
			/// </summary>
			public void Exec(LinkExecutionType linkExecutionType)
			{
				switch (_linkType)
				{	
					case enumLinkActionType.RelationObjectRun:
						RelationObjectExec(linkExecutionType);
						break;
					case enumLinkActionType.UserProperties:
						userPropertiesExec();
						break;
				}
			}

		    /// <summary>
		    /// Does nothing without a form. The link's GUID identifies the target instruction. The
		    /// form's relation object is reused when its ID matches, otherwise the instruction is
		    /// loaded by key from the object manager, and a result that is not an Instruction
		    /// becomes null through the as cast.
		    /// </summary>
		    private void RelationObjectExec(LinkExecutionType linkExecutionType)
		    {
                if (_form == null)
                {
                    return;
                }

                var instruction = _form.DisplayedInstructionObject.RelationObject;
                if (instruction != null && instruction.ID!=_guid.ConvertToLong())
                {
                    instruction = ((IBusinessObjectFactory)ObjectManager.Instance).GetBusinessObject((CompoundKey)_guid,
                                                                           "INSTRUCTION") as Instruction;
                }


			    // If the form has no relation object, no lookup by GUID is made and this warning
			    // is shown.
			    if (instruction == null)
			    {
                    ResourceMessageBox.ShowSimpleWarning(_form as IWin32Window, "Не задана ссылка на: " + _text);
                    return;
			    }

                // ShowPopup only prepares and opens the menu; the open action itself runs later,
                // through the handler attached to the first menu item. ExecDefault opens the
                // instruction's card directly.
                switch (linkExecutionType)
                {
                    case LinkExecutionType.ShowPopup:
                        {
                            var shortCutMenu = _form.GetShortCutMenuOfInfoPanel();
                            // Both BeforePopup handlers are removed before one is added, so
                            // repeated right clicks never stack handlers and only the caption set
                            // matching the current link is applied.
                            shortCutMenu.BeforePopup -= ShortcutMenuForReport_BeforePopup;
                            shortCutMenu.BeforePopup -= ShortcutMenuForInstruction_BeforePopup;
                            if(instruction.IsReport)
                            {
                                shortCutMenu.BeforePopup += ShortcutMenuForReport_BeforePopup;
                            }else
                            {
                                shortCutMenu.BeforePopup += ShortcutMenuForInstruction_BeforePopup;
                            }
                            shortCutMenu.ShowCaption = true;

                            shortCutMenu.ShowPopup(Control.MousePosition);
                            break;
                        }
                    case LinkExecutionType.ExecDefault:
                        {
                           _form.WindowManagerRef.OpenCard(instruction);
                            break;
                        }
                }
		    }

            /// <summary>
            /// Opens the card of the form's relation object, not the instruction resolved for the
            /// link; SetOpenItemClick attaches this handler to the first menu item.
            /// </summary>
            void barMenuOpen_ItemClick(object sender, ItemClickEventArgs e)
            {
                _form.WindowManagerRef.OpenCard(_form.DisplayedInstructionObject.RelationObject);
            }

		    /// <summary>
		    /// Runs once per popup: it unsubscribes itself first, so a later popup for an
		    /// instruction link is not relabelled as a report.
		    /// </summary>
		    private void ShortcutMenuForReport_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
		    {
		        var shortCut = _form.GetShortCutMenuOfInfoPanel();
		        shortCut.BeforePopup -= ShortcutMenuForReport_BeforePopup;
                shortCut.MenuCaption = "Информация об отчете ";
		        var barButtonCaptions = new string[]
		            {
		                    "Открыть отчет", "Ответный документ", "Свойства отчета", "ЭП отчета", "История отчета"
		            };

		        // Each item link takes the caption at its own index, so the menu is expected to
		        // hold at most five item links, in the order of the caption array.
		        for (int i = 0; i < shortCut.ItemLinks.Count; i++)
		        {
                    shortCut.ItemLinks[i].Caption = barButtonCaptions[i];
		        }

		        // Only the first item gets a handler from this class; the other items keep
		        // whatever handlers the menu already has.
		        SetOpenItemClick(shortCut.ItemLinks[0].Item);
		    }

		    /// <summary>
		    /// Keeps at most one open handler per menu item. The handler stored in the shared
		    /// static table for this item is detached and removed before this LinkObject's handler
		    /// is attached and stored. Because the table is static, a popup raised from a different
		    /// LinkObject also replaces the earlier one's handler. ConditionalWeakTable does not
		    /// keep the item alive, so an entry disappears together with its item.
		    /// </summary>
		    private void SetOpenItemClick(BarItem openItem)
		    {
		        ItemClickEventHandler previous;
		        if (_openItemClicks.TryGetValue(openItem, out previous))
		        {
		            openItem.ItemClick -= previous;
		            _openItemClicks.Remove(openItem);
		        }
		        ItemClickEventHandler handler = barMenuOpen_ItemClick;
		        openItem.ItemClick += handler;
		        _openItemClicks.Add(openItem, handler);
		    }

            /// <summary>
            /// Same steps as the report version, with the menu caption and the five item captions
            /// read from the PopupMenuGroup resources.
            /// </summary>
            private void ShortcutMenuForInstruction_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
            {
                var shortCut = _form.GetShortCutMenuOfInfoPanel();
                shortCut.BeforePopup -= ShortcutMenuForInstruction_BeforePopup;

                shortCut.MenuCaption = TalbeViaResourceManager.Instance.GetString("PopupMenuGroup", "insructionShortCutMenuOfInfoPanel");
                var barButtonCaptions = new string[]
                    {
                            TalbeViaResourceManager.Instance.GetString("PopupMenuGroup", "insructionShortCutMenuOfInfoPanelOpenInstr"),
                            TalbeViaResourceManager.Instance.GetString("PopupMenuGroup", "insructionShortCutMenuOfInfoPanelAttachedDoc"),
                            TalbeViaResourceManager.Instance.GetString("PopupMenuGroup", "insructionShortCutMenuOfInfoPanelInstrProp"),
                            TalbeViaResourceManager.Instance.GetString("PopupMenuGroup", "insructionShortCutMenuOfInfoPanelInstrEds"),
                            TalbeViaResourceManager.Instance.GetString("PopupMenuGroup", "insructionShortCutMenuOfInfoPanelInstrHistory")
                    };

                for (int i = 0; i < shortCut.ItemLinks.Count; i++)
                {
                    shortCut.ItemLinks[i].Caption = barButtonCaptions[i];
                }

                SetOpenItemClick(shortCut.ItemLinks[0].Item);
             }

			/// <summary>
			/// Looks up the user by the link's GUID and opens its properties window; without a form
			/// nothing happens.
			/// </summary>
			private void userPropertiesExec()
			{
				if(_form != null)
				{
                    var userBO = ((IBusinessObjectFactory)ObjectManager.Instance).GetBusinessObject((CompoundKey)_guid, "USER");
                    _form.WindowManagerRef.OpenProperties(userBO);
				}
			}
		}

		/// <summary>
		/// Holds the LinkObjects in the order their hyperlinks were inserted; GetCurrentLinkObject
		/// relies on _links[i] belonging to the i-th hyperlink of the document.
		/// </summary>
		private readonly ArrayList _links = new ArrayList();

		private IContainer components;

		public LDRichEditControl richEditControl1;

		/// <summary>
		/// ExecDefault comes from a hyperlink click and opens the target; ShowPopup comes from a
		/// right click and shows the shortcut menu.
		/// </summary>
		public enum LinkExecutionType
		{
			ExecDefault,
			ShowPopup
		}

        /// <summary>
        /// Null marks plain text, which RichTextAdd inserts without a hyperlink or a LinkObject.
        /// </summary>
        public enum enumLinkActionType
        {
            UserProperties, RelationObjectRun, Null
        }


		public LDInfoPanel()
		{
			InitializeComponent();

			// The caret starts at the document start because RichTextAdd always inserts at the
			// caret.
			richEditControl1.Document.CaretPosition = richEditControl1.Document.CreatePosition(0);
		}

		/// <summary>
		/// On every paint, sets the text view background to the current skin's control color so the
		/// panel matches the surrounding controls, including after a skin change.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);

            DevExpress.Skins.Skin skin = DevExpress.Skins.CommonSkins.GetSkin(this.LookAndFeel.ActiveLookAndFeel);
			string buttonSkinName = DevExpress.Skins.CommonSkins.SkinButton;
			DevExpress.Skins.SkinElement elem = skin[buttonSkinName];

			Color backColor = skin.Colors[DevExpress.Skins.CommonColors.Control];
			this.richEditControl1.Views.SimpleView.BackColor = backColor;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Nothing is built in the designer or when the form shows no instruction.
			// relationObject may still be null below; then names stay noReference and IDs stay
			// Guid.Empty.
			if (DesignMode || InstructionDataProvider.DisplayedInstructionObject == null) return;

		    String creatorName = noReference;
			String initiatorName = noReference;
			var creatorId = Guid.Empty;
			var initiatorId = Guid.Empty;
			var reportInstructionId = Guid.Empty;

			string packageHelper = "";
		    var executionDate = DateTime.Now;
            var relevanceDate = DateTime.Now;
            Instruction relationObject = InstructionDataProvider.DisplayedInstructionObject.RelationObject;
            Instruction currentInstruction = InstructionDataProvider.DisplayedInstructionObject;

            string linkToDocForPackage = "";

            // HTML form of the document number: <s> strikes it through and &nbsp; keeps the
            // surrounding spaces. It is used only when the attachment is logically deleted.
            if (relationObject != null && relationObject.Attachment != null)
	        {
	            linkToDocForPackage = string.Format("&nbsp;по документу <s>{0}</s>&nbsp;",
	                                                relationObject.Attributes.GetString("BaseDocumentNumber"));
	        }


            // Each page type produces one sentence, built in reading order. Since every piece is
            // appended at the caret, reordering RichTextAdd calls changes both the word order and
            // the order of links in _links. Page types not listed leave the panel empty.
            switch (InstructionDataProvider.InstructionPageType)
            {
                // Report draft and final pages both show the creator as a user link, followed by a
                // link to the report object.
                case MailPageType.ReportDraft:
                case MailPageType.ReportFinal:
                    if (relationObject != null)
                    {
                        creatorName = relationObject.Attributes.GetString("CreatorName");
                        creatorId = relationObject.Attributes.GetGuid("CreatorID");
                        reportInstructionId = relationObject.Attributes.GetGuid("ID");
                       
                    }
                    RichTextAdd(enumLinkActionType.UserProperties, creatorName, creatorId);
                    RichTextAdd(@" создал(а) ");
                    RichTextAdd(enumLinkActionType.RelationObjectRun, @"проект отчета", reportInstructionId);
                    break;

                // The initiator falls back to the creator when its name or ID is empty. The
                // receiver fills the creator slot and is shown as the person who accepted, or did
                // not accept, the report.
                case MailPageType.Report:
                    string resultRes = string.Empty;
                    if (relationObject != null)
                    {
                        initiatorName = relationObject.Attributes.GetString("InitiatorName");
                        if (string.IsNullOrEmpty(initiatorName))
                        {
                            initiatorName = relationObject.Attributes.GetString("CreatorName");
                        }

                        initiatorId = relationObject.Attributes.GetGuid("InitiatorID");
                        if (initiatorId == Guid.Empty)
                        {
                            initiatorId = relationObject.Attributes.GetGuid("CreatorID");
                        }
                        creatorName = relationObject.Attributes.GetString("ReceiverName");
                        creatorId = relationObject.Attributes.GetGuid("ReceiverID");
                        reportInstructionId = relationObject.Attributes.GetGuid("ID");
                        resultRes = relationObject.Attributes.GetString("StateNameResName");

                        // The first child sheaf whose SheafTypeID equals ReplaceSheafType, if any,
                        // becomes reportSubstitution. It decides the branch below, the date used
                        // when the report is not accepted, and the repeated-task link.
                        currentInstruction.LoadListGeneric("CHILDSHEAFS");
                        var reportSubstitution =
                            currentInstruction["CHILDSHEAFS"].Cast<Instruction>().FirstOrDefault(
                                x =>
                                x.Attr<int>("SheafTypeID",true) ==
                                (int) TalbeVia.BusinessObjects.Instructions.TreeListDataSourceCreatorBase.SheafTypes.ReplaceSheafType);
                        // The short form is used when the report is not approved, unless a
                        // substitution exists and both the current instruction and the relation
                        // object are deleted; that case falls through to the full form with the
                        // acceptance result.
                        if (!relationObject.IsApproved && !(reportSubstitution!=null
                                                            && currentInstruction.IsDeleted
                                                            && relationObject.IsDeleted))
                        {
                            RichTextAdd(enumLinkActionType.UserProperties, initiatorName, initiatorId);
                            RichTextAdd(" подготовил(а) ");
                            RichTextAdd(enumLinkActionType.RelationObjectRun, "отчет", reportInstructionId);
                            // When the attribute yields no DateTime, DateTime.MaxValue is
                            // formatted instead.
                            executionDate =
                                relationObject.Attributes.GetDateTime("ExecutionDate") as
                                DateTime? ?? DateTime.MaxValue;
                            RichTextAdd(" (" + executionDate.ToString(dateFormat) + ").");
                        }
                        else
	                    {
                            RichTextAdd(enumLinkActionType.RelationObjectRun, "Отчет", reportInstructionId);

                            RichTextAdd(" подготовил(а) ");

                            RichTextAdd(enumLinkActionType.UserProperties, initiatorName, initiatorId);

                            // A result resource named MS_RESULT_PLUS counts as accepted even if
                            // the report is not marked approved. Unapproved and not MS_RESULT_PLUS
                            // gives the negated wording, dated at the substitution's creation
                            // time, or at DateTime.MinValue when there is no substitution.
                            // Otherwise the date comes from GetReportAcceptDateTime.
                            var MS_RESULT_PLUS = "MS_RESULT_PLUS".Equals(resultRes);
                            string acceptResult = " и ";
                            DateTime reportAcceptDateTime;
                            if (!MS_RESULT_PLUS && !relationObject.IsApproved)
                            {
                                acceptResult += "не ";
	                            if (reportSubstitution != null)
	                            {
	                                reportAcceptDateTime = reportSubstitution.CreateDateTime;
	                            }
	                            else
	                            {
	                                reportAcceptDateTime = DateTime.MinValue;
	                            }
                            }
                            else
                            {
                                reportAcceptDateTime = relationObject.GetReportAcceptDateTime();
                            }
                            acceptResult += "принял(а) ";

                            executionDate = relationObject.Attributes.GetDateTime("ExecutionDate") as DateTime? ?? DateTime.MaxValue;
                            RichTextAdd(" (" + executionDate.ToString(dateFormat) + ")" + acceptResult);
                            RichTextAdd(enumLinkActionType.UserProperties, creatorName, creatorId);
                            RichTextAdd(" (" + reportAcceptDateTime.ToString(dateFormat) +").");
                           
                          // A follow-up link to the substituting instruction is added only when
                          // the result is not MS_RESULT_PLUS and the substitution has a non-empty
                          // UID.
                          if (!MS_RESULT_PLUS)
                            {
                                var newInstructionId = Guid.Empty;
                                if (reportSubstitution != null)
                                {
                                    newInstructionId = reportSubstitution.UID;
                                }
                                var newInstructionNotEmpty = newInstructionId != Guid.Empty;
                                if (newInstructionNotEmpty)
                                {
                                    RichTextAdd(" Выдано ");
                                    RichTextAdd(enumLinkActionType.RelationObjectRun, "повторное задание.", newInstructionId);
                                }
                            }
	                    }
                    }
                   
                    break;

                // The Attachment and Info pages share one sentence shape: a link to the initial
                // instruction, the document number, then who issued and who sent it.
                case MailPageType.Attachment:
                    if (relationObject != null)
                    {
                        initiatorName = relationObject.Attributes.GetString(@"InitiatorName");
                        initiatorId = relationObject.Attributes.GetGuid(@"InitiatorID");
                        creatorName = relationObject.Attributes.GetString("CreatorName");
                        creatorId = relationObject.Attributes.GetGuid("CreatorID");
                        reportInstructionId = relationObject.Attributes.GetGuid(@"ID");
                    }
                    RichTextAdd(enumLinkActionType.RelationObjectRun, TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnLinkInitialInstr"), reportInstructionId);
                    if (relationObject != null && relationObject.Attachment != null)
                    {
                        // When the attachment is logically deleted, the number goes in as HTML so
                        // it appears struck through; otherwise it is plain text.
                        if (relationObject.Attachment.IsLogicalDeleted)
                        {
                            RichTextAdd(linkToDocForPackage, true);
                        }
                        else
                        {
                            RichTextAdd(@" по документу " + relationObject.Attributes.GetString(@"BaseDocumentNumber"));
                        }
                    }
                    // Three wordings. No initiator gives the plain sent verb with the creator. An
                    // initiator equal to the creator gives the issued resource with the creator.
                    // Different people give the initiator as issuer and the creator in brackets as
                    // sender. When both IDs are empty, the first inner check applies.
                    if (creatorId == initiatorId || Guid.Empty.Equals(initiatorId))
                    {
                        if (Guid.Empty.Equals(initiatorId))
                        {
                            RichTextAdd(@" отправил ");
                        }
                        else
                        {
                            RichTextAdd(@" " + TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnLinkInitialInstrIssued") + @" ");
                        }
                        RichTextAdd(enumLinkActionType.UserProperties, creatorName, creatorId);
                    }
                    else
                    {
                        RichTextAdd(@" " + TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnLinkInitialInstrIssuedUnisex") + @" ");
                        RichTextAdd(enumLinkActionType.UserProperties, initiatorName, initiatorId);
                        RichTextAdd(@" (отправил ");
                        RichTextAdd(enumLinkActionType.UserProperties, creatorName, creatorId);
                        RichTextAdd(@")");
                    }
                    RichTextAdd(@".");
                    break;
                // Same sentence as for Attachment, plus an optional report deadline taken from
                // ExecutionDate.
                case MailPageType.Info:
                    bool isRelevanceDate = false;

					if(relationObject != null)
                    {
                        initiatorName = relationObject.Attributes.GetString(@"InitiatorName");
                        relevanceDate = relationObject.Attributes.GetDateTime(@"ExecutionDate");
                        // DateTime.MinValue from the attribute counts as no deadline, so
                        // packageHelper stays empty and nothing is appended.
                        isRelevanceDate = relevanceDate != DateTime.MinValue;
                        initiatorId = relationObject.Attributes.GetGuid(@"InitiatorID");
                        creatorName = relationObject.Attributes.GetString(@"CreatorName");
                        creatorId = relationObject.Attributes.GetGuid(@"CreatorID");
                        reportInstructionId = relationObject.Attributes.GetGuid(@"ID");
                    }

                   
                    if (isRelevanceDate)
                    {
                        // Calendar days are compared through their short date strings: a deadline
                        // today at 17:30 shows only 17:30, while any other day uses the full
                        // dateFormat.
                        var relevanceDateIsToday = relevanceDate.ToShortDateString() == DateTime.Now.ToShortDateString();
                        if (relevanceDateIsToday)
					    {
						    packageHelper = @". Отчитаться сегодня до " + relevanceDate.ToString(timeFormat);
					    }
					    else
					    {
                            packageHelper = @". Отчитаться до " + relevanceDate.ToString(dateFormat);
					    }
                    }
                    else
                    {
                        packageHelper = string.Empty;
                    }
                    RichTextAdd(enumLinkActionType.RelationObjectRun, TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnLinkInitialInstr"), reportInstructionId);
                    
					if(relationObject != null && relationObject.Attachment != null)
					{
						if(relationObject.Attachment.IsLogicalDeleted)
						{
							RichTextAdd(linkToDocForPackage, true);
						}
						else
						{
							RichTextAdd(@" по документу " + relationObject.Attributes.GetString(@"BaseDocumentNumber"));
						}
					}
                    if (creatorId == initiatorId || Guid.Empty.Equals(initiatorId))
                    {
                        if (Guid.Empty.Equals(initiatorId))
                        {
                            RichTextAdd(@" отправил ");
                        }
                        else
                        {
                            RichTextAdd(@" " + TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnLinkInitialInstrIssued") + @" ");
                        }
                        RichTextAdd(enumLinkActionType.UserProperties, creatorName, creatorId);
                    }
                    else
                    {
                        RichTextAdd(@" " + TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnLinkInitialInstrIssuedUnisex") + @" ");
                        RichTextAdd(enumLinkActionType.UserProperties, initiatorName, initiatorId);
                        RichTextAdd(@" (отправил ");
                        RichTextAdd(enumLinkActionType.UserProperties, creatorName, creatorId);
                        RichTextAdd(@")");
                    }
                    if(!string.IsNullOrEmpty(packageHelper))
                    {
                        RichTextAdd(packageHelper);
                    }
                    RichTextAdd(@".");
                    break;
            }
		}

		/// <summary>
		/// Convenience overloads: missing arguments default to a Null action, an empty GUID and
		/// plain text.
		/// </summary>
		private void RichTextAdd(string text)
		{
			RichTextAdd(enumLinkActionType.Null, text, Guid.Empty, false);
		}

        private void RichTextAdd(string text, bool isHtml)
		{
			RichTextAdd(enumLinkActionType.Null, text, Guid.Empty, isHtml);
		}

        private void RichTextAdd(enumLinkActionType action, string text, Guid objId)
		{
			RichTextAdd(action, text, objId, false);
		}

        /// <summary>
        /// Inserts text at the current caret, as HTML or as plain text. For link actions it makes
        /// the inserted range a hyperlink and records its span, then moves the caret past the
        /// insertion so the next call appends after it.
        /// </summary>
        private void RichTextAdd(enumLinkActionType action, string text, Guid objId, bool isHtml)
        {
            Document document = richEditControl1.Document;
    	    // The control is read-only for the user, so editing is unlocked only for this
    	    // insertion and locked again at the end.
    	    richEditControl1.ReadOnly = false;

            int end = document.CaretPosition.ToInt();
            DocumentPosition dp = document.CreatePosition(end);
            DocumentRange range;
            if (isHtml)
            {
                range = document.InsertHtmlText(dp, text);
            }
            else
            {
                range = document.InsertText(dp, text);
            }
            // Without a link this value sets the next caret; for example, plain text whose range
            // ends at 10 gives end 11 and a caret at 12.
            end = range.End.ToInt() + 1;

			switch (action)
			{
				case enumLinkActionType.RelationObjectRun:
				case enumLinkActionType.UserProperties:
					// For links the end is reread from the hyperlink's own range, and the
					// LinkObject stores that range's start and length.
					Hyperlink hyperlink = document.CreateHyperlink(range);
					DocumentRange docRange = hyperlink.Range;
					end = docRange.End.ToInt();
					LinkObject lo = new LinkObject(instructionDataProvider, text, docRange.Start.ToInt(), docRange.Length, action, objId);
					_links.Add(lo);

					break;
			}

			richEditControl1.ReadOnly = true;

			richEditControl1.Document.CaretPosition = document.CreatePosition(end + 1);
        }

        private Document document;

        /// <summary>
        /// Lazily caches the control's document on first read; a set replaces the cached value, but
        /// RichTextAdd and the click handlers always use richEditControl1.Document directly.
        /// </summary>
        public Document Document
        {
            get
            {
                if (document == null)
                {
                    document = richEditControl1.Document;
                }
                return document;
            }
            set
            {
                document = value;
            }
        }

        /// <summary>
        /// Mouse coordinates are in pixels, so they are converted to document units with the
        /// control's DPI before asking for the document position under the point.
        /// </summary>
        DocumentPosition getPositionByPoint(Point location)
		{
            Point loc = Units.PixelsToDocuments(location, richEditControl1.DpiX, richEditControl1.DpiY);
            var pos = richEditControl1.GetPositionFromPoint(loc);
			return pos;
		}

        /// <summary>
        /// Does nothing until a mouse click has stored _caretPosition. After running the matching
        /// link's action, it collapses the selection and clears both the stored position and the
        /// clicked hyperlink, so each click is handled once.
        /// </summary>
        void LinkExecution(LinkExecutionType linkExecutionType)
        {
            if (_caretPosition == null) return;

            var linkObj = GetCurrentLinkObject();
			if (linkObj != null)
			{
				linkObj.Exec(linkExecutionType);
			}

			ClearSelection();

			_currentHyperlink = null;
		}

		private Hyperlink _currentHyperlink;

		/// <summary>
		/// Marking the event handled stops the control's own hyperlink handling; the stored
		/// hyperlink lets GetCurrentLinkObject match by identity rather than by position.
		/// </summary>
		private void richEditControl1_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
		{
			_currentHyperlink = e.Hyperlink;
			e.Handled = true;

			LinkExecution(LinkExecutionType.ExecDefault);
		}

		/// <summary>
		/// Walks the document's hyperlinks with a parallel index into _links. With no clicked
		/// hyperlink, it picks the first whose range contains the caret, ends inclusive; otherwise
		/// it picks the one equal to the clicked hyperlink. For example, ranges 0-8 and 10-15 with
		/// the caret at 12 return _links[1]; a caret at 9 returns null.
		/// </summary>
		private LinkObject GetCurrentLinkObject()
		{
			int i = 0;
            foreach (Hyperlink l in richEditControl1.Document.Hyperlinks)
			{
				LinkObject lo = null;

				if(_currentHyperlink == null && _caretPosition != null)
				{
					if (_caretPosition >= l.Range.Start && _caretPosition <= l.Range.End)
					{
						lo = _links[i] as LinkObject;
					}
				}
				else if (l.Equals(_currentHyperlink))
				{
					lo = _links[i] as LinkObject;
				}

				if (lo != null) return lo;

				i++;
			}

			return null;
		}

		/// <summary>
		/// Replaces any selection made by the click with an empty range at the stored position,
		/// then forgets the position.
		/// </summary>
		void ClearSelection()
		{
			if (_caretPosition == null) return;

			var document = richEditControl1.Document;
			var range = document.CreateRange(_caretPosition, 0);
			document.Selection = range;
			document.CaretPosition = _caretPosition;
			_caretPosition = null;
		}

        private DocumentPosition _caretPosition;

		/// <summary>
		/// Every mouse button records the position under the pointer for the next link lookup. Only
		/// the right button triggers the popup here; the left button is served by the hyperlink
		/// click.
		/// </summary>
		private void richEditControl1_MouseClick(object sender, MouseEventArgs e)
		{
            _caretPosition = getPositionByPoint(e.Location);

			if (e.Button == MouseButtons.Right)
			{
				LinkExecution(LinkExecutionType.ShowPopup);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Configures the rich edit control as a borderless, read-only, non-wrapping display. File,
		/// cut, paste, drag-and-drop, printing and most formatting features are hidden, and the
		/// built-in popup menu is disabled. Hyperlinks react to a plain click, without modifier
		/// keys or tooltips.
		/// </summary>
		private void InitializeComponent()
		{
			this.richEditControl1 = new LDRichEditControl();
			this.SuspendLayout();
			// 
			// richEditControl1
			// 
			this.richEditControl1.ActiveViewType = RichEditViewType.Simple;
			this.richEditControl1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
			| AnchorStyles.Left) 
			| AnchorStyles.Right)));
			this.richEditControl1.Appearance.Text.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
			this.richEditControl1.Appearance.Text.Options.UseFont = true;
			this.richEditControl1.Appearance.Text.Options.UseTextOptions = true;
			this.richEditControl1.Appearance.Text.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			this.richEditControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.richEditControl1.Location = new Point(0, 0);
			this.richEditControl1.Name = "richEditControl1";
			this.richEditControl1.Options.Behavior.Copy = DocumentCapability.Enabled;
			this.richEditControl1.Options.Behavior.CreateNew = DocumentCapability.Hidden;
			this.richEditControl1.Options.Behavior.Cut = DocumentCapability.Hidden;
			this.richEditControl1.Options.Behavior.Drag = DocumentCapability.Hidden;
			this.richEditControl1.Options.Behavior.Drop = DocumentCapability.Hidden;
			this.richEditControl1.Options.Behavior.Open = DocumentCapability.Hidden;
			this.richEditControl1.Options.Behavior.Paste = DocumentCapability.Hidden;
			this.richEditControl1.Options.Behavior.Printing = DocumentCapability.Hidden;
			this.richEditControl1.Options.Behavior.Save = DocumentCapability.Hidden;
			this.richEditControl1.Options.Behavior.SaveAs = DocumentCapability.Hidden;
			this.richEditControl1.Options.Behavior.ShowPopupMenu = DocumentCapability.Disabled;
			this.richEditControl1.Options.Behavior.Zooming = DocumentCapability.Hidden;
			this.richEditControl1.Options.DocumentCapabilities.Bookmarks = DocumentCapability.Hidden;
			this.richEditControl1.Options.DocumentCapabilities.CharacterStyle = DocumentCapability.Hidden;
			this.richEditControl1.Options.DocumentCapabilities.HeadersFooters = DocumentCapability.Hidden;
			this.richEditControl1.Options.DocumentCapabilities.InlinePictures = DocumentCapability.Hidden;
			this.richEditControl1.Options.DocumentCapabilities.ParagraphFormatting = DocumentCapability.Hidden;
			this.richEditControl1.Options.DocumentCapabilities.Paragraphs = DocumentCapability.Enabled;
			this.richEditControl1.Options.DocumentCapabilities.ParagraphStyle = DocumentCapability.Hidden;
			this.richEditControl1.Options.DocumentCapabilities.ParagraphTabs = DocumentCapability.Hidden;
			this.richEditControl1.Options.DocumentCapabilities.Sections = DocumentCapability.Hidden;
			this.richEditControl1.Options.DocumentCapabilities.Tables = DocumentCapability.Hidden;
			this.richEditControl1.Options.DocumentCapabilities.TabSymbol = DocumentCapability.Hidden;
			this.richEditControl1.Options.DocumentCapabilities.Undo = DocumentCapability.Hidden;
			this.richEditControl1.Options.Fields.HighlightColor = Color.Transparent;
			this.richEditControl1.Options.HorizontalRuler.Visibility = RichEditRulerVisibility.Hidden;
			this.richEditControl1.Options.HorizontalScrollbar.Visibility = RichEditScrollbarVisibility.Hidden;
			this.richEditControl1.Options.Hyperlinks.ModifierKeys = Keys.None;
			this.richEditControl1.Options.Hyperlinks.ShowToolTip = false;
			this.richEditControl1.Options.VerticalRuler.Visibility = RichEditRulerVisibility.Hidden;
			this.richEditControl1.Options.VerticalScrollbar.Visibility = RichEditScrollbarVisibility.Hidden;
			this.richEditControl1.ReadOnly = true;
			this.richEditControl1.Size = new Size(150, 150);
			this.richEditControl1.TabIndex = 1;
			this.richEditControl1.HyperlinkClick += new HyperlinkClickEventHandler(this.richEditControl1_HyperlinkClick);
			this.richEditControl1.MouseClick += new MouseEventHandler(this.richEditControl1_MouseClick);
			// 
			// LDInfoPanel
			// 
			this.Controls.Add(this.richEditControl1);
			this.Name = "LDInfoPanel";
			this.ResumeLayout(false);
		}
    }
}
