/*
 * Maps the DOCUMENTSEARCHFOLDER entity to a search folder built from a data row; all behavior
 * comes from the base class.
 */
using System.Data;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects
{
	/// <summary>Папка поиска документов.</summary>
	[EntityName("DOCUMENTSEARCHFOLDER")]
	public class DocumentSearchFolder : AbstractSearchFolder
	{
		public DocumentSearchFolder(DataRow objectData)
			: base(objectData)
		{
		}
	}
}
