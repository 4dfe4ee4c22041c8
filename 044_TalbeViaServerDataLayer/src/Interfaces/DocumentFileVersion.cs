namespace TalbeVia.Server.DataLayer.Interfaces
{
    /// <summary>
    /// Документ и его версия файла
    /// </summary>
    public class DocumentFileVersion
    {
        /// <summary>
        /// Идентификатор документа
        /// </summary>
        public long DocumentId { get; set; }
        /// <summary>
        /// Идентификатор версии файла
        /// </summary>
        public long FileVersionId { get; set; }
    }
}
