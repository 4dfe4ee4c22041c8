/*
 * Edits one MailRule shown in a tab. DisplayData copies the rule's name, target folder and
 * execution mode into the controls, hands the rule to the conditions grid, and then wires change
 * handlers so that edits set a private change flag. HasChanges combines that flag with the grid's
 * own flag. ValidateControl requires a name, a folder and valid conditions, and ApplyChanges
 * writes the controls back to the rule. Folders are picked through a dialog, and their display
 * names are built by walking up parent folders until a per-user special folder is reached. The add
 * and remove buttons follow the conditions grid's non-deleted rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using DevExpress.XtraEditors;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Resources;
using log4net;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.SmartControls
{
    public sealed partial class MailRuleGeneralTab : ProcessorView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private DevExpress.XtraSpellChecker.SpellChecker _spellChecker;
        /// <summary>
        /// Set by OnChanged from any wired control event and cleared by ApplyChanges. It is
        /// recomputed at the end of DisplayData from the object's state.
        /// </summary>
        private bool _changeFlag;

        protected override string LoadMode
        {
            get
            {
                return "AllAttributes";
            }
        }

        public MailRuleGeneralTab()
        {            
            log.DebugFormat("MailRuleGeneralTab constructor entered");
            InitializeComponent();

            // In the designer the constructor stops right after InitializeComponent, so
            // DisplayedObject is not reset there.
            if (TalbeVia.GuiBase.WinFormsUtils.DesignModeRight)
            {
                return;
            }

            DisplayedObject = null;
            log.DebugFormat("MailRuleGeneralTab constructor exited");
        }

        
        /// <summary>
        /// Does nothing when no object is shown; otherwise the controls are filled before the
        /// change handlers below are attached.
        /// </summary>
        protected override void DisplayData()
        {
            if (DisplayedObject == null)
            {
                return;
            }
            MailRule rule = (MailRule)DisplayedObject;
            txtRuleName.Text = rule.RuleName;
            btnRuleFolder.EditValue = GetFolderName(rule.FolderID);
            rbExecuteNewAndInbox.Checked = rule.IsExecuteNewAndInbox;
            // Both radio buttons are set explicitly as complements, so the rule's value overrides
            // the designer default in which rbExecuteNewOnly is checked.
            rbExecuteNewOnly.Checked = !rbExecuteNewAndInbox.Checked;

            // Focus changes in the grid drive the enabled state of the add and remove buttons
            // through gridConditions_GridFocusChanged.
            gridConditions.GridFocusChanged += gridConditions_GridFocusChanged;
            gridConditions.DisplayedObject = rule;
            gridConditions.DisplayData();

            // Attached only after the values are loaded, so loading does not reach OnChanged
            // through these subscriptions.
            rbExecuteNewAndInbox.CheckedChanged += OnChanged;
            rbExecuteNewOnly.CheckedChanged += OnChanged;
            txtRuleName.TextChanged += OnChanged;
            gridConditions.OnChanged = OnChanged;

            base.DisplayData();
            // Recomputed here because txtRuleName_TextChanged, wired in InitializeComponent,
            // already fired when the name was set above and raised the flag. An object whose state
            // is already Changed still counts as changed.
            _changeFlag = ((ILoadable)DisplayedObject).State == ObjectState.Changed;

            // The helper may return null, in which case nothing is added to ToDispose.
            _spellChecker = SpellCheckerHelper.Instance.InitSpellCheckingForControl(txtRuleName);
            if (_spellChecker != null)
            {
                ToDispose.Add(_spellChecker);
            }
        }

        private void OnChanged(object sender, EventArgs e)
        {
            _changeFlag = true;
        }

        /// <summary>
        /// True if either the grid reports its own changes or a control on this tab raised the
        /// flag.
        /// </summary>
        public override bool HasChanges()
        {
            return gridConditions.HasChanges || _changeFlag;
        }

        /// <summary>
        /// All three checks must hold. Because of short-circuit evaluation, the grid's Validate
        /// runs only when the name is non-empty and the folder value is set.
        /// </summary>
        public override bool ValidateControl()
        {
            return !string.IsNullOrEmpty(txtRuleName.Text)&& btnRuleFolder.EditValue != null && gridConditions.Validate();
        }

        /// <summary>
        /// Objects in the Created state keep that state; any other object is marked Changed before
        /// the values are copied. The flag is cleared even when there was nothing to apply.
        /// </summary>
        public override void ApplyChanges()
        {
            if (DisplayedObject == null)
            {
                return;
            }
            if (HasChanges())
            {
                var rule = (MailRule)DisplayedObject;
                if (rule.State != ObjectState.Created)
                {
                    rule.State = ObjectState.Changed;
                }

                rule.RuleName = txtRuleName.Text;
                rule.IsExecuteNewAndInbox = rbExecuteNewAndInbox.Checked;                
                gridConditions.ApplyChanges();
            }
            _changeFlag = false;
        }        

        /// <summary>
        /// Opens the folder dialog starting at the rule's current folder, or at the inbox if the
        /// rule has none. The inbox and the folders in the CONSOLIDATEDINSTRUCTIONFOLDERS list are
        /// passed as the ids to exclude.
        /// </summary>
        private void btnRuleFolder_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            var rule = (MailRule)DisplayedObject;
            if (rule == null)
            {
                return;
            }

            var inbox = CommonUtils.ConvertToLong(((IIdentifiable)((IObjectListContainer)ObjectManager.Instance.CurrentUser)["INBOX"]).UID);
            var contollFolders = VocabulariesLists.Instance["CONSOLIDATEDINSTRUCTIONFOLDERS"];
            // If the vocabulary list is absent, only the inbox is excluded.
            var excHiddenFolderIDs = contollFolders == null ? new List<Guid>() : contollFolders.Select(p => GuidHelper.GetGuid(p.Attributes["ID"])).ToList();
            excHiddenFolderIDs.Add(GuidHelper.GetGuid(inbox));
            var folderID = BaseView.WindowManager.OpenSelectFolderDialog(this, "SelectFolder", "captionSelectRuleFolderMove", "INSTRUCTION",
                                                 rule.Folder != null ? rule.Folder.UID.ConvertToLong() : inbox, null, inbox, excHiddenFolderIDs);
            // A result of 0 leaves both the rule and the display untouched.
            if (folderID == 0)
            {
                return;
            }
            var fId = folderID.ConvertTo<int>();
            // The flag is raised only when the id really differs, but the rule and the displayed
            // name are updated in either case.
            if (fId != rule.FolderID)
            {
                OnChanged(sender, e);
            }
            rule.FolderID = fId;
            btnRuleFolder.EditValue = GetFolderName(folderID);
        }

        private void txtRuleName_TextChanged(object sender, EventArgs e)
        {
            // Keeps rule.RuleName in step with the text box on every edit, before ApplyChanges
            // runs.
            var rule = (MailRule)DisplayedObject;
            if (rule == null)
            {
                return;
            }
            rule.RuleName = txtRuleName.Text;
            OnChanged(sender, e);
        }

        /// <summary>
        /// Builds a backslash-separated path from the given folder upward and returns an empty
        /// string for id 0. Example: for folder B whose parent is the user's inbox, the first pass
        /// prepends the inbox's resource name, and the loop then stops at the special inbox, giving
        /// "&lt;inbox name&gt;\B".
        /// </summary>
        public string GetFolderName(long id)
        {
            if (id == 0)
            {
                return string.Empty;
            }
            string name = string.Empty;

            

            // Надо идти вверх по папкам и формировать имя
            Guid guid = id.ConvertTo<Guid>();

            var folder = InstructionFolder.GetInstance(guid.ConvertTo<CompoundKey>(), ServerTypes.GroupAttributes.SpecialAttributes);
            name = string.IsNullOrEmpty(name) ? GetFolderNameByFolder(folder) : string.Format("{0}\\{1}", GetFolderNameByFolder(folder), name);

            // The walk ends at a root folder (empty ParentID) or at the first special folder. A
            // special folder's own name is already in the path, because it was prepended when that
            // folder was loaded.
            while (folder.ParentID != Guid.Empty)
            {
                if (IsSpecialFolder(folder))
                {
                    break;
                }
                else
                {
                    // Any exception while loading a parent discards the partial path, so the
                    // method returns an empty string.
                    try
                    {
                        // Надо грузануться всю инфу и продолжить
                        folder = InstructionFolder.GetInstance(folder.Parent.ModelKey);
                        folder.EnsureMode(ServerTypes.GroupAttributes.SpecialAttributes);
                        name = string.Format("{0}\\{1}", GetFolderNameByFolder(folder), name);
                    }
                    catch (Exception)
                    {
                        name = string.Empty;
                        break;
                    }
                }
            }
            
            return name;
        }

        /// <summary>
        /// Folders that are special for the current user get a localized name from the "FormsGroup"
        /// resource group; all other folders use MailRule.GetFolderName.
        /// </summary>
        private string GetFolderNameByFolder(InstructionFolder folder)
        {
            Guid id = folder.ID.ConvertTo<Guid>();
            Dictionary<Guid, string> specialFolders = GetSpecialFolders();
            if(!specialFolders.ContainsKey(id))
            {
                return MailRule.GetFolderName(folder);
            }
            return TalbeViaResourceManager.Instance.GetString("FormsGroup", specialFolders[id]);
        }

        /// <summary>
        /// Rebuilt from the current user on every call, so each IsSpecialFolder check reads the
        /// user's folders again. EXECUTIONCONTROL and EXECUTIONCONTROLARCHIVE map to the same
        /// resource key.
        /// </summary>
        private Dictionary<Guid, string> GetSpecialFolders()
        {
            var currenUser = ObjectManager.Instance.CurrentUser;
            var specialFolders = new Dictionary<Guid, string>
                                     {
                                         {((IIdentifiable)((IObjectListContainer)currenUser)["INBOX"]).UID, "treeNodeInbox"},
                                         {((IIdentifiable)((IObjectListContainer)currenUser)["DRAFTS"]).UID, "treeNodeDrafts"}, 
                                         {((IIdentifiable)((IObjectListContainer)currenUser)["SENTITEMS"]).UID, "treeNodeSentItems"},
                                         {((IIdentifiable)((IObjectListContainer)currenUser)["UNDERCONTROL"]).UID, "treeNodeUnderControl"},
                                         {((IIdentifiable)((IObjectListContainer)currenUser)["EXECUTIONCONTROL"]).UID, "treeNodeExecutionControl"},
                                         {((IIdentifiable)((IObjectListContainer)currenUser)["INBOXARCHIVE"]).UID, "treeNodeInboxArchive"},
                                         {((IIdentifiable)((IObjectListContainer)currenUser)["SENTITEMSARCHIVE"]).UID, "treeNodeSentItemsArchive"},
                                         {((IIdentifiable)((IObjectListContainer)currenUser)["CONTROLDISABLED"]).UID, "treeNodeControlDisabled"},
                                         {((IIdentifiable)((IObjectListContainer)currenUser)["EXECUTIONCONTROLARCHIVE"]).UID, "treeNodeExecutionControl"}
                                     };
            return specialFolders;
        }

        private bool IsSpecialFolder(InstructionFolder folder)
        {
            return GetSpecialFolders().ContainsKey(folder.ID.ConvertTo<Guid>());
        }

        public List<MailRuleConditionInfo> GetMailRuleConditions()
        {
            return gridConditions.GetMailRuleConditions();
        }

        #region Работа с кнопками в гриде

        private void btnAddRow_Click(object sender, EventArgs e)
        {
            gridConditions.AddRow(-1);
        }

        private void btnRemoveRow_Click(object sender, EventArgs e)
        {
            gridConditions.DeleteCurrentCondition();
        }

        /// <summary>
        /// Both buttons start disabled and stay disabled when the data source is not a DataTable or
        /// every row is deleted. Add is enabled only if no live row has an empty cell in its first
        /// three columns. Remove is enabled if there is more than one live row or any live row has
        /// a filled cell. Example: a single row with only column 0 filled disables add and enables
        /// remove.
        /// </summary>
        private void gridConditions_GridFocusChanged(object sender, EventArgs e)
        {
            btnAddRow.Enabled = false;
            btnRemoveRow.Enabled = false;

            if (gridConditions.Grid.GridControl.DataSource is DataTable == false) return;

            var dt = (DataTable)gridConditions.Grid.GridControl.DataSource;
            if(dt.Rows.Cast<DataRow>().All(p=>p.RowState == DataRowState.Deleted)) return;

            var grid = dt.Rows.Cast<DataRow>().Where(p => p.RowState != DataRowState.Deleted);
            btnAddRow.Enabled = !grid.Any(dataRow => IsGridCellEmpty(dataRow[0]) || IsGridCellEmpty(dataRow[1]) || IsGridCellEmpty(dataRow[2]));
            btnRemoveRow.Enabled = grid.Count() > 1 || grid.Any(dataRow => !IsGridCellEmpty(dataRow[0]) || !IsGridCellEmpty(dataRow[1]) || !IsGridCellEmpty(dataRow[2]));
        }

        /// <summary>
        /// A value counts as empty when its text is empty, which includes DBNull, or equals the
        /// grid's EmptyValue marker.
        /// </summary>
        private static bool IsGridCellEmpty(object value)
        {
            return string.IsNullOrEmpty(value.ToString()) || value.ToString().Equals(MailRuleConditionGrid.EmptyValue);
        }

        #endregion
    }
}
