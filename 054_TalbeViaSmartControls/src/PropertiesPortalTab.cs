/*
 * Shows and edits two publishing conditions of a journal: the document states taken from its life
 * cycle and the file statuses from a vocabulary. Each condition is stored as a list of long IDs in
 * a journal attribute. DisplayData fills both checked combo boxes and ticks the entries whose
 * converted IDs are stored, and it checks the publishing box when either stored list is non-empty.
 * HasChanges compares the ticked items with the stored lists, and ApplyChanges writes them back.
 * When publishing is unchecked, ApplyChanges first clears both selections. BeginEdit and EndEdit
 * switch the three editors between editable and read-only.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;

namespace TalbeVia.SmartControls
{
    public partial class PropertiesPortalTab : ProcessorView
    {
        /// <summary>
        /// Attribute names shared by LoadSchema, DisplayData, HasChanges and ApplyChanges, so all
        /// of them read and write the same two lists.
        /// </summary>
        private const string PublishingDocumentStatesAttr = "PublishingDocumentStates";
        private const string PublishingFileStatusesAttr = "PublishingFileStatuses";
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// True when the journal had any stored publishing condition at the last DisplayData;
        /// HasChanges uses it to report unchecking publishing as a change.
        /// </summary>
        private bool initialChecked;

        public PropertiesPortalTab()
        {
            InitializeComponent();
        }

        private AbstractJournal DisplayedJournal
        {
            // The cast throws if the displayed object is not an AbstractJournal.
            get { return (AbstractJournal)DisplayedObject; }
        }
  
        protected override string LoadMode
        {
            get { return "List"; }
        }

        protected override LoadSchema LoadSchema
        {
            get
            {
                // Requests both publishing attributes along with the default group for the
                // journal's entity.
                var attributes = new[] { PublishingDocumentStatesAttr, PublishingFileStatusesAttr };
                return new LoadSchema(DisplayedJournal.EntityName, GroupAttributes.Defaults, attributes);
            }
        }

        protected override Control DataControl
        {
            get { return pnlHolder; }
        }

        /// <summary>
        /// Disabling only greys the editors out; their ticked items remain and are saved unless
        /// ApplyChanges clears them.
        /// </summary>
        private void EnableGroup(bool enabled)
        {
            lblDocumentStates.Enabled = enabled;
            ccbDocumentStates.Enabled = enabled;
            lblFileStatuses.Enabled = enabled;
            ccbFileStatuses.Enabled = enabled;
            groupBoxPublishingConditions.Enabled = enabled;
        }

        protected override void DisplayData()
        {
            // Clearing both lists and resetting initialChecked first lets DisplayData run again,
            // for example from ObjectChanged, without duplicating items.
            ccbDocumentStates.Properties.Items.Clear();
            ccbFileStatuses.Properties.Items.Clear();
            initialChecked = false;

            //Получение списка состояний документов
            var lifeCycles = VocabulariesLists.Instance["LIFECYCLES"];
            var rootState = lifeCycles[DisplayedJournal.Attributes.GetGuid("LifeCycleID")];
            // With no matching life cycle the document-state list stays empty, and initialChecked
            // then depends on file statuses alone.
            if (rootState != null)
            {
                var loadResult = rootState.Load("List");
                if (loadResult != LoadResults.Succeed)
                    throw new Exception(@"Ошибка загрузки списка состояний документов");

                // Each sheaf row joins a first and an end state, and the dictionary keeps every
                // state once with the first name seen; rows A→B and B→C give A, B, C.
                var result = new Dictionary<Guid, string>();
                var sheafs = rootState.Cast<IObjectListContainer>()["SHEAFS"];
                foreach (DataRow dRow in sheafs._GetContent().Rows)
                {
                    var stateID = (Guid)dRow["FirstStateID"];
                    if (!result.ContainsKey(stateID))
                        result.Add(stateID, (string)dRow["FirstStateName"]);
                    
                    stateID = (Guid)dRow["EndStateID"];
                    if (!result.ContainsKey(stateID))
                        result.Add(stateID, (string)dRow["EndStateName"]);
                }

                var ids = DisplayedJournal.Attributes.GetManyChild(PublishingDocumentStatesAttr) ?? new List<long>();
                foreach (KeyValuePair<Guid, string> pair in result)
                {
                    // Stored IDs are longs, so each Guid key goes through ConvertToLong, the same
                    // conversion GetCheckedItemsValues uses when saving.
                    var state = ids.Contains(pair.Key.ConvertToLong()) ? CheckState.Checked : CheckState.Unchecked;
                    ccbDocumentStates.Properties.Items.Add(pair.Key, pair.Value, state, true);
                }

                // Counts stored IDs even when none of them matches a listed state.
                initialChecked = ids.Count > 0;
            }

            //Получение списка статусов файлов
            var fileStatuses = VocabulariesLists.Instance["FILESTATUSES"];
            var fileStatusIds = DisplayedJournal.Attributes.GetManyChild(PublishingFileStatusesAttr) ?? new List<long>();
            foreach (DataRow dRow in fileStatuses._GetContent().Rows)
            {
                var id = (Guid) dRow["ID"];
                var state = fileStatusIds.Contains(id.ConvertToLong()) ? CheckState.Checked : CheckState.Unchecked;
                ccbFileStatuses.Properties.Items.Add(id, (string)dRow["Name"], state, true);
            }
            // The publishing box is checked when either attribute stored anything, and EnableGroup
            // runs explicitly so the group matches that value.
            initialChecked = initialChecked || fileStatusIds.Count > 0;
            chbPublishing.Checked = initialChecked;
            EnableGroup(chbPublishing.Checked);

            base.DisplayData();
        }

        protected override void ObjectChanged(IList<IDataMember> members)
        {
            base.ObjectChanged(members);
            // Skipped while IsDisplaying is set, so a change during display does not start a
            // second fill.
            if (!IsDisplaying)
                DisplayData();
        }

        public override void BeginEdit()
        {
            ccbDocumentStates.Properties.ReadOnly = false;
            ccbFileStatuses.Properties.ReadOnly = false;
            chbPublishing.Properties.ReadOnly = false;
        }

        public override void EndEdit()
        {
            ccbDocumentStates.Properties.ReadOnly = true;
            ccbFileStatuses.Properties.ReadOnly = true;
            chbPublishing.Properties.ReadOnly = true;
        }

        public override bool ValidateControl()
        {
            var result = chbPublishing.Checked;
            return true;
        }

        public override bool HasChanges()
        {
            // Unchecking publishing is a change when conditions were stored, even before the ticks
            // differ, because ApplyChanges will then clear them.
            if (initialChecked && !chbPublishing.Checked)
                return true;
            if (IsListHasChanges(PublishingDocumentStatesAttr, ccbDocumentStates.Properties.Items))
                return true;
            if (IsListHasChanges(PublishingFileStatusesAttr, ccbFileStatuses.Properties.Items))
                return true;
            return false;
        }

        /// <summary>
        /// Returns true at the first ticked ID that is not stored, when the counts differ, or when
        /// a stored ID is not ticked. For example, stored {1,2} and ticked {1} differ in count and
        /// give true. It returns false when no journal is displayed.
        /// </summary>
        private bool IsListHasChanges(string attributeName, DevExpress.XtraEditors.Controls.CheckedListBoxItemCollection newItems)
        {
            if (DisplayedJournal == null)
                return false;

            var originalIDs = DisplayedJournal.Attributes.GetManyChild(attributeName);
            if (originalIDs == null)
                originalIDs = new List<long>();

            var newIDs = new List<long>();
            foreach (var id in GetCheckedItemsValues(newItems))
            {
                newIDs.Add(id);
                if (!originalIDs.Contains(id))
                    return true;
            }
            if (originalIDs.Count != newIDs.Count)
                return true;
            foreach (var id in originalIDs)
                if (!newIDs.Contains(id))
                    return true;

            return false;
        }

        private static IEnumerable<long> GetCheckedItemsValues(DevExpress.XtraEditors.Controls.CheckedListBoxItemCollection items)
        {
            // Only fully Checked items count, and each value must be a Guid for the cast to
            // succeed.
            return Enumerable
                .Cast<DevExpress.XtraEditors.Controls.CheckedListBoxItem>(items)
                .Where(item => item.CheckState == CheckState.Checked)
                .Select(item => ((Guid) item.Value).ConvertToLong());
        }

        public override void ApplyChanges()
        {
            // Clearing the edit values unticks every item, so empty lists are written when
            // publishing is off.
            if (!chbPublishing.Checked)
            {
                ccbDocumentStates.SetEditValue(null);
                ccbFileStatuses.SetEditValue(null);
            }

            // SetManyChild stores the ticked IDs, and SetModified flags each attribute by name
            // after it is set.
            DisplayedJournal.Attributes.SetManyChild(PublishingDocumentStatesAttr, GetCheckedItemsValues(ccbDocumentStates.Properties.Items));
            DisplayedJournal.Attributes.SetModified(PublishingDocumentStatesAttr);
            DisplayedJournal.Attributes.SetManyChild(PublishingFileStatusesAttr, GetCheckedItemsValues(ccbFileStatuses.Properties.Items));
            DisplayedJournal.Attributes.SetModified(PublishingFileStatusesAttr);
        }

        private void chbPublishing_CheckedChanged(object sender, EventArgs e)
        {
            // Keeps the group's enabled state in step with the check box whenever it changes,
            // including during DisplayData.
            EnableGroup(chbPublishing.Checked);
        }
    }
}
