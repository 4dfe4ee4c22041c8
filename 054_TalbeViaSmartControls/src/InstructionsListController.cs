/*
 * Keeps one object list of instructions and shows it in the attached view as either a flat grid or
 * a tree list, carrying over the selection and focus when switching between the two. Tree list
 * display goes through a view model builder. The builder is given a fresh info provider that
 * answers whether the current user takes part in each instruction, using rights taken from the
 * document that owns the list. Focus changes resolve the focused ID to an instruction, from the
 * list or from the object manager, and pass it to the view as a preview. DisplayObjectList stores
 * the list that the other calls work on.
 */
using System;
using System.Linq;
using System.Reflection;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Instructions;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.SmartControls.Helpers;
using TalbeVia.SmartControls.Interfaces;

using log4net;

namespace TalbeVia.SmartControls
{
    public sealed class InstructionsListController : IInstructionsListController
    {
        #region readonly fields

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IInstructionsListView _currentView;
        private readonly InstructionsTreeListViewModelBuilder _viewModelBuilder = new InstructionsTreeListViewModelBuilder();

        #endregion

        /// <summary>
        /// The list last passed to DisplayObjectList. It is null until then, and the view switches
        /// and lookups all read it.
        /// </summary>
        private IObjectList _displayedObjectList;

        public InstructionsListController(IInstructionsListView view)
        {
            // The controller starts in grid mode. The property is set before the null check, which
            // throws ArgumentNullException for a null view.
            CurrentViewType = ViewTypes.Grid;
            if (view == null)
                throw new ArgumentNullException("view");

            _currentView = view;
        }


        private class UserInfoProvider : IInstructionTreeInfoProvider
        {
            public UserInfoProvider(Document document, bool forwardFilterEnabled)
            {
                // Without a document the helper gets ID 0 with both display rights off, and the
                // forward filter flag is kept as passed.
                if (document == null)
                {
                    _instructionRoleHelper = new UserInstructionParticipantHelper(SessionContext.CurrentContext.ObjectManager, 0, false, false);
                    _forwardFilterEnabled = forwardFilterEnabled;
                    _documentId = 0;
                    return;
                }

                bool displayAllInstructionsRight = document.CheckDisplayAllInstructionsRight();
                bool displayProjectInstructionsRight = document.CheckDisplayProjectInstructionsRight();
                _instructionRoleHelper = 
                    new UserInstructionParticipantHelper(SessionContext.CurrentContext.ObjectManager, ((RegularBusinessObject)document).ID,
                                                         displayAllInstructionsRight, displayProjectInstructionsRight);
                // The forward filter stays on only with the display-all right: a requested true
                // becomes false when CheckDisplayAllInstructionsRight returns false.
                _forwardFilterEnabled = (displayAllInstructionsRight) ? forwardFilterEnabled : false;
                _documentId = ((RegularBusinessObject)document).ID;
            }


            #region Implementation of IInstructionTreeInfoProvider

            public bool IsInstructionAvailableToUser(System.Data.DataRow instructionData)
            {
                return _instructionRoleHelper.IsUserInstructionParticipant(instructionData);
            }

            public bool IsInstructionAvailableToUserViaRelatedInstruction(System.Data.DataRow instructionData, System.Data.DataRow relatedInstructionData,
                                                                          TreeListDataSourceCreatorBase.SheafTypes sheafType)
            {
                return _instructionRoleHelper.IsUserParticipantViaRelatedInstruction(instructionData, relatedInstructionData, sheafType);
            }


            private readonly bool _forwardFilterEnabled;
            private readonly UserInstructionParticipantHelper _instructionRoleHelper;
            private readonly long _documentId;

            public bool ForwardFilterEnabled { get { return _forwardFilterEnabled; } }

            public long DocumentId { get { return _documentId; } }

            #endregion
        }



        #region Private properties

        private Document DisplayedDocument
        {
            get
            {
                if (_displayedObjectList == null)
                    return null;

                // Also null when the list's container is not a Document.
                return ((IObjectListBase)_displayedObjectList).Container as Document;
            }
        }

        #endregion


        #region Implementation of IInstructionsListController

        public ViewTypes CurrentViewType { get; set; }

        public bool FullRedirectionTreeFilter { get; set; }

        public void ChangeViewToGrid()
        {
            // Only positive IDs are carried over: a selection of {5, 0, -3, 8} becomes {5, 8}, and
            // a focused ID of zero or below is passed as 0.
            var fullSelectionIds = _currentView.FullSelectionIds.Where(x => x > 0).ToArray();
            long focusedId = 0;
            if (_currentView.FocusedId > 0)
                focusedId = _currentView.FocusedId;

            CurrentViewType = ViewTypes.Grid;
            _currentView.DisplayInstructionsAsGrid(_displayedObjectList, true, fullSelectionIds, focusedId);
        }

        public void ChangeViewToTreeList()
        {
            long focusedId = _currentView.FocusedId;
            // The focused instruction is the only selection handed to the tree. A fresh
            // UserInfoProvider picks up the current FullRedirectionTreeFilter value and the
            // displayed document.
            long[] instructionIdsArray = { focusedId };

            CurrentViewType = ViewTypes.TreeList;

            var userInfo = new UserInfoProvider(DisplayedDocument, FullRedirectionTreeFilter);
            InstructionsTreeListViewModel instructionTreeViewModel = 
                _viewModelBuilder.CreateInstructionsTreeListViewModel(_displayedObjectList, instructionIdsArray, focusedId, userInfo, true);
            _currentView.DisplayInstructionsAsTreeList(instructionTreeViewModel);
        }

        public void DisplayObjectList(IObjectList objectList, long[] selectedIds, long focusedId, bool fullReload)
        {
            // Stored before the switch so that DisplayedDocument, read while building the tree
            // list provider, reflects the new list.
            _displayedObjectList = objectList;
            switch (CurrentViewType)
            {
                case ViewTypes.Grid:
                    _currentView.DisplayInstructionsAsGrid(objectList, false, selectedIds, focusedId);
                break;

                case ViewTypes.TreeList:
                    var userInfo = new UserInfoProvider(DisplayedDocument, FullRedirectionTreeFilter);
                    InstructionsTreeListViewModel instructionTreeViewModel = 
                        _viewModelBuilder.CreateInstructionsTreeListViewModel(objectList, selectedIds, focusedId, userInfo, fullReload);
                    _currentView.DisplayInstructionsAsTreeList(instructionTreeViewModel);
                break;
            }
        }

        public void ProcessFocusChanging(long focusedId, bool isGroupNode)
        {
            if (isGroupNode)
            {
                // A group node has no instruction, so the preview is cleared.
                _currentView.DisplayObjectPreview(null);
                return;
            }

            Instruction currentInstruction = GetInstructionByID(focusedId);
            // When no instruction is found, the previous preview is left in place.
            if (currentInstruction == null)
                return;

            _currentView.DisplayObjectPreview(currentInstruction);
        }

        /// <summary>
        /// Получение ссылки на поручение по его ID.
        /// </summary>
        public Instruction GetInstructionByID(long id)
        {
            // Looks in the displayed list first. Only a miss falls back to loading the object as
            // "INSTRUCTION" from the object manager with full attributes; any exception there is
            // logged as a warning and gives null.
            if (_displayedObjectList == null || id == 0)
                return null;

            IBusinessObject instruction = null;
            if (_displayedObjectList != null)
                instruction = _displayedObjectList[id];
            if (instruction == null)
            {
                try
                {
                    instruction = ((IBusinessObjectFactory)ObjectManager.Instance).GetBusinessObject(id, "INSTRUCTION");
                    ((ILoadable)instruction).EnsureMode(ServerTypes.GroupAttributes.Full);
                }
                catch (Exception e)
                {
                    log.Warn("GetInstructionByID", e);
                    return null;
                }
            }


            // An object that is not an Instruction also yields null.
            return instruction as Instruction;
        }

        #endregion

        #region Reports

        public bool HasInstructions()
        {
            // Reads the list without a null check, so it is meant for use after DisplayObjectList
            // has stored a list.
            return _displayedObjectList.Count > 0;
        }

        #endregion
    }

}
