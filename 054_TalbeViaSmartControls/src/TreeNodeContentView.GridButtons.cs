/*
 * Handles the grid and tree toolbar actions of this view: recalling selected instructions, opening
 * row-height, sort and field dialogs, toggling the grid autofilter, passing parameter-panel calls
 * to an optional filterable view, and routing the Delete key to whichever delete action is
 * enabled. Most handlers let BaseView.WindowManager show a dialog and then apply its result
 * through a Refresh method. Recall locks each instruction before asking for confirmation, then
 * unlocks and unregisters it. Recalled instructions are collected and refreshed in one call at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit.API.Native;
using TalbeVia.Client.CommonTypes;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Security.Client;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils.GridObject;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.FilterPanes;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls;
using DevExpress.XtraRichEdit;
using DevExpress.XtraSpellChecker;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using TalbeVia.VisualControls.Interfaces;
using TreeList = TalbeVia.VisualControls.TreeList;
using TalbeVia.BusinessObjects.Base;

using DevExpress.XtraLayout;
using DevExpress.Data;
using DevExpress.XtraNavBar;
using TalbeVia.Common.Interfaces.AdvancedSearch;

namespace TalbeVia.SmartControls
{
	public sealed partial class TreeNodeContentView : DragDropView, ITreeNodeContentView, INewArchitecture
	{	
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region Instruction

		/// <summary>
		/// An instruction is considered only if it is a task, is active or in work, and was created
		/// by the current user or their replacer; any other selected item is skipped without a
		/// message.
		/// </summary>
		public void InstructionRecall()
		{
			List<Instruction> instrRecall = new List<Instruction>();
			try
			{
				Guid userID = GuidHelper.GetGuid(BusinessObjects.ObjectManager.Instance.CurrentUser.UserID);

				foreach (IViewableObject item in grid.FullSelection)
				{
					Instruction instruction = CommonTools.Cast<Instruction>(item);

					string subject = instruction.Attributes.GetString("Subject");

					if (instruction.IsTask)
					{
						if (instruction.IsActive || instruction.IsInWork)
						{
							if (instruction.CurrentUserOrReplacerIsCreator)
							{
								// A negative result means the lock failed, so an error is shown
								// and the loop moves on to the next selected item.
								if (instruction.LockInstruction() >= 0)
								{
									DialogResult dr = ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, "textRecallInstruction", (string.IsNullOrEmpty(subject) ? "" : " '" + subject + "'"));
									if (dr == DialogResult.Yes)
									{
										// With co-executors, a second confirmation is asked for a
										// responsible executor or a chain; if neither applies, the
										// first Yes stands.
										if (instruction.HaveCoExecutor)
										{
											if (instruction.IsResponsibleExecutor)
											{
												dr = ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, "textRecallInstructionResponsible", subject);
											}
											else if (instruction.IsChain)
											{
												dr = ResourceMessageBox.ShowQuestionFormat(this, MessageBoxButtons.YesNo, "textRecallInstructionChain", subject);
											}
										}
										if (dr == DialogResult.Yes)
										{
											instruction.RecallInstruction();
											instrRecall.Add(instruction);
										}
									}
									// Unlock and unregister run whether or not the user confirmed,
									// but only after a lock succeeded.
									instruction.UnLockInstruction();
									BusinessObjects.ObjectManager.Instance.UnregisterObject(instruction);

								}
								else
								{
									ResourceMessageBox.ShowError(this, "errInstructionLockRecall");
								}
							}
						}
					}

				}
			}
			catch (Exception ex)
			{
				// An exception stops processing of the rest of the selection, yet instructions
				// already recalled still reach RefreshInstructions below.
				log.Error("InstructionRecall", ex);
				ResourceMessageBox.ShowError(this, "errInstructionLockRecall");
			}

			BaseView.WindowManager.RefreshInstructions(instrRecall);
		}

		#endregion

		private void ButtonStringHeight_ItemClick(object sender, ItemClickEventArgs e)
		{
			double height = BaseView.WindowManager.OpenStringHeightDialog(this);
			
			// A zero result from the dialog leaves the current row height unchanged.
			if (height != 0)
			{
				RefreshStringHeight(height);
			}
		}

		private void ButtonSort_ItemClick(object sender, ItemClickEventArgs e)
		{
			object[] sortColumns = BaseView.WindowManager.OpenSortDialog(this, Controls);
			
			// A null result means there is no sort to apply.
			if (sortColumns != null)
			{
				RefreshSort(sortColumns);
			}
		}
        
		private void ButtonFields_ItemClick(object sender, ItemClickEventArgs e)
		{
			BaseView.WindowManager.OpenFieldDialog(this, Controls);
		}

		private void ButtonAutoAllocation_ItemClick(object sender, ItemClickEventArgs e)
		{
			RefreshAutoAllocation();
		}

		private void ButtonAutofilter_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Works as a toggle: with no active filter it opens the filter editor, otherwise it
			// clears all column filters.
			if (grid.Grid.ActiveFilter.Count == 0)
			{
				grid.Grid.ShowFilterEditor(null);
			}
			else
			{
				grid.Grid.ClearColumnsFilter();
			}
		}

		public void ShowParameterPanel(Filter filter, bool inExpandedMode)
		{
			// The panel runs in document-search mode only when the grid is shown and its folder is
			// a document search.
			bool isDocSearch = grid.Visible && grid.IsDocSearchFolder;
			// When there is no filterable view, this and the two methods below do nothing.
			if (_filterableView != null)
				_filterableView.ShowParameterPanel(filter, inExpandedMode, isDocSearch);
		}

		public void HideParameterPanel()
		{
			if (_filterableView != null)
				_filterableView.HideParameterPanel();
		}

		public void AddFilterToRecentUsedFilterList()
		{
			if (_filterableView != null)
				_filterableView.AddCurrentFilterToRecentUsedFilterList();
		}

		private void grid_SelectionChanged(object sender, EventArgs e)
		{
			UpdateBarItemsStatus();
			// Bar item states are always updated, but the selected-object notification is raised
			// only while the grid is visible.
			if (grid.Visible)
				OnSelectedObjectChanged();
		}

		private void grid_GridKeyDown(object sender, EventArgs e)
		{
			KeyEventArgs k = e as KeyEventArgs;
			if (k == null) return;
		  
			// Delete runs the first enabled action in this order: logical delete (only when the
			// DocLogicalDeleting option is set), document delete, vocabulary entry delete,
			// instruction delete. For example, with logical delete enabled but the option off,
			// document delete runs instead.
			if (k.KeyCode == Keys.Delete)
			{
				if (_barButtonDocumentDeleteLogical.Enabled && Options.GetBool("DocLogicalDeleting"))
				{
					barButtonDocumentDeleteLogical_ItemClick(null, null);
					return;
				}

				if (_barButtonDocumentDelete.Enabled)
				{
					barButtonDocumentDelete_ItemClick(null, null);
					return;
				}

				if (ButtonVocDelete.Enabled)
				{
					DeleteVocabularyEntry();
					return;
				}

				if (ButtonInstrDelete.Enabled)
				{
					InstructionDelete();
				}

			}
		}

		private void tree_TreeKeyDown(object sender, EventArgs e)
		{
			KeyEventArgs k = e as KeyEventArgs;
			if (k == null) return;

			if (k.KeyCode != Keys.Delete)
				return;

			// In the tree, Delete only removes vocabulary entries.
			if (ButtonVocDelete.Enabled)
			{
				DeleteVocabularyEntry();
			}
		}

		private static long GetRowDocumentId(System.Data.DataRow dataRow)
		{
			// Shortcut rows keep the target document's id in "DocID", while other rows use "ID".
			return DataSetTools.AsLong(dataRow, DocumentShortcut.IsShortcut(dataRow) ? "DocID" : "ID");
		}

		private static long GetObjectId(IViewableObject i)
		{
			return i.ID;
		}

	}
	
}
