/*
 * Builds a document file link only for a live IDocumentFile. TryCreate is the only way to
 * construct one, and GetAlias returns DOCUMENTFILE.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.SmartControls.Url.Entities
{
	/// <summary>
	/// Ссылка на файл документа.
	/// </summary>
	public sealed class DocumentFileUrlEntity : UrlEntity
	{
		public const string Alias = "DOCUMENTFILE";

		private DocumentFileUrlEntity(IBusinessObject businessObject)
			: base(businessObject)
		{
		}

		public static bool TryCreate(IBusinessObject businessObject, out DocumentFileUrlEntity urlEntity)
		{
			urlEntity = null;
			// A null argument fails the is test and the || short-circuits, so State is never read
			// on null. Deleted files are refused too.
			if (!(businessObject is IDocumentFile) || businessObject.State == ObjectState.Deleted)
			{
				return false;
			}

			urlEntity = new DocumentFileUrlEntity(businessObject);
			return true;
		}

		public override string GetAlias()
		{
			return Alias;
		}
	}
}
