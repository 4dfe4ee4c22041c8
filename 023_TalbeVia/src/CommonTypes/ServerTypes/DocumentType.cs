/*
 * Enumerates document kinds as a plain enum whose members are numbered implicitly from zero in
 * declaration order.
 */
namespace TalbeVia.CommonTypes.ServerTypes
{
    /// <summary>
    /// Вид документа
    /// </summary>
    public enum DocumentType
    {
        /// <summary>
        /// Active is 0, and adding or moving a member shifts the values of all later members.
        /// </summary>
        Active,
        All,
        AllDocuments,
        ArchiveDocument,
        Base,
        ComplexDocument,
        /// <summary>
        /// DOCUMENTPROJECT and DocumentProject are separate values.
        /// </summary>
        DOCUMENTPROJECT,
        Deleted,
        DocProject,
        DocsTakeType,
        Document,
        DocumentProject,
        File,
        Full,
        Inner,
        IsDocument,
        MajorDocumentType,
        NOT_DEFINED,
        NotApplicable,
        OutDoc,
        Project,
        ProjectDocumentType,
        REGISTEREDARCHIVEDOCUMENT,
        REGISTEREDDOCUMENT,
        Registered,
        RegisteredArchive,
        RegisteredArchiveDocument,
        RegisteredDocument,
        ResolutionProjects,
        Standard,
        Unregistered,
    }
}
