/*
 * Implements a type-ahead suggestion popup on top of a DevExpress spell checker for button-edit
 * controls on an instruction form. AutoSearchStart hides any open list and starts a one-second
 * timer; when it fires, the list is placed just below the active control and filled.
 * DataSourceListFill filters the owner form's DataVocubularisUsers table by prefix into a shared
 * SUGGESTIONS table and sizes the list to fit it. Keys, focus and mouse events on the list either
 * save the chosen row through the owner form or start a two-second timer that hides the list. Work
 * on the list and the shared table happens inside a lock on LockDataSourceList.SyncRoot.
 */
namespace TalbeVia.SmartControls.AutoSearch
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Data;
    using System.Windows.Forms;
    using DevExpress.Utils.Drawing;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using DevExpress.XtraSpellChecker;
    using DevExpress.XtraSpellChecker.Forms;
    using DevExpress.XtraSpellChecker.Native;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.SmartControls.Interfaces;
    using TalbeVia.SmartControls.InstructionSmartControls;
    using TalbeVia.VisualControls.InstructionSimpleControls;

    using OwnTimer = System.Windows.Forms.Timer;
    
    /// <summary>
    /// Spell checker subclass that uses its as-you-type mode as the on/off switch for auto-search
    /// and owns the suggestion list and both timers.
    /// </summary>
    public class LDAutoSearchExtender : SpellChecker
    {
        /// <summary>
        /// Passed to DisposeSearchTimerSetState to start or stop the timer that hides the list.
        /// </summary>
        public enum DisposeSearchTimerState { Start, Stop };
        /// <summary>
        /// Supplies the main page control used to find the host form and the vocabulary table, and
        /// receives saved choices. It stays null when the parameterless constructor is used.
        /// </summary>
        protected IInstructionFormDataProvider ownerForm;
        /// <summary>
        /// A single popup instance, reused throughout: it is added to and removed from the host
        /// form's Controls rather than recreated.
        /// </summary>
        public LDListBoxControl list = new LDListBoxControl();
        /// <summary>
        /// SetActiveControl sets this only while it is null, but AutoSearchStart replaces it with
        /// each new sender.
        /// </summary>
        protected Control activeControl;
        private IContainer components;

        /// <summary>
        /// Used only for its SyncRoot, as the lock around list and table updates.
        /// </summary>
        ArrayList LockDataSourceList = new ArrayList();
        /// <summary>
        /// Text the list was last filled for, so DataSourceListFill skips refilling when the text
        /// has not changed.
        /// </summary>
        string suggestionWord = String.Empty;

        /// <summary>
        /// Clears the dictionaries but sets no owner form and attaches no list event handlers.
        /// </summary>
        public LDAutoSearchExtender()
        {
            InitializeComponent();
            this.Dictionaries.Clear();
        }

        /// <summary>
        /// Sets up the list as single-select with hot tracking and wires all of its handlers to
        /// this extender.
        /// </summary>
        public LDAutoSearchExtender(IInstructionFormDataProvider _ownerForm)
        {
            InitializeComponent();
            this.Dictionaries.Clear();
            ownerForm = _ownerForm;

            this.list.SelectionMode = SelectionMode.One;
            this.list.HotTrackItems = true;
            this.list.LookAndFeel.UseDefaultLookAndFeel = true;
            this.list.HighlightedItemStyle = HighlightStyle.Skinned;
            this.list.KeyUp += list_KeyUp;
            this.list.SelectedIndexChanged += list_SelectedIndexChanged;
            this.list.GotFocus += list_GotFocus;
            this.list.LostFocus += list_LostFocus;
            this.list.MouseLeave += list_MouseLeave;
            this.list.MouseHover += list_MouseHover;
            this.list.DoubleClick += list_DoubleClick;
        }

        #region SetActiveControl

        public virtual void SetActiveControl(Control control)
        {
            // Once a control is active, later calls return at once, so only the first eligible
            // LDButtonEdit gets the overlay.
            if (!AutoSearchEnabled || activeControl != null)
            {
                return;
            }

            var edit = control as LDButtonEdit;
            if (edit == null) return;

            // Leaves exactly one custom dictionary, so the Dictionary property's cast of
            // Dictionaries[0] is valid and FillDictionary can replace its words.
            this.Dictionaries.Clear();
            this.Dictionaries.Add(new SpellCheckerCustomDictionary(String.Empty, new CultureInfo("En-us")));
            FillDictionary(new string[] { "строка1", "строка2" });
            activeControl = control;

            // A borderless TextBox docked to fill the edit's inner text control and brought to the
            // front, so typing goes into it and spell checking can be attached to it.
            var rb = new TextBox();
            rb.BorderStyle = BorderStyle.None;
            rb.ForeColor = Color.Blue;
            rb.Dock = DockStyle.Fill;

            edit.InnerTextControl.Controls.Add(rb);

            rb.Visible = true;
            
            rb.BringToFront();

            this.SetSpellCheckerOptions(rb, this.OptionsSpelling);
            // Spell checking runs on the overlay, but its context menu is turned off.
            this.SetShowSpellCheckMenu(rb, false);
        }

        #endregion

        /// <summary>
        /// In design mode a new empty Form is returned on each access, because the owner form is
        /// not available there. Otherwise this is the form that hosts the owner's main page
        /// control.
        /// </summary>
        protected Form form
        {
            get
            {
                if (DesignMode)return new Form();
                return this.ownerForm.mainPageControl.FindForm();
            }
        }

        /// <summary>
        /// Auto-search state is stored as SpellCheckMode: AsYouType means enabled, OnDemand means
        /// disabled.
        /// </summary>
        public bool AutoSearchEnabled
        {
            get { return this.SpellCheckMode == SpellCheckMode.AsYouType; }
            set
            {
                if (value)
                    this.SpellCheckMode = SpellCheckMode.AsYouType;
                else
                    this.SpellCheckMode = SpellCheckMode.OnDemand;
            }
        }

        /// <summary>
        /// Checks the first child of the edit's inner text control, which is the overlay TextBox
        /// added by SetActiveControl.
        /// </summary>
        public virtual void DoCheck()
        {
            if (!AutoSearchEnabled || activeControl == null)
            {
                return;
            }

            var edit = activeControl as LDButtonEdit;
            if (edit.InnerTextControl.Controls.Count > 0)
                this.Check(edit.InnerTextControl.Controls[0]);

        }

        public virtual void DoCheck(string text)
        {
            if (!AutoSearchEnabled)
            {
                return;
            }

            this.Check(text);
        }

        /// <summary>
        /// Assumes the first dictionary is the custom one that SetActiveControl installs.
        /// </summary>
        protected SpellCheckerCustomDictionary Dictionary
        {
            get
            {
                return (SpellCheckerCustomDictionary)this.Dictionaries[0];
            }
        }

        /// <summary>
        /// Replaces the dictionary contents rather than adding to them.
        /// </summary>
        public void FillDictionary(string[] words)
        {
            this.Dictionary.Clear();
            this.Dictionary.AddWords(words);
        }

        /// <summary>
        /// Always returns true, so the base class never skips a check because of this condition.
        /// </summary>
        protected override bool CanCheck()
        {
            return true;
        }
    
        #region AutoSearchStart, AutoSearchEnd

        /// <summary>
        /// If the same control asks again while the list is shown, the list is only refiltered.
        /// Otherwise any pending start is cancelled, the list is hidden and cleared, and the timer
        /// restarts, so the list appears one second after the last call.
        /// </summary>
        public void AutoSearchStart(object sender)
        {
            if (sender.Equals(activeControl) && ListIsReady)
            {
                DataSourceListFill();
                return;
            }

            if (StartSearchTimer.Enabled) StartSearchTimer.Stop();
            
            if (this.form.Controls.Contains(list))
            {
                this.form.Controls.Remove(list);
            }
            list.Items.Clear();

            if (StartSearchTimer.Enabled)return;

            activeControl = sender as Control;
            StartSearchTimer.Start();
        }
        /// <summary>
        /// True when no start is pending and the list is on the form. Save and the refilter
        /// shortcut require this.
        /// </summary>
        public bool ListIsReady
        {
            get { return !StartSearchTimer.Enabled && this.form.Controls.Contains(list); }
        }

#endregion

        /// <summary>
        /// Interval 1000 ms; each tick runs once and then shows the list.
        /// </summary>
        public OwnTimer StartSearchTimer;
        /// <summary>
        /// Interval 2000 ms; a tick hides the list, unless focus or the mouse returns to it and
        /// stops the timer first.
        /// </summary>
        public OwnTimer DisposeSearchTimer;

        #region DataSourceList

        DataTable dataSourceList;
        /// <summary>
        /// Created on first access with a string Name column and a Guid ID column. The same
        /// instance is cleared and refilled on every search and serves as the list's data source.
        /// </summary>
        public DataTable DataSourceList
        {
            get
            {
                if (dataSourceList == null)
                {
                    dataSourceList = new DataTable("SUGGESTIONS");
                    dataSourceList.Columns.Add("Name", typeof(string));
                    dataSourceList.Columns.Add("ID", typeof(Guid));                    
                }
                return dataSourceList;
            }
        }

        #endregion

        #region AutoSearchActivate

        /// <summary>
        /// Converts the control's location to screen coordinates through its parent, then back to
        /// form coordinates, so the list sits directly under the control whatever the nesting
        /// depth.
        /// </summary>
        protected void AutoSearchActivate()
        {
            var r = this.activeControl.Parent.PointToScreen(this.activeControl.Location);
            list.Location = this.form.PointToClient(new Point(r.X, r.Y + this.activeControl.Height));
            this.form.Controls.Add(this.list);
            this.list.BringToFront();
            DataSourceListFill();
        }

        #endregion

        #region DataSourceListFill

            /// <summary>
            /// Rebuilds the suggestions for the active control's current text, then sizes and
            /// positions the list. When exactly one match exists, it is written into the control
            /// and committed.
            /// </summary>
            protected void DataSourceListFill()
            {
                if (this.suggestionWord == activeControl.Text)
                    return;

                lock (LockDataSourceList.SyncRoot)
                {
                    suggestionWord = this.activeControl.Text;

                    // A prefix match. For example, the text a'b* becomes Name LIKE 'a''b[*]*'.
                    string filter = "Name LIKE '" + EscapeFilterValue(suggestionWord) + "*'";

                    // The temporary case-insensitive DataSet receives the selected rows through
                    // Merge. The table is removed again afterwards because a DataTable can belong
                    // to only one DataSet at a time.
                    var ds = new DataSet();
                    ds.CaseSensitive = false;
                    this.DataSourceList.Clear();
                    ds.Tables.Add(DataSourceList);
                    ds.Merge(ownerForm.DataVocubularisUsers.Select(filter, "Name"));
                    ds.Tables.Remove(DataSourceList);
                    ds.Dispose();

                    this.list.DataSource = this.DataSourceList;
                    this.list.DisplayMember = "Name";
                    this.list.ValueMember = "ID";
                    this.list.Font = new Font(this.activeControl.Font, FontStyle.Regular);

                    var label = new Label();
                    label.AutoSize = true;
                    label.Font = list.Font;
                    // Measures the width of the first typed character so the list's left edge is
                    // shifted right by that amount.
                    label.Text = activeControl.Text == null || activeControl.Text.Length == 0 ? String.Empty : activeControl.Text.Substring(0, 1);

                    var p = this.activeControl.Parent.PointToScreen(this.activeControl.Location);
                    this.list.Location = this.form.PointToClient(new Point(p.X + label.PreferredWidth, p.Y + this.activeControl.Height));
                    this.list.ItemHeight = this.list.Font.Height + 1;
                    // Worked example with ItemHeight 14: 3 rows give a height of 14 + 3×14 = 56
                    // with no scrollbar space; 10 rows give 140, MaximumSize caps it at 7×14 = 98,
                    // and 20 px are added to the width for the scrollbar.
                    int minItemsToListView = 7;
                    int wei = 0;
                    int hei2 = DataSourceList.Rows.Count > minItemsToListView ? 0 : this.list.ItemHeight;
                    int maximumHeight = minItemsToListView * this.list.ItemHeight;
                    int scrollWidth = DataSourceList.Rows.Count > minItemsToListView ? 20 : 0;

                    foreach (DataRow row in DataSourceList.Rows)
                    {
                        if (row.IsNull("Name"))
                            continue;
                        label.Text = row["Name"].ToString();
                        if (label.PreferredWidth > wei)
                            wei = label.PreferredWidth;

                        hei2 += this.list.ItemHeight;
                    }
                    // With no named rows, the list falls back to the control's width and height.
                    if (wei == 0)
                        wei = this.activeControl.Width;
                    if (hei2 == 0)
                        hei2 = this.activeControl.Height;
                    wei += scrollWidth;

                    if (hei2 > maximumHeight)
                        this.list.MaximumSize = new Size(wei, maximumHeight);
                    this.list.Size = new Size(wei, hei2);
                    this.list.Refresh();

                    // A single match is applied and saved at once; otherwise the first row is left
                    // unselected until the list gets focus.
                    if (DataSourceList.Rows.Count == 1)
                    {
                        this.activeControl.Text = DataSourceList.Rows[0].IsNull("Name") ? String.Empty : DataSourceList.Rows[0]["Name"].ToString();
                        Save();
                    }
                    else
                    {
                        this.list.SetSelected(0, false);
                    }
                }
            }

            /// <summary>
            /// Brackets the characters *, %, [ and ] so they are taken literally in a LIKE pattern,
            /// and doubles single quotes to keep the string literal closed. Null or empty input
            /// gives an empty string.
            /// </summary>
            private static string EscapeFilterValue(string value)
            {
                if (string.IsNullOrEmpty(value))
                    return String.Empty;
                var sb = new System.Text.StringBuilder(value.Length);
                foreach (char ch in value)
                {
                    if (ch == '*' || ch == '%' || ch == '[' || ch == ']')
                        sb.Append('[').Append(ch).Append(']');
                    else if (ch == '\'')
                        sb.Append("''");
                    else
                        sb.Append(ch);
                }
                return sb.ToString();
            }

        #endregion

        #region list_* : список поисковой подсказки

        /// <summary>
        /// Enter commits the selection; Escape resets the enclosing input box's right control and
        /// hides the list. Both return focus to the active control.
        /// </summary>
        void list_KeyUp(object sender, KeyEventArgs e)
        {
            Keys code = e.KeyCode;
            switch (code)
            {
                case Keys.Return:
                    Save();
                    this.activeControl.Focus();
                    break;
                case Keys.Escape:
                    lock (LockDataSourceList.SyncRoot)
                    {
                        
                    ResetChoice(activeControl);
                    listHidden();
                    this.activeControl.Focus();
                }
                    break;
            }
        }

        /// <summary>
        /// Reacts only when the list is focused, so that selection changes made in code are
        /// ignored. It records the current text as already served.
        /// </summary>
        void list_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!list.Focused) return;
            lock (LockDataSourceList.SyncRoot)
            {
                if (list.SelectedItem != null)
                    suggestionWord = this.activeControl.Text;
            }
        }

        /// <summary>
        /// Focus entering the list cancels the pending hide and selects the first row.
        /// </summary>
        void list_GotFocus(object sender, EventArgs e)
        {
            if (DisposeSearchTimer.Enabled)DisposeSearchTimer.Stop();
            lock (LockDataSourceList.SyncRoot)
            {
                list.SetSelected(0, true);
            }
        }

        void list_MouseHover(object sender, EventArgs e)
        {
            // Hovering over the list keeps it open by stopping the hide timer.
            if (AutoSearchFocused(list) && DisposeSearchTimer.Enabled) DisposeSearchTimer.Stop();
        }

        void list_MouseLeave(object sender, EventArgs e)
        {
            // Leaving with the mouse starts the two-second countdown to hiding.
            if (AutoSearchFocused(list) && !DisposeSearchTimer.Enabled) DisposeSearchTimer.Start();
        }

        /// <summary>
        /// Clears the selection and starts the hide timer, so the list disappears two seconds later
        /// unless focus comes back.
        /// </summary>
        void list_LostFocus(object sender, EventArgs e)
        {
            lock (LockDataSourceList.SyncRoot)
            {
                list.SetSelected(list.SelectedIndex, false);
            }
            if (!DisposeSearchTimer.Enabled) DisposeSearchTimer.Start();
        }

            private void StartSearchTimer_Tick(object sender, EventArgs e)
            {
                // Stopped first so the tick acts as a one-shot delay.
                StartSearchTimer.Stop();
                AutoSearchActivate();
            }

            private void DisposeSearchTimer_Tick(object sender, EventArgs e)
            {
                DisposeSearchTimer.Stop();
                listHidden();
            }

            #region listHidden

            /// <summary>
            /// Removes the list from the form if it is there and empties its items. The list object
            /// itself is kept for reuse.
            /// </summary>
            private void listHidden()
            {
                lock (LockDataSourceList.SyncRoot)
                {
                    if (list != null)
                    {
                        if (form != null && form.Controls.Contains(list))
                        {
                            form.Controls.Remove(list);
                        }
                        list.Items.Clear();
                    }
                    
                }
            }
            #endregion
            /// <summary>
            /// Lets outside controls drive the hide timer. Senders that are not the active control,
            /// one of its children or the list are ignored.
            /// </summary>
            public void DisposeSearchTimerSetState(object sender, DisposeSearchTimerState state)
            {
                if (!IsAutoSearchElement(sender)) return;
                switch (state)
                {
                    case DisposeSearchTimerState.Start:
                        if (!DisposeSearchTimer.Enabled) DisposeSearchTimer.Start();
                        break;
                    case DisposeSearchTimerState.Stop:
                        if (DisposeSearchTimer.Enabled) DisposeSearchTimer.Stop();
                        break;
                    default:
                        break;
                }
            }
        #endregion


            #region AutoSearch Subroutines

        /// <summary>
        /// True when the sender belongs to the auto-search and the focus is on the active control,
        /// its first child or the list.
        /// </summary>
        public bool AutoSearchFocused(object sender)
        {   
            if (!IsAutoSearchElement(sender))return false;
            return activeControl.Focused || (activeControl.Controls.Count > 0 ? activeControl.Controls[0].Focused : false) || list.Focused;
        }

        /// <summary>
        /// False while no control is active; otherwise matches the active control, a direct child
        /// of it, or the list.
        /// </summary>
        public bool IsAutoSearchElement(object sender)
        {
            return activeControl == null ? false :
                      activeControl.Equals(sender) ||
                      activeControl.Equals(((sender as Control).Parent)) ||
                      list.Equals(sender);
        }

        /// <summary>
        /// Passes the active control, the selected row's ID converted by GuidHelper, and its
        /// display text to the owner form, then hides the list. It does nothing if the list is not
        /// shown or nothing is selected.
        /// </summary>
        public void Save()
        {
            if (!ListIsReady || list.SelectedItem == null) return;
            var guid = GuidHelper.GetGuid(list.SelectedValue);
            ownerForm.AutoSearchSave(activeControl, guid, list.GetItemText(list.SelectedIndex));
            listHidden();
        }

        /// <summary>
        /// Walks up the parent chain, starting from the control itself, to the nearest
        /// LDAdvancedInputBox, and does nothing if none is found.
        /// </summary>
        public void ResetChoice(Control control)
        {
            var lab = control as LDAdvancedInputBox;
            if (lab == null)
            {
                Control pare = control.Parent;
                for (; pare != null; pare = pare.Parent)
                {
                    if (pare is LDAdvancedInputBox)
                    {
                        lab = pare as LDAdvancedInputBox;
                        break;
                    }
                }
                if (lab == null) return;
            }
            lab.ResetRightControl();
        }
        #endregion
        private void list_DoubleClick(object sender, EventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Disposing components also disposes both timers, which were created inside that
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);


        }

        /// <summary>
        /// Called first by both constructors, so both timers exist before any handler or
        /// AutoSearchStart uses them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.StartSearchTimer = new OwnTimer(this.components);
            this.DisposeSearchTimer = new OwnTimer(this.components);
            // 
            // StartSearchTimer
            // 
            this.StartSearchTimer.Interval = 1000;
            this.StartSearchTimer.Tick += new System.EventHandler(this.StartSearchTimer_Tick);
            // 
            // DisposeSearchTimer
            // 
            this.DisposeSearchTimer.Interval = 2000;
            this.DisposeSearchTimer.Tick += new System.EventHandler(this.DisposeSearchTimer_Tick);

        }
    }
}
