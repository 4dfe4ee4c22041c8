/*
 * Archive document search folder (entity ARCHIVEDOCUMENTSEARCHFOLDER), built from a DataRow that
 * the constructor passes straight to AbstractSearchFolder.
 */
using System.Data;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects
{
	/// <summary>Папка поиска архивных документов.</summary>
	[EntityName("ARCHIVEDOCUMENTSEARCHFOLDER")]
	public class ArchiveDocumentSearchFolder : AbstractSearchFolder
	{
		public ArchiveDocumentSearchFolder(DataRow objectData)
			: base(objectData)
		{
		}
	}
}
