/*
 * Declares a list view that tracks selection and focus by CompoundKey. Callers read
 * FocusedObjectKey and SelectedRowsKeys, restore them with SelectRows and FocusRow, and subscribe
 * to events for model, selection, focus, group and operation changes. GetRowsMap maps each key to
 * an int, and CurrentState exposes a GridWithFocusViewState.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IListWithFocusView
    {
		void ClearSelection();

		Dictionary<CompoundKey, int> GetRowsMap();

		CompoundKey FocusedObjectKey { get; }
		ICollection<CompoundKey> SelectedRowsKeys { get; }
		/// <summary>
		/// forcedRaiseSelectionChanged defaults to false, so callers may omit it.
		/// </summary>
		void SelectRows(ICollection<CompoundKey> rows, bool clearSelection, bool forcedRaiseSelectionChanged = false);
		bool ContainsInList(CompoundKey key);

		void FocusFirstRow();
		void FocusLastRow();
		void FocusRow(CompoundKey row);

		GridWithFocusViewState CurrentState { get; }

		System.Data.DataRow GetRowByID(Int64 id);
		object DisplayedGroupKey { get; }
		bool IsProcessChangingGroups { get; }
		string ParentVocabulary { get; set; }

		event EventHandler<StandAloneListSubstitutionEventArgs> OnStanaloneListSubstitution;
        event EventHandler ModelChanging;
        event EventHandler ModelChanged;
        event EventHandler DisplayedListContainerChanged;
        event EventHandler SelectionRowChanged;
        event EventHandler FocusRowChanged;
        /// <summary>
        /// StartOperation and EndOperation share GridViewOperationEventArgs.
        /// </summary>
        event EventHandler<GridViewOperationEventArgs> StartOperation;
        event EventHandler<GridViewOperationEventArgs> EndOperation;
        event EventHandler<ListModifyEventArgs> AddedObjectToModel;
        event EventHandler<ListModifyEventArgs> DeletedObjectFromModel;
        event EventHandler<DisplayedGroupChangedEventArgs> DisplayedGroupChanged;
        
    }
}
