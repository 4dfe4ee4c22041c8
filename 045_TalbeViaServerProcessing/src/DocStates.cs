namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// ID состояний документа (Request.GetDocumentState), как AddFileToDocumentRequestBase.CheckValidDocumentState.
    /// </summary>
    public static class DocStates
    {
        /// <summary> Документ перемещен в архив. </summary>
        public const long Archived = 5;
        /// <summary> Документ логически удален. </summary>
        public const long Deleting = 6;
    }

    /// <summary>
    /// Состояния документа (Request.GetDocumentState), как AddFileToDocumentRequestBase.CheckValidDocumentState.
    /// </summary>
    public enum CurrentDocStates
    {
        /// <summary> Документ перемещен в архив. </summary>
        CDS_LDOLD = 5,
        /// <summary> Документ логически удален. </summary>
        CDS_LDDELETED = 6,
    }
}
