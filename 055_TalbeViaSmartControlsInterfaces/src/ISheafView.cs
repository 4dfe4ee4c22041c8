/*
 * The read-only result of the sheaf edit dialog: comment, sheaf type Guid, parent and child
 * documents, and whether the main document is the parent.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface ISheafView
    {
        /// <summary>
        /// Установить аннотацию в свойство
        /// </summary>
        bool ApplyCommentType { get; }
        string Comment { get; }
        Guid SheafType { get; }
        bool IsMainDocumentParent { get; }
        IDocument ParentDocument { get; }
        IDocument ChildDocument { get; }
    }
}
