/*
 * Handles drops of business objects onto the main tree. The node under the cursor is resolved to
 * an integrator: a fixed InstructionFolder instance for the two top-level instruction nodes, or
 * the object attached to any other node. The drop is then routed by the integrator's type and the
 * first dragged item's type. Document folders create or move shortcuts after root and rights
 * checks, instruction folders move folders or instructions through MoveInstructionFolder, and
 * other integrators handle the drop themselves, with a tree refresh or card opening as the
 * callback. The same partial class also tracks expanded nodes, arrow-key expansion, focus changes
 * and saved find-panel filters per node.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Utils;
using static TalbeVia.CommonConstants.InstructionConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using Talbevia.Client.CommonTypes;
using TalbeVia.Security.Client;

namespace TalbeVia.SmartControls
{
	public sealed partial class MainTreeView : ObjectListView, IMainTreeView
	{
		#region Drag & Drop

		#region SetDragProperty

		/// <summary>
		/// Copies drop context onto the InstructionFolder integrator: the name and id of the node
		/// under the cursor, the name and id of the focused node (the drag source), and the id of
		/// the focused node's parent. The cast assumes the integrator is an InstructionFolder;
		/// OnDataDragDrop calls this only in that branch, and before integrator.OnDataDragDrop, so
		/// the properties are already set when the folder handles the drop.
		/// </summary>
		private void SetDragProperty(IDataIntegrator integrator, DragEventArgs e)
		{
			// The node under the cursor is the drop target; GetBaseNode maps it to the base node
			// whose name is stored below.
			var dragOverNode = GetNodeForPoint(new Point(e.X, e.Y));
			var baseNodeDragOver = GetBaseNode(dragOverNode);

			// The focused node is taken as the drag source, because the dragged folder is the one
			// selected in the tree.
			var focusedNode = _tree.FocusedNode;
			var parentFocusedNode = _tree.FocusedNode.ParentNode;
			var baseNodeFocused = GetBaseNode(focusedNode);
			((InstructionFolder)integrator).DragOverFolderName = ExtractInstructionFolderNodeName(baseNodeDragOver);
			// BaseFolderName is assigned only when a base node is found; otherwise it keeps its
			// previous value.
			if (baseNodeFocused != null)
			{
				((InstructionFolder)integrator).BaseFolderName = ExtractInstructionFolderNodeName(baseNodeFocused);
			}
			((InstructionFolder)integrator).DragOverFolderId = TalbeVia.SmartControls.TreeBuilder.GetInstructionFolderNodeGuid(dragOverNode);
			((InstructionFolder)integrator).BaseFolderId = TalbeVia.SmartControls.TreeBuilder.GetInstructionFolderNodeGuid(focusedNode);
			((InstructionFolder)integrator).ParentFolderId = TalbeVia.SmartControls.TreeBuilder.GetInstructionFolderNodeGuid(parentFocusedNode);
		}

		/// <summary>
		/// Returns the column-0 display text for the two fixed top-level nodes, and for any other
		/// node the Name of the SimpleObjectList held in its Tag.
		/// </summary>
		private string ExtractInstructionFolderNodeName(TreeListNode node)
		{
			if (node == TreeBuilder.TreeNodeInstructions)
			{
				return TreeBuilder.TreeNodeInstructions.GetDisplayText(0);
			}
			else if (node == TreeBuilder.TreeNodeArchive)
			{
				return TreeBuilder.TreeNodeArchive.GetDisplayText(0);
			}
			else
			{
				return (node.Tag as SimpleObjectList).Name;
			}
		}
		#endregion SetDragProperty

		/// <summary>
		/// Builds the popup menu for a drop. The integrator is resolved the same way as in
		/// OnDataDragDrop and adds its own items; for instruction folders, a "move folder" item is
		/// added as a fallback when the integrator added nothing.
		/// </summary>
		protected override void FillDropContextMenu(IMenuBuilder menuBuilder, DragEventArgs e)
		{
			TreeListNode node = GetNodeForPoint(new Point(e.X, e.Y));

			IDataIntegrator integrator;
			// For the two fixed top-level nodes, the integrator comes from
			// InstructionFolder.GetInstance with a fixed key rather than from the node itself.
			if (node == TreeNodeInstructions)
			{
				integrator = InstructionFolder.GetInstance((CompoundKey)2100);
			}
			else if (node == TreeNodeArchive)
			{
				integrator = InstructionFolder.GetInstance((CompoundKey)2106);
			}
			else
			{
				integrator = GetObjectFromNode<IDataIntegrator>(node);
			}
			// When the node yields no IDataIntegrator, the menu is left unchanged.
			if (integrator == null)
			{
				return;
			}

			if (integrator is InstructionFolder)
			{
				// InstructionNodes is the callback applied to the dropped items; it creates a new
				// instruction for each dropped document.
				integrator.FillDropContextMenu(menuBuilder, e, InstructionNodes,
				                               new WindowInfo(this));

				// An empty menu means the folder offered nothing for these items, so the only
				// choice becomes moving the folder, which runs MoveInstructionFolder with the same
				// drag arguments.
				if (menuBuilder.IsMenuEmpty)
				{
					menuBuilder.AddItem(
						TalbeViaResourceManager.Instance.GetString("ToolbarGroup", "barButtonMoveFolder"), () =>
							{
								MoveInstructionFolder(e);
							});
				}
			}
			else
			{
				// By default, the tree is reloaded after the drop.
				UpdateViewHandler updateHandler = UpdateNodes;
				// For a journal target, dropping DocumentShortcut items switches the callback from
				// a tree reload to opening each document card for editing; inv is checked for null
				// before its first element is tested.
				if (integrator is Journal)
				{
					var busobjs = e.Data.GetData(DataFormats.Serializable);
					IBusinessObject[] inv = DragAndDropHelper.InvalidateData(busobjs);
					if (inv != null && inv[0] is DocumentShortcut)
					{
						updateHandler = ShowDocCard;
					}
				}
				integrator.FillDropContextMenu(menuBuilder, e, updateHandler, new WindowInfo(this));
			}
		}
        

		/// <summary>
		/// Performs the drop. After the integrator is resolved, the first dragged item picks the
		/// route. Each early exit that rejects the drop hands it to base.OnDataDragDrop, and any
		/// exception is shown as an error message instead of propagating.
		/// </summary>
		protected override void OnDataDragDrop(DragEventArgs e)
		{
			log.Debug("Метод OnDataDragDrop(), вход.");
			try
			{
				IDataIntegrator integrator;
				TreeListNode dragOverNode = GetNodeForPoint(new Point(e.X, e.Y));
				if (dragOverNode == TreeNodeInstructions)
				{
					integrator = InstructionFolder.GetInstance((CompoundKey)2100);
				}
				else if (dragOverNode == TreeNodeArchive)
				{
					integrator = InstructionFolder.GetInstance((CompoundKey)2106);
				}
				else
				{
					integrator = GetObjectFromNode<IDataIntegrator>(dragOverNode);
				}
				// With no integrator, the base class handles the drop.
				if (integrator == null)
				{
					base.OnDataDragDrop(e);
					return;
				}

				// InvalidateData returns the array only when every item has the first item's exact
				// type, so firstDataItem stands for the whole selection.
				IBusinessObject[] dataItem = InvalidateData(e.Data.GetData(DataFormats.Serializable));
				IBusinessObject firstDataItem = dataItem[0];

				// В папку с инструкцией  документ перетаскиваем контекстное меню с "заготовкой"
				bool isInstructionFolderAndDataItemDocument = InstructionFolder.IsFolderOfClass(integrator,
				                                                                                FolderClass.Common)
				                                              && firstDataItem is IDocument;
				// A document dropped on a Common instruction folder is not moved; instead the
				// folder builds a popup, which is shown at the drop point, and its items create
				// instructions from the documents through InstructionNodes.
				if (isInstructionFolderAndDataItemDocument)
				{
					var popup = new PopupMenu(Manager.Manager);
					var menuBuilder = new MenuBuilder(popup);
					integrator.FillDropContextMenu(menuBuilder, e, InstructionNodes,
					                               new WindowInfo(this));
					popup.ShowPopup(new Point(e.X, e.Y));
					return;
				}


				// These flags select one of the branches below; a document counts only if
				// IsDocumentOfType confirms DocumentType.Document.
				bool isJournal = (integrator is Journal);
				bool isDataItemDocumentShortcut = (firstDataItem is DocumentShortcut);
				bool isIntegratorDocumentProjectFolder = integrator is DocumentProjectFolder;
				bool isIntegratorDocumentProjectFolderAndDataItemDocument = isIntegratorDocumentProjectFolder
				                                                            && Document.IsDocumentOfType(firstDataItem,
				                                                                                         TalbeVia.CommonTypes.ServerTypes.
				                                                                                         	DocumentType.Document);

				// Shortcuts dropped on a journal are left alone here: e.Effect is not set and the
				// base handler is not called.
				if (isJournal && isDataItemDocumentShortcut)
				{
					// Заготовка из журнала в папку с инструкцией
					return;
				}

				// cоздание ярлыка. перетаскивание документа в папку документов
				if (isIntegratorDocumentProjectFolderAndDataItemDocument)
				{
					// Если документ необходимо перетащить в корневую папку, выходим
					var docComponent = (DocumentProjectFolder)integrator;
					// The root folder is recognized by a null Parent.
					if(docComponent.Parent==null)
					{
						log.DebugFormat("Метод OnDataDragDrop(), выход. нельзя создавать ярлыки в корневой папке :{0}",
						                docComponent.Name);
						base.OnDataDragDrop(e);
						return;
					}

					// Проверка прав доступа на добавление документов в папку с документами
					if (!docComponent.CheckAddShortcutsToDocFolderRights())
					{
						ResourceMessageBox.ShowError(this, "errAddShortcutFolderCheckRights");
						log.DebugFormat("Метод OnDataDragDrop(), выход. нет прав на создание ярлыка для папки :{0}", docComponent.Name);
						base.OnDataDragDrop(e);
						return;
					}

					// With Ctrl held, the card of each affected document is opened for editing;
					// otherwise the tree is reloaded. Example: KeyState 9 (left button 1 plus Ctrl
					// 8) gives 9 & 8 == 8, so ShowDocCard is chosen.
					UpdateViewHandler updateViewHandler;
					// 8 - нажата клавиша Ctrl
					if ((e.KeyState & 8) == 8)
					{
						updateViewHandler = ShowDocCard;
					}
					else
					{
						updateViewHandler = UpdateNodes;
					}

					// The effect returned by the integrator becomes the effect reported back to
					// the drag source.
					e.Effect = integrator.OnDataDragDrop(e, updateViewHandler, new WindowInfo(this));
				}
				else if (isIntegratorDocumentProjectFolder && isDataItemDocumentShortcut)
				{
					// перемещение ярлыка. чтобы вызвать обработчик, папка назначения не должна быть корневой
					var docComponent = (DocumentProjectFolder)integrator;
					// Moving a shortcut also places it in the destination folder, so it gets the
					// same root and rights checks as creating one.
					if(docComponent.Parent==null)
					{
						log.DebugFormat("Метод OnDataDragDrop(), выход. нельзя создавать ярлыки в корневой папке :{0}",
						                docComponent.Name);
						base.OnDataDragDrop(e);
						return;
					}

					// Проверка прав доступа на добавление документов в папку с документами
					if (!docComponent.CheckAddShortcutsToDocFolderRights())
					{
						ResourceMessageBox.ShowError(this,"errAddShortcutFolderCheckRights");
						log.DebugFormat("Метод OnDataDragDrop(), выход. нет прав на создание ярлыка для папки :{0}", docComponent.Name);
						base.OnDataDragDrop(e);
						return;
					}
					// 4 - нажата клавиша Shift
					if ((e.KeyState & 4) == 4)
					{
						// A shortcut dragged with Shift held is not passed to the folder; only the
						// base handler runs. Example: KeyState 5 (1 | 4) gives 5 & 4 == 4.
						base.OnDataDragDrop(e);
						return;
					}
					UpdateViewHandler updateViewHandler = UpdateNodes;

					e.Effect = integrator.OnDataDragDrop(e, updateViewHandler, new WindowInfo(this));
				}
				else
				{
					// Instruction folders get the drop context set first; a document folder
					// dragged onto another document folder is first checked for move rights.
					if (integrator is InstructionFolder)
					{
						SetDragProperty(integrator, e);
					}
					else if (integrator is DocumentProjectFolder && firstDataItem is DocumentProjectFolder)
					{
						// docComponentDest holds the dragged folder and docComponent the drop
						// target; CheckMoveDocFolderRights receives them in that order.
						var docComponentDest = (DocumentProjectFolder)firstDataItem;
						var docComponent = (DocumentProjectFolder)integrator;
						if(!docComponentDest.CheckMoveDocFolderRights(docComponentDest,docComponent))
						{
							ResourceMessageBox.ShowError(this,"errMoveFolderCheckRights");
							log.DebugFormat("Метод OnDataDragDrop(), выход. нет прав на перемещение папки :{0}", docComponentDest.Name);
							base.OnDataDragDrop(e);
							return;
						}
					}

					e.Effect = integrator.OnDataDragDrop(e, UpdateNodes, new WindowInfo(this));

					// After the integrator has handled the drop, instruction folders also perform
					// the move through MoveInstructionFolder, which depends on the e.Effect value
					// set just above.
					if (integrator is InstructionFolder)
					{
						MoveInstructionFolder(e);
					}
					// A completed move into a Common folder changes what the grid shows, so the
					// whole grid is reloaded.
					if (InstructionFolder.IsFolderOfClass(integrator, FolderClass.Common)
					    && e.Effect == DragDropEffects.Move)
					{
						_nodeContentView.RefreshEntireGrid();
					}
				}
			}
			catch (Exception ex)
			{
				// Only the message text is shown; the exit log line below still runs.
				ResourceMessageBox.ShowError(this, ex.Message);
			}

			log.Debug("Метод OnDataDragDrop(), выход.");
		}

		/// <summary>
		/// Same as MoveToFolder with showError set to true, so failures are reported to the user
		/// immediately.
		/// </summary>
		public Instruction.MoveToFolderSaveResult MoveToFolderWithErrorBox(Instruction instruction,
		                                                                 InstructionFolder sourceFolder, InstructionFolder targetFolder,
		                                                                 ICustomDialog customDialog, IWindowInfo windowInfo)
		{
			return MoveToFolder(instruction, sourceFolder, targetFolder, customDialog, windowInfo, true);
		}

		/// <summary>
		/// Moves what was dragged, based on the type of the first item. An InstructionFolder is
		/// renamed for its target, moved through the destination folder and relocated in the tree.
		/// Instruction items are moved only when e.Effect is Move, and a drop of several items ends
		/// with a summary. In both cases the focused node is the source folder.
		/// </summary>
		private void MoveInstructionFolder(DragEventArgs e)
		{
			System.Type folderType;

			var dataItem = e.Data.GetData(DataFormats.Serializable) as IBusinessObject[];
			if (dataItem == null||dataItem.Count()==0)
			{
				return;
			}

			// GetType gives the exact runtime type, so the second branch is taken only when the
			// first item's type is exactly Instruction, not a subclass.
			folderType = dataItem[0].GetType();

			var dragOverNode = GetNodeForPoint(new Point(e.X, e.Y));
			var dragOverNodeId = TalbeVia.SmartControls.TreeBuilder.GetInstructionFolderNodeGuid(dragOverNode);
			var focusedNode = _tree.FocusedNode;
			var focusedNodeId = TalbeVia.SmartControls.TreeBuilder.GetNodeGuid(focusedNode);

			if (dataItem[0] is InstructionFolder)
			{
				var instrFolderTransf = GetObjectFromNode<InstructionFolder>(focusedNode);
				if (instrFolderTransf == null)
				{
					return;
				}

				var instrFolderDest = GetObjectFromNode<InstructionFolder>(dragOverNode);
				// When the target node has no attached folder object, the folder is loaded by the
				// node's guid through ObjectManager; if that also fails, the move is abandoned.
				if (instrFolderDest == null)
				{
					instrFolderDest = ObjectManager.Instance.GetBusinessObject(dragOverNodeId, "INSTRUCTIONFOLDER") as InstructionFolder;
					if (instrFolderDest == null)
					{
						return;
					}
				}

				string folderName = instrFolderTransf.Attributes["Name"].ToString();
				// GetFolderName computes the name the folder takes under the target node; it is
				// written back before Move so the moved folder carries it.
				folderName = TalbeVia.SmartControls.TreeBuilder.GetFolderName(false, dragOverNode, folderName);
				instrFolderTransf.Attributes["Name"] = folderName;

				instrFolderDest.Move(instrFolderTransf);
				// BeginUpdate and EndUpdate batch the node move and the reordering; finally
				// guarantees EndUpdate runs even if MoveNode throws.
				_tree.BeginUpdate();
				try
				{
					_tree.MoveNode(focusedNode, dragOverNode);
					BringAllUserFoldersToFront();
				}
				finally
				{
					_tree.EndUpdate();
				}
			}
			else if (folderType.Equals(typeof(Instruction)))
			{
				var dataItems = InvalidateData(e.Data.GetData(DataFormats.Serializable));
				// Instructions are moved only when the drop effect is Move; any other effect
				// leaves them in place.
				if (e.Effect == DragDropEffects.Move)
				{
					DataTable invalidDataTable = null;
					List<Instruction> drMoved = new List<Instruction>();
					foreach (IBusinessObject busObj in dataItems)
					{
						Instruction dr = (Instruction)busObj;
						drMoved.Add(dr);
					}

					// The selected grid rows are captured before moving, so the instructions that
					// failed can be listed afterwards.
					DataTable selDt = _nodeContentView.GetSelectedTable();
					var srcInstructionFolder = InstructionFolder.GetByID(focusedNodeId);
					InstructionFolder dstInstructionFolder = InstructionFolder.GetByID(dragOverNodeId);

					List<long> successMoveID = new List<long>();

					// A single instruction goes through the error-box variant, so any failure is
					// shown right away; several instructions are moved without per-item messages
					// and summarized at the end.
					if (dataItems.Length == 1)
					{
						MoveToFolderWithErrorBox((Instruction)dataItems[0],
						                 srcInstructionFolder, dstInstructionFolder, null, null);
					}
					else if (dataItems.Length > 1)
					{
						// Цикл в котором отправляются команды перемещения инструкций
						foreach (IBusinessObject busObj in dataItems)
						{
							var inst = (Instruction)busObj;
							// With showError false, failures are silent; the ID of each
							// instruction that moved is collected.
							Instruction.MoveToFolderSaveResult moveResult = MoveToFolder(inst,
							                                                       srcInstructionFolder,
							                                                       dstInstructionFolder, null, null, false);

							if (moveResult.Moved)
							{
								successMoveID.Add(inst.ID);
							}
						}

						// создаем не обработанную коллекцию документов
						if (drMoved.Count > 1 && selDt != null && selDt.Rows.Count > 0)
						{
							// Clone copies only the schema; every selected row whose ID is missing
							// from successMoveID is then added. Example: selected IDs 10, 11 and
							// 12 with successes 10 and 12 leave only row 11 in the table.
							invalidDataTable = selDt.Clone();
							DataRow[] s = selDt.Select();
							foreach (DataRow ss in s)
							{
								var idInstr = CommonUtils.ConvertToLong(ss["ID"]);
								if (!successMoveID.Contains(idInstr))
								{
									invalidDataTable.Rows.Add(ss.ItemArray);
								}
							}
						}

						// обновление строк перемещённых инструкций
						if (successMoveID.Count > 0 && drMoved.Count > 1)
						{
							// Only the rows of instructions that actually moved are refreshed in
							// the grid.
							_nodeContentView.RefreshGrid("INSTRUCTION", successMoveID.ToArray());
						}

						// сообщение
						if (drMoved.Count > 1)
						{
							string folderNameDest = TreeBuilder.GetInstructionFolderName(dstInstructionFolder);
							string folderNameSrc = TreeBuilder.GetInstructionFolderName(srcInstructionFolder);
							// Example: 3 dragged and 2 moved gives 3 > 2, so a details box is
							// formatted with source, target, 2 and 3; had all 3 moved, an info
							// message with the count 3 would be shown instead.
							if (drMoved.Count > successMoveID.Count)
							{
								var caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionInformation");
								var message = TalbeViaResourceManager.Instance.GetString(
									"MessagesGroup", "msgErrorMoveToFolderFormat");
								var infoText = string.Format(message, folderNameSrc, folderNameDest,
								                             successMoveID.Count, drMoved.Count);
								var headerText =
									TalbeViaResourceManager.Instance.GetString("MessagesGroup",
									                                          "captionErrorMoveToFolderInstructionList");

								// Every column is hidden except creation time, state, text and
								// instruction type name, which stay visible in the details box.
								var columnPropertyList = _nodeContentView.GetColumnProperties();
								foreach (var columnProperty in columnPropertyList)
								{
									columnProperty.Visible = false;
									if (columnProperty.FieldName == "CreateDateTime" ||
									    columnProperty.FieldName == "State" ||
									    columnProperty.FieldName == "Text" ||
									    columnProperty.FieldName == "InstructionTypeName")
									{
										columnProperty.Visible = true;
									}
								}

								using (var messageBox = new DetailsMessageBox(caption, infoText, MessageBoxIcon.Exclamation, headerText,
								                                              invalidDataTable, columnPropertyList, false))
								{
									messageBox.ShowDialog(this);
								}
							}
							else
							{
								var message = TalbeViaResourceManager.Instance.GetString(
									"MessagesGroup", "msgSuccessMoveToFolderFormat");
								var caption = string.Format(message, folderNameSrc, folderNameDest, successMoveID.Count);
								ResourceMessageBox.ShowInfo(this, caption);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Перемещает инструкцию в папку и выдает ошибку в случае неудачи
		/// </summary>
		public Instruction.MoveToFolderSaveResult MoveToFolder(Instruction instruction, InstructionFolder sourceFolder, InstructionFolder targetFolder, ICustomDialog customDialog, IWindowInfo windowInfo, bool showError)
		{
			// result stays null when an exception is caught, and is null if the call itself
			// returns null; either way it is replaced below by a result with Moved false, so
			// callers always receive a non-null result.
			Instruction.MoveToFolderSaveResult result = null;
			try
			{
				result = instruction.MoveToFolder(sourceFolder, targetFolder, customDialog, windowInfo);
			}
			catch (SecurityClientException exc)
			{
				if (showError)
				{
					// Security exceptions are displayed through SecurityHelper rather than the
					// generic error path.
					SecurityHelper.ShowError(exc, this);
				}
			}
			catch (Exception exc)
			{
				if (showError)
				{
					// When the inner exception is a recognized denial, a specific localized
					// message is shown; otherwise the raw exception message is used.
					var mes = FormatMoveInstructionToFolderErrorMessage(exc, instruction, targetFolder);
					if (mes != null)
					{
						ResourceMessageBox.ShowError(this, mes);
					}
					else
					{
						ResourceMessageBox.ShowError(this, exc.Message);
					}
				}
			}
			if (result == null)
			{
				result = new Instruction.MoveToFolderSaveResult();
				result.Moved = false;
			}
			return result;
		}

		/// <summary>
		/// Examines only the InnerException. Returns null when it is not an
		/// OperationDeniedException, when its Reason does not parse as an OperationDeniedReason, or
		/// when the reason has no case below.
		/// </summary>
		private string FormatMoveInstructionToFolderErrorMessage(Exception e, Instruction instruction, InstructionFolder folder)
		{
			var ex = e.InnerException;

			string message = null;
			string format = null;

			var deniedException = ex as OperationDeniedException;
			if (deniedException != null)
			{
				OperationDeniedReason reason;
				// Matching is case-sensitive; Enum.TryParse also accepts a numeric string as a
				// value.
				if (!Enum.TryParse(deniedException.Reason, false, out reason))
				{
					return null;
				}
				switch (reason)
				{
					case OperationDeniedReason.MessageExistsInDestinationForlder:
						format = TalbeViaResourceManager.Instance.GetString(
							"MessagesGroup", "errInstructionAlreadyExistsInFolder");
						message = string.Format(format, folder.FolderName);
						break;
					case OperationDeniedReason.MessageExistsInDestinationBranch:
						format = TalbeViaResourceManager.Instance.GetString(
							"MessagesGroup", "errInstructionAlreadyExistsInBranch");

						// This message names the instruction type that corresponds to the folder's
						// base folder type.
						var baseType = folder.BaseFolderType;
						message = string.Format(format, _instructionNodeInfoProvider.GetInstructionTypeName(baseType));
						break;
					case OperationDeniedReason.TypesNotMatch:
						format = TalbeViaResourceManager.Instance.GetString(
							"MessagesGroup", "errUserFolderTypesNoMatchInstruction");

						string instructionRoles = FormatUserInstructionRoleNames(instruction);
						message = string.Format(format, folder.FolderName, instructionRoles);
						break;
				}
			}
			return message;
		}

		/// <summary>
		/// Returns an empty string when there are no types and the single type's name when there is
		/// one. When there are several, IssueDate and ManagersCommentAdded are removed and the
		/// remaining names are joined by AppendInstructionTypeName, starting from a null seed.
		/// </summary>
		private string FormatUserInstructionRoleNames(Instruction instruction)
		{
			List<InstructionType> types = instruction.GetInstructionTypesList();
			if (types.Count == 0)
			{
				return "";
			}
			else if (types.Count == 1)
			{
				return _instructionNodeInfoProvider.GetInstructionTypeName(types.First());
			}
			else
			{
				// These two types are removed only when there are several; a lone IssueDate is
				// still named.
				types.Remove(InstructionType.IssueDate);
				types.Remove(InstructionType.ManagersCommentAdded);
				return types.Aggregate((string)null, AppendInstructionTypeName);
			}
		}

		#region InstructionNodes -> MenuProcedure

		/// <summary>
		/// Drop callback for documents: for each Document among busObjs, asks the window manager to
		/// create a new instruction, passing a new button item whose Tag carries id. Items that are
		/// not documents are skipped.
		/// </summary>
		private static void InstructionNodes(Guid id, IBusinessObject[] busObjs)
		{
			var manager = new BarManager();
			var barMenuItem = new BarButtonItem(manager, "");
			barMenuItem.Tag = id;

			foreach (IBusinessObject busObj in busObjs)
			{
				var docView = busObj as Document;
				if (docView != null)
				{
					BaseView.WindowManager.CreateNewInstruction((BarItem)barMenuItem, false, docView, false);
				}
			}
		}

		#endregion InstructionNodes -> MenuProcedure

		/// <summary>
		/// Ignores the documents passed in and reloads the whole tree.
		/// </summary>
		private void UpdateNodes(IDocumentViewDocument[] viewDocs)
		{
			RefreshTree();
		}

		/// <summary>
		/// Opens the card of each document and starts editing when the card is an IEditableView;
		/// the cast requires every item to be a Document.
		/// </summary>
		private static void ShowDocCard(IDocumentViewDocument[] busobjs)
		{
			foreach (IDocumentViewDocument busObj in busobjs)
			{
				var view = BaseView.WindowManager.OpenCard((IBusinessObject)(Document)busObj) as IEditableView;
				if (view != null)
				{
					view.BeginEdit();
				}
			}
		}



		/// <summary>
		/// Returns the array only when data is a non-empty IBusinessObject array whose items all
		/// have the first item's exact runtime type; otherwise returns null. Example: [Instruction,
		/// Instruction] is returned as is, while [Instruction, InstructionFolder] gives null.
		/// </summary>
		private static IBusinessObject[] InvalidateData(object data)
		{
			var dataItems = data as IBusinessObject[];
			if (dataItems == null)
			{
				return null;
			}
			if (dataItems.Length == 0)
			{
				return null;
			}
			var firstType = dataItems[0].GetType();
			foreach (IBusinessObject busObj in dataItems)
			{
				if (busObj.GetType() != firstType)
				{
					return null;
				}
			}
			return dataItems;
		}

		#endregion Drag & Drop

		/// <summary>
		/// Only VocabulariesLists objects can be displayed.
		/// </summary>
		public override bool CanDisplayObject(IDocumentViewDocument objectToDisplay)
		{
			log.Debug("Метод CanDisplayObject, вход");
			bool res = (objectToDisplay is VocabulariesLists);
			log.DebugFormat("Метод CanDisplayObject, выход, возвращаемое значение: {0}", res ? "true" : "false");
			return res;
		}

		protected override bool HasData
		{
			// Data counts as present only while no load request is pending.
			get { return base.HasData && LoadRequest == null; }
		}

		protected override void ProcessLoadResults(LoadResults result, IAsyncResultEx request)
		{
			// The pending handle is cleared first, so HasData no longer reports a pending load
			// while the base class processes the results.
			ResetLoadRequestHandle();
			base.ProcessLoadResults(result, request);
		}

		protected override bool IsLoaded
		{
			get { return DisplayedObject.IsInMode(LoadMode) && Count >= 0; }
		}


		#region bla

		/// <summary>
		/// Removes the node's info from expandedNodes and collapses all its descendants, so
		/// expanding the node again shows a single level.
		/// </summary>
		private void TreeAfterCollapse(object sender, NodeEventArgs e)
		{
			var info = GetNodeInfo(e.Node);
			if (expandedNodes.Contains(info))
			{
				expandedNodes.Remove(info);
			}
			CollapseChildren(e.Node);
		}

		/// <summary>
		/// expandedNodes holds each expanded node's info at most once; the Contains check prevents
		/// duplicates.
		/// </summary>
		private void TreeAfterExpand(object sender, NodeEventArgs e)
		{
			var info = GetNodeInfo(e.Node);
			if (!expandedNodes.Contains(info))
			{
				expandedNodes.Add(info);
			}
		}

		/// <summary>
		/// Recurses depth-first, so descendants are collapsed before their parents; nodes without
		/// children are not touched.
		/// </summary>
		private static void CollapseChildren(TreeListNode node)
		{
			foreach (TreeListNode child in node.Nodes)
			{
				if (child.HasChildren)
				{
					CollapseChildren(child);
					child.Expanded = false;
				}
			}
		}

		/// <summary>
		/// Left collapses the focused node, Right expands it, and numpad Multiply expands its whole
		/// subtree; setting Handled stops the tree's default key processing.
		/// </summary>
		private void TreeKeyDown(object sender, KeyEventArgs e)
		{
			var node = ((TreeList)sender).FocusedNode;
			if (e.KeyCode == Keys.Left)
			{
				node.Expanded = false;
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Right)
			{
				node.Expanded = true;
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Multiply)
			{
				node.ExpandAll();
				e.Handled = true;
			}
		}

		private void TreeFocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			// Guards against focus events that arrive after the control is disposed.
			if (IsDisposed)
			{
				return;
			}
			try
			{
				TreeFocusedNodeChanged2(sender, e);
				// The counter is refreshed only after the focus change has been handled, and only
				// when instructions are selected.
				if (IsInstructionsSelected())
				{ //актуализация счетчика на папке "На рассмотрении"
					UpdateUnreadInstructionsCount(this, new EventArgs());
				}
			}
			catch (Exception exc)
			{
				log.Error("TreeFocusedNodeChanged", exc);
				ResourceMessageBox.ShowError(this, exc.Message);
			}
		}

		/// <summary>
		/// Keeps the find-panel text per node: while the panel is hidden, the node's entry is
		/// removed; while it is visible, the text is stored or overwritten. Example: panel visible
		/// with "abc" on node A gives savedFilters[A] = "abc", and a later call with the panel
		/// hidden removes A.
		/// </summary>
		private void SaveFindFilterParams(Dictionary<TreeListNode, string> savedFilters,
		                                  ObjectListGridView grid, TreeListNode keyNode)
		{
			if (IsDisposed)
			{
				return;
			}
			if (!grid.Grid.IsFindPanelVisible)
			{
				if (savedFilters.ContainsKey(keyNode))
				{
					savedFilters.Remove(keyNode);
				}
				return;
			}

			string filterText = grid.Grid.FindFilterText;

			if (savedFilters.ContainsKey(keyNode))
			{
				savedFilters[keyNode] = filterText;
			}
			else
			{
				savedFilters.Add(keyNode, filterText);
			}
		}

		#endregion bla
	}
}
