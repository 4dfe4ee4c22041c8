/*
 * Logically deletes an outgoing document by changing its State instead of removing its row.
 * Execute finds the document's journal with GetJournalID, treating the document as
 * DocumentType.OutDoc. In a short transaction it then verifies that the user's session may perform
 * the LOGDELDOCUMENT operation in that journal. The write itself goes to an UpdateDocumentRequest,
 * and its Response is passed on as this request's Response. Two private helpers query the
 * document's current editor and whether instructions referring to the document are in work or
 * being edited.
 */
using System.Collections.Generic;
using System.Data;
using log4net;
using System.Reflection;

using TalbeVia.Server.Core.DefaultClasses;
using TalbeVia.Server.DataLayer;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Repository;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using InstructionState = TalbeVia.BusinessObjects.InstructionState;

namespace TalbeVia.Server.Processing.BusinessRequest
{
	/// <summary>
	/// Запрос на логическое удаление документа
	/// </summary>
	public class DeleteDocumentLogicalRequest : WriteRequest
	{
		/// <summary>
		/// ID of the document being deleted; the same value is given to the base constructor as the
		/// object ID of the operation.
		/// </summary>
		private readonly long _documentId;
		/// <summary>
		/// Конструктор запроса
		/// </summary>
		/// <param name="container">Контейнер-посредник, который осуществляет работу с другими классами запроса</param>
		/// <param name="user">Пользователь</param>
		/// <param name="documentID">ID документа</param>
		public DeleteDocumentLogicalRequest(IObjectContainer container, IUserData user, long documentID)
			: base(container, user, "LOGDELDOCUMENT", documentID)
		{
			_documentId = documentID;
		}

		/// <summary>
		/// обработка запроса, придзначено для перекрытия
		/// </summary>
        /// <remarks>Метод может выкинуть исключение</remarks>
		public override void Execute()
		{
            // The journal lookup treats the document as outgoing (DocumentType.OutDoc); a result
            // of zero or less means no journal was found.
            int journalID = GetJournalID(_documentId, DocumentType.OutDoc);

			if (journalID <= 0)
			{
				throw new InternalServerException(string.Format("не удалось найти журнал документа с ИД дока={0}", _documentId), Log);
			}

			using (ITransactionEntry trans = Container.DataManager.CreateTransaction())
			{
				// The right is checked per journal, against the session ID and the operation type
				// name, inside its own transaction; a refusal throws before Complete, so that
				// transaction is left uncompleted.
				bool checkOper = Container.DataManager.CheckOper(OperTypeName, User.SessionID, journalID, trans);
				if (!checkOper)
				{
					throw new AccessDeniedException(string.Format("Пользователь с ИД={0} не имеет право логически удалять документ ИД={1} в журнале ИД={2}",
                        User.ID, _documentId, journalID), Log);
				}
				trans.Complete();
			}

			// The logical deletion is a single property change, State set to 6, with no other
			// fields passed.
			Dictionary<string, object> param = new Dictionary<string, object>
			                              	{
			                              		{"State", 6}
			                              	};
			// The nested request gets the same container and user and also treats the document as
			// OutDoc; it runs after the rights transaction has been completed, not inside it.
			UpdateDocumentRequest upDocRequest = new UpdateDocumentRequest(Container, User, _documentId, param, DocumentType.OutDoc) { Container = Container };
			upDocRequest.Execute();
            // The nested request's Response becomes the result of the deletion.
            Response = upDocRequest.Response;
		}

        /// <summary>
        /// Reads CurEditorID of the OBJECT row whose ID equals the document ID; returns 0 when the
        /// loader gives no DataSet or the first table has no rows.
        /// </summary>
        private long GetEditorId()
        {
            string entityName = "OBJECT";
            IServerEntity entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
            ReadQuery query = new ReadQuery(entity, null);
            IConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("ID"), _documentId, false, true);
            query.AddConstraint(constraint);
            query.AddAttribute(entity.GetAttribute("CurEditorID"));

            // Unlike HasActiveInstructions, this read is made without passing the user.
            DataSet result = SimpleDataLoader.GetData(Container.DataManager, query).Data;
            long editorId = 0;
            if (result != null && result.Tables[0].Rows.Count > 0)
            {
                editorId = DataSetTools.AsLong(result.Tables[0].Rows[0], "CurEditorID");
            }
            return editorId;
        }

        /// <summary>
        /// Looks for INSTRUCTION rows whose ERCID equals the document ID and whose INSTRUCTIONSTATE
        /// is InWork or InProgressEditing. The two state conditions are joined by an OR group,
        /// which is added alongside the ERCID constraint.
        /// </summary>
        private bool HasActiveInstructions()
        {
            string entityName = "INSTRUCTION";
            IServerEntity entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
            ReadQuery query = new ReadQuery(entity, null);
            IConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("ERCID"), _documentId, false, true);
            query.AddConstraint(constraint);
            AttributeConstraint cond1 = new AttributeConstraint(ConstraintOperations.Equal,
                                                                entity.GetAttribute(
                                                                    "INSTRUCTIONSTATE"),
                                                                (int) InstructionState.InWork, false,
                                                                true);
            AttributeConstraint cond2 = new AttributeConstraint(ConstraintOperations.Equal,
                                                                entity.GetAttribute(
                                                                    "INSTRUCTIONSTATE"),
                                                                (int) InstructionState.InProgressEditing, false,
                                                                true);
            GroupConstraint group = new GroupConstraint(ConstraintGroups.Or, cond1, cond2);
            query.AddConstraint(group);
            // Only ID is selected because the result depends only on whether any row comes back.
            query.AddAttribute(entity.GetAttribute("ID"));

            DataSet result = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
            // True when at least one matching instruction exists.
            return result.Tables[0].Rows.Count > 0;
        }

		/// <summary>
		/// Лог
		/// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
