using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Security.Client;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Операция над объектом (строка OPERATION журнала операций).
    /// </summary>
    [EntityName("OPERATION")]
    public partial class Operation : ObjectList
    {
        private static readonly ILog log =
           LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Operation(DataRow objectData)
            : base(objectData)
        {
        }

        /// <summary>
        /// Записывает в журнал операцию заданного типа над объектом.
        /// </summary>
        /// <param name="obj">Объект, над которым выполнена операция.</param>
        /// <param name="operationTypeName">Имя типа операции.</param>
        /// <param name="state">Состояние объекта после выполнения операции.</param>
        /// <returns><value>true</value>, если сервер вернул ключ операции.</returns>
        public static bool Create(IBusinessObject obj, string operationTypeName, Guid state)
        {
            Guid operationID = DataSource.CreateOperation(null, operationTypeName, state, obj.ModelKey, null, null);
            log.DebugFormat("Create: операция {0} для {1}, ключ {2}", operationTypeName, obj.ModelKey, operationID);
            return operationID != Guid.Empty;
        }

        /// <summary>
        /// Записывает в журнал операцию заданного типа над объектом с кодом ошибки и текстом.
        /// </summary>
        /// <returns><value>true</value>, если сервер вернул ключ операции.</returns>
        public static bool Create(IBusinessObject obj, string operationTypeName, Guid state, int? errorCode, string text)
        {
            Guid operationID = DataSource.CreateOperation(null, operationTypeName, state, obj.ModelKey, errorCode, text);
            log.DebugFormat("Create: операция {0} для {1}, ключ {2}", operationTypeName, obj.ModelKey, operationID);
            return operationID != Guid.Empty;
        }

        /// <summary>
        /// Изменяет состояние операции журнала, найденной по ее ключу в базе данных.
        /// </summary>
        /// <param name="databaseID">Ключ операции в базе данных.</param>
        /// <param name="obj">Объект, над которым выполнена операция.</param>
        /// <param name="operationTypeName">Имя типа операции.</param>
        /// <param name="state">Новое состояние.</param>
        public static void Update(int databaseID, IBusinessObject obj, string operationTypeName, Guid state)
        {
            DataSource.CreateOperation(databaseID, operationTypeName, state, obj.ModelKey, null, null);
        }

        /// <summary>
        /// Находит операции заданного типа и состояния над объектом.
        /// </summary>
        /// <returns>Строки OPERATION с ключом в базе данных (DatabaseID) и типом операции (OPERATIONTYPE).</returns>
        public static List<DataRow> Find(long objectID, string operationTypeName, Guid state)
        {
            return Find(objectID, operationTypeName, state, null);
        }

        /// <summary>
        /// Находит операции заданного типа и состояния над объектом, выполненные по поручению.
        /// </summary>
        public static List<DataRow> Find(long objectID, string operationTypeName, Guid state, long mailID)
        {
            IEntity entity = SessionContext.CurrentContext.RepositoryManager.GetEntity("OPERATION");
            return Find(objectID, operationTypeName, state,
                new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("MailID"), mailID));
        }

        private static List<DataRow> Find(long objectID, string operationTypeName, Guid state, IConstraint mailConstraint)
        {
            IEntity entity = SessionContext.CurrentContext.RepositoryManager.GetEntity("OPERATION");
            var constraint = new GroupConstraint(ConstraintGroups.And,
                new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("UpdObject"), objectID),
                new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("OperationTypeID"),
                    VocabulariesLists.Instance.GetOperTypeIDByName(operationTypeName)),
                new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("OPERATIONSTATE"), GuidHelper.ConvertToInt(state)));
            if (mailConstraint != null)
                constraint.AddSubConstraint(mailConstraint);
            DataSet data = DataSource.GetObjectsList("OPERATION", -1, -1, GroupAttributes.Standart,
                new[] { "DatabaseID", "OPERATIONTYPE" }, ConstraintSaver.ConstraintSave(constraint));
            if (data == null || data.Tables.Count == 0)
                return new List<DataRow>();
            return data.Tables[0].Rows.Cast<DataRow>().ToList();
        }

        /// <summary>
        /// Подписывает операцию: идентификатор типа операции и пользовательские части подписей объектов
        /// подписываются в формате, заданном для типа операции.
        /// </summary>
        /// <param name="operationTypeID">Идентификатор типа операции.</param>
        /// <param name="objectSigns">Подписи объектов операции.</param>
        /// <returns>Подпись операции.</returns>
        public static byte[] Sign(long operationTypeID, params byte[][] objectSigns)
        {
            string operationTypeName = VocabulariesLists.Instance.GetOperTypeNameByID(operationTypeID);
            return SecurityContext.Current.SignBuffer(DataToSign(operationTypeID, objectSigns), VocabulariesLists.Instance.GetOperTypeSignFormat(operationTypeName));
        }

        /// <summary>
        /// Подписываемые данные операции: идентификатор типа операции и пользовательские части подписей объектов.
        /// </summary>
        private static byte[] DataToSign(long operationTypeID, IEnumerable<byte[]> objectSigns)
        {
            var toSign = new MemoryStream();
            GuidHelper.WriteGuidToStream(toSign, GuidHelper.GetGuid(operationTypeID));
            foreach (byte[] objectSign in objectSigns)
            {
                using (SignInfo signInfo = SecurityContext.Current.GetSignInfo(objectSign, false))
                {
                    if (signInfo == null)
                        throw new BusinessLayerException(log, "Не удалось определить длину пользовательской части подписи");
                    toSign.Write(objectSign, 0, signInfo.UserSignLength);
                }
            }
            return toSign.ToArray();
        }
    }
}
