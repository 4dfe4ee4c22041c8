using System;
using System.Collections.Generic;

using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
   /// <summary>
   /// Представляет информацию о пользователе, который на клиентской 
   /// стороне связан с данными сессии.
   /// </summary>
   public interface IUserData :
      IMacroProviderEx, ICachedItem
   {
      /// <summary>
      /// Идентификатор сессии текущего пользователя на сервере (возвращается методом Connect интерфейса IDataManager).
      /// </summary>
      long SessionID { get; set; }
      /// <summary>
      /// Версия клиента.
      /// </summary>
      Version ClientVersion { get; set; }
      /// <summary>
      /// Идентификатор пользователя.
      /// </summary>
      long PhysiсalUserID { get; set; }

      /// <summary>
      /// Идентификатор пользователя.
      /// </summary>
      long ID { get; }

      /// <summary>
      /// Login пользователя.
      /// </summary>
      string Login { get; }
      /// <summary>
      /// Уровень доступа пользователя.
      /// </summary>
      long AccessLevel { get; }
      /// <summary>
      /// Идентификатор каталога-подразделения, к которому относится пользователь.
      /// </summary>
      long Department { get; }
      /// <summary>
      /// Макрос, представляющий все группы пользователя (включая 
      /// всевозможные группы, associated с пользователем).
      /// Предназначен для использования в текстах запросов.
      /// </summary>
      string ViewerEntry { get; }
      /// <summary>
      /// Идентификатор пользователя, который отображает
      /// группу, к которой относится данный пользователь.
      /// </summary>
      long RootUserID { get; }
      /// <summary>
      /// String and array forms of the same ID sets: the string form is for query text, the array
      /// form for parameter values.
      /// </summary>
      string UserIDWithVersion { get; }
      IList<long> UserIDWithVersionArray { get; }
      string DepartmentWithResponsible { get; }
      IList<long> DepartmentWithResponsibleArray { get; }
      string UserIDWithRoles { get; }
      IList<long> UserIDWithRolesArray { get; }
      /// <summary>
      /// The user's role IDs.
      /// </summary>
      long[] Roles { get; }
      long LicTypeID { get; }
      /// <summary>
      /// The only settable flag among the account properties here.
      /// </summary>
      bool LoginEnabled { get; set; }

      IList<long> UserAsReceiverArray { get; }
      string UserAsReceiver { get; }

      /// <summary>
      /// Replaces a macro value with the value for this user.
      /// </summary>
      object SubstituteParameterValue(object originValue);

      /// <summary>
      /// Replaces every macro in the query text with this user's values.
      /// </summary>
      string SubstituteAll(string query);

      /// <summary>
      /// Returns a copy of the user data.
      /// </summary>
      IUserData Clone();

      bool IsSystem { get; }

      //дефолтное значение, определенное в БД.
      int MaxRowsInDocList { get; set; }

      //дефолтное значение, определенное в БД.
      int MaxRowsInMailList { get; set; }

      /// <summary>
      /// Switches how keys are handled for databases that use the legacy Guid key format.
      /// </summary>
      bool IsLegacyGuidKeys { get; }

      DataTypesOptions DataTypesOptions { get; }
   }
}
