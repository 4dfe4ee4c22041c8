namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Состояние документа (ID состояния, как Request.GetDocumentState).
    /// </summary>
    public enum DocState
    {
        /// <summary> Код не задаёт значение этого состояния: новое, отличное от известных (1, 2, 3, 5, 6). </summary>
        FromProjects = 7,
        /// <summary> Код не задаёт значение этого состояния: новое, отличное от известных (1, 2, 3, 5, 6). </summary>
        FromProjectArchive = 8,
    }
}
