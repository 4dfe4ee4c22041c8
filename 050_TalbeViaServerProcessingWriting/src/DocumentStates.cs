namespace TalbeVia.Server.Processing.Writing
{
    /// <summary>
    /// Состояние документа (ID состояния, как MiscConstants.StateArchived, StateLogicalDeleted);
    /// 0 - состояние не определено (файл так и не добавлен).
    /// </summary>
    internal enum DocumentStates
    {
        Uncertain = 0,
        MovedToArchive = 5,
        Deleted = 6
    }
}
