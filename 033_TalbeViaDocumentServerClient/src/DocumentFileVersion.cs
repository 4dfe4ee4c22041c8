namespace TalbeVia.DocumentServer.Client
{
    /// <summary>
    /// Версия файла документа, найденная сервером документов; равны версии с тем же документом и номером
    /// </summary>
    public class DocumentFileVersion
    {
        public int DocumentId { get; set; }
        public int FileNumberId { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as DocumentFileVersion;
            return other != null && other.DocumentId == DocumentId && other.FileNumberId == FileNumberId;
        }

        public override int GetHashCode()
        {
            return DocumentId * 397 ^ FileNumberId;
        }
    }
}
