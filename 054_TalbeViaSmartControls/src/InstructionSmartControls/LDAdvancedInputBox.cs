/*
 * Builds a two-part input row: a caption on the left (a read-only text edit or a button), an
 * optional image control beside it, and one editor on the right chosen from a set of
 * designer-created DevExpress editors. The right editor is bound to attributes of the displayed
 * Instruction. enumAttributeName values are turned into attribute-name strings by GetAttrConst.
 * ResetRightControl loads the shown value from instruction settings defaults or from the
 * instruction. The RightValue setter writes values back and marks the data as changed. User edits
 * travel from the editors' TextChanged events through ld_TextChanged into RightValue, unless the
 * NoTextChanged flag marks the change as programmatic. Validation and the Enter key resolve typed
 * names against auto-search vocabularies, and LDAdvancedInputBox_SizeChanged lays out every
 * visible part.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.NamesRecognition;
using log4net;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.AutoSearch;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Client.Core.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Interfaces;
using TalbeVia.GuiBase.Localizers;
using TalbeVia.Repository;
using TalbeVia.SmartControls.AutoSearch;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.OrderedSubscription;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.InstructionNavigateLayOutControls;
using TalbeVia.VisualControls.InstructionSimpleControls;
using VisualControlsDevExpress = DevExpress.XtraEditors;
#endregion
namespace TalbeVia.SmartControls.InstructionSmartControls
{
    [Localizer(typeof(StaticActivator<AdvancedInputBoxLocalizer>))]
    public class LDAdvancedInputBox : LDUserControl, ILocalizableElement, ILDAdvancedInputBox
    {
        #region

        /// <summary>
        /// Class-wide logger. It traces text changes, key handling and name recognition, and
        /// records failures to parse default dates.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
        #region

        /// <summary>
        /// Left image kinds. Button, PictureBox and Empty make ChangeLeftImageControl build a real
        /// image control through ImageObjectType. None keeps a placeholder control that is never
        /// added to the form. Empty builds a label with no image and sets no tooltip.
        /// </summary>
        public enum enumImageControlType
        {
            Button, PictureBox, Empty, None
        }

        /// <summary>
        /// Left caption kinds. Label shows ldLabelControl1 disabled. Button and DisabledButton show
        /// ldSimpleButton1 enabled or disabled. None hides the caption and the image control.
        /// </summary>
        public enum enumLeftControlType
        {
            Button, DisabledButton, Label, None
        }

        /// <summary>
        /// Right editor kinds. ChangeRightControl maps each kind to one designer control. TextBox
        /// and Label share ldTextEdit1, LayOut and Panel share ldPanelControl1, and None hides the
        /// right side.
        /// </summary>
        public enum enumRightControlType
        {
            ComboBoxEdit, DateEdit, DropDownButton, EditButton, HyperLinkEdit, Label, LayOut,
            MemoEdit, Panel, TextBox, None
        }

        /// <summary>
        /// Picks the height used to load the left image in ImageObjectType. Left uses the caption
        /// height, Right uses the editor height, ImageButton uses 16, and Full uses the whole
        /// control's height. A Button image is always loaded at 16.
        /// </summary>
        public enum enumSizeImageAs
        {
            Right, Left, Full, ImageButton
        }

        public enum enumFunctionLink
        {
            On, Off
        }

        #endregion

        /// <summary>
        /// Settings node name, chosen by ResetRightControl during its single default-value lookup.
        /// </summary>
        private string node = "";
        /// <summary>
        /// Caption text kept separately so RestoreLocalizationControl can put it back after
        /// localization resets the child controls.
        /// </summary>
        protected string text = string.Empty;

        /// <summary>
        /// Assigning LeftImageType only stores the value. The image control is rebuilt the next
        /// time ChangeLeftControl runs.
        /// </summary>
        protected enumImageControlType leftImageType = enumImageControlType.None;
        private enumSizeImageAs sizeImageAs = enumSizeImageAs.Left;
        /// <summary>
        /// Starts as a placeholder wrapping a bare Control. This lets the layout and tooltip code
        /// read control.Visible, Height and Enabled without null checks before a real image exists.
        /// </summary>
        protected ImageObjectType leftImageControl = new ImageObjectType();
        private bool leftImageControlEnabled = true;
        private HorzAlignment hAlignLeftImageControl = HorzAlignment.Near;
        private HorzAlignment hAlignLeftTextControl = HorzAlignment.Near;

        /// <summary>
        /// Attribute that holds the stored value, for example an ID. The RightValue getter and
        /// setter try this one first and fall back to displayedAttrName.
        /// </summary>
        protected enumAttributeName bindingAttrName = enumAttributeName.Unknown;
        /// <summary>
        /// Attribute whose text the editor shows, for example a name. ResetRightControl tries this
        /// one first. When it differs from the binding attribute, the RightValue setter copies
        /// RightText into it.
        /// </summary>
        protected enumAttributeName displayedAttrName = enumAttributeName.Unknown;
        public bool noTextChanged;

        /// <summary>
        /// Remembered border style. ChangeRightControl applies it again to each newly selected
        /// editor.
        /// </summary>
        private BorderStyles currentRightBorderStyle = BorderStyles.Default;

        protected bool hyperLinkFunctionEnabled = true;
        private enumLeftControlType leftControlType = enumLeftControlType.Label;
        private enumRightControlType rightControlType = enumRightControlType.TextBox;
        /// <summary>
        /// Right margin in pixels used by the layout. A negative value cancels the fixed 5-pixel
        /// right indent.
        /// </summary>
        private int spaceToRightBound = 10;
        /// <summary>
        /// Pixels reserved for the caption and image. ChangeLeftControl widens it to fit the label
        /// text but never narrows it. A negative value places the right editor at x = 0.
        /// </summary>
        private int spaceToLeftBound = 100;
        private string localizationName = string.Empty;
        private string leftImageLocalizationName = "SymbolInformation";
        protected string tooltip = string.Empty;
        protected string tooltipright = string.Empty;
        protected string toolTipLeftImageControl = string.Empty;
        protected string toolTipTitleLeftImageControl = string.Empty;

        /// <summary>
        /// Last value assigned through RightValue or read by its getter. The getter returns it when
        /// no instruction can be reached.
        /// </summary>
        protected object rightValue;
        protected object hyperLinkID;
        private Control currentLeft;
        private Control currentRight;
        /// <summary>
        /// Set after the first ResetRightControl call. Later resets skip the settings lookup and
        /// read values from the instruction.
        /// </summary>
        private bool _defaultValueInitialized;
        /// <summary>
        /// Copied from the last Validating result. The next ld_TextChanged call consumes and clears
        /// it, which skips exactly one writeback after a failed validation.
        /// </summary>
        public bool Cancel;

        /// <summary>
        /// The construction order matters. NoTextChanged is raised first so that text changes
        /// caused by InitializeComponent and the control swaps are not treated as user edits.
        /// currentLeft and currentRight must point at real controls before ChangeLeftControl and
        /// ChangeRightControl run, because both methods read and hide the current controls.
        /// </summary>
        public LDAdvancedInputBox()
        {
            NoTextChanged = true;
            InitializeComponent();

            UseAutoSearchAttributes = false;

            ldTextEdit1.SelectionStart = 0;
            ldTextEdit1.SelectionLength = 0;

            currentLeft = ldLabelControl1;
            currentRight = ldTextEdit1;
            ChangeLeftControl();
            ChangeRightControl();

            NoTextChanged = false;

            // Hover and leave on the inner text area of the button edit start and stop the
            // auto-search dispose timer.
            ldButtonEdit1.InnerTextControl.MouseHover += ldButtonEdit1_MouseHover;
            ldButtonEdit1.InnerTextControl.MouseLeave += ldButtonEdit1_MouseLeave;
            AutoSearchEntityNames = new List<string>();

            var factory = OrderedSubscriptionFactory.Instance;

            // The Enter-key handler is registered through the ordered subscription factory with
            // order 200, so its shared Handled flag can show that an earlier subscriber already
            // processed the key. The subscription goes into ToDispose so it is released along with
            // the control.
            _textBoxEnterSubs = factory.GetControlSubscriptions(ldTextEdit1)
            .KeyDown(200, ldTextEdit1_KeyDown);

            ToDispose.Add(_textBoxEnterSubs);

            // The left button raises LD_LeftClick on mouse down and on the Space key, not on the
            // standard Click event.
            ldSimpleButton1.KeyDown += ldSimpleButton1_KeyDown;
            ldSimpleButton1.MouseDown += ldSimpleButton1_MouseDown;
        }

        private void ldSimpleButton1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Space)
            {
                ld_LeftClick(e);
            }
        }

        private void ldSimpleButton1_MouseDown(object sender, MouseEventArgs e)
        {
            ld_LeftClick(e);
        }

        /// <summary>
        /// Null when no data provider is attached. RecognizeNames calls it without checking, so
        /// recognition with several matches needs a provider.
        /// </summary>
        protected ILegacyWindowManager windowManager
        {
            get
            {
                if (InstructionDataProvider != null)
                {
                    return InstructionDataProvider.WindowManagerRef;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The caption lives on the current left control. The value is also stored in the text
        /// field and in base.Text so that a later restore or swap can re-apply it.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                text = value;
                CurrentLeft.Text = value;
                base.Text = text;
            }
        }

        /// <summary>
        /// Reads and writes the Text of whichever editor is current. For a DateEdit this is the
        /// formatted date string, not the date value.
        /// </summary>
        public string RightText
        {
            get
            {
                return currentRight.Text;
            }
            set
            {
                currentRight.Text = value;
            }
        }

        /// <summary>
        /// Resolution works like this. The binding attribute is used, or the displayed attribute
        /// when the binding is Unknown. If both are Unknown, the editor text is returned. Otherwise
        /// the value is read from the displayed instruction for the entity whose Guid is in the
        /// main page control's Tag, or Guid.Empty when the Tag is not a Guid. If the provider, the
        /// page control or the instruction is missing, the cached rightValue is returned unchanged.
        /// </summary>
        public object RightValue
        {
            get
            {
                enumAttributeName rName = bindingAttrName;
                if (rName == enumAttributeName.Unknown)
                {
                    rName = displayedAttrName;
                }

                if (rName == enumAttributeName.Unknown)
                {
                    return RightText;
                }

                if (InstructionDataProvider != null)
                {
                    string rAttr = GetAttrConst(rName);
                    var pageControl = instructionDataProvider.mainPageControl as Control;
                    if (pageControl != null)
                    {
                        Guid entityId = pageControl.Tag is Guid ? (Guid)pageControl.Tag : Guid.Empty;
                        Instruction instruction = instructionDataProvider.DisplayedInstructionObject;
                        if (instruction != null)
                        {
                            switch (rName)
                            {
                                // Document number and ID come from the attached document's own
                                // attributes, under the keys Name and ID. With no attached
                                // document the result is an empty string.
                                case enumAttributeName.InstructionDocumentNumberAttr:
                                case enumAttributeName.InstructionDocumentIDAttr:
                                    var doc = instructionDataProvider.AttachedDocument;
                                    if (doc == null)
                                    {
                                        rightValue = string.Empty;
                                    }
                                    else
                                    {
                                        rightValue = ((IDictionary<string, object>)doc.Attributes)[rName == enumAttributeName.InstructionDocumentNumberAttr ? "Name" : "ID"];
                                    }
                                    break;
                                case enumAttributeName.InstructionExecIntervalTypeAttr:
                                    // A null stored value reaches the builder as int.MinValue. Any
                                    // other value is converted to int first.
                                    object value = instruction.GetAttrbuteValue(entityId, "ExecIntervalType");
                                    ExecIntervalTypeBuilder typeBuilder = new ExecIntervalTypeBuilder(value == null ? int.MinValue : (int)Convert.ChangeType(value, typeof(int)));
                                    rightValue = typeBuilder.ExecIntervalType;
                                    break;
                                default:
                                    // Example: a binding of InstructionReceiverIDAttr maps through
                                    // GetAttrConst to "ReceiverID", which is read for the current
                                    // entity.
                                    rightValue = instruction.GetAttrbuteValue(entityId, rAttr);
                                    break;
                            }
                        }
                    }
                }

                return rightValue;
            }
            set
            {
                // Any set made through this property counts as programmatic. ld_TextChanged sets
                // ChangedByUser back to true right after its own assignments.
                ChangedByUser = false;
                enumAttributeName rName = bindingAttrName;
                if (rName == enumAttributeName.Unknown)
                {
                    rName = displayedAttrName;
                }

                // The editor text is refreshed only when the resolved attribute is the displayed
                // one. That happens when the binding is Unknown or equals the displayed attribute.
                // DateTime values are formatted with DateTimeDisplayFormat.
                if (rName == displayedAttrName)
                {
                    string displayText = value == null
                        ? string.Empty
                        : value is DateTime ? ((DateTime)value).ToString(DateTimeDisplayFormat) : value.ToString();
                    if (displayText != RightText)
                    {
                        // Suppresses the TextChanged round trip. Without it, setting RightText
                        // would run ld_TextChanged, which would assign RightValue again with the
                        // text.
                        NoTextChanged = true;
                        RightText = displayText;
                        NoTextChanged = false;
                    }
                }

                // The value is cached even when nothing below can store it.
                rightValue = value;

                if (rName == enumAttributeName.Unknown || InstructionDataProvider == null)
                {
                    return;
                }

                string rAttr = GetAttrConst(rName);
                var pageControl = instructionDataProvider.mainPageControl as Control;
                if (pageControl == null)
                {
                    return;
                }

                Guid entityId = pageControl.Tag is Guid ? (Guid)pageControl.Tag : Guid.Empty;
                Instruction instruction = instructionDataProvider.DisplayedInstructionObject;
                if (instruction == null)
                {
                    return;
                }

                // The data is marked changed only when a non-null stored value differs from the
                // new one. Replacing a null stored value does not call SetDataChanged here.
                if (instruction.GetAttrbuteValue(entityId, rAttr) != null && !instruction.GetAttrbuteValue(entityId, rAttr).Equals(value))
                {
                    instructionDataProvider.SetDataChanged();
                }
                instruction.SetAttributeValue(entityId, rAttr, value);

                // Some attributes have side effects. Only the cases that set updateDisplayed also
                // copy the editor text into the displayed attribute.
                bool updateDisplayed = false;
                switch (rName)
                {
                    // Changing the subject reloads the caption.
                    case enumAttributeName.InstructionSubjectAttr:
                        instructionDataProvider.LoadCaption();
                        break;
                    case enumAttributeName.InstructionExecIntervalTypeAttr:
                        break;
                    // Control and Priority both store a priority Guid under INSTRUCTIONPRIORITY.
                    // Any non-Guid value, including null, falls back to the normal priority. A
                    // matching name string is then stored under Priority, and the data is marked
                    // changed when that string differs from the stored one.
                    case enumAttributeName.InstructionControlAttr:
                    case enumAttributeName.InstructionPriority:
                        rAttr = GetAttrConst(enumAttributeName.InstructionPriority);
                        Guid normalPriority = GuidHelper.GetGuid(2);    // обычный приоритет
                        Guid priority = normalPriority;
                        if (value is Guid)
                        {
                            priority = (Guid)value;
                        }
                        instruction.SetAttributeValue(entityId, rAttr, priority);
                        rAttr = GetAttrConst(enumAttributeName.PriorityAttr);
                        string priorityName = priority == normalPriority ? "нормальная" : "контроль";
                        if (instruction.GetAttrbuteValue(entityId, rAttr) != null && !instruction.GetAttrbuteValue(entityId, rAttr).Equals(priorityName))
                        {
                            instructionDataProvider.SetDataChanged();
                        }
                        instruction.SetAttributeValue(entityId, rAttr, priorityName);
                        break;
                    case enumAttributeName.InstructionReceiverIDAttr:
                        // A non-empty receiver Guid that is not yet in the instruction's
                        // ReceiverList is looked up, wrapped in a one-member ReceiverCollection
                        // and restored into the list. The list itself is not changed here when the
                        // receiver is already present.
                        Guid receiverId = GuidHelper.GetGuid(value);
                        if (receiverId != Guid.Empty && instruction.ReceiverList.GetReceiverById(receiverId) == null)
                        {
                            IBusinessObject receiver = ReceiverCollection.GetReceiverObject(receiverId);
                            SubjectInfo receiverInfo = ReceiverCollection.GetMemberInfo(receiver);
                            var receivers = new ReceiverCollection();
                            receivers.Add(receiverInfo);
                            instruction.ReceiverList.RestoreReceiverList(receivers);
                        }
                        updateDisplayed = true;
                        break;
                    case enumAttributeName.InstructionTaskIDAttr:
                        // The task value is also stored under the TASK attribute, in addition to
                        // TaskID written above.
                        instruction.SetAttributeValue(entityId, "TASK", value);
                        updateDisplayed = true;
                        break;
                    default:
                        updateDisplayed = true;
                        break;
                }

                // This keeps the shown text in step with the stored ID. Example: binding
                // ReceiverID and displayed ReceiverName store the Guid under ReceiverID and the
                // current editor text under ReceiverName. The step is skipped when the binding is
                // Unknown or equals the displayed attribute.
                if (updateDisplayed && rName != displayedAttrName && bindingAttrName != enumAttributeName.Unknown)
                {
                    rAttr = GetAttrConst(displayedAttrName);
                    if (instruction.GetAttrbuteValue(entityId, rAttr) != null && !instruction.GetAttrbuteValue(entityId, rAttr).Equals(RightText))
                    {
                        instructionDataProvider.SetDataChanged();
                    }
                    instruction.SetAttributeValue(entityId, rAttr, RightText);
                }

                // The menu state is refreshed after every store that reached an instruction.
                instructionDataProvider.SetStateMenu();
            }
        }

        public enumAttributeName BindingAttrName
        {
            get
            {
                return bindingAttrName;
            }
            set
            {
                bindingAttrName = value;
            }
        }

        public enumAttributeName DisplayedAttrName
        {
            get
            {
                return displayedAttrName;
            }
            set
            {
                displayedAttrName = value;
            }
        }

        /// <summary>
        /// Maps each enum value to the instruction attribute name used by GetAttrbuteValue and
        /// SetAttributeValue. The report variants of initiator and receiver share names with the
        /// plain ones. InstructionReportReceiverNameAttr, Unknown and any other unlisted value map
        /// to an empty string.
        /// </summary>
        public string GetAttrConst(enumAttributeName name)
        {
            switch (name)
            {
                case enumAttributeName.InstructionTaskIDAttr:
                    return "TaskID";
                case enumAttributeName.InstructionTaskAttr:
                    return "TaskName";
                case enumAttributeName.InstructionSubjectAttr:
                    return "Subject";
                case enumAttributeName.InstructionTextAttr:
                    return "Text";
                case enumAttributeName.InstructionCommentsAttr:
                    return "Copies";
                case enumAttributeName.InstructionCreatorAttr:
                    return "CreatorName";
                case enumAttributeName.InstructionExecIntervalAttr:
                    return "ExecInterval";
                case enumAttributeName.InstructionExecIntervalTypeAttr:
                    return "ExecIntervalType";
                case enumAttributeName.InstructionCreateDateTimeAttr:
                    return "CreateDateTime";
                case enumAttributeName.InstructionExecAuditorAttr:
                    return "ExecAuditorName";
                case enumAttributeName.InstructionExecutionDateAttr:
                    return "ExecutionDate";
                case enumAttributeName.InstructionStartDateAttr:
                    return "StartDate";
                case enumAttributeName.InstructionExecAuditorIDAttr:
                    return "ExecAuditorID";
                case enumAttributeName.InstructionInitiatorAttr:
                case enumAttributeName.InstructionInitiatorReportAttr:
                    return "InitiatorName";
                case enumAttributeName.InstructionInitiatorIDAttr:
                case enumAttributeName.InstructionInitiatorReportIDAttr:
                    return "InitiatorID";
                case enumAttributeName.InstructionReceiverAttr:
                case enumAttributeName.InstructionReceiverReportAttr:
                    return "ReceiverName";
                case enumAttributeName.InstructionReceiverIDAttr:
                case enumAttributeName.InstructionReceiverReportIDAttr:
                    return "ReceiverID";

                case enumAttributeName.InstructionReceiverNameAttr:
                    return "ReceiverName";

                case enumAttributeName.InstructionReportReceiverAttr:
                    return "ReportReceiverName";
                case enumAttributeName.InstructionReportReceiverIDAttr:
                    return "ReportReceiverID";
                case enumAttributeName.InstructionDocumentNumberAttr:
                    return "BaseDocumentNumber";
                case enumAttributeName.InstructionDocumentIDAttr:
                    return "DocumentID";
                case enumAttributeName.InstructionControlAttr:
                    return "Control";
                case enumAttributeName.InstructionPriority:
                    return "INSTRUCTIONPRIORITY";
                case enumAttributeName.PriorityAttr:
                    return "Priority";
                case enumAttributeName.InstructionWorkerAttr:
                    return "WorkerName";
                case enumAttributeName.InstructionWorkerIDAttr:
                    return "WorkerID";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Fills the right editor from the instruction, or from configured defaults on the first
        /// call for new or forwarded instructions. This method tries the displayed attribute before
        /// the binding attribute, which is the reverse of RightValue. NoTextChanged stays raised
        /// until the end, so the load is not taken as a user edit. Each early return lowers it
        /// again.
        /// </summary>
        public void ResetRightControl()
        {
            NoTextChanged = true;
            enumAttributeName rName = displayedAttrName;
            if (rName == enumAttributeName.Unknown)
            {
                rName = bindingAttrName;
            }

            if (rName == enumAttributeName.Unknown)
            {
                NoTextChanged = false;
                return;
            }

            if (this.InstructionDataProvider != null)
            {
                string rAttr = GetAttrConst(rName);

                // An instruction page whose Tag is still null has no entity yet, so the editor is
                // just cleared. The cast below expects the Tag to be a Guid.
                if(instructionDataProvider.mainPageControl.Tag == null)
                {
                    currentRight.ResetText();
                    NoTextChanged = false;
                    return;
                }
                    
                Guid entityId = (Guid)instructionDataProvider.mainPageControl.Tag;

                object resValue = null;
                // An empty default means no configured default. In that case the value comes from
                // the instruction further down.
                DefaultValueStruct defVal = new DefaultValueStruct(Guid.Empty, string.Empty);
                bool isUndefined = false;

                Instruction instruction = instructionDataProvider.DisplayedInstructionObject;

                // The settings lookup happens only once. It applies only to a new instruction, or
                // to a forwarded project, and only when the instruction does not ignore defaults.
                // The node name comes from notification versus instruction and from copy, forward
                // or new. Example: a non-notification that is forwarded and not copied uses
                // "newInstructionForward".
                if (!_defaultValueInitialized)
                {
                    if (instruction.IsNewInstruction || (instruction.IsForward && instruction.IsProjectAny))
                    {
                        if (!instruction.IgnoreDefaultValues)
                        {
                            if (instruction.IsNotification)
                            {
                                if (instruction.Copied)
                                {
                                    node = "newNotificationCopy";
                                }
                                else
                                {
                                    node = instruction.IsForward ? "newNotificationForward" : "newNotification";
                                }
                            }
                            else
                            {
                                if (instruction.Copied)
                                {
                                    node = "newInstructionCopy";
                                }
                                else
                                {
                                    node = instruction.IsForward ? "newInstructionForward" : "newInstruction";
                                }
                            }

                            // Settings are keyed by node, instruction type ID and this control's
                            // Name. First() needs the provider to return at least one entry.
                            defVal = InstructionDataProvider.SettingsProvider.GetInstructionSettingsValues(node, instruction.InstructionTypeID.ToString(), Name, true).First();

                            if (!string.IsNullOrEmpty(defVal.Text))
                            {
                                // Marker values: "lastValue" is replaced by the last value saved
                                // for this control, "undefined" sets isUndefined, and
                                // "originalMessage" resets the default to empty so the
                                // instruction's own value is used. Any other text is taken as the
                                // value itself.
                                if (defVal.Text == "lastValue")
                                {
                                    defVal = InstructionDataProvider.SettingsProvider.GetInstructionLastValuesSettings(node, instruction.InstructionTypeID.ToString(), Name).First();
                                }
                                else
                                {
                                    if (defVal.Text == "undefined")
                                    {
                                        isUndefined = true;
                                    }
                                    else if (defVal.Text == "originalMessage")
                                    {
                                        defVal = new DefaultValueStruct(Guid.Empty, string.Empty);
                                    }
                                }
                            }
                        }
                    }

                    _defaultValueInitialized = true;
                }

                if (!string.IsNullOrEmpty(defVal.Text))
                {
                    if (!isUndefined)
                    {
                        // Date defaults are turned into DateTime values unless they are
                        // "defExecTime". For the execution date, a non-blank value already stored
                        // on the instruction wins over the default.
                        if (rName == enumAttributeName.InstructionStartDateAttr ||
                        rName == enumAttributeName.InstructionExecutionDateAttr)
                        {
                            if (defVal.Text != "defExecTime")
                            {
                                resValue = TranslateDefDates(defVal.Text, DateTimeDisplayFormat);
                            }

                            var valueToCheck = instruction.GetAttrbuteValue(entityId, rAttr);

                            if (valueToCheck != null && !string.IsNullOrEmpty(valueToCheck.ToString()) &&
                              rName == enumAttributeName.InstructionExecutionDateAttr)
                            {
                                resValue = valueToCheck;
                            }
                        }
                        else
                        {
                            resValue = defVal.Text;
                        }
                    }
                    else if(rName == enumAttributeName.InstructionExecutionDateAttr)
                    {
                        resValue = null;
                    }
                }
                else
                {
                    // With no default text, the value is read from the instruction, with
                    // per-attribute handling.
                    switch(rName)
                    {
                        case enumAttributeName.InstructionDocumentIDAttr:
                            resValue = instruction.Attributes.GetString("DocumentID");
                            break;
                        case enumAttributeName.InstructionDocumentNumberAttr:
                            resValue = instruction.Attributes.GetString("DocumentNumber");
                            break;
                        case enumAttributeName.InstructionControlAttr:
                        case enumAttributeName.InstructionPriority:
                            // A missing or empty priority falls back to the normal-priority Guid.
                            // It is passed through the combo's SelectedValue so that EditValue
                            // returns the matching list item to display.
                            var priorityValue = instruction.GetAttrbuteValue(entityId, GetAttrConst(enumAttributeName.InstructionPriority));
                            if (priorityValue == null || Guid.Empty.Equals(priorityValue))
                            {
                                priorityValue = GuidHelper.GetGuid(2);    // обычный приоритет
                            }
                            ldComboBoxEdit1.SelectedValue = priorityValue;
                            resValue = ldComboBoxEdit1.EditValue;
                            break;
                        case enumAttributeName.InstructionExecIntervalTypeAttr:
                            // The stored interval type is shown as one of the two abbreviation
                            // constants. Any other type leaves resValue null.
                            object value = instruction.GetAttrbuteValue(entityId, "ExecIntervalType");
                            ExecIntervalTypeBuilder typeBuilder = new ExecIntervalTypeBuilder((int)(value == null ? int.MinValue : Convert.ChangeType(value, typeof(int))));
                            if (typeBuilder.ExecIntervalType == ExecIntervalType.WeekdaysOnly)
                                resValue = WeekdaysOnlyDisplayName;
                            else if (typeBuilder.ExecIntervalType == ExecIntervalType.CalendarDates)
                                resValue = CalendarDaysDisplayName;
                            break;

                        case enumAttributeName.InstructionCreatorAttr:
                        case enumAttributeName.InstructionExecAuditorAttr:
                        case enumAttributeName.InstructionReportReceiverAttr:
                        case enumAttributeName.InstructionInitiatorAttr:
                        case enumAttributeName.InstructionReceiverAttr:
                        case enumAttributeName.InstructionReceiverNameAttr:
                        case enumAttributeName.InstructionWorkerAttr:
                        case enumAttributeName.InstructionReceiverReportAttr:
                            resValue = instruction.GetAttrbuteValue(entityId, rAttr);
                            // With auto-search attributes on, a linked attribute is shown as
                            // advanced text. The primary key is read from the referenced model's
                            // key attribute and combined with the plain name and the source entity
                            // name. A non-linked attribute keeps the plain value.
                            if (UseAutoSearchAttributes && resValue != null)
                            {
                                var content = instruction.Entity.GetAttribute(rAttr) as ILinkedAttribute;
                                if (content == null)
                                {
                                    break;
                                }
                                var pk = CommonUtils.ConvertTo<long>(instruction.GetAttrbuteValue(entityId, ((IMember)content.SourceReference.ReferencedModelPK).Name));
                                resValue = AutoSearchAttributesHelper.GetAdvancedText(pk, resValue.ToString(), content.SourceReference.Entity.Name);
                            }
                            break;
                        default:
                            resValue = instruction.GetAttrbuteValue(entityId, rAttr);
                            break;

                    }
                }

                // DateTime values set both the display and the edit format of a BaseEdit editor,
                // so dates show as DateTimeDisplayFormat while viewing and editing.
                if (resValue is DateTime)
                {
                    var editControl = currentRight as BaseEdit;
                    if (editControl != null)
                    {
                        var formattingInfo = editControl.Properties.DisplayFormat;
                        formattingInfo.FormatType = FormatType.DateTime;
                        formattingInfo.FormatString = DateTimeDisplayFormat;
                        formattingInfo = editControl.Properties.EditFormat;
                        formattingInfo.FormatType = FormatType.DateTime;
                        formattingInfo.FormatString = DateTimeDisplayFormat;
                    }
                }
                switch (rName)
                {
                    case enumAttributeName.InstructionExecIntervalTypeAttr:
                        // The interval-type combo gets its two choices only once, when it has no
                        // popup source or an empty one.
                        if (ldComboBoxEdit1.popupSource == null || ldComboBoxEdit1.popupSource.Count == 0)
                        {
                            var popupSource = new LDComboBoxEdit.PopupSource();
                            popupSource.Add(WeekdaysOnlyDisplayName, ExecIntervalType.WeekdaysOnly);
                            popupSource.Add(CalendarDaysDisplayName, ExecIntervalType.CalendarDates);
                            ldComboBoxEdit1.popupSource = popupSource;
                        }
                        break;
                }
                // Pushes the resolved value into the editor that matches rightControlType. For
                // most kinds an undefined default clears the editor.
                switch (rightControlType)
                {
                    case enumRightControlType.DateEdit:
                        if (resValue != null)
                        {
                            bool bExecutionDateAsNull = (isUndefined && rName == enumAttributeName.InstructionExecutionDateAttr);
                            if (!isUndefined || bExecutionDateAsNull)
                            {
                                ((LDDateEdit)currentRight).EditValue = resValue;
                            }
                            else
                            {
                                ((LDDateEdit)currentRight).EditValue = null;
                            }
                        }
                        else
                        {
                            ((LDDateEdit)currentRight).EditValue = null;
                        }
                        // The date is also written back through RightValue, so the instruction
                        // receives the resolved default date.
                        RightValue = resValue;
                        break;
                    case enumRightControlType.EditButton:
                        ((LDButtonEdit)currentRight).EditValue = resValue != null && !isUndefined ? resValue : null;
                        break;
                    case enumRightControlType.Label:
                        if (resValue is DateTime)
                        {
                            var dateTime = (DateTime)resValue;
                            currentRight.Text = dateTime.ToString(DateTimeDisplayFormat);
                        }
                        else
                        {
                            currentRight.Text = resValue != null ? resValue.ToString() : string.Empty;
                        }

                        break;
                    case enumRightControlType.MemoEdit:
                        ((LDMemoEdit)currentRight).EditValue = resValue != null && !isUndefined ? resValue : null;
                        break;
                    case enumRightControlType.TextBox:
                        ((LDTextEdit)currentRight).EditValue = resValue != null && !(resValue is DateTime) && !isUndefined ? resValue : null;
                        // For auditor, report receiver and initiator, the default's ID is stored
                        // through RightValue when it is set. Guid.Empty is stored when the default
                        // is undefined.
                        if (rName == enumAttributeName.InstructionExecAuditorAttr || rName == enumAttributeName.InstructionReportReceiverAttr ||
                          rName == enumAttributeName.InstructionInitiatorAttr)
                        {
                            if (defVal.ID != Guid.Empty || isUndefined)
                            {
                                RightValue = defVal.ID;
                            }
                        }
                        break;
                    case enumRightControlType.HyperLinkEdit:
                        ((LDHyperLinkEdit)currentRight).EditValue = resValue != null && !isUndefined ? resValue : null;
                        break;
                    case enumRightControlType.ComboBoxEdit:
                        ((LDComboBoxEdit)currentRight).EditValue = resValue != null && !isUndefined ? resValue : null;
                        // For priority, a configured default ID is stored. An undefined default
                        // without an ID stores the normal priority. Otherwise nothing is written.
                        if (rName == enumAttributeName.InstructionPriority)
                        {
                            if (defVal.ID == Guid.Empty)
                            {
                                if (isUndefined)
                                {
                                    RightValue = GuidHelper.GetGuid(2);    // обычный приоритет
                                }
                            }
                            else
                            {
                                RightValue = defVal.ID;
                            }
                        }
                        break;
                }
                // A document number whose attached document is logically deleted is shown in a
                // strikeout version of the caption font.
                if (rName == enumAttributeName.InstructionDocumentNumberAttr)
                {
                    var doc = instructionDataProvider.AttachedDocument;
                    if (doc != null && doc.IsLogicalDeleted)
                    {
                        currentRight.Font = new Font(currentLeft.Font,
                            currentLeft.Font.Style | FontStyle.Strikeout);
                    }
                }
            }
            else
            {
                currentRight.ResetText();
            }
            // Lowered here for the provider-less path and for the normal path.
            NoTextChanged = false;

            // Stops any auto-search the load may have started, so reloading a value does not open
            // suggestions.
            if (AutoSearchEngine != null)
            {
                AutoSearchEngine.StopSearch();
            }
        }

        #region

        public enumImageControlType LeftImageType
        {
            get
            {
                return leftImageType;
            }
            set
            {
                leftImageType = value;
            }
        }

        public enumSizeImageAs SizeImageAs
        {
            get
            {
                return sizeImageAs;
            }
            set
            {
                sizeImageAs = value;
            }
        }
        public ImageObjectType LeftImageControl
        {
            get
            {
                return leftImageControl;
            }
        }

        public bool LeftImageControlEnabled
        {
            get
            {
                return leftImageControlEnabled;
            }
            set
            {
                leftImageControlEnabled = value;
            }
        }

        /// <summary>
        /// Only Near and Far are kept, and anything else becomes Near. Far places the image to the
        /// right of the caption in the layout.
        /// </summary>
        public HorzAlignment HAlignLeftImageControl
        {
            get
            {
                return hAlignLeftImageControl;
            }
            set
            {
                switch (value)
                {
                    case HorzAlignment.Near:
                    case HorzAlignment.Far:
                        hAlignLeftImageControl = value;
                        break;
                    default:
                        hAlignLeftImageControl = HorzAlignment.Near;
                        break;
                }
            }
        }

        /// <summary>
        /// Same Near or Far coercion. With a Label caption, the alignment is copied to the text
        /// edit's normal, read-only and disabled appearances.
        /// </summary>
        public HorzAlignment HAlignLeftTextControl
        {
            get
            {
                return hAlignLeftTextControl;
            }
            set
            {
                switch (value)
                {
                    case HorzAlignment.Near:
                    case HorzAlignment.Far:
                        hAlignLeftTextControl = value;
                        break;
                    default:
                        hAlignLeftTextControl = HorzAlignment.Near;
                        break;
                }
                if (leftControlType == enumLeftControlType.Label)
                {
                    var te = currentLeft as LDTextEdit;
                    te.Properties.AppearanceReadOnly.TextOptions.HAlignment = hAlignLeftTextControl;
                    te.Properties.Appearance.TextOptions.HAlignment = hAlignLeftTextControl;
                    te.Properties.AppearanceDisabled.TextOptions.HAlignment = hAlignLeftTextControl;
                }
            }
        }

        /// <summary>
        /// The style is always remembered. It is applied now only to the editors listed here, and
        /// ChangeRightControl applies the remembered value again after a swap.
        /// </summary>
        public BorderStyles CurrentRightBorderStyle
        {
            get
            {
                return currentRightBorderStyle;
            }
            set
            {
                currentRightBorderStyle = value;
                switch (rightControlType)
                {
                    case enumRightControlType.EditButton:
                        ldButtonEdit1.Properties.BorderStyle = value;
                        break;
                    case enumRightControlType.DateEdit:
                        ldDateEdit1.Properties.BorderStyle = value;
                        break;
                    case enumRightControlType.HyperLinkEdit:
                        ldHyperLinkEdit1.Properties.BorderStyle = value;
                        break;
                    case enumRightControlType.TextBox:
                    case enumRightControlType.Label:
                        ldTextEdit1.BorderStyle = value;
                        break;
                    case enumRightControlType.MemoEdit:
                        ldMemoEdit1.BorderStyle = value;
                        break;
                }
            }
        }
        private int maxLength;
        /// <summary>
        /// The button edit is set explicitly. Any other current editor gets the limit only when it
        /// derives from TextEdit.
        /// </summary>
        public int MaxLength
        {
            get
            {
                return maxLength;
            }
            set
            {
                maxLength = value;
                switch (rightControlType)
                {
                    case enumRightControlType.EditButton:
                        ldButtonEdit1.Properties.MaxLength = value;
                        break;
                    default:
                        if (currentRight is DevExpress.XtraEditors.TextEdit)
                        {
                            (currentRight as DevExpress.XtraEditors.TextEdit).Properties.MaxLength = value;
                        }
                        break;
                }
            }
        }

        private bool currentRightReadOnly;
        /// <summary>
        /// The remembered flag is also read by key handling and name recognition. For a DateEdit,
        /// read-only also hides its first button.
        /// </summary>
        public bool CurrentRightReadOnly
        {
            get
            {
                return currentRightReadOnly;
            }
            set
            {
                currentRightReadOnly = value;
                switch (rightControlType)
                {
                    case enumRightControlType.DateEdit:
                        ldDateEdit1.Properties.ReadOnly = value;
                        ldDateEdit1.Properties.Buttons[0].Visible = !value;
                        break;
                    case enumRightControlType.EditButton:
                        ldButtonEdit1.Properties.ReadOnly = value;
                        break;
                    case enumRightControlType.HyperLinkEdit:
                        ldHyperLinkEdit1.Properties.ReadOnly = value;
                        break;
                    case enumRightControlType.ComboBoxEdit:
                        ldComboBoxEdit1.Properties.ReadOnly = value;
                        break;
                    case enumRightControlType.MemoEdit:
                        ldMemoEdit1.Properties.ReadOnly = value;
                        break;
                    case enumRightControlType.TextBox:
                    case enumRightControlType.Label:
                        ldTextEdit1.Properties.ReadOnly = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the right editor's font. Bold and italic are kept in the intermediate font f1.
        /// When enabled, the final font is created with FontStyle.Underline as its whole style.
        /// When disabled, f1 is used as is. The flag also decides whether clicks on the button edit
        /// raise LD_Click.
        /// </summary>
        public bool HyperLinkFunctionEnabled
        {
            get
            {
                return hyperLinkFunctionEnabled;
            }
            set
            {
                hyperLinkFunctionEnabled = value;
                Font f = currentRight.Font;
                Font f1 = new Font(f.Name, f.Size, FontStyle.Regular);
                if (f.Bold)
                {
                    if (f.Italic)
                    {
                        f1 = new Font(f, FontStyle.Bold | FontStyle.Italic);
                    }
                    else
                    {
                        f1 = new Font(f, FontStyle.Bold);
                    }
                }
                else if (f.Italic)
                {
                    f1 = new Font(f, FontStyle.Italic);
                }
                if (hyperLinkFunctionEnabled)
                {
                    f = new Font(f1, FontStyle.Underline);
                }
                else
                {
                    f = f1;
                }
                currentRight.Font = f;
            }
        }

        /// <summary>
        /// Stores only. The left side is rebuilt on the next ChangeLeftControl, run from SetCaption
        /// or RestoreLocalizationControl.
        /// </summary>
        public enumLeftControlType LeftControlType
        {
            get
            {
                return leftControlType;
            }
            set
            {
                leftControlType = value;
            }
        }

        /// <summary>
        /// Unlike the left type, this swaps the right editor immediately.
        /// </summary>
        public enumRightControlType RightControlType
        {
            get
            {
                return rightControlType;
            }
            set
            {
                rightControlType = value;
                ChangeRightControl();
            }
        }

        /// <summary>
        /// Replaces the reference only. Visibility, text and layout of the old and new controls are
        /// not touched.
        /// </summary>
        public Control CurrentLeft
        {
            get
            {
                return currentLeft;
            }
            set
            {
                currentLeft = value;
            }
        }

        public Control CurrentRight
        {
            get
            {
                return currentRight;
            }
            set
            {
                currentRight = value;
            }
        }

        public int SpaceToRightBound
        {
            get
            {
                return spaceToRightBound;
            }
            set
            {
                spaceToRightBound = value;
            }
        }

        public int SpaceToLeftBound
        {
            get
            {
                return spaceToLeftBound;
            }
            set
            {
                spaceToLeftBound = value;
            }
        }

        /// <summary>
        /// Outside design mode, setting the name loads the caption and tooltip from resources when
        /// no caption text is set yet.
        /// </summary>
        public string LocalizationName
        {
            get
            {
                return localizationName;
            }
            set
            {
                localizationName = value;
                if (DesignMode)
                {
                    return;
                }
                SetCaption();
            }
        }

        public string LeftImageLocalizationName
        {
            get
            {
                return leftImageLocalizationName;
            }
            set
            {
                leftImageLocalizationName = value;
            }
        }

        /// <summary>
        /// Passed to the vocabulary data source in RecognizeNames, which afterwards releases its
        /// cache.
        /// </summary>
        public IAutoSearchFilter AutoSearchFilter { get; set; }
        /// <summary>
        /// Picks advanced text rather than the plain name, both when loading name attributes and
        /// after recognition.
        /// </summary>
        public bool UseAutoSearchAttributes { get; set; }
        #endregion

        #region

        public event EventHandler LD_LeftClick;

        /// <summary>
        /// Raised by the left button's mouse down and Space key.
        /// </summary>
        protected virtual void ld_LeftClick(
           EventArgs e
        )
        {
            if (LD_LeftClick != null)
            {
                LD_LeftClick(this, e);
            }
        }
        #endregion

        #region

        public event EventHandler LD_LeftImageClick;

        /// <summary>
        /// Raised by clicks on an image button that ImageObjectType created.
        /// </summary>
        protected virtual void ld_LeftImageClick(
           EventArgs e
        )
        {
            if (LD_LeftImageClick != null)
            {
                LD_LeftImageClick(this, e);
            }
        }

        private void ldImageButton1_Click(
           object sender
          ,EventArgs e
        )
        {
            ld_LeftImageClick(
                e
            );
        }
        #endregion

        #region

        /// <summary>
        /// Raised from both MouseClick and MouseDown of the text, memo and date editors, so one
        /// click can raise it twice.
        /// </summary>
        public event EventHandler LD_TextControlClick;

        #endregion

        #region

        /// <summary>
        /// Raised by buttons of the button edit, ldButton1 and the date edit.
        /// </summary>
        public event EventHandler LD_ButtonClick;

        protected virtual void ld_ButtonClick(
           EventArgs e
        )
        {
            if (LD_ButtonClick != null)
            {
                LD_ButtonClick(this, e);
            }
        }
        #endregion

        #region

        public event EventHandler LD_Click;

        /// <summary>
        /// Raised by a click on a non-blank button edit in hyperlink mode, a date edit click, and a
        /// double click or link open on the hyperlink edit.
        /// </summary>
        protected virtual void ld_Click(
           EventArgs e
        )
        {
            if (LD_Click != null)
            {
                LD_Click(this, e);
            }
        }
        #endregion

        #region

        public event EventHandler LD_TextChanged;
        /// <summary>
        /// Writes edits back. Any change seen here while NoTextChanged is false counts as a user
        /// change. Subscribers to LD_TextChanged replace the default writeback unless BaseEnabled
        /// was called. A pending Cancel from failed validation skips one writeback. Empty text
        /// stores null. Otherwise a DateEdit stores its DateTime, a combo its SelectedValue, and
        /// any other editor its text. ChangedByUser is set again after each assignment because the
        /// RightValue setter clears it.
        /// </summary>
        protected virtual void ld_TextChanged(
           EventArgs e
        )
        {
            if (NoTextChanged)
            {
                return;
            }

            this.ChangedByUser = true;

            if (LD_TextChanged != null)
            {
                LD_TextChanged(this, e);
                if (!baseEnabled)
                {
                    return;
                }
            }

            if (Cancel)
            {
                Cancel = false;
                return;
            }

            if (string.IsNullOrEmpty(RightText))
            {
                RightValue = null;
                this.ChangedByUser = true;
                return;
            }

            if (rightControlType == enumRightControlType.DateEdit)
            {
                var dateEdit = currentRight as LDDateEdit;
                if (dateEdit != null)
                {
                    RightValue = dateEdit.DateTime;
                    this.ChangedByUser = true;
                    return;
                }
            }
            else if (rightControlType == enumRightControlType.ComboBoxEdit)
            {
                var comboBox = currentRight as LDComboBoxEdit;
                if (comboBox != null)
                {
                    RightValue = comboBox.SelectedValue;
                    this.ChangedByUser = true;
                    return;
                }
            }
            else
            {
                RightValue = RightText;
                this.ChangedByUser = true;
            }
        }

        private bool baseEnabled;
        /// <summary>
        /// Once called there is no way to clear it. From then on the default writeback also runs
        /// after LD_TextChanged subscribers.
        /// </summary>
        public void BaseEnabled()
        {
            baseEnabled = true;
        }

        #endregion

        #region

        public event EventHandler LD_EditValueChanged;

        protected virtual void ld_EditValueChanged(
           EventArgs e
        )
        {
            if (LD_EditValueChanged != null)
            {
                LD_EditValueChanged(this, e);
            }
        }
        #endregion

        #region

        public event System.ComponentModel.CancelEventHandler LD_Validating;

        /// <summary>
        /// ValidateData decides whether the value is valid. A failure cancels the focus change and
        /// selects the editor text for retyping. DataValidated records the result before
        /// LD_Validating subscribers run, and they can still change e.Cancel.
        /// </summary>
        protected virtual void ld_Validating(System.ComponentModel.CancelEventArgs e)
        {
            this.DataValidated = false;
            e.Cancel = !ValidateData();
            if (e.Cancel)
            {
                this.RightCtlSelectText();
            }
            else
            {
                this.DataValidated = true;
            }

            if (LD_Validating != null)
            {
                LD_Validating(this, e);
            }
        }

        /// <summary>
        /// Handles Validating of both the host control and ldTextEdit1. The outcome is copied to
        /// Cancel so the next text change does not write the rejected text back.
        /// </summary>
        private void LDAdvancedInputBox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ld_Validating(e);
            this.Cancel = e.Cancel;
        }

        #endregion

        #region

        private void ldButtonEdit1_ButtonClick(
          object sender,
          DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e
        )
        {
            ld_ButtonClick(
                e
            );
        }
        #endregion
        #region

        private void ldButton1_ButtonClick(
       object sender,
       DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e
        )
        {
            ld_ButtonClick(
                e
            );
        }
        #endregion

        #region
        private void ldButtonEdit1_Click(
           object sender
          ,EventArgs e
        )
        {
            // Assumes the click came from the mouse. Clicks on the edit's buttons return early
            // because ButtonClick handles them. The body click raises LD_Click only in hyperlink
            // mode and when the text is not blank.
            var me = (MouseEventArgs)e;
            var b = (LDButtonEdit)sender;
            bool hasSelection = b.Text != null && b.Text.Trim() != string.Empty;
            if (b.IsButtonClick(me))
            {
                return;
            }
            if (hyperLinkFunctionEnabled)
            {
                if (hasSelection)
                {
                    ld_Click(
                        e
                    );
                }
            }
        }

        private void ldButtonEdit1_TextChanged(
           object sender
          ,EventArgs e
        )
        {
            ld_TextChanged(
                e
            );
        }

        private void ldButtonEdit1_EditValueChanged(
           object sender
          ,EventArgs e
        )
        {
            ld_EditValueChanged(
                e
            );
        }
        #endregion

        #region

        private void ldDateEdit1_ButtonClick(
          object sender,
          DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e
        )
        {
            ld_ButtonClick(
                e
            );
        }

        private void ldDateEdit1_Click(
           object sender
          ,EventArgs e
        )
        {
            ld_Click(
                e
            );
        }

        private void ldDateEdit1_Modified(
           object sender
          ,EventArgs e
        )
        {
            // A date edit cleared by the user is refilled with today's date at midnight.
            if (ldDateEdit1.EditValue == null)
            {
                ldDateEdit1.EditValue = DateTime.Now.Date;
            }
        }

        #endregion

        #region

        /// <summary>
        /// Shared TextChanged handler for the text edit, the memo and the date edit.
        /// </summary>
        private void ldTextEdit1_TextChanged(
           object sender
          ,EventArgs e
        )
        {
            _log.DebugFormat("ldTextEdit1_TextChanged. Text=[{0}]", CommonUtils.Cast<Control>(sender).Text);
            setMemoScroll(sender);
            ld_TextChanged(
                e
            );
        }

        #endregion

        #region

        private void textRightControl_MouseClick(
           object sender
          ,MouseEventArgs e
        )
        {
            if (LD_TextControlClick != null)
            {
                LD_TextControlClick(this, e);
            }
        }

        /// <summary>
        /// Switches a memo editor to vertical scroll bars. It runs on every memo text change and on
        /// each layout pass.
        /// </summary>
        private void setMemoScroll(object sender)
        {
            if (sender is LDMemoEdit)
            {
                var mc = (LDMemoEdit)sender;

                Label l = new Label();

                l.Font = mc.Font;
                l.AutoSize = true;
                l.Text = mc.Text;

                mc.Properties.ScrollBars = ScrollBars.Vertical;
            }
        }
        #endregion

        #region

        private void ldHyperLinkEdit1_DoubleClick(object sender, EventArgs e)
        {
            ld_Click(e);
        }

        private void ldHyperLinkEdit1_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
        {
            ld_Click(e);
        }

        #endregion
        /// <summary>
        /// Runs the layout again by raising OnSizeChanged, which reaches
        /// LDAdvancedInputBox_SizeChanged. Hidden controls are skipped.
        /// </summary>
        public void SetSize()
        {
            if (!Visible)
            {
                return;
            }
            OnSizeChanged(new EventArgs());
        }

        /// <summary>
        /// Setting Size already raises SizeChanged when the size changes. The extra SetSize call
        /// makes sure the layout also runs when it does not.
        /// </summary>
        public void SetSize(Size size)
        {
            if (!Visible)
            {
                return;
            }
            Size = size;
            SetSize();
        }

        /// <summary>
        /// Forces layout even when the control is hidden, but only when asked.
        /// </summary>
        public void SetSize(bool needSetSize)
        {
            if (needSetSize)
            {
                OnSizeChanged(new EventArgs());
            }
        }

        /// <summary>
        /// Lays out the right editor first, then the image and the caption in the space to its
        /// left. Example with the designer size 612×26 and the default bounds 100 and 10: the right
        /// editor is 612 - 100 - 10 - 1 - 5 = 496 wide and 26 - 2 - 1 = 23 high, placed at (101,
        /// 2).
        /// </summary>
        private void LDAdvancedInputBox_SizeChanged(
           object sender
          ,EventArgs e
        )
        {
            int parentControlIndent = 2;
            int childControlsIndent = 1;
            int leftControlsIndent = 5;
            int rightControlsIndent = 5;
            int spaceBetweenButtonAndText = 1;

            int leftIndent = SpaceToLeftBound < 0 ? -spaceBetweenButtonAndText : SpaceToLeftBound;
            int rightIndent = SpaceToRightBound < 0 ? -rightControlsIndent : SpaceToRightBound;
            int rightCobntrolWidth = Width - leftIndent - rightIndent - spaceBetweenButtonAndText - rightControlsIndent;
            int rightControlHeight = Height - parentControlIndent - childControlsIndent;

            var cr = currentRight;

            cr.Location = new Point(leftIndent + spaceBetweenButtonAndText, parentControlIndent);
            cr.MaximumSize = new Size(rightCobntrolWidth, rightControlHeight);
            cr.Size = cr.MaximumSize;
            // For panel editors, the inner panel fills the outer panel minus one pixel on each
            // side. Its children flow left to right and wrap to a new row when the next child
            // would pass the panel width minus two scroll-bar widths. The first child is scrolled
            // into view beforehand.
            if((cr is LDPanelEx || cr is LDPanelControl))
            {
                int delta = 1;
                if(ldPanel1.Controls.Count>0)
                {
                    ldPanel1.ScrollControlIntoView(ldPanel1.Controls[0]);
                }
                cr = ldPanel1;
                cr.Size = new Size(ldPanelControl1.Width - 2 * delta, ldPanelControl1.Height - 2 * delta);
                int spaceBetweenControls = 1;
                int left = 0; int top = spaceBetweenControls;
                int maxWidth = cr.Width;
                int scrollBarWidth = new VisualControlsDevExpress.VScrollBar().Width;
                foreach (var c in cr.Controls)
                {
                    if (left + ((Control)c).Width + spaceBetweenControls > maxWidth - 2 * scrollBarWidth)
                    {
                        left = 0;
                        top += ((Control)c).Height + spaceBetweenControls;
                    }
                    ((Control)c).Location = new Point(left + spaceBetweenControls, top);
                    left = ((Control)c).Location.X + ((Control)c).Width;
                }
            }
            int buttonWidth = 0;
            {
                int buttonHeight = 0;
                {
                    int buttonLeft = leftControlsIndent;
                    {
                        int buttonTop = parentControlIndent;
                        {
                            bool imageTypeIsEmpty = leftImageType == enumImageControlType.Empty;
                            {
                                bool imageControlIsVisible = leftImageControl.control.Visible || imageTypeIsEmpty;
                                {
                                    bool imageTypeIsPictureBox = leftImageType == enumImageControlType.PictureBox || imageTypeIsEmpty;
                                    // A visible image takes the left indent plus its own width.
                                    // Its height becomes the starting row height. A picture box or
                                    // empty image sits at top 0, a button at top 2.
                                    if (leftImageType != enumImageControlType.None)
                                    {
                                        if (imageControlIsVisible)
                                        {
                                            buttonHeight = leftImageControl.control.Height;
                                            buttonTop = imageTypeIsPictureBox ? 0 : parentControlIndent;
                                            buttonWidth += leftControlsIndent;
                                            buttonWidth += leftImageControl.control.Width;
                                            if (currentLeft is LDLabelControl) buttonWidth += leftControlsIndent;
                                        }
                                    }

                                    Control tl = currentLeft;
                                    {
                                        int tlLeft = buttonWidth + leftControlsIndent;
                                        {
                                            int tlTop = parentControlIndent;
                                            {
                                                // The caption gets what remains of the left space.
                                                // Example: leftIndent 100 with a visible 16-pixel
                                                // image gives buttonWidth 21, a caption width of 100
                                                // - 21 - 1 - 5 = 73, and a caption x of 26. Without
                                                // an image the caption is 94 wide at x = 5.
                                                leftIndent = leftIndent - buttonWidth - spaceBetweenButtonAndText;
                                                leftIndent = leftIndent - leftControlsIndent;

                                                // The caption is at least as tall as the right
                                                // editor, so both line up on one row.
                                                if (buttonHeight < currentRight.MaximumSize.Height)
                                                {
                                                    buttonHeight = currentRight.MaximumSize.Height;
                                                }

                                                tl.MaximumSize = new Size(leftIndent, buttonHeight);

                                                if (tl is LDLabelControl)
                                                {
                                                    tl.Size = new Size(leftIndent, buttonHeight);
                                                    if (CurrentRight is DevExpress.XtraEditors.BaseStyleControl)
                                                    {
                                                        var alignment = (CurrentRight as DevExpress.XtraEditors.BaseStyleControl).Appearance.TextOptions.VAlignment;
                                                        (tl as LDLabelControl).Appearance.TextOptions.VAlignment = alignment;
                                                    }
                                                }
                                                else
                                                {
                                                    tl.Width = leftIndent;
                                                }

                                                if (leftImageType != enumImageControlType.None)
                                                {
                                                    // Far alignment puts the caption at x = 5 and the
                                                    // image after it. Example: a 73-wide caption puts
                                                    // the image at x = 83. A 16-high image beside a
                                                    // 23-high caption is centered at top 2 + 3 = 5.
                                                    if (imageControlIsVisible &&
                                                       hAlignLeftImageControl == HorzAlignment.Far)
                                                    {
                                                        var pos = new Point(buttonLeft, buttonTop);

                                                        tlLeft = pos.X;
                                                        tlTop = parentControlIndent;

                                                        int imageTop = parentControlIndent;
                                                        if (tl.Height > leftImageControl.control.Height)
                                                        {
                                                            imageTop += (tl.Height - leftImageControl.control.Height) / 2;
                                                        }

                                                        buttonLeft = pos.X + tl.Width + leftControlsIndent;
                                                        buttonTop = imageTop;
                                                    }
                                                }

                                                tl.Location = new Point(tlLeft, tlTop);

                                                if (leftImageType != enumImageControlType.None)
                                                {
                                                    if (imageControlIsVisible)
                                                    {
                                                        leftImageControl.control.Location = new Point(buttonLeft, buttonTop);
                                                    }
                                                }

                                                setMemoScroll(currentRight);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-applies the stored state after the base class restores localization. The localization
        /// name defaults to the control Name. Setting it loads resources only when no caption
        /// exists, and the stored caption and tooltips are then pushed back. Finally the left side
        /// and the image control are rebuilt.
        /// </summary>
        public override void RestoreLocalizationControl()
        {
            base.RestoreLocalizationControl();
            string name = localizationName == string.Empty ? Name : localizationName;
            LocalizationName = name;
            Text = text;
            ToolTip = tooltip;
            ToolTipLeftImageControl = toolTipLeftImageControl;
            HyperLinkFunctionEnabled = hyperLinkFunctionEnabled;
            ChangeLeftControl();
        }

        /// <summary>
        /// Runs only while no caption is set. The left side is rebuilt first so that the Text
        /// setter targets the new caption control. The tooltip comes from the same resource name
        /// with a Hint suffix.
        /// </summary>
        private void SetCaption()
        {
            if (string.IsNullOrEmpty(Text) && !string.IsNullOrEmpty(localizationName))
            {
                ChangeLeftControl();
                Text = ResourceLoader.GetFormString(localizationName);
                ToolTip = ResourceLoader.GetFormString(localizationName + "Hint");
            }
        }

        /// <summary>
        /// The old image control is removed from Controls before a new wrapper is built, and the
        /// wrapper adds its own control. The stored tooltip is re-applied to the new control, and
        /// the layout runs again.
        /// </summary>
        protected void ChangeLeftImageControl()
        {
            if (Controls.Contains(leftImageControl.control))
            {
                Controls.Remove(leftImageControl.control);
            }
            switch (leftImageType)
            {
                case enumImageControlType.Button:
                case enumImageControlType.PictureBox:
                case enumImageControlType.Empty:
                    leftImageControl = new ImageObjectType(this);
                    ToolTipLeftImageControl = toolTipLeftImageControl;
                    SetSize();
                    break;
                default:
                    leftImageControl = new ImageObjectType();
                    break;
            }
        }

        /// <summary>
        /// Swaps the caption control while keeping its text. The old control is cleared and hidden
        /// first. For a Label, a throwaway Label measures the text, and spaceToLeftBound grows to
        /// fit it. Example: a preferred width of 130 raises the default 100 to 130. The image
        /// control is then rebuilt, both controls follow the visibility decided by the type, and
        /// the layout runs.
        /// </summary>
        protected void ChangeLeftControl()
        {
            bool isVisible = true;
            string value = currentLeft.Text;
            currentLeft.Text = string.Empty;
            currentLeft.Visible = false;
            currentLeft = ldLabelControl1;
            switch (leftControlType)
            {
                case enumLeftControlType.Label:
                    var label = new Label();
                    label.AutoSize = true;
                    label.Text = value;
                    ldLabelControl1.Properties.BorderStyle = BorderStyles.NoBorder;
                    ldLabelControl1.Properties.AppearanceDisabled.TextOptions.VAlignment = VertAlignment.Center;
                    ldLabelControl1.Properties.AppearanceDisabled.TextOptions.Trimming = Trimming.None;
                    ldLabelControl1.Width = label.PreferredWidth;
                    if (spaceToLeftBound < ldLabelControl1.Width)
                    {
                        spaceToLeftBound = ldLabelControl1.Width;
                    }
                    currentLeft.Enabled = false;
                    break;
                case enumLeftControlType.Button:
                    currentLeft = ldSimpleButton1;
                    currentLeft.Enabled = true;
                    break;
                case enumLeftControlType.DisabledButton:
                    currentLeft = ldSimpleButton1;
                    currentLeft.Enabled = false;
                    break;
                default:
                    isVisible = false;
                    break;
            }
            currentLeft.Text = value;
            ChangeLeftImageControl();
            LeftImageLocalizationName = leftImageLocalizationName;
            leftImageControl.control.Visible = isVisible;
            currentLeft.Visible = isVisible;
            SetSize(true);
        }

        /// <summary>
        /// Swaps the right editor under NoTextChanged so the text carry-over is not seen as an
        /// edit. Text is not copied into a DateEdit. Label mode reuses the text edit, forced to
        /// read-only with no border. The remembered border style and read-only flag go through
        /// their setters so they land on the new editor.
        /// </summary>
        protected void ChangeRightControl()
        {
            NoTextChanged = true;
            bool isVisible = true;
            string value = currentRight.Text;
            currentRight.Text = string.Empty;
            currentRight.Visible = false;
            currentRight = ldTextEdit1;
            switch (rightControlType)
            {
                case enumRightControlType.TextBox:
                    if (currentRightReadOnly && currentRightBorderStyle == BorderStyles.NoBorder)
                    {
                        ldTextEdit1.Properties.AppearanceReadOnly.TextOptions.VAlignment = VertAlignment.Center;
                    }
                    break;
                case enumRightControlType.ComboBoxEdit:
                    currentRight = ldComboBoxEdit1;
                    break;
                case enumRightControlType.DateEdit:
                    currentRight = ldDateEdit1;
                    break;
                case enumRightControlType.DropDownButton:
                    currentRight = ldDropDownButton1;
                    break;
                case enumRightControlType.EditButton:
                    currentRight = ldButtonEdit1;
                    break;
                case enumRightControlType.HyperLinkEdit:
                    currentRight = ldHyperLinkEdit1;
                    break;
                case enumRightControlType.Label:
                    ldTextEdit1.Properties.AppearanceReadOnly.TextOptions.VAlignment = VertAlignment.Center;
                    currentRightReadOnly = true;
                    currentRightBorderStyle = BorderStyles.NoBorder;
                    break;
                case enumRightControlType.MemoEdit:
                    currentRight = ldMemoEdit1;
                    break;
                case enumRightControlType.LayOut:
                case enumRightControlType.Panel:
                    currentRight = ldPanelControl1;
                    break;
                default:
                    isVisible = false;
                    break;
            }
            if (rightControlType != enumRightControlType.DateEdit)
            {
                currentRight.Text = value;
            }
            currentRight.Visible = isVisible;
            this.CurrentRightBorderStyle = currentRightBorderStyle;
            this.CurrentRightReadOnly = currentRightReadOnly;
            NoTextChanged = false;
        }

        /// <summary>
        /// Repaints the panel on scroll.
        /// </summary>
        private void ldPanelControl1_Scroll(object sender, XtraScrollEventArgs e)
        {
            ((Control)sender).Refresh();
        }

        /// <summary>
        /// Accepts empty text or text that matches a list item. Anything else keeps focus in the
        /// combo, shows an error text and opens the popup.
        /// </summary>
        private void ldComboBoxEdit1_Validating(object sender, CancelEventArgs e)
        {
            var cb = (LDComboBoxEdit)sender;
            if (string.IsNullOrEmpty(cb.Text) || cb.Properties.Items.Contains(cb.Text))
            {
                return;
            }
            cb.ErrorText = "Неверное значение. ESC - сбросить значение";
            e.Cancel = true;
            cb.ShowPopup();
        }

        /// <summary>
        /// A selection change goes through the shared writeback path in ld_TextChanged. A non-empty
        /// selection is then validated at once.
        /// </summary>
        private void ldComboBoxEdit1_SelectedValueChanged(object sender, EventArgs e)
        {
            ldButtonEdit1_TextChanged(sender, e);
            var cb = sender as LDComboBoxEdit;
            if (!string.IsNullOrEmpty(cb.Text))
            {
                cb.DoValidate();
            }
        }

        /// <summary>
        /// Another name for the localization name. Unlike LocalizationName, its setter does not
        /// load the caption.
        /// </summary>
        public string ResourceName
        {
            get
            {
                return localizationName ?? localizationName;
            }
            set
            {
                localizationName = value;
            }
        }

        #region ILocalizableElement Members

        /// <summary>
        /// The localization interface reads and writes the left control's text directly. It
        /// bypasses the stored text field that RestoreLocalizationControl re-applies.
        /// </summary>
        string ILocalizableElement.Text
        {
            get
            {
                return CurrentLeft.Text;
            }
            set
            {
                CurrentLeft.Text = value;
            }
        }

        /// <summary>
        /// Stored for later restore. It is shown only when the caption control is a DevExpress
        /// BaseControl.
        /// </summary>
        public string ToolTip
        {
            get
            {
                return tooltip;
            }
            set
            {
                tooltip = value;
                if (CurrentLeft is BaseControl)
                {
                    (CurrentLeft as BaseControl).ToolTip = tooltip;
                }
            }
        }
        public string ToolTipRight
        {
            get
            {
                return tooltipright;
            }
            set
            {
                tooltipright = value;
                if (CurrentRight is BaseControl)
                {
                    (CurrentRight as BaseControl).ToolTip = tooltipright;
                }
            }
        }
        public string ToolTipLeftImageControl
        {
            get
            {
                return toolTipLeftImageControl;
            }
            set
            {
                toolTipLeftImageControl = value;
                if (LeftImageControl.control is BaseControl)
                {
                    (LeftImageControl.control as BaseControl).ToolTip = toolTipLeftImageControl;
                }
            }
        }

        public string ToolTipTitleLeftImageControl
        {
            get
            {
                return toolTipTitleLeftImageControl;
            }
            set
            {
                toolTipTitleLeftImageControl = value;
                if (LeftImageControl.control is BaseControl)
                {
                    (LeftImageControl.control as BaseControl).ToolTipTitle = toolTipTitleLeftImageControl;
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs on every paint. Editing is allowed when the instruction grants edit rights and is
        /// not an existing project locked by someone else. Read-only is combined with the current
        /// flag, so this method can set it but never clears it. Button-edit, left-button and
        /// image-button availability follow the same right. The control named lblReceiver follows
        /// IsTakeInWorkEnabled instead.
        /// </summary>
        public void ValidateEditRight()
        {
            if (DesignMode || this.InstructionDataProvider == null || this.InstructionDataProvider.DisplayedInstructionObject == null)
            {
                return;
            }
            Instruction curInstruction = this.InstructionDataProvider.DisplayedInstructionObject;

            var mylock = curInstruction.IsExistingProject && !curInstruction.IsMyLock;
            bool enabledAsEditable = curInstruction.IsEditRightEnabled && !mylock;

            this.CurrentRightReadOnly = !enabledAsEditable || this.CurrentRightReadOnly;
            if (this.CurrentRight is VisualControlsDevExpress.ButtonEdit)
            {
                VisualControlsDevExpress.ButtonEdit b = this.CurrentRight as VisualControlsDevExpress.ButtonEdit;
                if (b.Properties.Buttons.Count > 0)
                {
                    b.Properties.Buttons[0].Enabled = enabledAsEditable;
                }
            }
            if (leftControlType == enumLeftControlType.Button)
            {
                this.CurrentLeft.Enabled = enabledAsEditable;
            }
            else
            {
                if (leftControlType == enumLeftControlType.DisabledButton)
                {
                    this.CurrentLeft.Enabled = false;
                }
            }
            if (leftImageType == enumImageControlType.Button)
            {
                if (Name == "lblReceiver")
                {
                    leftImageControl.control.Enabled = curInstruction.IsTakeInWorkEnabled;
                    return;
                }
                leftImageControl.control.Enabled = enabledAsEditable;
            }
        }

        /// <summary>
        /// Selects all text in the current text-like editor. Date, dropdown, panel and label modes
        /// are not handled here.
        /// </summary>
        public void RightCtlSelectText()
        {
            switch (rightControlType)
            {
                case enumRightControlType.TextBox:
                    ldTextEdit1.SelectAll();
                    break;
                case enumRightControlType.EditButton:
                    ldButtonEdit1.SelectAll();
                    break;
                case enumRightControlType.MemoEdit:
                    ldMemoEdit1.SelectAll();
                    break;
                case enumRightControlType.HyperLinkEdit:
                    ldHyperLinkEdit1.SelectAll();
                    break;
                case enumRightControlType.ComboBoxEdit:
                    ldComboBoxEdit1.SelectAll();
                    break;
            }
        }

        /// <summary>
        /// Runs the writeback again only while focus is in the right editor.
        /// </summary>
        public void RefreshInputChange()
        {
            if (!CurrentRight.Focused && !CurrentRight.ContainsFocus)
            {
                return;
            }
            ld_TextChanged(new EventArgs());
        }

        /// <summary>
        /// Edit rights are checked again at runtime on each repaint, so changes in lock state show
        /// up without an explicit refresh.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (DesignMode)
            {
                return;
            }
            ValidateEditRight();
        }

        public bool AutoSearchEnabled { get; set; }
        public List<string> AutoSearchEntityNames { get; set; }

        /// <summary>
        /// Needs an attached data provider. The result is null when the provider's extender is of
        /// another type.
        /// </summary>
        private LDAutoSearchExtender ldAutoSearchExtender
        {
            get
            {
                return InstructionDataProvider.AutoSearchExtender as LDAutoSearchExtender;
            }
        }
        /// <summary>
        /// While true, ld_TextChanged ignores every change. Every code path here that raises it
        /// lowers it again afterwards.
        /// </summary>
        public bool NoTextChanged
        {
            get
            {
                return noTextChanged;
            }
            set
            {
                noTextChanged = value;
            }
        }
        public IAutoSearch AutoSearchEngine { get; set; }

        /// <summary>
        /// Ignored when read-only. LD_KeyDown subscribers see the key first. Enter saves the
        /// auto-search choice. Down moves focus to the suggestion list once it is ready and
        /// auto-search is on.
        /// </summary>
        private void ldButtonEdit1_KeyDown(object sender, KeyEventArgs e)
        {
            var b = sender as LDButtonEdit;
            if (b == null || currentRightReadOnly)
            {
                return;
            }
            if (LD_KeyDown != null)
            {
                LD_KeyDown(sender, e);
            }
            switch (e.KeyCode)
            {
                case Keys.Return:
                    ldAutoSearchExtender.Save();
                    break;
                case Keys.Down:
                    if (AutoSearchEnabled && ldAutoSearchExtender.ListIsReady)
                    {
                        ldAutoSearchExtender.list.Focus();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Tab, Enter and modifier keys do nothing. Escape resets the auto-search choice. Any other
        /// key starts a search when auto-search is enabled.
        /// </summary>
        private void ldButtonEdit1_KeyUp(object sender, KeyEventArgs e)
        {
            var b = sender as LDButtonEdit;
            if (b == null || currentRightReadOnly)
            {
                return;
            }
            switch (e.KeyCode)
            {
                case Keys.Tab:
                case Keys.Return:
                case Keys.ShiftKey:
                case Keys.ControlKey:
                case Keys.Menu:
                case Keys.LShiftKey:
                case Keys.RShiftKey:
                case Keys.LControlKey:
                case Keys.RControlKey:
                case Keys.Alt:
                    return;
                case Keys.Escape:
                    ldAutoSearchExtender.ResetChoice(b);
                    return;
                default:
                    break;
            }
            if (AutoSearchEnabled)
            {
                ldAutoSearchExtender.AutoSearchStart(sender);
            }
        }

        /// <summary>
        /// The extender's dispose timer is stopped while the editor has focus or the pointer hovers
        /// over it, and started on leave, so the suggestions stay open during interaction.
        /// </summary>
        private void ldButtonEdit1_Enter(object sender, EventArgs e)
        {
            SetStateDisposeSearchTimer(sender, LDAutoSearchExtender.DisposeSearchTimerState.Stop);
        }


        private void ldButtonEdit1_MouseHover(object sender, EventArgs e)
        {
            if (AutoSearchEnabled && ldAutoSearchExtender.AutoSearchFocused(sender))
            {
                SetStateDisposeSearchTimer(sender, LDAutoSearchExtender.DisposeSearchTimerState.Stop);
            }
        }

        private void ldButtonEdit1_MouseLeave(object sender, EventArgs e)
        {
            if (AutoSearchEnabled && ldAutoSearchExtender.AutoSearchFocused(sender))
            {
                SetStateDisposeSearchTimer(sender, LDAutoSearchExtender.DisposeSearchTimerState.Start);
            }
        }
        private void ldButtonEdit1_Leave(object sender, EventArgs e)
        {
            SetStateDisposeSearchTimer(sender, LDAutoSearchExtender.DisposeSearchTimerState.Start);
        }


        /// <summary>
        /// Does nothing unless auto-search is enabled.
        /// </summary>
        private void SetStateDisposeSearchTimer(object sender, LDAutoSearchExtender.DisposeSearchTimerState state)
        {
            if (!AutoSearchEnabled)
            {
                return;
            }
            ldAutoSearchExtender.DisposeSearchTimerSetState(sender, state);
        }

        public void SetContextMenu(ContextMenu menu)
        {
            SetContextMenu(menu, true, true);
        }

        /// <summary>
        /// Sets the menu on the chosen side's controls, whatever their type. The host control
        /// itself gets the menu only when both sides are selected.
        /// </summary>
        public void SetContextMenu(ContextMenu menu, bool leftControl, bool rightControl)
        {
            if (leftControl)
            {
                ldSimpleButton1.ContextMenu = menu;
                ldLabelControl1.ContextMenu = menu;
            }
            if (rightControl)
            {
                ldTextEdit1.ContextMenu = menu;
                ldButtonEdit1.ContextMenu = menu;
                ldDateEdit1.ContextMenu = menu;
                ldComboBoxEdit1.ContextMenu = menu;
                ldDropDownButton1.ContextMenu = menu;
                ldMemoEdit1.ContextMenu = menu;
                ldLabelControl2.ContextMenu = menu;
                ldHyperLinkEdit1.ContextMenu = menu;
                ldPanelControl1.ContextMenu = menu;
                ldButton1.ContextMenu = menu;
                ldPanel1.ContextMenu = menu;

            }
            if (rightControl)
            {
                if (leftControl)
                {
                    ContextMenu = menu;
                }
            }
        }

        /// <summary>
        /// Applies to every editor, not only the current one. It does not change the
        /// currentRightReadOnly field, which key handling and IsRecognitionAllowed read.
        /// </summary>
        public void SetReadOnly(bool readOnly)
        {
            ldTextEdit1.Properties.ReadOnly = readOnly;
            ldButtonEdit1.Properties.ReadOnly = readOnly;
            ldSimpleButton1.Enabled = !readOnly;
            ldDateEdit1.Properties.ReadOnly = readOnly;
            ldComboBoxEdit1.Properties.ReadOnly = readOnly;
            ldDropDownButton1.Enabled = !readOnly;
            ldMemoEdit1.Properties.ReadOnly = readOnly;
            ldHyperLinkEdit1.Properties.ReadOnly = readOnly;
            ldButton1.Properties.ReadOnly = readOnly;
        }


        /// <summary>
        /// Paints with the active skin's control color, on the host and on the disabled and
        /// read-only appearances of a BaseEdit right editor. A text-edit caption gets the skin's
        /// control-text color when disabled, so the disabled caption stays readable. Read-only text
        /// has its caret reset to the start.
        /// </summary>
        private void LDAdvancedInputBox_Paint(object sender, PaintEventArgs e)
        {
            DevExpress.Skins.Skin skin = CommonSkins.GetSkin(LookAndFeel.ActiveLookAndFeel);
            string buttonParam = CommonSkins.SkinButton;
            SkinElement button = skin[buttonParam];
            Color buttonColor = skin.Colors[CommonColors.Control];
            BackColor = buttonColor;
            if (currentRight is BaseEdit)
            {
                BaseEdit be = currentRight as BaseEdit;
                be.Properties.AppearanceDisabled.BackColor = buttonColor;
                be.Properties.AppearanceReadOnly.BackColor = buttonColor;
            }
            if (currentLeft is LDTextEdit)
            {
                LDTextEdit te = currentLeft as LDTextEdit;
                Color legendColor = skin.Colors[CommonColors.ControlText];
                te.Properties.AppearanceDisabled.BackColor = buttonColor;
                te.Properties.AppearanceDisabled.ForeColor = legendColor;
            }
            if (CurrentRightReadOnly)
            {
                ldTextEdit1.SelectionStart = 0;
            }
        }

        #region

        /// <summary>
        /// Raised by key handling of the button edit and the text edit.
        /// </summary>
        public event KeyEventHandler LD_KeyDown;

        #endregion

        /// <summary>
        /// Shared Handled flag of the ordered KeyDown chain for ldTextEdit1.
        /// </summary>
        private IOrderedSubscription _textBoxEnterSubs;

        /// <summary>
        /// Keys with Alt, Control or Shift, and keys an earlier subscriber already handled, are
        /// only forwarded. Enter with recognition allowed marks both the chain and the event as
        /// handled and starts recognition. In that case LD_KeyDown is not raised.
        /// </summary>
        private void ldTextEdit1_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Alt || e.Control || e.Shift)
            {
                FireLDKeyDown(sender, e);
                return;
            }

            if(_textBoxEnterSubs.Handled)
            {
                _log.DebugFormat("ldTextEdit1_KeyDown. name={0} Previous handler detected. Skip processing", Name);
                FireLDKeyDown(sender, e);
                return;
            }

            if(e.KeyCode == Keys.Return && IsRecognitionAllowed())
            {
                _log.DebugFormat("ldTextEdit1_KeyDown. name={0} Start text recognition", Name);
                _textBoxEnterSubs.Handled = true;
                e.Handled = true;
                RecognizeNames();
                return;
            }

            FireLDKeyDown(sender, e);
        }

        private void FireLDKeyDown(object sender, KeyEventArgs e)
        {
            if(LD_KeyDown != null)
            {
                LD_KeyDown(sender, e);
            }
        }

        /// <summary>
        /// Only user changes are checked, and only when NeedValidate is set. The result is kept in
        /// DataValidated.
        /// </summary>
        public override bool ValidateData()
        {
            if (!ChangedByUser || !NeedValidate)
            {
                return true;
            }
            DataValidated = RecognizeNames();
            return DataValidated;
        }

        /// <summary>
        /// Matches the typed text to a vocabulary object. The search is limited to the configured
        /// maximum, and the data source and filter cache are released right away. Exactly one hit
        /// is resolved directly from the vocabularies by entity name and ID. Zero or several hits
        /// open the recognition dialog, and cancelling it or getting no result fails validation.
        /// </summary>
        private bool RecognizeNames()
        {
            if (!IsRecognitionAllowed())
            {
                _log.DebugFormat("RecognizeNames. name={0} recognition is skipped", Name);
                return true;
            }

            var vocNames = VocabularyAutoSearch.GetVocNames(this.AutoSearchEntityNames);
            var ds = VocabularyAutoSearch.GetDataSource(vocNames, this.AutoSearchFilter, AutoSearchConfig.Default.Mode, null);

            var items = ds.Search(this.RightText, AutoSearchConfig.Default.MaxItems);

            ds.Dispose();
            if(AutoSearchFilter != null)
            {
                AutoSearchFilter.ReleaseCache();
            }

            IBusinessObject businessObject;

            var pri = ((IObjectManager)ObjectManager.Instance).Vocabularies;
            if(items.Count == 1)
            {
                IAutoSearchItem res = items.First();
                businessObject = ((IObjectListBase)((IObjectListContainer)pri)[res.EntityName])[res.Id];
            }
            else
            {
                var form = windowManager.GetVocNamesRecognForm();
                // For the receivers filter, the dialog receives the parent form's instruction when
                // the form provides one.
                if(AutoSearchFilter is ListReceiversManager)
                {
                    var instructionFormProvider = this.ParentForm as IInstructionFormDataProvider;
                    if(instructionFormProvider != null)
                    {
                        form.Instruction = instructionFormProvider.DisplayedInstructionObject;
                    }
                }
                var dr = form.ShowDialog(items, AutoSearchEntityNames, RightText, this.ParentForm);
                if(dr != DialogResult.OK)
                {
                    return false;
                }

                businessObject = form.Result;
            }

            if(businessObject == null)
            {
                return false;
            }
            
            // The selection is saved under the displayed attribute's name. Setting RightText
            // triggers the text writeback, so RightValue is set afterwards to leave the ID, not
            // the text, as the stored value.
            var info = ReceiverCollection.GetMemberInfo(businessObject);
            instructionDataProvider.SaveSelectUserInfo(info, GetAttrConst(this.DisplayedAttrName));
            this.RightText = UseAutoSearchAttributes ? info.AdvancedText : info.FullName;
            this.RightValue = info.ID;
            if(AutoSearchEngine != null)
            {
                AutoSearchEngine.StopSearch();
            }
            else
            {
                _log.DebugFormat("RecognizeNames. name={0}. AutoSearchEngine missed when required", Name);
            }
            instructionDataProvider.SetDataChanged();
            _log.DebugFormat("RecognizeNames. name={0} recognized 1 object", Name);
            return true;
        }

        /// <summary>
        /// Recognition needs non-blank text, a writable editor and at least one configured entity
        /// name.
        /// </summary>
        private bool IsRecognitionAllowed()
        {
            if (string.IsNullOrWhiteSpace(RightText))
            {
                return false;
            }
            if (currentRightReadOnly)
            {
                return false;
            }
            if (AutoSearchEntityNames.Count == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Day.month.year hours:minutes. It is used for display, editing, the date mask and parsing
        /// default dates.
        /// </summary>
        private const string DateTimeDisplayFormat = "dd.MM.yyyy HH:mm";
        private const string WeekdaysOnlyDisplayName = "РД"; // Рабочие Дни
        private const string CalendarDaysDisplayName = "КД"; // Календарные Дни

		/// <summary>
		/// Получение значения DateTime для типовых значений диапазонов
		/// </summary>
		/// <param name="defval">Имя одного из типовых значений диапазонов (defExecTime - указанное при создании карточки или указанное пользователем или текущее время)</param>
		/// <param name="format">Формат, в котором ожидается дата</param>
		/// <returns>Дата-время для типового диапазона</returns>
		private DateTime TranslateDefDates(string defval, string format)
        {
            // Any value containing currentDate or currentTime becomes the current time with
            // milliseconds truncated.
            if (defval.Contains("currentDate") || defval.Contains("currentTime"))
            {
					return TimeUtils.TruncateMs(DateTime.Now);
            }
            try
            {
                if (format != null)
                {
                    DateTime result = DateTime.MinValue;
                    // First tries an exact invariant-culture parse in the given format. If that
                    // fails, the general string-to-date conversion is used.
                    if (DateTime.TryParseExact(defval, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
                    {
                        return result;
                    }
                }
                return CommonUtils.StringToDate(defval);
            }
            catch (ValidationException ex)
            {
                // A ValidationException from the conversion is logged, and today's date is
                // returned instead.
                _log.Error("Не удалось преобразовать строку в дату: ", ex);
                return DateTime.Today.Date;
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            this.ldPanelControl1 = new LDPanelEx();
            this.ldButton1 = new LDButtonEdit();
            this.ldPanel1 = new LDPanelControl();
            this.ldHyperLinkEdit1 = new LDHyperLinkEdit();
            this.ldMemoEdit1 = new LDMemoEdit();
            this.ldDropDownButton1 = new LDDropDownButton();
            this.ldComboBoxEdit1 = new LDComboBoxEdit();
            this.ldDateEdit1 = new LDDateEdit();
            this.ldButtonEdit1 = new LDButtonEdit();
            this.ldSimpleButton1 = new LDSimpleButton();
            this.ldTextEdit1 = new LDTextEdit();
            this.ldLabelControl1 = new LDTextEdit();
            this.ldLabelControl2 = new LDLabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1.Properties)).BeginInit();
            this.ldPanelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldButton1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldHyperLinkEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldMemoEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldComboBoxEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldDateEdit1.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldDateEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldButtonEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldTextEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldLabelControl1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ldPanelControl1
            // 
            this.ldPanelControl1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ldPanelControl1.Controls.Add(this.ldButton1);
            this.ldPanelControl1.Controls.Add(this.ldPanel1);
            this.ldPanelControl1.Location = new System.Drawing.Point(92, 1);
            this.ldPanelControl1.Name = "ldPanelControl1";
            this.ldPanelControl1.Properties.Appearance.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.ldPanelControl1.Properties.Appearance.Options.UseBorderColor = true;
            this.ldPanelControl1.Size = new System.Drawing.Size(416, 25);
            this.ldPanelControl1.TabIndex = 10;
            this.ldPanelControl1.Visible = false;
            // 
            // ldButton1
            // 
            this.ldButton1.Dock = System.Windows.Forms.DockStyle.Right;
            this.ldButton1.Enabled = false;
            this.ldButton1.Location = new System.Drawing.Point(416, 0);
            this.ldButton1.Name = "ldButton1";
            this.ldButton1.Properties.AllowFocused = false;
            this.ldButton1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.ldButton1.Properties.Appearance.Options.UseBackColor = true;
            this.ldButton1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            serializableAppearanceObject1.BackColor = System.Drawing.Color.Transparent;
            serializableAppearanceObject1.BackColor2 = System.Drawing.Color.Transparent;
            serializableAppearanceObject1.BorderColor = System.Drawing.Color.Transparent;
            serializableAppearanceObject1.Options.UseBackColor = true;
            serializableAppearanceObject1.Options.UseBorderColor = true;
            this.ldButton1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, true)});
            this.ldButton1.Properties.ButtonsStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.ldButton1.Size = new System.Drawing.Size(0, 18);
            this.ldButton1.TabIndex = 1;
            this.ldButton1.Visible = false;
            this.ldButton1.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.ldButton1_ButtonClick);
            // 
            // ldPanel1
            // 
            this.ldPanel1.autoScroll = true;
            this.ldPanel1.Appearance.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.ldPanel1.Appearance.Options.UseBorderColor = true;
            this.ldPanel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanel1.FireScrollEventOnMouseWheel = true;
            this.ldPanel1.Location = new System.Drawing.Point(2, 2);
            this.ldPanel1.Name = "ldPanel1";
            this.ldPanel1.Size = new System.Drawing.Size(389, 21);
            this.ldPanel1.TabIndex = 0;
            // 
            // ldHyperLinkEdit1
            // 
            this.ldHyperLinkEdit1.Location = new System.Drawing.Point(92, 2);
            this.ldHyperLinkEdit1.MinimumSize = new System.Drawing.Size(0, 23);
            this.ldHyperLinkEdit1.Name = "ldHyperLinkEdit1";
            this.ldHyperLinkEdit1.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.ldHyperLinkEdit1.Properties.Appearance.Options.UseBackColor = true;
            this.ldHyperLinkEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldHyperLinkEdit1.Size = new System.Drawing.Size(416, 23);
            this.ldHyperLinkEdit1.TabIndex = 10;
            this.ldHyperLinkEdit1.Visible = false;
            this.ldHyperLinkEdit1.DoubleClick += new System.EventHandler(this.ldHyperLinkEdit1_DoubleClick);
            this.ldHyperLinkEdit1.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(this.ldHyperLinkEdit1_OpenLink);
            // 
            // ldMemoEdit1
            // 
            this.ldMemoEdit1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ldMemoEdit1.Location = new System.Drawing.Point(92, 1);
            this.ldMemoEdit1.Name = "ldMemoEdit1";
            this.ldMemoEdit1.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.ldMemoEdit1.Size = new System.Drawing.Size(100, 20);
            this.ldMemoEdit1.TabIndex = 10;
            this.ldMemoEdit1.Visible = false;
            this.ldMemoEdit1.TextChanged += new System.EventHandler(this.ldTextEdit1_TextChanged);
            this.ldMemoEdit1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.textRightControl_MouseClick);
            this.ldMemoEdit1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.textRightControl_MouseClick);
            // 
            // ldDropDownButton1
            // 
            this.ldDropDownButton1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ldDropDownButton1.Location = new System.Drawing.Point(92, 1);
            this.ldDropDownButton1.Name = "ldDropDownButton1";
            this.ldDropDownButton1.Size = new System.Drawing.Size(100, 20);
            this.ldDropDownButton1.TabIndex = 10;
            this.ldDropDownButton1.Visible = false;
            // 
            // ldComboBoxEdit1
            // 
            this.ldComboBoxEdit1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ldComboBoxEdit1.DataSource = null;
            this.ldComboBoxEdit1.DisplayMember = null;
            this.ldComboBoxEdit1.Location = new System.Drawing.Point(92, 1);
            this.ldComboBoxEdit1.MinimumSize = new System.Drawing.Size(0, 23);
            this.ldComboBoxEdit1.Name = "ldComboBoxEdit1";
            this.ldComboBoxEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ldComboBoxEdit1.SelectedValue = null;
            this.ldComboBoxEdit1.Size = new System.Drawing.Size(100, 23);
            this.ldComboBoxEdit1.TabIndex = 10;
            this.ldComboBoxEdit1.ValueMember = null;
            this.ldComboBoxEdit1.Visible = false;
            this.ldComboBoxEdit1.SelectedValueChanged += new System.EventHandler(this.ldComboBoxEdit1_SelectedValueChanged);
            this.ldComboBoxEdit1.Validating += new System.ComponentModel.CancelEventHandler(this.ldComboBoxEdit1_Validating);
            // 
            // ldDateEdit1
            // 
            this.ldDateEdit1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ldDateEdit1.EditValue = null;
            this.ldDateEdit1.Location = new System.Drawing.Point(92, 1);
            this.ldDateEdit1.MinimumSize = new System.Drawing.Size(0, 23);
            this.ldDateEdit1.Name = "ldDateEdit1";
            this.ldDateEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ldDateEdit1.Properties.DisplayFormat.FormatString = DateTimeDisplayFormat;
            this.ldDateEdit1.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.ldDateEdit1.Properties.EditFormat.FormatString = DateTimeDisplayFormat;
            this.ldDateEdit1.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.ldDateEdit1.Properties.Mask.EditMask = DateTimeDisplayFormat;
            this.ldDateEdit1.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ldDateEdit1.Properties.VistaTimeProperties.ButtonsStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.ldDateEdit1.Size = new System.Drawing.Size(100, 23);
            this.ldDateEdit1.TabIndex = 10;
            this.ldDateEdit1.Visible = false;
            this.ldDateEdit1.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.ldDateEdit1_ButtonClick);
            this.ldDateEdit1.Modified += new System.EventHandler(this.ldDateEdit1_Modified);
            this.ldDateEdit1.TextChanged += new System.EventHandler(this.ldTextEdit1_TextChanged);
            this.ldDateEdit1.Click += new System.EventHandler(this.ldDateEdit1_Click);
            this.ldDateEdit1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.textRightControl_MouseClick);
            this.ldDateEdit1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.textRightControl_MouseClick);
            // 
            // ldButtonEdit1
            // 
            this.ldButtonEdit1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ldButtonEdit1.Location = new System.Drawing.Point(92, 1);
            this.ldButtonEdit1.MinimumSize = new System.Drawing.Size(0, 23);
            this.ldButtonEdit1.Name = "ldButtonEdit1";
            serializableAppearanceObject2.BackColor = System.Drawing.Color.Transparent;
            serializableAppearanceObject2.Options.UseBackColor = true;
            this.ldButtonEdit1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "", null, null, true)});
            this.ldButtonEdit1.Properties.UseParentBackground = true;
            this.ldButtonEdit1.Size = new System.Drawing.Size(416, 23);
            this.ldButtonEdit1.TabIndex = 3;
            this.ldButtonEdit1.Visible = false;
            this.ldButtonEdit1.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.ldButtonEdit1_ButtonClick);
            this.ldButtonEdit1.EditValueChanged += new System.EventHandler(this.ldButtonEdit1_EditValueChanged);
            this.ldButtonEdit1.TextChanged += new System.EventHandler(this.ldButtonEdit1_TextChanged);
            this.ldButtonEdit1.Click += new System.EventHandler(this.ldButtonEdit1_Click);
            this.ldButtonEdit1.Enter += new System.EventHandler(this.ldButtonEdit1_Enter);
            this.ldButtonEdit1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ldButtonEdit1_KeyDown);
            this.ldButtonEdit1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ldButtonEdit1_KeyUp);
            this.ldButtonEdit1.Leave += new System.EventHandler(this.ldButtonEdit1_Leave);
            // 
            // ldSimpleButton1
            // 
            this.ldSimpleButton1.AllowFocus = true;
            this.ldSimpleButton1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ldSimpleButton1.Appearance.BorderColor = System.Drawing.SystemColors.ActiveBorder;
            this.ldSimpleButton1.Appearance.Options.UseBorderColor = true;
            this.ldSimpleButton1.CausesValidation = true;
            this.ldSimpleButton1.Location = new System.Drawing.Point(0, 1);
            this.ldSimpleButton1.MinimumSize = new System.Drawing.Size(0, 23);
            this.ldSimpleButton1.Name = "ldSimpleButton1";
            this.ldSimpleButton1.Size = new System.Drawing.Size(74, 23);
            this.ldSimpleButton1.TabIndex = 0;
            this.ldSimpleButton1.TabStop = false;
            this.ldSimpleButton1.Text = "btnSubject";
            this.ldSimpleButton1.Visible = false;
            // 
            // ldTextEdit1
            // 
            this.ldTextEdit1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ldTextEdit1.EditValue = "";
            this.ldTextEdit1.Location = new System.Drawing.Point(92, 1);
            this.ldTextEdit1.MinimumSize = new System.Drawing.Size(20, 23);
            this.ldTextEdit1.Name = "ldTextEdit1";
            this.ldTextEdit1.Properties.Appearance.Options.UseTextOptions = true;
            this.ldTextEdit1.Properties.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ldTextEdit1.Properties.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.ldTextEdit1.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.ldTextEdit1.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ldTextEdit1.Properties.AppearanceReadOnly.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.ldTextEdit1.Size = new System.Drawing.Size(416, 23);
            this.ldTextEdit1.TabIndex = 10;
            this.ldTextEdit1.Visible = false;
            this.ldTextEdit1.TextChanged += new System.EventHandler(this.ldTextEdit1_TextChanged);
            this.ldTextEdit1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.textRightControl_MouseClick);
            this.ldTextEdit1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.textRightControl_MouseClick);
            this.ldTextEdit1.Validating += LDAdvancedInputBox_Validating;
            // 
            // ldLabelControl1
            // 
            this.ldLabelControl1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ldLabelControl1.EditValue = "lblSubject";
            this.ldLabelControl1.Location = new System.Drawing.Point(0, 1);
            this.ldLabelControl1.MinimumSize = new System.Drawing.Size(0, 23);
            this.ldLabelControl1.Name = "ldLabelControl1";
            this.ldLabelControl1.Properties.AllowFocused = false;
            this.ldLabelControl1.Properties.AppearanceReadOnly.Options.UseTextOptions = true;
            this.ldLabelControl1.Properties.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ldLabelControl1.Properties.AppearanceReadOnly.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.ldLabelControl1.Properties.ReadOnly = true;
            this.ldLabelControl1.Size = new System.Drawing.Size(74, 23);
            this.ldLabelControl1.TabIndex = 0;
            this.ldLabelControl1.Visible = false;
            // 
            // ldLabelControl2
            // 
            this.ldLabelControl2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.ldLabelControl2.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.ldLabelControl2.Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
            this.ldLabelControl2.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Top;
            this.ldLabelControl2.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.ldLabelControl2.Location = new System.Drawing.Point(92, 1);
            this.ldLabelControl2.Name = "ldLabelControl2";
            this.ldLabelControl2.Size = new System.Drawing.Size(0, 13);
            this.ldLabelControl2.TabIndex = 8;
            this.ldLabelControl2.Visible = false;
            // 
            // LDAdvancedInputBox
            // 
            this.Controls.Add(this.ldPanelControl1);
            this.Controls.Add(this.ldHyperLinkEdit1);
            this.Controls.Add(this.ldMemoEdit1);
            this.Controls.Add(this.ldDropDownButton1);
            this.Controls.Add(this.ldComboBoxEdit1);
            this.Controls.Add(this.ldDateEdit1);
            this.Controls.Add(this.ldButtonEdit1);
            this.Controls.Add(this.ldSimpleButton1);
            this.Controls.Add(this.ldTextEdit1);
            this.Controls.Add(this.ldLabelControl1);
            this.Controls.Add(this.ldLabelControl2);
            this.MinimumSize = new System.Drawing.Size(0, 26);
            this.Name = "LDAdvancedInputBox";
            this.Size = new System.Drawing.Size(612, 26);
            this.SizeChanged += new System.EventHandler(this.LDAdvancedInputBox_SizeChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.LDAdvancedInputBox_Paint);
            this.Validating += new System.ComponentModel.CancelEventHandler(this.LDAdvancedInputBox_Validating);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).EndInit();
            this.ldPanelControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldButton1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldHyperLinkEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldMemoEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldComboBoxEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldDateEdit1.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldDateEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldButtonEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldTextEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldLabelControl1.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Designer editors. At any time one right editor and one left caption are current and
        /// visible, chosen by ChangeRightControl and ChangeLeftControl. ldLabelControl1 is a
        /// read-only text edit used as the caption.
        /// </summary>
        public LDTextEdit ldTextEdit1;
        public LDTextEdit ldLabelControl1;
        public LDButtonEdit ldButtonEdit1;
        public LDSimpleButton ldSimpleButton1;
        public LDDateEdit ldDateEdit1;
        public LDComboBoxEdit ldComboBoxEdit1;
        public LDDropDownButton ldDropDownButton1;
        public LDMemoEdit ldMemoEdit1;
        public LDLabelControl ldLabelControl2;
        public LDHyperLinkEdit ldHyperLinkEdit1;
        public LDPanelEx ldPanelControl1;
        public LDButtonEdit ldButton1;
        public LDPanelControl ldPanel1;

        # endregion

        #region Нужно для реализации интерфейса ILDAdvancedInputBox

        /// <summary>
        /// Explicit interface members forwarding to the inherited control members.
        /// </summary>
        object ILDAdvancedInputBox.Tag
        {
            get { return Tag; }
            set { Tag = value; }
        }

        string ILDAdvancedInputBox.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        bool ILDAdvancedInputBox.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        event MouseEventHandler ILDAdvancedInputBox.MouseClick
        {
            add { MouseClick += value; }
            remove { MouseClick -= value; }
        }

        #endregion

        #endregion

        public class PopupSource : Dictionary<string, object>
        {
            public PopupSource()
            {
            }
        }

        /// <summary>
        /// Wraps the left image control. The parameterless constructor yields a bare placeholder
        /// Control that is never added to the host.
        /// </summary>
        public class ImageObjectType
        {
            private Control _control = new Control();

            public ImageObjectType()
            {
            }

            public ImageObjectType(LDAdvancedInputBox ldAdvancedInputBox)
            {
                if (_control is LabelControl || _control is LDSimpleButton)
                {
                    ldAdvancedInputBox.Controls.Remove(_control);
                }
                // Reads LeftImageType, LeftImageLocalizationName, SizeImageAs and
                // LeftImageControlEnabled from the host, so these must be set before the wrapper
                // is built.
                switch (ldAdvancedInputBox.LeftImageType)
                {
                    case enumImageControlType.Button:
                    case enumImageControlType.PictureBox:
                    case enumImageControlType.Empty:
                        Image myImage;
                        LDSimpleButton lDSimpleButton1 = ldAdvancedInputBox.ldSimpleButton1;
                        var cond1 = ldAdvancedInputBox.LeftImageType == enumImageControlType.Button;
                        var cond2 = ldAdvancedInputBox.LeftImageType == enumImageControlType.Empty;
                        // A resource name starting with "text:" builds a text button instead of an
                        // image. Example: "text:A" gives a bold, centered button labeled A.
                        string imageLocalizationName = ldAdvancedInputBox.LeftImageLocalizationName == null ? string.Empty : ldAdvancedInputBox.LeftImageLocalizationName.Trim();
                        string textParam = "text:";
                        int textIndexPosition = imageLocalizationName.IndexOf(textParam);
                        if (textIndexPosition < 0)
                        {
                            int rSize = ldAdvancedInputBox.Height;
                            switch (ldAdvancedInputBox.SizeImageAs)
                            {
                                case enumSizeImageAs.Left:
                                    rSize = ldAdvancedInputBox.CurrentLeft.Height;
                                    break;
                                case enumSizeImageAs.Right:
                                    rSize = ldAdvancedInputBox.CurrentRight.Height;
                                    break;
                                case enumSizeImageAs.ImageButton:
                                    rSize = 16;
                                    break;
                            }
                            myImage = TalbeViaResourceManager.Instance.GetImage("FormsGroup", imageLocalizationName, cond1 ? 16 : rSize);
                        }
                        else
                        {
                            imageLocalizationName = imageLocalizationName.Substring(textParam.Length);
                            myImage = null;
                        }
                        if (cond1)
                        {
                            // The button is square, with sides equal to the left button's height,
                            // which is 23 in the designer setup.
                            var btn = new LDSimpleButton();
                            btn.Size = new Size(lDSimpleButton1.Height, lDSimpleButton1.Height);
                            if (textIndexPosition < 0)
                            {
                                btn.ImageLocation = ImageLocation.MiddleCenter;
                                btn.Image = myImage;
                            }
                            else
                            {
                                btn.Appearance.Font = new Font(btn.Font, FontStyle.Bold);
                                btn.Appearance.Options.UseFont = true;
                                btn.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
                                btn.Appearance.Options.UseTextOptions = true;
                                btn.Text = imageLocalizationName.Trim();
                            }
                            btn.Click += ldAdvancedInputBox.ldImageButton1_Click;
                            _control = btn;
                        }
                        if (!cond1)
                        {
                            // Picture box and empty kinds use a borderless transparent label,
                            // sized as a square of the image height when an image was loaded. The
                            // empty kind shows no image.
                            var lbl = new LabelControl();
                            if (myImage != null)
                                lbl.Size = new Size(myImage.Height, myImage.Height);
                            lbl.BorderStyle = BorderStyles.NoBorder;
                            lbl.BackColor = Color.Transparent;
                            lbl.AutoSizeMode = LabelAutoSizeMode.None;
                            if (!cond2)
                            {
                                lbl.Appearance.Image = myImage;
                                lbl.Appearance.ImageAlign = ContentAlignment.MiddleCenter;
                            }
                            _control = lbl;
                        }
                        // The Guid in the name keeps repeated rebuilds from producing duplicate
                        // child names.
                        _control.Name = "leftImage_" + Guid.NewGuid().ToString();
                        _control.Location = new Point(0, 0);
                        ldAdvancedInputBox.Controls.Add(_control);
                        _control.Visible = true;
                        _control.TabIndex = 1;
                        if (!cond2)
                        {
                            // The host's tooltip setter still reaches the previous image control
                            // here, because leftImageControl is replaced only after this
                            // constructor returns. ChangeLeftImageControl re-applies the tooltip
                            // afterwards.
                            ldAdvancedInputBox.ToolTipLeftImageControl =
                                ResourceLoader.GetFormString(ldAdvancedInputBox.toolTipLeftImageControl);
                        }
                        break;
                }
                // The enabled state is applied to every kind, including the placeholder.
                _control.Enabled = ldAdvancedInputBox.LeftImageControlEnabled;
            }

            public Control control
            {
                get { return _control; }
            }
        }

        /// <summary>
        /// Attribute selectors for binding and display. Unknown means the control is not bound, and
        /// GetAttrConst maps it to an empty string.
        /// </summary>
        public enum enumAttributeName
        {
            InstructionSubjectAttr,
            InstructionTextAttr,
            InstructionCommentsAttr,
            InstructionCreatorAttr,
            InstructionExecAuditorAttr,
            InstructionExecAuditorIDAttr,
            InstructionCreateDateTimeAttr,
            InstructionExecIntervalAttr,
            InstructionExecIntervalTypeAttr,
            InstructionStartDateAttr,
            InstructionExecutionDateAttr,
            InstructionReportReceiverAttr,
            InstructionReportReceiverIDAttr,
            InstructionReportReceiverNameAttr,
            InstructionInitiatorAttr,
            InstructionInitiatorIDAttr,
            InstructionReceiverAttr,
            InstructionReceiverIDAttr,
            InstructionReceiverNameAttr,
            InstructionDocumentNumberAttr,
            InstructionDocumentIDAttr,
            InstructionControlAttr,
            InstructionPriority,
            PriorityAttr,
            InstructionWorkerAttr,
            InstructionWorkerIDAttr,
            InstructionInitiatorReportAttr,
            InstructionInitiatorReportIDAttr,
            InstructionReceiverReportAttr,
            InstructionReceiverReportIDAttr,
            InstructionTaskAttr,
            InstructionTaskIDAttr,
            Unknown

        }
    }
}
