/*
 * Represents an employee business object as a URL entity under the alias "USER". The static
 * TryCreate overloads are the only way to build one, and they reject null, deleted and non-user
 * objects. Instance methods build the description and the clipboard message from the Surname,
 * PositionName and DepartmentName attributes through static helpers that can be called without an
 * instance.
 */
using System;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.Repository.Exceptions;
using TalbeVia.Repository.Interfaces;

namespace TalbeVia.SmartControls.Url.Entities
{
	public sealed class UserUrlEntity : UrlEntity
	{
		#region Constants and Fields

		public const string Alias = "USER";
		public const string BusinessObjectType = "USER";

		private readonly IBusinessObject _user;

		#endregion

		#region Construction

		private UserUrlEntity(IBusinessObject user)
			: base(user)
		{
			_user = user;
		}

		#endregion

		#region Public Methods

		public static bool AccessIsDenied(ICurrentUser currentUser)
		{
			// Access is denied when the current user lacks the member right with this identifier.
			return !currentUser.HasMemberRight(671L);
		}

		public static string CreateClipboardMessagePart(string surname)
		{
			return string.Format("сотрудника \"{0}\"", surname).Trim();
		}

		public static string CreateDescription(string surname, string position, string department)
		{
			// string.Join writes null parts as empty strings, and Trim only cleans the ends, so
			// surname "A", position null and department "B" give "Сотрудник A  B" with a double
			// space.
			return string.Join(" ", "Сотрудник", surname, position, department).Trim();
		}

		/// <summary>
		/// On every false result userUrlEntity stays null: a null object, a deleted object, or an
		/// entity that does not derive from the USER entity.
		/// </summary>
		public static bool TryCreate(IBusinessObject businessObject, IRepository repository, out UserUrlEntity userUrlEntity)
		{
			userUrlEntity = null;

			if (businessObject == null)
			{
				return false;
			}

			// Called with the Common attribute group before State is read below.
			EnsureModeSafe(businessObject, GroupAttributes.Common);

			if (businessObject.State == ObjectState.Deleted)
			{
				return false;
			}

			IEntity userEntity = repository.GetEntity(BusinessObjectType);
			// IsSuccessorOf also accepts entities derived from the user entity, not only the user
			// entity itself.
			if (businessObject.Entity.IsSuccessorOf(userEntity) == false)
			{
				return false;
			}

			userUrlEntity = new UserUrlEntity(businessObject);
			return true;
		}

		/// <summary>
		/// Takes the repository from the current session context, so a session must be active.
		/// </summary>
		public static bool TryCreate(IBusinessObject businessObject, out UserUrlEntity userUrlEntity)
		{
			IRepository repository = SessionContext.CurrentContext.RepositoryManager.CurrentRepository;
			return TryCreate(businessObject, repository, out userUrlEntity);
		}

		public override bool AccessIsDenied()
		{
			ICurrentUser currentUser = ObjectManager.Instance.CurrentUser;
			return AccessIsDenied(currentUser);
		}

		public override string GetAlias()
		{
			return Alias;
		}

		public override string GetDescription()
		{
			// Both attribute groups are requested before the three attributes are read.
			EnsureModeSafe(_user, GroupAttributes.Common | GroupAttributes.Vocabulary);

			var surname = _user.Attributes.GetString("Surname");
			var positionName = _user.Attributes.GetString("PositionName");
			var departmentName = _user.Attributes.GetString("DepartmentName");

			string description = CreateDescription(surname, positionName, departmentName);
            return description;
		}

		protected override string GetClipboardMessagePart()
		{
			EnsureModeSafe(_user, GroupAttributes.Common | GroupAttributes.Vocabulary);

			var surname = _user.Attributes.GetString("Surname");

            return CreateClipboardMessagePart(surname);
		}

		#endregion
	}
}
