using System;
using System.Collections.Generic;

namespace TalbeVia.SmartControls
{
    #region Enums

    /// <summary>
    /// Вид представления информации в таблице
    /// </summary>
    public enum ViewTypes { Grid = 0, TreeList = 1 };

    /// <summary>
    /// Тип представления данных в сквозных журналах в списке документов или в дереве
    /// </summary>
    public enum JournalsGrouping { PlainJournals = 1, PlainDepartments = 2, DepartmentsTree = 3 };

    /// <summary>
    /// Тип сортировки данных в сквозных журналах В списке документов или в дереве
    /// </summary>
    public enum JournalsSorting { SortByName = 1, SortByIndex = 2 };

    /// <summary>
    /// Режим показа счетчика непрочитанных поручений в заголовке окна
    /// </summary>
    public enum InstructionCountOptions { None, AllActive, Inbox }

    public enum SelectJournalDialogProviderMode { Default, DocumentMovement }

    #endregion

    /// <summary>
    /// Bit flags, so several instruction nodes can be combined, for example Inbox | Drafts = 3.
    /// </summary>
    [Flags]
    public enum InstructionNodes
    {
        /// <summary>
        /// Each member occupies its own bit, so the member values must remain distinct powers of
        /// two.
        /// </summary>
        None = 0,
        Inbox = 1,
        Drafts = 2,
        SentItems = 4,
        UnderControl = 8,
        ExecutionControl = 16,
        Archive = 32,
        InboxArchive = 64,
        SentItemsArchive = 128,
        ControlDisabled = 256,
        ExecutionControlArchive = 512,
        ConsolidatedInstructionFolder = 1024,
        Initiated = 2048,
        InitiatedArchive = 4096
    }

    /// <summary>
    /// Bit flags that select which document nodes to build. The combinations go through
    /// ITreeBuilder.FilterVisibleNodes.
    /// </summary>
    [Flags]
    public enum DocumentsNodes
    {
		None = 0,
        Documents = 1,
        Journals = 2,
        ConsolidatedJournals = 4,
        Archive = 8,
        SharedFolders = 16,
        PrivateFolders = 32,
        Search = 64,
        ArchiveSearch = 128,
        LogicalDeleted = 256,
        CurrentlyEditedFiles = 512,
        /// <summary>
        /// All is the sum 1 + 2 + ... + 512 = 1023, which sets every bit from Documents to
        /// CurrentlyEditedFiles. A new node flag must also be added to this value.
        /// </summary>
        All = 1023
    }


    #region Public delegates and event args

    /// <summary>
    /// Maps a tree node to the group it belongs to. Returns None when the node falls in no group.
    /// </summary>
    public delegate NodeGroup GroupFinder (DevExpress.XtraTreeList.Nodes.TreeListNode node);
    public enum NodeGroup {None = 0, Journals = 1, ConsolidatedJournals = 2, Folders = 3 }

    public delegate void ValidateBoldHandler(object sender, ValidateBoldEventArgs e);

    public enum PanelOfChosenValuesButtons
    {
        /// <summary>
        /// Стрелка вверх
        /// </summary>
        ButtonUp,
        /// <summary>
        /// Стрелка вниз
        /// </summary>
        ButtonDown,
        /// <summary>
        /// Стрелка влево
        /// </summary>
        ButtonLeft,
        /// <summary>
        /// Стрелка вправо
        /// </summary>
        ButtonRight
    }

    public enum PanelHeadrButtons
    {
        /// <summary>
        /// Стрелка вверх
        /// </summary>
        ButtonUp,
        /// <summary>
        /// Стрелка вниз
        /// </summary>
        ButtonDown,
        /// <summary>
        /// Кнопка переключения типа отображения: списка на дерево
        /// </summary>
        ButtonSwich
    }

    public enum PanelHeadrStateSwitch
    {
        /// <summary>
        /// Список
        /// </summary>
        List,
        /// <summary>
        /// Дерево
        /// </summary>
        Tree
    }

    public enum PanelChosenValuesActionWithObject
    {
        /// <summary>
        /// При данном действии осуществляется перемещение объекта вверх.
        /// </summary>
        ObjectMoveUp,

        /// <summary>
        /// При данном действии осуществляется перемещение объекта вниз.
        /// </summary>
        ObjectMoveDown,
        
        /// <summary>
        /// при данном действии осуществляется удаление данного объекта.
        /// </summary>
        ObjectDelete
    }

    public enum ControlPanelChoiceValuesModeViewing
    {
        /// <summary>
        /// Полный режим просмотра ControlPanelChoiceValues. При этом режиме выводятся все кнопки.
        /// </summary>
        FullModeViewing,
        /// <summary>
        /// Сокращенный режим просмотра ControlPanelChoiceValues.При этом режиме выводятся только те кнопки, которые соответствуют TypeMode.
        /// </summary>
        ReducedModeViewing
    }

    public enum ControlPanelChoiceValuesButtons
    {
        /// <summary>
        /// Кнопка добавить выделенные
        /// </summary>
        AddSelectedItems,

        /// <summary>
        /// Кнопка добавить все
        /// </summary>
        AddAllItems,

        /// <summary>
        /// Кнопка Удалить выделенные
        /// </summary>
        DeleteSelectedItems,

        /// <summary>
        /// Кнопка удалить все 
        /// </summary>
        DeleteAllItems,

        /// <summary>
        /// Кнопка детализация
        /// </summary>
        Detail
    }

    public enum FocusedTreeNode
    {
        InstructionSubTree,
        InstructionStandartFolders,

        InstructionConsolidatedFolder,
        InstructionFolder,
        InstructionUserFolder,

        DocumentSubTree,

        ConsolidatedJournals,
        Journals,
        DocumentFolders,

        VocabulariesSubTree,

        DocumentSearchFolders,

        DocumentArchiveSubTree,

        JournalsArchive,
        ConsolidatedJournalsArchive,

        DocumentArchiveSearchFolders,

        DocumentLogicallyDeleted,

        //Файлы на редактировании
        CurrentlyEditedFiles,
        /// <summary>
        /// Catch-all for focused nodes that match none of the values above.
        /// </summary>
        Other
    }

    internal enum CorrespondentFilter
    {
        Active, Closed
    }
    #endregion

    /// <summary>
    /// Raised with the newly created document, the form it was created in and the view it
    /// originated from.
    /// </summary>
    public delegate void DocumentCreateDialogShowDelegate(TalbeVia.BusinessObjects.Interfaces.IDocument createdDocument, System.Windows.Forms.Form creationForm, TreeNodeContentView source);
}
