/*
 * Shows an alert window for an instruction and turns clicks on it into three events of its own.
 * The constructor fixes the window's look and adds three buttons. Show picks a large icon by
 * instruction kind and attachment, then hands the author, subject and text to the base control.
 * The click handlers raise OpeningInstruction, ReadingInstruction or NotifyProperties, passing the
 * instruction last shown as sender. Subscribers must read the sender rather than the event
 * arguments, which are always a fresh empty EventArgs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.GuiBase;
using DevExpress.XtraBars.Alerter;

namespace TalbeVia.SmartControls.Notify
{
    #region InstructionNotify
    public class InstructionNotify : BaseNotifyControl
    {
        #region Fields

        /// <summary>
        /// Kept so that the ButtonClick handler can tell buttons apart by comparing their names.
        /// </summary>
        AlertButton _btnOpenInstr, _btnReadInstr, _btnNotifyProperties;

        #endregion

        #region Properties

        /// <summary>
        /// Текущее уведомление
        /// </summary>
        Instruction Instruction { get; set; }

        #endregion

        #region Constructor

        public InstructionNotify()
        {
            ShowPinButton = false;
            SingleWindow = true;
            Size = new Size(342, 107);
            Transparency = 20;
            Caption2Font = new Font("Verdana", 9.5f, FontStyle.Bold);
            Caption2MaxLength = 27;
            SubjectFont = new Font("Verdana", 8.0f);
            SubjectMaxLength = 35;
            TextFont = new Font("Verdana", 8.0f);
            TextMaxLength = 110;        
            CreateDefaultButtons();
            // Both handlers are bound once here, so a click on the alert body and a click on the
            // open button raise the same OpeningInstruction event.
            ButtonClick += InstructionNotify_ButtonClick;
            AlertClick += InstructionNotify_AlertClick;
        }
       
        /// <summary>
        /// Обработка событий клика мышкой(когда в notify)
        /// </summary>
        private void InstructionNotify_AlertZoneClick(object sender, EventArgs e)
        {
            if (OpeningInstruction != null)
                OpeningInstruction(Instruction, new EventArgs());
        }
        
        #endregion

        #region Default buttons and their image

        /// <summary>
        /// Returns null at design time so ImageManager is not queried then. Otherwise the manager's
        /// indexer turns the group and name into the lookup used on the large or small image list.
        /// </summary>
        private static Image GetIcon(string name, bool largeSize)
        {
            if (WinFormsUtils.DesignModeRight)
            {
                return null;
            }

            if (largeSize) return ImageManager.Instance.LargeImages.Images[ImageManager.Instance["FormsGroup", name]];
            return ImageManager.Instance.SmallImages.Images[ImageManager.Instance["FormsGroup", name]]; 
        }

        /// <summary>
        /// Create buttons and set their properties
        /// </summary>
        private void CreateDefaultButtons()
        {
            // At design time the method returns before adding anything, so the three button fields
            // stay null.
            if (WinFormsUtils.DesignModeRight)
            {
                return;
            }

            // Each button gets a small icon and a hint from the "FormsGroup" string resources. Its
            // Name is the value the click handler compares against.
            _btnOpenInstr = new AlertButton
                                {
                                    Image = GetIcon("NotifyInstrOpen", false),
                                    Name = "btnOpenInstr",
                                    Hint = TalbeViaResourceManager.Instance.GetString("FormsGroup", "NotifyBtnOpenHint")
                                };
            Buttons.Add(_btnOpenInstr);

            _btnReadInstr = new AlertButton
                                {
                                    Image = GetIcon("NotifyInstrReadIt", false),
                                    Name = "btnReadInstr",
                                    Hint = TalbeViaResourceManager.Instance.GetString("FormsGroup", "NotifyBtnReadHint")
                                };
            Buttons.Add(_btnReadInstr);

            _btnNotifyProperties = new AlertButton
            {
                Image = GetIcon("NotifyInstrProperties", false),
                Name = "btnNotifyProperties",                
                Hint = TalbeViaResourceManager.Instance.GetString("FormsGroup", "NotifyBtnPropHint")
            };

            Buttons.Add(_btnNotifyProperties);
        }

        #endregion  

        #region Events
        void InstructionNotify_AlertClick(object sender, AlertClickEventArgs e)
        {
            if (OpeningInstruction != null)
                OpeningInstruction(Instruction, new EventArgs());
        }
        void InstructionNotify_ButtonClick(object sender, AlertButtonClickEventArgs e)
        {
            // Dispatch compares the clicked button's name with the stored buttons' names in order.
            // A name that matches none of them raises nothing.
            if (e.ButtonName.Equals(_btnOpenInstr.Name))
            {
                if (OpeningInstruction != null)
                    OpeningInstruction(Instruction, new EventArgs());
            }
            else if (e.ButtonName.Equals(_btnReadInstr.Name))
            {
                if (ReadingInstruction != null)
                    ReadingInstruction(Instruction, new EventArgs());
            }
            else if (e.ButtonName.Equals(_btnNotifyProperties.Name))
            {
                if (NotifyProperties != null)
                    NotifyProperties(Instruction, new EventArgs());
            }
        }
        #endregion

        #region Own Events
        /// <summary>
        /// All three handler types share the EventHandler signature. The sender passed is the
        /// Instruction stored by the last successful Show, or null if no Show has succeeded yet.
        /// </summary>
        public delegate void OpeningInstructionHandler(object sender, EventArgs e);
        /// <summary>
        /// Открыть поручение
        /// </summary>
        public event OpeningInstructionHandler OpeningInstruction;

        public delegate void ReadingInstructionHandler(object sender, EventArgs e);
        /// <summary>
        /// Поручение прочитано
        /// </summary>
        public event ReadingInstructionHandler ReadingInstruction;

        public delegate void NotifyPropertiesHandler(object sender, EventArgs e);
        /// <summary>
        /// Открыть свойства уведомления
        /// </summary>
        public event NotifyPropertiesHandler NotifyProperties;
        #endregion

        #region Public functions

        /// <summary>
        /// Show notification
        /// </summary>
        public void Show(Instruction instruction)
        {
            Image notifyIcon;

            // Reports and tasks get a task icon and everything else a notification icon. Each has
            // a variant with a document, chosen when Attachment is set, which makes four large
            // images from "FormsGroup".
            if (instruction.IsReport || instruction.IsTask)
            {
                if (instruction.Attachment != null)
                    notifyIcon =
                        ImageManager.Instance.LargeImages.Images[ImageManager.Instance["FormsGroup",
                                                                                        "NotifyInstrTaskAndDoc"]];
                else
                    notifyIcon =
                        ImageManager.Instance.LargeImages.Images[ImageManager.Instance["FormsGroup", "NotifyInstrTask"]];
            }
            else
            {
                if (instruction.Attachment != null)
                    notifyIcon =
                        ImageManager.Instance.LargeImages.Images[ImageManager.Instance["FormsGroup",
                                                                                        "NotifyInstrNotifyAndDoc"]];
                else
                    notifyIcon =
                        ImageManager.Instance.LargeImages.Images[ImageManager.Instance["FormsGroup",
                                                                                        "NotifyInstrNotify"]];
            }

            // The author text falls back to "Unknown" when there is no Creator or when its
            // "FullName" attribute is null.
            string creatorName = "Unknown";

            if (instruction.Creator != null && instruction.Creator.Attributes["FullName"] != null)
                creatorName = instruction.Creator.Attributes["FullName"].ToString();

            // The base Show is given a null first argument. The instruction is stored only when
            // that call returns true, so a refused alert leaves the events pointing at the
            // previous instruction.
            if (Show(null, creatorName, instruction.Subject, instruction.Text, notifyIcon))
                Instruction = instruction;
        }
        #endregion
    }
    #endregion
}
