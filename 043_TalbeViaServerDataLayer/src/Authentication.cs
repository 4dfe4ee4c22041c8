/*
 * Authenticates users and loads their rights profile from the repository. A USER row is looked up
 * by login or by database ID and parsed into a UserData with roles, recursive departments and
 * versions. The profile is then checked against the login right. Every check builds a query
 * through the repository's entity and attribute model and runs it separately through
 * SimpleDataLoader on the injected data manager. For callers that are not trusted, identity is
 * proven either by matching the thread principal's name (Windows) or by opening a database
 * connection with the given credentials (SQL). The static HasRight, HasObjectRight and
 * HasMainRight helpers reuse the same query builders and share only the static logger.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.DataProvider.Base;
using TalbeVia.Repository;
using TalbeVia.Repository.Enums;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer
{
	/// <summary>
	/// Реализация механизма аутентификации пользователей в приложении
	/// </summary>
	public class Authentication : IAuthentication
	{
		#region ---------- Constants -----------

		/// <summary>
		/// Identifier of the right that grants entry to the system. HasLoginRights matches it
		/// against RightID in MEMBERRIGHTS and against DatabaseID in RIGHTLIST.
		/// </summary>
		private const int LoginRightID = 500;

		#endregion

		#region ----------- Private Fields -----------

		/// <summary>
		/// Shared by the static helpers and the instance methods, and passed into the exception
		/// constructors so that failures are logged when they are thrown.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Repository aggregator that every instance query reads through; the static helpers take
		/// their own data manager argument instead.
		/// </summary>
		private readonly IDataManagerEx manager;

		#endregion

		#region --------- Constructors ----------

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="manager">Агрегатор репозитариев</param>
		public Authentication(IDataManagerEx manager)
		{
			this.manager = manager;
		}

		#endregion

		#region --------- IAuthentication implementation  ----------

		/// <summary>
		/// Аутентификация и загрузка данных о правах пользователя
		/// </summary>
		/// <param name="login">Логин</param>
		/// <param name="password">Пароль для SQL логина (для входа в БД, обратите внимание на разницу с паролем TalbeVia)</param>
		/// <param name="windowsAuthentication">Аутентификация по Windows</param>
		/// <param name="trustedSource"><value>True</value> если логин входит в доверенную группу пользователей или <value>false</value> в противном случае</param>
		/// <returns>Данные пользователя</returns>
		/// <exception cref="AuthenticationException">При ошибке аутентификации</exception>
		/// <exception cref="AccessDeniedException">Если аутентификация пользователя успешна, но доступ в систему запрещен</exception>
		public virtual IUserData AuthenticateUser(string login, string password, bool windowsAuthentication, bool trustedSource)
		{
			// The adjusted login is used for the USER lookup, in every error message, and as the
			// value the identity checks compare against.
			string displayLogin = DataBaseConnection.Provider.AdjustLogin(login);
			// An empty login is rejected only for SQL authentication; with Windows authentication
			// the lookup goes ahead with whatever AdjustLogin returned.
			if (!windowsAuthentication && string.IsNullOrEmpty(login))
			{
				throw new AuthenticationException("Не указано имя пользователя", log);
			}

			// Reads the USER row whose Login equals the adjusted login; the collector exposes the
			// columns requested in MakeUserDataRequest.
			IReadQuery mainQuery = MakeUserDataRequest("Login", displayLogin);
			SyncDataCollector collector = SimpleDataLoader.GetData(manager, mainQuery);

			// No physical user ID is known at login, and throwError keeps its default of true, so
			// a missing ID, name, level or licence type raises an exception inside ParseUserData.
			IUserData result = ParseUserData(collector, mainQuery, displayLogin, null); 
			if (result == null)
			{
				throw new AuthenticationException(
					log, 
					"Пользователь с именем [{0}] не найден.", displayLogin);
			}

			// Trusted sources skip identity proof and go straight to the login-right check.
			if (!trustedSource)
			{
				if (windowsAuthentication)
				{
					// Windows mode: the thread principal's name must equal the login, ignoring
					// case.
					CheckWindowsLogin(displayLogin);
				}
				else
				{
					// SQL mode: the credentials are proven by opening a database connection with
					// them.
					CheckSqlLogin(displayLogin, password);

				}
			}

			// The right check runs for all callers, trusted ones included, so a user who is found
			// and verified can still be refused here.
			if (!HasLoginRights(manager, result.ID, result.Roles))
			{
				throw new AccessDeniedException(log, "Отсутствуют права доступа в систему для пользователя '{0}'.", displayLogin);
			}

			// LoginEnabled is set only after every check has passed.
			result.LoginEnabled = true;
			return result;
		}

		/// <summary>
		/// <see cref="IAuthentication.RecoverUserData"/>
		/// </summary>
		public IUserData RecoverUserData(long userID, long physicalUserID, bool throwError)
		{
			// Rebuilds the profile from a database ID instead of a login and performs no identity
			// check. throwError decides whether failures throw, or instead yield null or a profile
			// with LoginEnabled left unset.
			IReadQuery mainQuery = MakeUserDataRequest("DatabaseID", userID);
			SyncDataCollector collector = SimpleDataLoader.GetData(manager, mainQuery);

			// With throwError false, ParseUserData returns null only when the database ID is
			// missing; other bad fields pass through into the profile.
			IUserData result = ParseUserData(collector, mainQuery, userID, physicalUserID, throwError);
			if (result == null)
			{
				if (throwError)
				{
					throw new AuthenticationException(log, "Пользователь с идентификатором {0} не найден.", userID);
				}
				else
				{
					return null;
				}
			}

			// Unlike AuthenticateUser, a missing login right with throwError false still returns
			// the profile, only with LoginEnabled unset, so callers must check that flag.
			if (HasLoginRights(manager, result.ID, result.Roles))
			{
				result.LoginEnabled = true;
			}
			else
			{
				if (throwError)
				{
					throw new AccessDeniedException(log, AccessDeniedFaultSubCodes.OperationNotPermitted, "Отсутствуют права доступа в систему для пользователя с идентификатором {0}.", userID);
				}
			}

			return result;
		}

		#endregion

		#region ---------- Private and Internal methods ----------

		/// <summary>
		/// Credentials count as valid when a connection created with them reports the Open state.
		/// Any other state, or any exception while creating the connection, becomes an
		/// AuthenticationException, and the using block disposes the connection in every case.
		/// </summary>
		private static void CheckSqlLogin(string login, string password)
		{
			try
			{
				string dbLogin = DataBaseConnection.Provider.AdjustLogin(login);
				using (IDbConnection connection = DataBaseConnection.CreateConnection(dbLogin, password, false))
				{
					log.DebugFormat("CheckSqlLogin: connection.State {0}", connection.State);
					if (connection.State != ConnectionState.Open)
					{
						throw new AuthenticationException("Неожиданное состояние соединения с БД: " + connection.State, log);
					}
				}
			}
			catch (AuthenticationException)
			{
				// Rethrown unchanged so that the state error is not wrapped a second time by the
				// general handler below.
				throw;
			}
			catch (Exception ex)
			{
				// Any other failure is wrapped with the original exception attached as the inner
				// exception.
				throw new AuthenticationException("Ошибка подключения к базе данных", ex, log);
			}
		}

		/// <summary>
		/// Checks that the principal attached to the current thread is the user being
		/// authenticated, so the host must set Thread.CurrentPrincipal before the call.
		/// </summary>
		private static void CheckWindowsLogin(string login)
		{
			IPrincipal currentPrincipal = System.Threading.Thread.CurrentPrincipal;
			if (currentPrincipal == null || currentPrincipal.Identity == null)
			{
				throw new AuthenticationException("Неимперсонированный пользователь", log);
			}

			string principalName = currentPrincipal.Identity.Name;
			// The comparison ignores case, so "ABC" and "abc" match; a null principal name never
			// matches a non-empty login.
			if (string.Compare(principalName, login, true/* Ignore Case */) != 0)
			{
				throw new AuthenticationException("Имперсонированный пользователь и текущий не совпадают", log);
			}
		}

		/// <summary>
		/// Builds a read of USER filtered by equality on the given attribute. Both callers rely on
		/// it requesting exactly the columns that ParseUserData reads.
		/// </summary>
		private IReadQuery MakeUserDataRequest(string whereAttribute, object whereValue)
		{
			const string entityName = "USER";
			IServerEntity entity = manager.RepositoryManager.CurrentRepository.GetEntity(entityName);
			AttributeConstraint constraint = new AttributeConstraint(
				ConstraintOperations.Equal,
				entity.GetAttribute(whereAttribute),
				whereValue);

			ReadQuery query = new ReadQuery(entity, constraint);
			query.AddAttribute("DatabaseID");
			query.AddAttribute("Login");
			query.AddAttribute("Level");
			// DepartmentID is a reference, so its underlying database column is requested;
			// ParseUserData reads the value back by that column's name.
			query.AddAttribute(entity.GetReference("DepartmentID").DatabaseAttribute);
			query.AddAttribute("LicTypeID");
			query.AddAttribute("VocabularyObjID");
			query.AddAttribute("STAFFITEM");

			return query;
		}

		/// <summary>
		/// Выгрузить данные о пользователе их БД
		/// </summary>
		/// <param name="data">Запрос, выгружающий данные о пользователе</param>
		/// <param name="userQuery">Запрос, с помощью которого получена информация о пользователе</param>
		/// <param name="displayId">Отображаемый идентификатор (используется в ошибках)</param>
		/// <param name="physicalUserID">Идентификтор физического лица</param>
		/// <param name="throwError">Выбрасывать исключения при ошибках</param>
		/// <returns>Данные о пользователе.<br/>
		/// Либо <value>null</value> если во время восстановления данных произошла ошибка без выбрасывания исключения</returns>
		internal IUserData ParseUserData(SyncDataCollector data, IQuery userQuery, object displayId, long? physicalUserID, bool throwError = true)
		{
			// A missing or non-positive ID means no user row was found. This is the only check
			// that makes the method return null when throwError is false.
			long dataBaseId = data.Item("DatabaseID").ConvertToLong();
			if (dataBaseId <= 0)
			{
				if (throwError)
				{
					throw new AuthenticationException(log, "Не удалось найти идентификатор пользователя [{0}] в БД", displayId);
				}

				return null;
			}

			string userName = data.Item("Login").ConvertTo<string>();
			// With throwError false an empty name is kept and parsing continues.
			if (string.IsNullOrEmpty(userName))
			{
				if (throwError)
				{
					throw new AuthenticationException(log, AuthenticationFaultSubCodes.IncorrectUserData, "Не удалось прочитать имя пользователя [{0}]", displayId);
				}
			}

			long accessLevel = data.Item("Level").ConvertToLong();
			// A level of zero or below is raised as a licence error rather than an authentication
			// error; with throwError false the value is kept unchanged.
			if (accessLevel <= 0)
			{
				if (throwError)
				{
					throw new LicenceException(log, "Уровень допуска для [{0}] не может быть определен", userName);
				}
			}

			// Read through the reference attribute's database column, which is the same column
			// MakeUserDataRequest added.
			object res = data.Item((userQuery.Entity.GetAttribute("DepartmentID") as IServerReferenceAttribute).DatabaseAttribute.Name);
			long departmentId = res.ConvertToLong();
			// A missing department only logs a warning and never fails parsing.
			if (departmentId <= 0)
			{
				log.Warn("Не удалось прочитать департамент пользователя");
			}

			res = data.Item("LicTypeID");
			long licTypeID = res.ConvertToLong();
			if (licTypeID <= 0)
			{
				if (throwError)
				{
					throw new LicenceException("Тип лицензии не задан/отсутствует", log);
				}
			}

			// A value of zero or below means the user has no staff item, and GetUserRoles then
			// treats it as absent.
			long staffID = data.Item("STAFFITEM").ConvertToLong();

			log.InfoFormat("Получены данные пользователя: ID {0}, Login {1}, AccessLevel {2}, DepartmentID {3}, LicTypeID {4}, staffID {5}", 
				dataBaseId, userName, accessLevel, departmentId, licTypeID, staffID);

			// Roles, departments and versions each issue their own query, so building one profile
			// costs three reads after the USER row.
			long[] roles = GetUserRoles(dataBaseId, staffID);
			ICollection<long> departments = GetRecursiveDepartment(dataBaseId);
			long[] recursiveDepartments = departments.ToArray();

			res = data.Item("VocabularyObjID");
			long vocObjID = res.ConvertToLong();
			if (vocObjID <= 0)
			{
				log.Warn("Не удалось прочитать идентификатор родительской версии пользователя");
			}

			// May be null when the versions query fails, because GetUserVersions logs and swallows
			// that error.
			long[] versions = GetUserVersions(vocObjID);

			return new UserData(dataBaseId, userName, accessLevel, departmentId, licTypeID, roles, recursiveDepartments, versions, vocObjID, physicalUserID);
		}

		/// <summary>
		/// Collects role IDs from USERROLES rows whose MemberID is the user or, when present, the
		/// user's staff item, and then appends the staff item itself as a role. For example, userID
		/// 10 and staffID 20 with rows RoleID 3 (member 10) and RoleID 7 (member 20) give [3, 7,
		/// 20]; with staffID 0, only rows for member 10 count.
		/// </summary>
		private long[] GetUserRoles(long userID, long staffID)
		{
			log.DebugFormat("GetUserRoles: userID {0}, staffID {1}", userID, staffID);
			IServerEntity entity = manager.RepositoryManager.GetEntity("USERROLES");
			IServerAttribute memberAttribute = entity.GetAttribute("MemberID");

			IConstraint constraintGroup = 
				AttributeConstraint.Equal(memberAttribute, userID);

			if (staffID > 0)
			{
				constraintGroup = new GroupConstraint(ConstraintGroups.Or, constraintGroup,
					AttributeConstraint.Equal(memberAttribute, staffID));
			}

			// Only RoleID is selected, and its values are read back by the attribute's name.
			ReadQuery query = new ReadQuery(entity, constraintGroup);
			IServerAttribute roleAtribute = entity.GetAttribute("RoleID");
			query.AddAttribute(roleAtribute);

			DataTable table = SimpleDataLoader.GetData(manager, query).DataTable;
			// Non-positive role IDs are dropped; duplicates are kept.
			List<long> roles = table.Select<long>(roleAtribute.Name).Where(r => r > 0).ToList();
			if (staffID > 0)
			{
				roles.Add(staffID);
			}
			return roles.ToArray();
		}

		/// <summary>
		/// Returns the DEPARTMENT IDs produced by the USER method GetDepartmentsRecursive for this
		/// user, applied as an IN filter on DEPARTMENT.ID. The HashSet collapses duplicate IDs.
		/// </summary>
		private ICollection<long> GetRecursiveDepartment(long userID)
		{
			HashSet<long> departments = new HashSet<long>();
			IServerEntity userEntity = manager.RepositoryManager.GetEntity("USER");
			IMethod function = userEntity.GetMethod("GetDepartmentsRecursive");

			IServerEntity depEntity = manager.RepositoryManager.GetEntity("DEPARTMENT");
			IServerAttribute depIdAttribute = depEntity.GetAttribute("ID");
			InFunctionConstraint inConstriant =
				new InFunctionConstraint(depIdAttribute, function,
					new KeyValuePair<string, object>("UserID", userID));

			ReadQuery query = new ReadQuery(depEntity, inConstriant);
			query.AddAttribute(depIdAttribute);
			query.Hints.SkipObjectConstraint = true;
			DataTable table = SimpleDataLoader.GetData(manager, query).DataTable;
			
			foreach (DataRow row in table.Rows.Cast<DataRow>())
			{
				departments.Add(row.AsLong("ID"));
			}
			return departments;
		}
		
		private bool IsRecursiveDepartmentEnabled()
		{
			IEntity optionEntity = manager.RepositoryManager.CurrentRepository.GetEntity("OPTION");
			AttributeConstraint isTheOptionsConstraint =
				new AttributeConstraint(ConstraintOperations.Equal,
					optionEntity.GetAttribute("Value"), "+");
			AttributeConstraint nameConstraint =
				new AttributeConstraint(ConstraintOperations.Equal,
					optionEntity.GetAttribute("Name"), "RecursiveReceiverDepartment");
			GroupConstraint optionConstraint = new GroupConstraint(ConstraintGroups.And);

			optionConstraint.AddSubConstraint(isTheOptionsConstraint);
			optionConstraint.AddSubConstraint(nameConstraint);

			ReadQuery query = new ReadQuery(optionEntity, null);
			query.AddAttribute("ID");
			query.AddConstraint(optionConstraint);

			DataTable recursiveTable = null;
			recursiveTable = SimpleDataLoader.GetData(manager, query).DataTable;

			bool isEnabled = recursiveTable.Rows.Count != 0;

			return isEnabled;
		}

		/// <summary>
		/// Finds every USER row that shares the given VocabularyObjID and returns their database
		/// IDs; the long argument widens to decimal implicitly.
		/// </summary>
		private long[] GetUserVersions(decimal vocObjID)
		{
			IEntity userEntity = manager.RepositoryManager.CurrentRepository.GetEntity("USER");
			IAttribute vocObjIdAtribute = userEntity.GetAttribute("VocabularyObjID");

			AttributeConstraint constraint =
				new AttributeConstraint(ConstraintOperations.Equal,
					vocObjIdAtribute, vocObjID, true);

			ReadQuery userQuery = new ReadQuery(userEntity, constraint);
			userQuery.AddAttribute("DatabaseID");

			DataTable userTable;
			try
			{
				userTable = SimpleDataLoader.GetData(manager, userQuery).DataTable;
			}
			catch (Exception e)
			{
				log.Warn("Не удалось прочитать данные о версиях пользователя", e);
				// Returns null rather than an empty array, so UserData may receive null versions.
				return null;
			}

			return ParseVersionData(userTable);
		}

		/// <summary>
		/// Keeps the positive DatabaseID values in row order; with no rows the result is an empty
		/// array.
		/// </summary>
		private static long[] ParseVersionData(DataTable userTable)
		{
			List<long> versions = new List<long>(userTable.Rows.Count);

			foreach (DataRow userRow in userTable.Rows)
			{
				long id = userRow["DatabaseID"].ConvertToLong();
				log.DebugFormat("Получена версия пользователя id={0}", id);

				if (id > 0)
				{
					versions.Add(id);
				}
			}

			return versions.ToArray();
		}

		/// <summary>
		/// Проверка прав пользователя на вхождение в систему
		/// </summary>
		/// <param name="dataManager">Источник данных</param>
		/// <param name="userID">Идентификатор пользователя</param>
		/// <param name="roles">Коллекция ролей пользователя</param>
		/// <returns><value>True</value> если пользователь имеет права на вход в систему</returns>
		private bool HasLoginRights(IDataManagerEx dataManager, long userID, IEnumerable<long> roles)
		{
			// First looks for a MEMBERRIGHTS row that grants the login right to the user or to any
			// of its roles; a failed read denies entry.
			IReadQuery request = MakeUserRightsRequest(dataManager, userID, roles, LoginRightID);

			DataTable table;
			try
			{
				table = SimpleDataLoader.GetData(dataManager, request).DataTable;
			}
			catch (Exception e)
			{
				log.Warn("Не удалось прочитать данные о ролях пользователя", e);
				return false;
			}

			// Any matching row grants entry without consulting RIGHTLIST.
			bool result = table.Rows.Count > 0;
			if (!result)
			{
				// With no grant, the outcome depends on the RIGHTLIST entry for the login right,
				// and a failed read there also denies entry.
				IReadQuery mainRequest = MakeMainRightsRequest(dataManager, LoginRightID);

				DataTable mainTable;
				try
				{
					mainTable = SimpleDataLoader.GetData(dataManager, mainRequest).DataTable;
				}
				catch (Exception e)
				{
					log.Warn("Не удалось прочитать данные о доступности права", e);
					return false;
				}

				if (mainTable != null && (mainTable.Rows.Count != 0))
				{
					return mainTable.Rows[0]["Enabled"].ToString() != "+";
				}
				// A login right with no RIGHTLIST row lets the user in.
				return true;
			}

			return result;
		}

		/// <summary>
		/// Формирование запроса о правах доступа пользователя
		/// </summary>
		/// <param name="dataManager">Источник данных</param>
		/// <param name="userID">Пользователь</param>
		/// <param name="roles">Его роли</param>
		/// <param name="rightID">Право доступа</param>
		/// <returns>Конструктор запроса</returns>
		private static IReadQuery MakeUserRightsRequest(IDataManagerEx dataManager, long userID, IEnumerable<long> roles, long rightID)
		{
			// Matches MEMBERRIGHTS rows whose MemberID is the user or one of its roles and whose
			// RightID is the requested right. Only MemberID is selected because callers only count
			// the rows.
			IEntity memberRightsEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity("MEMBERRIGHTS");
			// Appending the user ID lets direct grants and role grants be checked in a single IN
			// list; for example, roles [3, 7] and user 10 give IN (3, 7, 10). The caller's
			// collection is copied, not modified.
			List<long> allRoles = new List<long>(roles) {userID};
			AttributeConstraint rolesConstraint = new AttributeConstraint(
				ConstraintOperations.In,
				memberRightsEntity.GetAttribute("MemberID"),
				allRoles);

			AttributeConstraint loginRightConstraint = new AttributeConstraint(
				ConstraintOperations.Equal,
				memberRightsEntity.GetAttribute("RightID"),
				rightID);

			ReadQuery query = new ReadQuery(memberRightsEntity, rolesConstraint);
			query.AddConstraint(loginRightConstraint);

			query.AddAttribute("MemberID");
			return query;

		}

		/// <summary>
		/// Формирование запроса о правах доступа пользователя для объекта
		/// </summary>
		/// <param name="dataManager">Источник данных</param>
		/// <param name="userID">Пользователь</param>
		/// <param name="roles">Его роли</param>
		/// <param name="objectId">Объект</param>
		/// <param name="rightID">Право доступа</param>
		/// <returns>Конструктор запроса</returns>
		private static IReadQuery MakeObjectUserRightsRequest(IDataManagerEx dataManager, long userID, IEnumerable<long> roles, long objectId, long rightID)
		{
			// Applies the same membership and right filters as MakeUserRightsRequest, but against
			// RIGHT, and also narrows the result to the object by its ID attribute.
			IServerEntity memberRightsEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity("RIGHT");
			List<long> allRoles = new List<long>(roles) { userID };
			AttributeConstraint rolesConstraint = new AttributeConstraint(
				ConstraintOperations.In,
				memberRightsEntity.GetAttribute("MemberID"),
				allRoles);

			AttributeConstraint loginRightConstraint = new AttributeConstraint(
				ConstraintOperations.Equal,
				memberRightsEntity.GetAttribute("RightID"),
				rightID);
			AttributeConstraint loginRightObject = new AttributeConstraint(
				ConstraintOperations.Equal,
				memberRightsEntity.GetAttribute("ID"),
				objectId);

			ReadQuery query = new ReadQuery(memberRightsEntity, rolesConstraint);
			query.AddConstraint(loginRightConstraint);
			query.AddConstraint(loginRightObject);

			query.AddAttribute("MemberID");
			return query;

		}

		/// <summary>
		/// Формирование запроса о доступе к праву в целом (глобально)
		/// </summary>
		/// <param name="dataManager">Источник данных</param>
		/// <param name="rightID">Идентификатор права</param>
		/// <returns>Конструктор запроса</returns>
		private static IReadQuery MakeMainRightsRequest(IDataManagerEx dataManager, long rightID)
		{
			// Selects the Enabled flag of the RIGHTLIST row whose DatabaseID equals the right ID;
			// callers read only the first row.
			IEntity memberRightsEntity = dataManager.RepositoryManager.CurrentRepository.GetEntity("RIGHTLIST");
			AttributeConstraint loginRightConstraint = new AttributeConstraint(
				ConstraintOperations.Equal,
				memberRightsEntity.GetAttribute("DatabaseID"),
				rightID);

			ReadQuery query = new ReadQuery(memberRightsEntity, loginRightConstraint);
			query.AddAttribute("Enabled");
			return query;
		}

		/// <summary>
		/// Проверка доступа к праву, предоставленному для объекта
		/// </summary>
		/// <param name="dataManager">Источник данных</param>
		/// <param name="userID">Идентификатор пользователя</param>
		/// <param name="roles">Его роли</param>
		/// <param name="objectId">Объект которые подпровреяются на право</param>
		/// <param name="rightID">Идентификатор права</param>
		/// <returns>true - в случае наличия прав</returns>
		public static bool HasObjectRight(IDataManagerEx dataManager, long userID, IEnumerable<long> roles, long objectId, long rightID)
		{
			// A positive objectId checks the grant on that object; zero or a negative value falls
			// back to the general grant, which is how HasRight's -1 is handled.
			IReadQuery request = objectId > 0 ? MakeObjectUserRightsRequest(dataManager, userID, roles, objectId, rightID) : MakeUserRightsRequest(dataManager, userID, roles, rightID);
			
			DataTable table;
			try
			{
				table = SimpleDataLoader.GetData(dataManager, request).DataTable;
			}
			catch (Exception e)
			{
				log.Warn("Не удалось прочитать данные о ролях пользователя", e);
				return false;
			}
			// Сейчас права бывают только двух видов:
			//		доступно - присутствует в списке таблицы MEMBERRIGHTS
			//		закрыто - отсутствует в списке таблицы MEMBERRIGHTS

			bool result = table.Rows.Count > 0;

			return result;
		}

		/// <summary>
		/// Проверка прав пользователя
		/// </summary>
		/// <param name="dataManager">Источник данных</param>
		/// <param name="userID">Идентификатор пользователя</param>
		/// <param name="roles">Его роли</param>
		/// <param name="rightID">Идентификатор права</param>
		/// <returns>true - в случае наличия прав</returns>
		public static bool HasRight(IDataManagerEx dataManager, long userID, IEnumerable<long> roles, long rightID)
		{
			// -1 selects the non-object query in HasObjectRight.
			return HasObjectRight(dataManager, userID, roles, -1, rightID);
		}

		/// <summary>
		/// Проверка доступности права (права можно выключить)
		/// </summary>
		/// <param name="dataManager">Источник данных</param>
		/// <param name="rightID">Идентификатор права</param>
		/// <returns><value>True</value> если право доступно</returns>
		public static bool HasMainRight(IDataManagerEx dataManager, long rightID)
		{
			// A right is available only when its RIGHTLIST row has Enabled equal to "+"; a missing
			// row or a failed read yields false.
			IReadQuery request = MakeMainRightsRequest(dataManager, rightID);

			DataTable table;
			try
			{
				table = SimpleDataLoader.GetData(dataManager, request).DataTable;
			}
			catch(Exception e)
			{
				log.Warn("Не удалось прочитать данные о доступности права", e);
				return false;
			}

			
			if (table != null && (table.Rows.Count != 0))
			{
				return table.Rows[0]["Enabled"].ToString() == "+";
			}
			return false;
		}
		#endregion
	}
}
