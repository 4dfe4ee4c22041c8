/*
 * Wraps a business object as an organization link only after it passes checks. The private
 * constructor leaves TryCreate as the only way to build one, and GetAlias returns the fixed
 * ORGANIZATION alias.
 */
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;

namespace TalbeVia.SmartControls.Url.Entities
{
	/// <summary>
	/// Ссылка на организацию. Как и UserUrlEntity, принимает объект, чья сущность наследует сущность ORGANIZATION.
	/// </summary>
	public sealed class OrganizationUrlEntity : UrlEntity
	{
		public const string Alias = "ORGANIZATION";
		public const string BusinessObjectType = "ORGANIZATION";

		private OrganizationUrlEntity(IBusinessObject businessObject)
			: base(businessObject)
		{
		}

		public static bool TryCreate(IBusinessObject businessObject, out OrganizationUrlEntity urlEntity)
		{
			urlEntity = null;
			// A null argument is refused before any call is made on it, so TryCreate returns false
			// instead of throwing.
			if (businessObject == null)
			{
				return false;
			}

			// EnsureModeSafe runs with the common attribute group before State and Entity are
			// read, and a deleted object yields false.
			EnsureModeSafe(businessObject, GroupAttributes.Common);
			if (businessObject.State == ObjectState.Deleted)
			{
				return false;
			}

			// The ORGANIZATION entity is looked up by name in the current session's repository.
			// urlEntity stays null on every false path.
			IEntity entity = SessionContext.CurrentContext.RepositoryManager.CurrentRepository.GetEntity(BusinessObjectType);
			if (!businessObject.Entity.IsSuccessorOf(entity))
			{
				return false;
			}

			urlEntity = new OrganizationUrlEntity(businessObject);
			return true;
		}

		public override string GetAlias()
		{
			return Alias;
		}
	}
}
