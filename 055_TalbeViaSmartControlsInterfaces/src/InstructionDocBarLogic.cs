/*
 * Builds DevExpress bar menu entries for the files and linked documents of the document tied to an
 * instruction, and opens those documents, files and property pages through the window manager.
 * Every public member resolves one of two documents. The base document is a report's related
 * instruction's attachment, or else the instruction's own attachment. The response document is a
 * report's own attachment, or that of a task's related report. Menus are rebuilt on each call:
 * earlier generated entries are removed before new ones are inserted at the top. Card and property
 * openings first pass the document's access-level check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects;
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects.Interfaces;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.SmartControls.Interfaces
{
	public class InstructionDocBarLogic
	{
		/// <summary>
		/// One logger shared by all instances, named after the declaring type.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		private IWin32Window _owner;
		private IActualWindowManager _windowManager;
		private BarManager _barManager;

		/// <summary>
		/// The owner is the parent for error boxes and file opening; the bar manager hands out item
		/// ids for items built by FillDynamicMenu.
		/// </summary>
		public InstructionDocBarLogic(IWin32Window owner, IActualWindowManager windowManager, BarManager barManager)
		{
			_owner = owner;
			_windowManager = windowManager;
			_barManager = barManager;
		}

		public void FillSubItemOfBaseDocFiles(Instruction instruction, IBarItem subItem, ItemClickEventHandler subItemClick)
		{
			// With a null instruction the document stays null, so the old entries are still
			// removed and none are added, which leaves the menu emptied of files.
			if (subItem == null) return;

			IDocument document = null;
			if (instruction != null) document = GetBaseDocument(instruction);

			subItem.BeginUpdate();

			// Only links whose item carries the marker name given to generated items are disposed,
			// so fixed entries in the same submenu survive; ToList snapshots them before disposal
			// starts.
			var linksAdd = subItem.ItemLinks.OfType<BarItemLink>().Where(link => link.Item.Name == "DocumentFile").ToList();
			linksAdd.ForEach(link => link.Item.Dispose());

			var itemsBase = GetBarButtonItemsOfDocFiles(document, "DocumentFile");
			int index = 0;
			// The running index puts the new items first, in file order, ahead of the fixed
			// entries; three files land at positions 0, 1 and 2.
			itemsBase.ForEach(item => { item.ItemClick += subItemClick; subItem.ItemLinks.Insert(index++, item); });
			subItem.EndUpdate();
		}

		public void FillSubItemOfBaseDocSheafs(Instruction instruction, IBarItem subItem, ItemClickEventHandler subItemClick)
		{
			if (subItem == null) return;

			IDocument document = null;
			if (instruction != null) document = GetBaseDocument(instruction);

			subItem.BeginUpdate();

			var linksAdd = subItem.ItemLinks.OfType<BarItemLink>().Where(link => link.Item.Name == "DocumentSheafs").ToList();
            linksAdd.ForEach(link => link.Item.Dispose());

			var itemsBaseSheafs = GetBarButtonItemsOfDocSheafs(document, "DocumentSheafs");
			int index = 0;
			itemsBaseSheafs.ForEach(item => { item.ItemClick += subItemClick; subItem.ItemLinks.Insert(index++, item); });
			subItem.EndUpdate();
		}

		/// <summary>
		/// Returns true only when the instruction, its base document and a file with that id all
		/// exist; document can be set even when the result is false.
		/// </summary>
		public bool GetFileFromBaseDocument(Instruction instruction, long fileId, out IDocument document, out IFile file)
		{
			document = null;
			file = null;
			if (instruction == null) return false;

			document = GetBaseDocument(instruction);
			if (document == null) return false;

			file = document.Files.FirstOrDefault(f => f.ID == fileId);

			return file != null;
		}

		public void BaseDocumentPopup(Instruction instruction, IBarItem baseDocFiles, IBarItem baseDocLinkedDocs,
            ItemClickEventHandler openFile, ItemClickEventHandler openLinkedDoc)
		{
			// If no base document exists the menus are left as they were, stale entries included.
			var document = GetBaseDocument(instruction);
			if (document != null) FillDynamicMenu(document, baseDocFiles, baseDocLinkedDocs, openFile, openLinkedDoc);
		}

		public void BaseDocumentOpenFile(Instruction instruction, long fileID)
		{
			var document = GetBaseDocument(instruction);
			if (document == null) return;
			OpenDocumentFile(document, fileID);
		}

		public void BaseDocumentOpenAllFiles(Instruction instruction)
		{
			var document = GetBaseDocument(instruction);
			if (document == null) return;
			OpenAllFiles(document);
		}

		public void OpenDocument(long docID)
		{
			// Looks the document up by id and the "DOCUMENT" type, without an access check, and
			// opens its card.
			var currentDocument = ObjectManager.Instance.FindBusinessObject(docID, "DOCUMENT");
			_windowManager.OpenCard(currentDocument);
		}

		public void OpenBaseDocument(Instruction instruction, string tabName)
		{
			var document = GetBaseDocument(instruction);

			if (document == null) return;

			// The concrete Document type is needed for the access check; on denial only an error
			// box is shown and no card opens.
			if (!((Document)document).CheckAccessLevel())
			{
				ResourceMessageBox.ShowError(_owner, "errBaseDocumentAccessDenied");
				return;
			}
			IDocCard control = null;
			// An empty or null tab name opens the card on its default page.
			if (string.IsNullOrEmpty(tabName)) control = _windowManager.OpenCard(document) as IDocCard;
			else control = _windowManager.OpenCardOnTab(document, tabName) as IDocCard;

            // The instruction is selected only when the instructions tab was requested and the
            // opened control is an IDocCard.
            if (control != null && tabName == "tabPageInstructions")
            {
                control.SelectInstructionsTab(instruction.ID);
            }
		}

		public void OpenBaseDocumentProperties(Instruction instruction, string tabName)
		{
			var document = GetBaseDocument(instruction);
			if (document != null)
			{
				// Opens the properties on the given tab when access is granted, otherwise shows
				// the same denial message used for cards.
				if (((Document)document).CheckAccessLevel()) _windowManager.OpenPropertiesOnTab(document, tabName);
				else ResourceMessageBox.ShowError(_owner, "errBaseDocumentAccessDenied");
			}
		}

		public void FillSubItemOfResponseDocumentFiles(Instruction instruction, IBarItem subItem, ItemClickEventHandler subItemClick)
		{
			if (subItem == null) return;

			IDocument document = null;
			// Same rebuild as the base-document variant, but driven by the response document.
			if (instruction != null) document = GetResponseDocument(instruction);

			subItem.BeginUpdate();

			var linksAdd = subItem.ItemLinks.OfType<BarItemLink>().Where(link => link.Item.Name == "DocumentFile").ToList();
			linksAdd.ForEach(link => link.Item.Dispose());

			var itemsBase = GetBarButtonItemsOfDocFiles(document, "DocumentFile");
			int index = 0;
			itemsBase.ForEach(item => { item.ItemClick += subItemClick; subItem.ItemLinks.Insert(index++, item); });

			subItem.EndUpdate();
		}

		public void ResponseDocumentPopup(Instruction instruction, IBarItem baseDocFiles, IBarItem baseDocLinkedDocs, 
            ItemClickEventHandler openFile, ItemClickEventHandler openLinkedDoc)
		{
			var document = GetResponseDocument(instruction);
			if (document != null) FillDynamicMenu(document, baseDocFiles, baseDocLinkedDocs, openFile, openLinkedDoc);
		}

		public void OpenResponseDocument(Instruction instruction, string tabName)
		{
			var document = GetResponseDocument(instruction);
			if (document == null) return;

			if (!((Document)document).CheckAccessLevel())
			{
				ResourceMessageBox.ShowError(_owner, "errBaseDocumentAccessDenied");
				return;
			}
			// With no tab name the card opens plainly and no instruction is selected.
			if (string.IsNullOrEmpty(tabName)) _windowManager.OpenCard(document);
			else
			{
                IDocCard control = _windowManager.OpenCardOnTab(document, tabName) as IDocCard;
                if (control != null && tabName == "tabPageInstructions")
                {
                    control.SelectInstructionsTab(instruction.ID);
                }
			}
		}

		public void ResponseDocumentOpenFile(Instruction instruction, long fileID)
		{
			var document = GetResponseDocument(instruction);
			if (document == null) return;
			OpenDocumentFile(document, fileID);
		}

		public void ResponseDocumentOpenAllFiles(Instruction instruction)
		{
			var document = GetResponseDocument(instruction);
			if (document == null) return;
			OpenAllFiles(document);
		}

		public void OpenResponseDocumentProperties(Instruction instruction, string tabName)
		{
			var document = GetResponseDocument(instruction);
			if (document != null)
			{
				if (((Document)document).CheckAccessLevel()) _windowManager.OpenPropertiesOnTab(document, tabName);
				else ResourceMessageBox.ShowError(_owner, "errBaseDocumentAccessDenied");
			}
		}

		private static IDocument GetBaseDocument(Instruction instruction)
		{
			// A report points at the instruction it answers, so its base document comes from the
			// related object rather than its own attachment.
			return instruction.IsReport ? instruction.RelationObject.Attachment : instruction.Attachment;
		}

		private static IDocument GetResponseDocument(Instruction instruction)
		{
			IDocument document = null;
			if (instruction.IsReport) document = instruction.Attachment;
			else if (instruction.IsTask && instruction.RelationObject != null && instruction.RelationObject.IsReport) document = instruction.RelationObject.Attachment;

			return document;
		}

		private void FillDynamicMenu(IDocument document, IBarItem filesItem, IBarItem linkedDocsItem,
            ItemClickEventHandler openFile, ItemClickEventHandler openLinkedDoc)
		{
			filesItem.BeginUpdate();
			linkedDocsItem.BeginUpdate();
			// Removes links from the front until only the last two remain; with five links, i runs
			// 3, 2, 1, so three go. Two or fewer links are left untouched.
			for (int i = filesItem.ItemLinks.Count - 2; i > 0; i--)
			{
				// The handler is detached before each removal so the removed item no longer calls
				// openFile.
				filesItem.ItemLinks[0].Item.ItemClick -= openFile;
				filesItem.ItemLinks.RemoveAt(0);
			}
			// Linked-document items are all unhooked before the list is cleared, so the submenu
			// starts empty.
			foreach (BarButtonItemLink item in linkedDocsItem.ItemLinks)
			{
				item.Item.ItemClick -= openLinkedDoc;
			}
			linkedDocsItem.ItemLinks.Clear();

			if (document == null)
			{
				filesItem.EndUpdate();
				linkedDocsItem.EndUpdate();
				return;
			}

			IModifiableList<IFile> files = document.Files;
			// The file list is switched to the All attribute group before names and extensions are
			// read.
			files.EnsureMode(GroupAttributes.All);
			if (files.Count > 0)
			{
				int index = 0;
				foreach (IFile file in files)
				{
					BarButtonItem item = new BarButtonItem();
					item.Caption = file.FileName;
					item.Id = _barManager.GetNewItemId();
					// The icon is chosen from the image manager's "FileGroup" set by file
					// extension.
					item.ImageIndex = ImageManager.Instance["FileGroup", file.Extension];
					item.Name = file.FileName;
					// The file id in Tag lets the click handler find the file, as
					// BaseDocumentOpenFile and ResponseDocumentOpenFile do.
					item.Tag = file.ID;
					item.ItemClick += openFile;

					// Files go in at the front, above the two trailing links kept by the removal
					// loop.
					filesItem.ItemLinks.Insert(index++, item);
				}
			}
			filesItem.EndUpdate();

			// An empty sheaf list is refreshed once; if it is still empty, the linked-documents
			// menu stays empty.
			if (document.Sheafs.Count <= 0)
			{
				document.RefreshSheafs();
				if (document.Sheafs.Count <= 0)
				{
					linkedDocsItem.EndUpdate();
					return;
				}
			}

			foreach (IDocumentSheaf sheaf in document.Sheafs)
			{
				IDocument linkedDocument;
				// A sheaf links a parent and a child document; the entry shows whichever end is
				// not this document.
				if (document.ID == sheaf.ChildDocument.ID) linkedDocument = sheaf.ParentDocument;
				else linkedDocument = sheaf.ChildDocument;

				BarButtonItem item = new BarButtonItem();
				item.Caption = linkedDocument.Title;
				item.Id = _barManager.GetNewItemId();
				item.Name = linkedDocument.Title;
				item.Tag = linkedDocument.ID;
				item.ItemClick += openLinkedDoc;
				linkedDocsItem.ItemLinks.Add(item);
			}
			linkedDocsItem.EndUpdate();
		}

		private void OpenDocumentFile(IDocument document, long fileId)
		{
			var files = document.Files;
			files.EnsureMode(GroupAttributes.All);
			// The file is looked up by id; a missing file is only logged as a warning and nothing
			// opens.
			var file = files[fileId];
			if (file == null)
			{
				log.WarnFormat("OpenDocumentFiles: файл {0} отсутствует в документе {1}", fileId, document.ID);
				return;
			}

			// A single file is opened through the same call that OpenAllFiles uses, as a
			// one-element list.
			_windowManager.OpenFiles(_owner, new List<IFileSource> { (IFileSource)file }, (IRuntimeDocument)document);
		}

		private void OpenAllFiles(IDocument document)
		{
			var files = document.Files;
			files.EnsureMode(GroupAttributes.All);
            // Every file of the document is passed in list order; an empty list is still handed to
            // the window manager.
            var source = files.Cast<IFileSource>().ToList();
			_windowManager.OpenFiles(_owner, source, (IRuntimeDocument)document);
		}

		private List<BarButtonItem> GetBarButtonItemsOfDocFiles(IDocument document, string name)
		{
			List<BarButtonItem> items = new List<BarButtonItem>();

			if (document != null)
			{
				// The items get no bar manager id and no click handler; the fill methods attach
				// the handler.
				document.Files.EnsureMode(GroupAttributes.All);
				foreach (IFile file in document.Files)
				{
					items.Add(new BarButtonItem()
					{
						Name = name,
						Caption = file.FileName,
						ImageIndex = ImageManager.Instance["FileGroup", file.Extension],
						Tag = file.ID
					});
				}
			}
			return items;
		}

		private List<BarButtonItem> GetBarButtonItemsOfDocSheafs(IDocument document, string name)
		{
			List<BarButtonItem> items = new List<BarButtonItem>();

			if (document == null)
			{
				return items;
			}

			// Mirrors FillDynamicMenu: a single refresh, then an empty list if the document still
			// has no sheafs.
			if (document.Sheafs.Count <= 0)
			{
				document.RefreshSheafs();
				if (document.Sheafs.Count <= 0)
				{
					return items;
				}
			}

			foreach (IDocumentSheaf sheaf in document.Sheafs)
			{
				// The other end of each sheaf is the linked document, and its id goes into Tag.
				IDocument linkedDocument = (document.ID == sheaf.ChildDocument.ID ? sheaf.ParentDocument : sheaf.ChildDocument);
				items.Add(new BarButtonItem()
				{
					Caption = linkedDocument.Title,
					Name = name,
					Tag = linkedDocument.ID
				});
			}
			return items;
		}
	}
}
