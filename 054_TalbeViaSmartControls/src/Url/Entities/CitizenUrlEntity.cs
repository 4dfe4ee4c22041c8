/*
 * Wraps a business object as a citizen link only after it passes checks. The private constructor
 * makes TryCreate the only way to build one, and GetAlias returns the fixed CITIZEN alias.
 */
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;

namespace TalbeVia.SmartControls.Url.Entities
{
	/// <summary>
	/// Ссылка на гражданина. Как и UserUrlEntity, принимает объект, чья сущность наследует сущность CITIZEN.
	/// </summary>
	public sealed class CitizenUrlEntity : UrlEntity
	{
		public const string Alias = "CITIZEN";
		public const string BusinessObjectType = "CITIZEN";

		private CitizenUrlEntity(IBusinessObject businessObject)
			: base(businessObject)
		{
		}

		public static bool TryCreate(IBusinessObject businessObject, out CitizenUrlEntity urlEntity)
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

			// The CITIZEN entity is looked up by name in the current session's repository.
			// urlEntity stays null on every false path.
			IEntity entity = SessionContext.CurrentContext.RepositoryManager.CurrentRepository.GetEntity(BusinessObjectType);
			if (!businessObject.Entity.IsSuccessorOf(entity))
			{
				return false;
			}

			urlEntity = new CitizenUrlEntity(businessObject);
			return true;
		}

		public override string GetAlias()
		{
			return Alias;
		}
	}
}
