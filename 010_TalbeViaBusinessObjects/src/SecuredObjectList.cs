using TalbeVia.BusinessObjects.Base;
using log4net;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using System.Data;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Класс списков объектов с правами.
	/// </summary>
	public abstract class SecuredObjectList : ObjectList
	{
		#region Protected constructors
		protected SecuredObjectList(DataRow objectData) : base(objectData)
		{
		}
		protected SecuredObjectList(DataRow objectData, bool initializeObject):base(objectData, initializeObject)
		{
		}
		protected SecuredObjectList(long objectID):base(objectID)
		{
		}
		protected SecuredObjectList(long objectID, bool initializeObject):base(objectID, initializeObject)
		{
		}
		#endregion Protected constructors

		#region Public members
		/// <summary>
		/// Проверяет право пользователя на операцию с текущим объектом.
		/// Зарезервированные id прав:
		/// 1-added, 2-changed, 3-deleted, 4-returned from delete, 5-autor changed.
		/// </summary>
		/// <param name="rightID"></param>
		/// <returns>Есть ли право на операцию.</returns>
		public bool CheckRight(long rightID)
		{
			// The RIGHTS table must have content before the user check runs, and the same name is
			// passed as the list the check reads.
			CheckRightTable("RIGHTS");
			return ObjectManager.Instance.CurrentUser.CheckOperRightClient(ModelKey, EntityName, (int)rightID, "RIGHTS");
		}

		/// <summary>
		/// Проверяет право пользователя на операцию с текущим объектом.
		/// </summary>
		/// <param name="rightID"></param>
		/// <param name="userID"></param>
		/// <returns></returns>
		public bool CheckRight(long rightID, long userID)
		{
			// This overload works on the RIGHTSFULL table and passes the user id along with the
			// right id.
			CheckRightTable("RIGHTSFULL");
			return ObjectManager.Instance.CurrentUser.CheckOperRightClient(ModelKey, EntityName, (int)rightID, userID, "RIGHTSFULL" );
		}
		#endregion Public members

		#region Obsolete
		/// <summary>
		/// Проверяет, что список с правами загружен, и пытается загрузить, если нет
		/// </summary>
		private void CheckRightTable(string listName)
		{
			// Outside ListItem mode the object is loaded with all attribute groups first, so that
			// the rights list is present.
			if (!IsInMode("ListItem"))
				LoadGeneric(CommonTypes.ServerTypes.GroupAttributes.All);
			if (this[listName] == null)
			{
				log.Error("В объекте отсутствует таблица прав на операции, проверьте репозиторий!");
				return;
			}
			// Empty content is loaded once in RIGHTS mode, for either table, and then read again.
			// A second null is only logged and the method does not throw.
			var dt = IObjectListExtender._GetContent(this[listName]);
			if (dt == null)
			{
				this[listName].Load("RIGHTS");
				dt = IObjectListExtender._GetContent(this[listName]);
			}
			if (dt == null)
				log.Error("Таблица прав на операции не загрузилась!");
		}
		#endregion Obsolete

		# region Private members
		/// <summary>
		///  Логгер.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#endregion Private members
	}
}
