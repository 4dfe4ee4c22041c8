/*
 * Links a task to a document with a type and a comment; GetCommentMaxLength pairs with the Comment
 * property.
 */
using System;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface ITaskDocumentSheaf : IRegularBusinessObject
    {
        int GetCommentMaxLength();
        string Comment { get; set; }
        IDocument Document { get; set; }
        ITask Task { get; }
        ITaskDocumentSheafType Type { get; set; }
    }
}
