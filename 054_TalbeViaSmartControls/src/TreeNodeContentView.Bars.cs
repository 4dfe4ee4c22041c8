/*
 * Connects the view's toolbar, ribbon and context menus to its behaviour once a bar manager is
 * available. It reads localized captions, then looks up each bar item, popup menu, bar and ribbon
 * group by name together with PetitionerID, and stores the results in fields of the partial class.
 * It then attaches click, check-state and popup handlers that forward to the view's own methods.
 * The wiring covers date and read-state filters, document and task commands, grid printing and
 * export, record navigation, vocabulary editing, currently edited files and attached files. Every
 * handler is added with +=, so each further call to InitializeBars adds another subscription to
 * the same items.
 */
#region

using System.Text;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base.Utils;
using TalbeVia.BusinessObjects.DtoModel;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.ObjectListControl;
using TalbeVia.SmartControls.Properties;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Interfaces;
using log4net;
using DevExpress.XtraBars;
using TalbeVia.Common.Client.FlexibleCard.Controllers;
using TalbeVia.SmartControls.Filters;
using TalbeVia.Security.Client;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Core.Documents;
using TalbeVia.Client.Core.Entities;
using TalbeVia.Common.Client.Params;
using TalbeVia.Client.Core.Services.Actions;
using TalbeVia.Client.Core.Services.Permissions;
using TalbeVia.Common.Client.FlexibleCard.ViewModels;
using TalbeVia.Common.Clients.FlexibleCard.Views;
using TalbeVia.SmartControls.Views;
using TalbeVia.SmartControls.Views.Vocabularies;
using LD.Client.Core.Services.EntityServiceExtensions;
using ViewFactory = TalbeVia.SmartControls.Views.ViewFactory;

#endregion

namespace TalbeVia.SmartControls
{
    public sealed partial class TreeNodeContentView : DragDropView, ITreeNodeContentView, INewArchitecture
    {
        /// <summary>
        /// Receives the bar manager from the host. Most lookups below go through the Manager
        /// member. The popup-menu attachments and the vocabulary-folder-properties lookup use the
        /// manager parameter directly, so both must refer to a usable bar manager by the time this
        /// body runs.
        /// </summary>
        public override void InitializeBars(IBarManagerSafe manager)
        {
            // The base setup runs before any lookup or subscription, so the base class's bar work
            // is done before this class adds its own items and handlers.
            base.InitializeBars(manager);



            // Each string comes from the "ToolbarGroup" resource group and is cached in a field
            // for use elsewhere in the class. The key passed is the same as the field name, which
            // keeps a missing resource easy to trace.
            barButtonDocumentDeleteHint = TalbeViaResourceManager.Instance.GetString("ToolbarGroup", "barButtonDocumentDeleteHint");
            barButtonDocumentMoveHint = TalbeViaResourceManager.Instance.GetString("ToolbarGroup", "barButtonDocumentMoveHint");
            textDocument = TalbeViaResourceManager.Instance.GetString("ToolbarGroup", "textDocument");
            textProject = TalbeViaResourceManager.Instance.GetString("ToolbarGroup", "textProject");
            textShortcut = TalbeViaResourceManager.Instance.GetString("ToolbarGroup", "textShortcut");
            textCurrent = TalbeViaResourceManager.Instance.GetString("ToolbarGroup", "textCurrent");

            // Every lookup pairs PetitionerID with a name constant. The result is stored whether
            // or not an item was found, so a missing item only shows up when something later
            // dereferences its field.
            barButtonDateLast7Days = Manager.FindBarItem(PetitionerID, BarButtonDateLast7Days);
            barButtonDateLast30Days = Manager.FindBarItem(PetitionerID, BarButtonDateLast30Days);
            barButtonDateLast90Days = Manager.FindBarItem(PetitionerID, BarButtonDateLast90Days);
            barButtonDateLast365Days = Manager.FindBarItem(PetitionerID, BarButtonDateLast365Days);
            barButtonDateCurrentWeek = Manager.FindBarItem(PetitionerID, BarButtonDateCurrentWeek);
            barButtonDateCurrentMonth = Manager.FindBarItem(PetitionerID, BarButtonDateCurrentMonth);
            barButtonDateCurrentQuarter = Manager.FindBarItem(PetitionerID, BarButtonDateCurrentQuarter);
            barButtonDateCurrentYear = Manager.FindBarItem(PetitionerID, BarButtonDateCurrentYear);
            barButtonDateWithoutLimit = Manager.FindBarItem(PetitionerID, BarButtonDateWithoutLimit);
            barButtonDateSetting = Manager.FindBarItem(PetitionerID, BarButtonDateSetting);
            barButtonFilterCancelFilter = Manager.FindBarItem(PetitionerID, BarButtonFilterCancelFilter);
            barSubItemFilterCommonFilters = Manager.FindBarItem(PetitionerID, BarSubItemFilterCommonFilters);
            barSubItemFilterPrivateFilters = Manager.FindBarItem(PetitionerID, BarSubItemFilterPrivateFilters);
            barSubItemFilterLastUsedFilters = Manager.FindBarItem(PetitionerID, BarSubItemFilterLastUsedFilters);
            barButtonFilterAllItems = Manager.FindBarItem(PetitionerID, BarButtonFilterAllItems);
            barButtonFilterUnreadItems = Manager.FindBarItem(PetitionerID, BarButtonFilterUnreadItems);
            barButtonFilterReadItems = Manager.FindBarItem(PetitionerID, BarButtonFilterReadItems);
            barButtonFilterLogicalDeleted = Manager.FindBarItem(PetitionerID, BarButtonFilterLogicalDeleted);

            // This item is subscribed to CheckedChanged, not ItemClick, so the handler runs on any
            // change of its checked state. That includes a change made from code. The subscription
            // sits outside the null guard below, so this item has to exist whenever InitializeBars
            // runs.
            _barCheckFilterUnread = Manager.FindBarItem(PetitionerID, BarCheckFilterUnread);
            _barCheckFilterUnread.CheckedChanged += BarCheckFilterUnreadOnCheckedChanged;

            barButtonFilterSetting = Manager.FindBarItem(PetitionerID, BarButtonFilterSetting);

            // The presence of the 7-day item alone decides whether the whole block of date and
            // filter handlers is attached. When that item is null, none of the fourteen handlers
            // in this block are wired. When it exists, every other item used inside is
            // dereferenced without its own check, so it has to exist too.
            if (barButtonDateLast7Days != null)
            {
                // The date-setting button gets its own handler, separate from the fixed-range
                // buttons.
                barButtonDateSetting.ItemClick += barButtonDateSetting_ItemClick;

                // All eight fixed-range buttons, from the last 7 days through the current year, go
                // to the single handler btnDateFilterItem_Click. A new range button therefore
                // needs a subscription here as well as handling in that method.
                barButtonDateLast7Days.ItemClick += btnDateFilterItem_Click;
                barButtonDateLast30Days.ItemClick += btnDateFilterItem_Click;
                barButtonDateLast90Days.ItemClick += btnDateFilterItem_Click;
                barButtonDateLast365Days.ItemClick += btnDateFilterItem_Click;
                barButtonDateCurrentWeek.ItemClick += btnDateFilterItem_Click;
                barButtonDateCurrentMonth.ItemClick += btnDateFilterItem_Click;
                barButtonDateCurrentQuarter.ItemClick += btnDateFilterItem_Click;
                barButtonDateCurrentYear.ItemClick += btnDateFilterItem_Click;
                // "Without limit" is not treated as another range. It goes to the handler that
                // cancels the date constraint rather than to the shared range handler.
                barButtonDateWithoutLimit.ItemClick += barButtonFilterCancelDateConstraint_ItemClick;

                // Cancelling the filter is wired separately from cancelling the date constraint.
                // This lets the two be cleared independently.
                barButtonFilterCancelFilter.ItemClick += barButtonFilterCancelFilter_ItemClick;

                // Each read-state choice has its own named handler: all, unread, read and
                // logically deleted items. Unlike the lambdas further down, these can later be
                // detached by name with -=.
                barButtonFilterAllItems.ItemClick += barButtonFilterAllItems_ItemClick;
                barButtonFilterUnreadItems.ItemClick += barButtonFilterUnreadItems_ItemClick;
                barButtonFilterReadItems.ItemClick += barButtonFilterReadItems_ItemClick;
                barButtonFilterLogicalDeleted.ItemClick += barButtonFilterLogicalDeleted_ItemClick;


                // The filter-settings button is subscribed only inside the guard, like the other
                // filter items above.
                barButtonFilterSetting.ItemClick += barButtonFilterSetting_ItemClick;
            }

            // The sheaf sub-items are stored with no handler attached here. The "open document at"
            // buttons get tab-opening lambdas just below.
            barSubItemSheafOpenDocument = Manager.FindBarItem(PetitionerID, BarSubItemSheafOpenDocument);
            barSubItemSheafOpenDocFiles = Manager.FindBarItem(PetitionerID, BarSubItemSheafOpenDocFiles);
            barButtonSheafAddSheaf = Manager.FindBarItem(PetitionerID, BarButtonSheafAddSheaf);
            _barButtonSheafSheafs = Manager.FindBarItem(PetitionerID, BarButtonSheafSheafs);
            _barButtonOpenDocumentAtInstructions = Manager.FindBarItem(PetitionerID, BarButtonOpenDocumentAtInstructions);
            _barButtonOpenDocumentAtAgreementList = Manager.FindBarItem(PetitionerID, BarButtonOpenDocumentAtAgreementList);
            _barButtonOpenDocumentAtCopies = Manager.FindBarItem(PetitionerID, BarButtonOpenDocumentAtCopies);
            _barButtonOpenDocumentAtSheafs = Manager.FindBarItem(PetitionerID, BarButtonOpenDocumentAtSheafs);
            _barButtonOpenDocumentAtTasks = Manager.FindBarItem(PetitionerID, BarButtonOpenDocumentAtTasks);
            _documentsPageSheafs = Manager.FindBar(PetitionerID, DocumentsPageSheafs);
            // Both the sheaf button and the open-at-sheafs button open the document on the same
            // tab, "tabPageSheafs". These tab names are plain string keys, so they have to match
            // the names OpenDocumentOnTab works with.
            _barButtonSheafSheafs.ItemClick += (sender, e) => OpenDocumentOnTab("tabPageSheafs");
            _barButtonOpenDocumentAtSheafs.ItemClick += (sender, e) => OpenDocumentOnTab("tabPageSheafs");

            // The lambdas ignore their sender and event arguments. Because they are anonymous,
            // these subscriptions cannot be removed later with -=.
            barButtonSheafAddSheaf.ItemClick += (sender, e) => AddSheafToDocument();
            _barButtonOpenDocumentAtAgreementList.ItemClick += (sender, e) => OpenDocumentOnTab("tabPageAgreementLists");
            _barButtonOpenDocumentAtCopies.ItemClick += (sender, e) => OpenDocumentOnTab("tabPageCopies");
            _barButtonOpenDocumentAtInstructions.ItemClick += (sender, e) => OpenDocumentOnTab("tabPageInstructions");
            _barButtonOpenDocumentAtTasks.ItemClick += (sender, e) => OpenDocumentOnTab("tabPageTasks");

            // CreateTask is the only command here that receives this view as an argument. The
            // other task commands take no arguments.
            _barButtonCreateTask = Manager.FindBarItem(PetitionerID, BarButtonCreateTask);
            _barButtonCreateTask.ItemClick += (sender, e) => CreateTask(this);

            _barButtonOpenTask = Manager.FindBarItem(PetitionerID, BarButtonOpenTask);
            _barButtonOpenTask.ItemClick += (sender, e) => OpenTask();

            _barButtonOpenTaskAtInstructions = Manager.FindBarItem(PetitionerID, BarButtonOpenTaskAtInstructions);
            _barButtonOpenTaskAtInstructions.ItemClick += (sender, e) => OpenTaskAtInstructions();

            _barButtonOpenTaskAtDocuments = Manager.FindBarItem(PetitionerID, BarButtonOpenTaskAtDocuments);
            _barButtonOpenTaskAtDocuments.ItemClick += (sender, e) => OpenTaskAtDocuments();

            _barButtonPropertiesTask = Manager.FindBarItem(PetitionerID, BarButtonPropertiesTask);
            _barButtonPropertiesTask.ItemClick += (sender, e) => OpenTaskProperties();

            _barButtonDeleteTask = Manager.FindBarItem(PetitionerID, BarButtonDeleteTask);
            _barButtonDeleteTask.ItemClick += (sender, e) => RemoveTask();

            _barButtonRefreshTask = Manager.FindBarItem(PetitionerID, BarButtonRefreshTask);
            _barButtonRefreshTask.ItemClick += (sender, e) => RefreshTasks();

            // The create-document button calls CreateDocument with null. The create sub-item found
            // on the line above, and the instruction-creation sub-item below, are only stored,
            // with no handler in this method.
            _barSubItemDocumentCreate = Manager.FindBarItem(PetitionerID, SubItemDocumentCreate);
            _barButtonDocumentCreateDocument = Manager.FindBarItem(PetitionerID, ButtonDocumentCreateDocument);
            _barButtonDocumentCreateDocument.ItemClick += (sender, e) => CreateDocument(null);

            _barButtonDocumentCreateShortcut = Manager.FindBarItem(PetitionerID, ButtonDocumentCreateShortcut);
            _barButtonDocumentCreateShortcut.ItemClick += (sender, e) => CreateShortcut();

            _barSubItemDocumentCreateInstruction = Manager.FindBarItem(PetitionerID, SubItemDocumentCreateInstruction);
            _barButtonDocumentCreateFolder = Manager.FindBarItem(PetitionerID, ButtonDocumentCreateFolder);
            _barButtonDocumentCreateFolder.ItemClick += (sender, e) => CreateFolder();
            _barButtonDocumentOpen = Manager.FindBarItem(PetitionerID, ButtonDocumentOpen);
            _barButtonDocumentOpen.ItemClick += (sender, e) => OpenDocument();
            // The rename item is stored without a click handler. So are the reregister item two
            // lines below and the properties items further down.
            _barButtonDocumentRename = Manager.FindBarItem(PetitionerID, ButtonDocumentRename);
            _barButtonDocumentDelete = Manager.FindBarItem(PetitionerID, ButtonDocumentDelete);
            // Physical delete, logical delete and undelete each get a separate named handler, so
            // the three paths can be changed independently.
            _barButtonDocumentDelete.ItemClick += barButtonDocumentDelete_ItemClick;
            _barButtonDocumentDeleteLogical = Manager.FindBarItem(PetitionerID, ButtonDocumentDeleteLogical);
            _barButtonDocumentDeleteLogical.ItemClick += barButtonDocumentDeleteLogical_ItemClick;
            _barButtonDocumentUndelete = Manager.FindBarItem(PetitionerID, ButtonDocumentUndelete);
            _barButtonDocumentUndelete.ItemClick += barButtonDocumentUndelete_ItemClick;
            _barButtonDocumentReregister = Manager.FindBarItem(PetitionerID, ButtonDocumentReregister);
            // Move uses a named handler. Archive and restore-from-archive use lambdas that call
            // their methods directly.
            _barButtonDocumentMoveDocument = Manager.FindBarItem(PetitionerID, ButtonDocumentMove);
            _barButtonDocumentMoveDocument.ItemClick += barButtonDocumentMove_ItemClick;
            _barButtonDocumentMoveToArchive = Manager.FindBarItem(PetitionerID, ButtonDocumentMoveToArchive);
            _barButtonDocumentMoveToArchive.ItemClick += (sender, e) => MoveDocumentToArchive();
            _barButtonDocumentRestoreFromArchive = Manager.FindBarItem(PetitionerID, ButtonDocumentRestoreFromArchive);
            _barButtonDocumentRestoreFromArchive.ItemClick += (sender, e) => RestoreDocumentFromArchive();
            // Opening the document at its files calls OpenDocumentAtFiles. The attached-files
            // "view" button at the end of this method calls the same method.
            _barButtonOpenDocumentAtFiles = Manager.FindBarItem(PetitionerID, ButtonOpenDocumentAtFiles);
            _barButtonOpenDocumentAtFiles.ItemClick += (sender, e) => OpenDocumentAtFiles();
            _barButtonDocumentWriteOff = Manager.FindBarItem(PetitionerID, ButtonDocumentWriteOff);
            _barButtonDocumentWriteOff.ItemClick += barButtonDocumentWriteOff_ItemClick;
            _barButtonDocumentDiscard = Manager.FindBarItem(PetitionerID, ButtonDocumentDiscard);
            _barButtonDocumentDiscard.ItemClick += barButtonDocumentDiscard_ItemClick;

            // The document XML export keeps its own handler. It is separate from the vocabulary
            // XML export set up further down.
            _barButtonDocumentExportXml = Manager.FindBarItem(PetitionerID, ButtonDocumentExportXml);
            _barButtonDocumentExportXml.ItemClick += barButtonDocumentExportXml_ItemClick;
            // Ribbon groups can only be fetched when the manager has a ribbon. Without one,
            // DocumentsGroupAutoFill is left as it was, while the autofill button below is still
            // looked up and wired.
            if (Manager.Ribbon != null)
            {
                DocumentsGroupAutoFill = Manager.Ribbon.GetGroupByName(_documentsGroupAutoFill);
            }
            _barButtonDocumentAutoFill = Manager.FindBarItem(PetitionerID, ButtonDocumentAutoFill);
            _barButtonDocumentAutoFill.ItemClick += BarButtonDocumentAutoFill_ItemClick;

            // Printing and Excel and Word export come in portrait and landscape pairs, each with
            // its own handler. The export sub-item that holds them is only stored.
            _barButtonPrintDocumetsGrid = Manager.FindBarItem(PetitionerID, ButtonPrintDocumentsGrid);
            _barButtonPrintDocumetsGrid.ItemClick += barButtonPrintDocumentsGrid_ItemClick;
            _barButtonPrintDocumetsGridLandscape = Manager.FindBarItem(PetitionerID, ButtonPrintDocumentsGridLandscape);
            _barButtonPrintDocumetsGridLandscape.ItemClick += barButtonPrintDocumentsGridLandscape_ItemClick;
            _barButtonExportDocumentsGridToExcel = Manager.FindBarItem(PetitionerID, ButtonExportDocumentsGridToExcel);
            _barButtonExportDocumentsGridToExcel.ItemClick += barButtonExportDocumentsGridToExcel_ItemClick;
            _barButtonExportDocumentsGridToExcelLandscape = Manager.FindBarItem(PetitionerID, ButtonExportDocumentsGridToExcelLandscape);
            _barButtonExportDocumentsGridToExcelLandscape.ItemClick += barButtonExportDocumentsGridToExcelLandscape_ItemClick;
            _barButtonExportDocumentsGridToWord = Manager.FindBarItem(PetitionerID, ButtonExportDocumentsGridToWord);
            _barButtonExportDocumentsGridToWord.ItemClick += barButtonExportDocumentsGridToWord_ItemClick;
            _barButtonExportDocumentsGridToWordLandscape = Manager.FindBarItem(PetitionerID, ButtonExportDocumentsGridToWordLandscape);
            _barButtonExportDocumentsGridToWordLandscape.ItemClick += barButtonExportDocumentsGridToWordLandscape_ItemClick;
            _barSubItemExportGrid = Manager.FindBarItem(PetitionerID, ButtonSubItemExportGrid);

            // Registration from XML is wired through a named handler, like the XML export above
            // it.
            _barButtonDocumentRegisterFromXml = Manager.FindBarItem(PetitionerID, ButtonDocumentRegisterFromXml);
            _barButtonDocumentRegisterFromXml.ItemClick += _barButtonDocumentRegisterFromXml_ItemClick;

            // Toggling the read state, marking as read and marking as unread are three separate
            // calls. The task read-state buttons below follow the same pattern with their own
            // methods.
            _barButtonDocumentChangeReaded = Manager.FindBarItem(PetitionerID, ButtonDocumentChangeReaded);
            _barButtonDocumentChangeReaded.ItemClick += (sender, e) => ChangeReaded();
            _barButtonDocumentMarkAsRead = Manager.FindBarItem(PetitionerID, ButtonDocumentMarkAsRead);
            _barButtonDocumentMarkAsRead.ItemClick += (sender, e) => MarkAsRead();
            _barButtonDocumentMarkAsUnread = Manager.FindBarItem(PetitionerID, ButtonDocumentMarkAsUnread);
            _barButtonDocumentMarkAsUnread.ItemClick += (sender, e) => MarkAsUnread();

            _barButtonTaskMarkAsRead = Manager.FindBarItem(PetitionerID, ButtonTaskMarkAsRead);
            _barButtonTaskMarkAsRead.ItemClick += (sender, e) => MarkTaskAsRead();
            _barButtonTaskMarkAsUnread = Manager.FindBarItem(PetitionerID, ButtonTaskMarkAsUnread);
            _barButtonTaskMarkAsUnread.ItemClick += (sender, e) => MarkTaskAsUnread();

            // The four document-properties items are looked up but get no handler in this method.
            _barButtonDocumentProperties = Manager.FindBarItem(PetitionerID, ButtonDocumentProperties);
            _barButtonDocumentPropertiesEds = Manager.FindBarItem(PetitionerID, ButtonDocumentPropertiesEds);
            _barButtonDocumentPropertiesHistory = Manager.FindBarItem(PetitionerID, ButtonDocumentPropertiesHistory);
            _barButtonDocumentPropertiesAccessLevel = Manager.FindBarItem(PetitionerID, ButtonDocumentPropertiesAccessLevel);

            // Refreshing instructions, refreshing the grid and refreshing currently edited files
            // all call RefreshEntireGrid. That gives these three refresh buttons one reload path.
            _barButtonRefreshInstructions = Manager.FindBarItem(PetitionerID, BarButtonRefreshInstructions);
            _barButtonRefreshInstructions.ItemClick += (sender, e) => RefreshEntireGrid();

            barButtonRefreshGrid = Manager.FindBarItem(PetitionerID, ButtonRefreshGridName);
            barButtonRefreshGrid.ItemClick += (sender, e) => RefreshEntireGrid();

            // The instruction buttons are only stored in properties here. None of them gets a
            // handler in this method.
            ButtonInstrMoveToFolder = Manager.FindBarItem(PetitionerID, InstrMoveToFolder);
            ButtonInstrSheafs = Manager.FindBarItem(PetitionerID, InstrSheafs);
            ButtonInstrTakeForWork = Manager.FindBarItem(PetitionerID, InstrTakeForWork);
            ButtonInstrDelete = Manager.FindBarItem(PetitionerID, InstrDelete);
            ButtonInstrDocOpen = Manager.FindBarItem(PetitionerID, InstrOpenDoc);
            ButtonInstrReDocOpen = Manager.FindBarItem(PetitionerID, InstrOpenReDoc);
            ButtonInstrDocOpenFiles = Manager.FindBarItem(PetitionerID, InstrOpenDocFiles);
            ButtonInstrReDocOpenFiles = Manager.FindBarItem(PetitionerID, InstrOpenReDocFiles);
            ButtonInstrDocProperties = Manager.FindBarItem(PetitionerID, InstrOpenDocProperties);
            ButtonInstrReDocProperties = Manager.FindBarItem(PetitionerID, InstrOpenReDocProperties);

            // One content popup menu is attached to the plain grid, the grouped grid and the tree.
            // Anything its BeforePopup or Popup handlers change therefore shows up in all three.
            PopupMenuContent = Manager.FindBarPopupMenu(PetitionerID, ContentPopupMenu);
            manager.SetBarPopupMenuToGrid(grid, PopupMenuContent);
            manager.SetBarPopupMenuToGrid(groupedGrid, PopupMenuContent);
            manager.SetBarPopupMenu(tree, PopupMenuContent);
            PopupMenuContent.BeforePopup += PopupMenuContent_BeforePopup;
            PopupMenuContent.Popup += PopupMenuContent_Popup;

            // The first, previous, next and last buttons each have their own named handler for
            // record navigation.
            barButtonFirst = Manager.FindBarItem(PetitionerID, ButtonFirstName);
            barButtonFirst.ItemClick += ButtonFirst_ItemClick;
            barButtonPrevious = Manager.FindBarItem(PetitionerID, ButtonPreviousName);
            barButtonPrevious.ItemClick += ButtonPrevious_ItemClick;
            barButtonNext = Manager.FindBarItem(PetitionerID, ButtonNextName);
            barButtonNext.ItemClick += ButtonNext_ItemClick;
            barButtonLast = Manager.FindBarItem(PetitionerID, ButtonLastName);
            barButtonLast.ItemClick += ButtonLast_ItemClick;

            // Both tree-menu handlers receive the manager and a popup menu found by name, and only
            // the organization handler also receives this view. Each call creates new handler
            // objects and replaces the ones in the fields.
            _treeMenuHandler = new TalbeVia.SmartControls.VocabularyControl.OrganizationTreeMenuHandler(Manager, Manager.FindBarPopupMenu(PetitionerID, popupMenuOrganizationGroupTree), this);
            _nomenclaturesTreeMenu = new TalbeVia.SmartControls.VocabularyControl.NomenclaturesTreeMenuHandler(Manager, Manager.FindBarPopupMenu(PetitionerID, PopupMenuNomenclaturesGroupTree));

            // The vocabulary create sub-item is stored only. The add button below is the one wired
            // to CreateVocabularyEntry.
            SubItemVocabularyCreate = Manager.FindBarItem(PetitionerID, BarSubItemVocabularyCreate);

            // Open, add and delete each call a method on this view. The properties button is
            // looked up without a handler.
            ButtonOpenVocabularyEntry = Manager.FindBarItem(PetitionerID, barButtonOpenVocabularyEntry);
            ButtonOpenVocabularyEntry.ItemClick += (sender, args) => OpenVocabularyEntry();
            ButtonVocNew = Manager.FindBarItem(PetitionerID, ButtonVocabularyAdd);
            ButtonVocNew.ItemClick += (sender, e) => CreateVocabularyEntry();
            ButtonVocDelete = Manager.FindBarItem(PetitionerID, ButtonVocabularyDelete);
            ButtonVocDelete.ItemClick += (o, args) => DeleteVocabularyEntry();
            ButtonVocProperties = Manager.FindBarItem(PetitionerID, ButtonVocabularyProperties);
            // Close, open, lock and unlock each call their own status method rather than one
            // method with a parameter.
            ButtonVocClose = Manager.FindBarItem(PetitionerID, barButtonVocClose);
            ButtonVocClose.ItemClick += (o, args) => SetVocabularyStatusClose();
            ButtonVocOpen = Manager.FindBarItem(PetitionerID, barButtonVocOpen);
            ButtonVocOpen.ItemClick += (o, args) => SetVocabularyStatusOpen();
            ButtonVocLock = Manager.FindBarItem(PetitionerID, barButtonVocLock);
            ButtonVocLock.ItemClick += (o, args) => SetVocabularyStatusLock();
            ButtonVocUnlock = Manager.FindBarItem(PetitionerID, barButtonVocUnlock);
            ButtonVocUnlock.ItemClick += (o, args) => SetVocabularyStatusUnlock();

            // The open, undo and check-in actions for currently edited files each go to a
            // dedicated method.
            ButtonCurrentlyEditedFilesOpen = Manager.FindBarItem(PetitionerID, barButtonCurrentlyEditedFilesOpen);
            ButtonCurrentlyEditedFilesOpen.ItemClick += (o, args) => OnCurrentlyEditedFilesOpen();
            ButtonCurrentlyEditedFilesUndo = Manager.FindBarItem(PetitionerID, barButtonCurrentlyEditedFilesUndo);
            ButtonCurrentlyEditedFilesUndo.ItemClick += (o, args) => OnCurrentlyEditedFilesUndo();
            ButtonCurrentlyEditedFilesCheckIn = Manager.FindBarItem(PetitionerID, barButtonCurrentlyEditedFilesCheckIn);
            ButtonCurrentlyEditedFilesCheckIn.ItemClick += (o, args) => OnCurrentlyEditedFilesCheckIn();
            // Two separate buttons, "document open" and "document", both call
            // OnCurrentlyEditedFilesDocumentOpen, so they behave the same.
            ButtonCurrentlyEditedFilesDocumentOpen = Manager.FindBarItem(PetitionerID, barButtonCurrentlyEditedFilesDocumentOpen);
            ButtonCurrentlyEditedFilesDocumentOpen.ItemClick += (o, args) => OnCurrentlyEditedFilesDocumentOpen();
            ButtonCurrentlyEditedFilesDocument = Manager.FindBarItem(PetitionerID, barButtonCurrentlyEditedFilesDocument);
            ButtonCurrentlyEditedFilesDocument.ItemClick += (o, args) => OnCurrentlyEditedFilesDocumentOpen();
            // Properties, EDS and rights share OnCurrentlyEditedFilesProperties and differ only in
            // the tab name passed: "tabPageGeneral", "tabPageEDS" or "tabPageRights".
            ButtonCurrentlyEditedFilesProperties = Manager.FindBarItem(PetitionerID, barButtonCurrentlyEditedFilesProperties);
            ButtonCurrentlyEditedFilesProperties.ItemClick += (o, args) => OnCurrentlyEditedFilesProperties("tabPageGeneral");
            ButtonCurrentlyEditedFilesEds = Manager.FindBarItem(PetitionerID, barButtonCurrentlyEditedFilesEDS);
            ButtonCurrentlyEditedFilesEds.ItemClick += (o, args) => OnCurrentlyEditedFilesProperties("tabPageEDS");
            ButtonCurrentlyEditedFilesRights = Manager.FindBarItem(PetitionerID, barButtonCurrentlyEditedFilesRights);
            ButtonCurrentlyEditedFilesRights.ItemClick += (o, args) => OnCurrentlyEditedFilesProperties("tabPageRights");
            ButtonCurrentlyEditedFilesRefresh = Manager.FindBarItem(PetitionerID, barButtonCurrentlyEditedFilesRefresh);
            ButtonCurrentlyEditedFilesRefresh.ItemClick += (sender, e) => RefreshEntireGrid();
            // The copy-URL item is stored without a handler here.
            ButtonCurrentlyEditedFilesCopyUrl = Manager.FindBarItem(PetitionerID, barButtonCurrentlyEditedFilesCopyUrl);

            // The find-double sub-item and the history and versions buttons are only looked up.
            SubItemFindDouble = Manager.FindBarItem(PetitionerID, barSubItemFindDouble);
            ButtonVocabularyHistory = Manager.FindBarItem(PetitionerID, barButtonVocabularyHistory);
            ButtonVocabularyVersions = Manager.FindBarItem(PetitionerID, barButtonVocabularyVersions);
            ButtonGroupCollapse = Manager.FindBarItem(PetitionerID, barButtonGroupCollapse);
            // Collapsing and expanding act on grid.Grid only; the grouped grid is not touched by
            // these buttons.
            ButtonGroupCollapse.ItemClick += (sender, e) => grid.Grid.CollapseAllGroups();
            ButtonGroupExpand = Manager.FindBarItem(PetitionerID, barButtonGroupExpand);
            ButtonGroupExpand.ItemClick += (sender, e) => grid.Grid.ExpandAllGroups();
            SubItemVocPrint = Manager.FindBarItem(PetitionerID, barSubItemVocPrint);
            ButtonVocExportXml = Manager.FindBarItem(PetitionerID, barButtonVocExportXml);
            ButtonVocExportXml.ItemClick += ButtonVocExportXml_ItemClick;
            // The vocabulary XML export button starts out disabled at this point, even though its
            // click handler is attached.
            ButtonVocExportXml.Enabled = false;
            ButtonStringHeight = Manager.FindBarItem(PetitionerID, barButtonStringHeight);
            ButtonStringHeight.ItemClick += ButtonStringHeight_ItemClick;

            ButtonSort = Manager.FindBarItem(PetitionerID, barButtonSort);
            ButtonSort.ItemClick += ButtonSort_ItemClick;
            ButtonFields = Manager.FindBarItem(PetitionerID, barButtonFields);
            ButtonFields.ItemClick += ButtonFields_ItemClick;
            ButtonAutoAllocation = Manager.FindBarItem(PetitionerID, barButtonAutoAllocation);
            ButtonAutoAllocation.ItemClick += ButtonAutoAllocation_ItemClick;
            ButtonAutofilter = Manager.FindBarItem(PetitionerID, barButtonAutofilter);
            ButtonAutofilter.ItemClick += ButtonAutofilter_ItemClick;
            ButtonCollapsed = Manager.FindBarItem(PetitionerID, barButtonCollapsed);
            ButtonFindDouble = Manager.FindBarItem(PetitionerID, barButtonFindDouble);
            ButtonFindDouble.ItemClick += ButtonFindDouble_ItemClick;
            ButtonFindCDouble = Manager.FindBarItem(PetitionerID, barButtonFindCDouble);
            ButtonFindCDouble.ItemClick += ButtonFindCDouble_ItemClick;
            // This lookup goes through the manager parameter rather than the Manager member used
            // on the surrounding lines.
            ButtonVocabularyFolderProperties = manager.FindBarItem(PetitionerID, BarButtonVocabularyFolderProperties);
            // Both group-by items react to CheckedChanged rather than ItemClick, like the unread
            // filter checkbox, so they respond to their toggled state.
            _barButtonGroupByDepartments = Manager.FindBarItem(PetitionerID, BarButtonGroupByDepartments);
            _barButtonGroupByDepartments.CheckedChanged += BarCheckGroupByDepartmentsOnCheckedChanged;
            _barButtonGroupByGroup = Manager.FindBarItem(PetitionerID, BarButtonGroupByGroup);
            _barButtonGroupByGroup.CheckedChanged += BarCheckSortByGroups_CheckedChanged;
            // The correspondents, clear and view groups are fetched under the same ribbon check as
            // the autofill group. Without a ribbon, these fields keep their previous values.
            if (Manager.Ribbon != null)
            {
                CorrespondentsPageGroup = Manager.Ribbon.GetGroupByName(VocMainGroupCorrespondents);
                ClearPageGroup = Manager.Ribbon.GetGroupByName(VocsMainGroupClear);
                _vocsMainView = Manager.Ribbon.GetGroupByName(VocsMainGroupView);
            }
            //Прикрепленные файлы

            _docAttachedFilesPage = Manager.FindBar(PetitionerID, DocAttachedFilesPage);
            // The attached-files items are looked up by name. The add sub-item is stored only,
            // while the add-file, add-scan and add-template buttons get handlers below.
            _barSubItemAttachedFilesOpen = Manager.FindBarItem(PetitionerID, BarSubItemAttachedFilesOpen);
            _barSubItemAttachedFilesAdd = Manager.FindBarItem(PetitionerID, BarSubItemAttachedFilesAdd);
            _barButtonAttachedFilesAddFile = Manager.FindBarItem(PetitionerID, BarButtonAttachedFilesAddFile);
            _barButtonAttachedFilesAddScan = Manager.FindBarItem(PetitionerID, BarButtonAttachedFilesAddScan);
            _barButtonAttachedFilesAddTemplate = Manager.FindBarItem(PetitionerID, BarButtonAttachedFilesAddTemplate);
            _barButtonAttachedFilesView = Manager.FindBarItem(PetitionerID, BarButtonAttachedFilesView);

            // The open sub-item's BeforePopup is attached only when the found item is a
            // SubBarItem. The "as" cast yields null for any other type or for a missing item, and
            // in that case the subscription is skipped without error.
            var barSubItem = _barSubItemAttachedFilesOpen as SubBarItem;
            if (barSubItem != null)
            {
                barSubItem.BeforePopup += BarSubItemAttachedFilesOpenBeforePopup;
            }
            // Adding a file, a scan or a template each has its own named handler.
            _barButtonAttachedFilesAddFile.ItemClick += BarButtonAttachedFilesAddFileItemClick;
            _barButtonAttachedFilesAddScan.ItemClick += BarButtonAttachedFilesAddScanItemClick;
            _barButtonAttachedFilesAddTemplate.ItemClick += BarButtonAttachedFilesAddTemplateItemClick;

            // Viewing attached files reuses OpenDocumentAtFiles, the same call made by the
            // open-document-at-files button.
            _barButtonAttachedFilesView.ItemClick += (sender, e) => OpenDocumentAtFiles();
        }
    }
}
