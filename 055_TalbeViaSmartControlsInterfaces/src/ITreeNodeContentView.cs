using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Shows the content of the tree node in focus. TreeView and NodeContentView link the two views
    /// both ways.
    /// </summary>
    public interface ITreeNodeContentView:ISelectionSource
    {
        /// <summary>
        /// Ссылка на дерево. Если контрол отображения не знает о своем дереве, то он не может работать с деревом.
        /// </summary>
        ITreeView TreeView { get; set; }

        /// <summary>
        /// Дерево на форме видимо
        /// </summary>
        bool IsTreeVisible { get; }

        bool IsTreeEdit { get; }

        void DisplayFolderContent(ListViewItem[] items);

        /// <summary>
        /// ClearStringFilter removes what this call sets.
        /// </summary>
        void ApplyStringFilter(string rowFilter);

        void ClearStringFilter();

        void EnsureVocabularyCreate();

        
        /// <summary>
        /// An empty ids array is allowed through params. RefreshEntireGrid is the call that redraws
        /// every row.
        /// </summary>
        void RefreshGrid(string entityName, params long[] ids);
        void RefreshGridItems(params long[] ids);
        void RefreshEntireGrid();


        List<ColumnProperties> GetColumnProperties();
        DataTable GetSelectedTable();
        void CreateTreeObject(IStorableBusinessObject obj);
        void InstructionSend();
        event EventHandler UnreadInstructionsCountChanged;
    }
}
