/*
 * Builds a link to a document's registration card only for a live IDocument. TryCreate is the only
 * way to construct one, and GetAlias returns DOCUMENT.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.SmartControls.Url.Entities
{
	/// <summary>
	/// Ссылка на регистрационную карточку документа.
	/// </summary>
	public sealed class DocumentUrlEntity : UrlEntity
	{
		public const string Alias = "DOCUMENT";

		private DocumentUrlEntity(IBusinessObject businessObject)
			: base(businessObject)
		{
		}

		public static bool TryCreate(IBusinessObject businessObject, out DocumentUrlEntity urlEntity)
		{
			urlEntity = null;
			// A null argument fails the is test and the || short-circuits, so State is never read
			// on null. Deleted documents also give false.
			if (!(businessObject is IDocument) || businessObject.State == ObjectState.Deleted)
			{
				return false;
			}

			urlEntity = new DocumentUrlEntity(businessObject);
			return true;
		}

		public override string GetAlias()
		{
			return Alias;
		}
	}
}
