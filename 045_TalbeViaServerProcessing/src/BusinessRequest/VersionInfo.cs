namespace TalbeVia.Server.Processing.BusinessRequest
{
	/// <summary>
	/// A plain data holder with no validation. Every field defaults to zero.
	/// </summary>
	public class VersionInfo
	{
		public long ID { get; set; }

		public long DocumentID { get; set; }

		public long FileID { get; set; }

		public int FileNumber { get; set; }

		public int VersionNumber { get; set; }
        /// <summary>
        /// VersionNumber — присутствует для DataSet и файлов в DocumentsLibrary
        ///  DSVersionNumber — для записей в таблице DoccumentVersions в DataSet
        /// </summary>
        public int DSVersionNumber { get; set; }

		public long StatusID { get; set; }
	}
}
