/*
 * Registers a document in a registration journal. Execute first checks that the journal's document
 * type matches the card. It then builds the registration number and creates the
 * REGISTEREDDOCUMENT_<cardID> row, followed by a DOCUMENTCOPY row and a USERFORCODING row for the
 * current user, all in one transaction that is committed at the end. WriteLDDocCopy reads a system
 * option through GetOption, so creation of the copy row can be switched off. A LoggedException
 * raised inside the transaction is logged and rethrown unchanged; any other exception is wrapped
 * in a ProcessingException carrying the card and journal IDs.
 */
using System;
using System.Collections.Generic;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using System.Reflection;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.Constants.Users;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Регистрация документа
    /// </summary>
    public sealed class RegisterDocumentRequest : WriteRequest
    {
        /// <summary>
        /// ID карточки регистрируемого документа (DOCUMENTCARD)
        /// </summary>
        private readonly long _cardID;
        /// <summary>
        /// ID регистрационного журнала в который регистрируем документ (REQUESTCARD)
        /// </summary>
        private readonly long _journalID;
        /// <summary>
        /// Атрибуты (поля) регистрационной карты
        /// </summary>
        private readonly IDictionary<string, object> _members;
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="container">Контейнер менеджеров.</param>
        /// <param name="user">Информация о пользователе.</param>
        /// <param name="cardID">ID карточки регстрируемого документа (DOCUMENTCARD).</param>
        /// <param name="journalID">ID регистрационного журнала в который регстрируем документ (REQUESTCARD).</param>
        /// <param name="members">Атрибуты (поля) регистрационной карты.</param>
        public RegisterDocumentRequest(IObjectContainer container, IUserData user, long cardID, long journalID, IDictionary<string, object> members)
            : base(container, user, "NEWDOCUMENT", null)
        {
            // Only stores the arguments; the members dictionary is kept as passed and is read
            // later by Execute, so changes the caller makes to it before Execute will be seen.
            _cardID = cardID;
            _journalID = journalID;
            _members = members;
        }
        /// <summary>
        /// Выполнение запроса.
        /// </summary>
        public override void Execute()
        {
            // The repository and the root entity are resolved before the transaction opens; only
            // the writes below run inside it.
            IServerRepository repo = Container.DataManager.RepositoryManager.CurrentRepository;

            // The entity name is built from the card ID, so cardID 7 gives the entity
            // REGISTEREDDOCUMENT_7.
            string rootEntityName = "REGISTEREDDOCUMENT_" + _cardID;
            IServerEntity rootEntity = repo.GetEntity(rootEntityName);
            using (var transaction = Container.DataManager.CreateTransaction())
            {
                try
                {
                    // The document type that GetDocumentTypeID returns for the journal must equal
                    // _cardID; on a mismatch nothing is written and the commit below is never
                    // reached.
                    if (GetDocumentTypeID(_journalID) != _cardID)
                    {
                        throw new ProcessingException(log, "Тип документа {0} не соответствует типу документа для журнала с ID = {1}",
                            _cardID, _journalID);
                    }
                    object o;
                    // TryGetValue leaves o null when the key is absent, and the as-cast yields
                    // null when the value is not a string, so regNumber may be null here.
                    _members.TryGetValue("RegistrationNumber", out o);
                    string regNumber = o as string;
                    // The requested number, possibly null, is handed to RegNumberBuilder together
                    // with the journal ID, and its result replaces the requested value.
                    regNumber = RegNumberBuilder.Build(Container.DataManager, _journalID, regNumber);
                    IServerAttribute atr = rootEntity.GetAttribute("Number");
                    // The creation expression of Number is specialised for this journal: with
                    // journal ID 15, every %ParentRequestID% in the expression becomes 15.
                    string expr = atr.ExprForCreation.Replace("%ParentRequestID%", _journalID.ToString());
                    var mc = new Dictionary<string, object>
                    {
                        {"RegistrationNumber",regNumber},
                        {"ContainerID",_journalID},
                        {"Number",expr}
                    };
                    WriteQuery query = new WriteQuery(rootEntity, null);
                    // RegistrationNumber and Number are computed above, so they are given to
                    // BuildCreateQuery in the doNotCopy set alongside the computed values in mc.
                    var doNotCopy = new HashSet<string> {"RegistrationNumber", "Number"};
                    BuildCreateQuery(query, rootEntity, _members, mc, doNotCopy);
                    query.SetHints(Hints);
                    int newDocumentID = SimpleDataLoader.CreateData(Container.DataManager, query, transaction, User);
                    Response = newDocumentID;
                    // The copy row and the member row need the new document's ID, so they are
                    // written only after CreateData returns it, and inside the same transaction.
                    WriteLDDocCopy(newDocumentID, transaction);
                    WriteMember(newDocumentID, User.ID, transaction);
                    // Commit is the last step, reached only when every write above succeeded.
                    Container.DataManager.CommitTransaction(transaction);
                }
                catch (LoggedException)
                {
                    // A LoggedException is rethrown as it is, so it is not wrapped a second time.
                    log.ErrorFormat("Возникли ошибки при регистрации документа, запрос RegisterDocumentRequest, cardID={0}, journalID={1}. rethrow", _cardID, _journalID);
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure is wrapped with the card and journal IDs and the original
                    // exception as its inner exception.
                    throw new ProcessingException(
                        string.Format("Возникли ошибки при регистрации документа, запрос RegisterDocumentRequest, cardID={0}, journalID={1}", _cardID, _journalID), ex, log);
                }
            }
        }

        /// <summary>
        /// запись в постоянный список тех кто имеет доступ к коду/экземпляру
        /// </summary>
        /// <param name="documentID">ID созданного документа </param>
        /// <param name="userID">ID пользователя</param>
        /// <param name="transaction">Контекст транзакции.</param>
        private void WriteMember(int documentID, decimal userID, ITransactionEntry transaction)
        {
            // Adds a USERFORCODING row linking the new document to the user. OwnerFlag takes its
            // attribute's creation expression, and a false result from CreateData is turned into a
            // ProcessingException.
            var entity = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity("USERFORCODING");
            var queryMember = new WriteQuery(entity, null);
            queryMember.AddAttribute("DocumentID", documentID);
            queryMember.AddAttribute("UserID", userID);
            IServerAttribute flagAttr = entity.GetAttribute("OwnerFlag");
            queryMember.AddTrustedAttribute(flagAttr, flagAttr.ExprForCreation);
            bool result = SimpleDataLoader.CreateData(Container.DataManager, queryMember, transaction);
            if (result == false) throw new ProcessingException("Не удалось создать запись в таблице LDMEMBEROBJECT, запрос RegisterDocumentRequest", log);
        }

        /// <summary>
        /// Создаем DOCUMENTCOPY
        /// </summary>
        private void WriteLDDocCopy(int documentID, ITransactionEntry transaction)
        {
            // GetOption returns an empty string when the option is not defined, so the copy row is
            // created unless the option holds exactly "+".
            string createExemplar = GetOption("NotCreateExemplar");
            if (createExemplar.CompareTo("+") == 0)
            {
                log.Info("Параметр NotCreateExemplar = '+', экземпляр не создаём автоматически");
                return;
            }
            IServerRepository repo = Container.DataManager.RepositoryManager.CurrentRepository;
            string svName = "DOCUMENTCOPY";
            IServerEntity svEnt = repo.GetEntity(svName);
            WriteQuery copyQuery = new WriteQuery(svEnt, null);
            // The int document ID is converted to long before being stored in the copy row.
            copyQuery.AddAttribute("DocumentID", documentID.ConvertToLong());
            // Null members and null extra values are passed, so the copy row gets only the
            // DocumentID set above plus whatever BuildCreateQuery adds for the entity.
            BuildCreateQuery(copyQuery, svEnt, null, null);
            copyQuery.SetHints(Hints);
            SimpleDataLoader.CreateData(Container.DataManager, copyQuery, transaction, User);
        }

        /// <summary>
        /// Значение параметра системы
        /// </summary>
        /// <param name="name">Имя параметра</param>
        /// <returns>Значение параметра системы с указанным именем</returns>
        string GetOption(string name)
        {
            string svName = "OPTION";
            IServerEntity svEnt = Container.DataManager.RepositoryManager.CurrentRepository.GetEntity(svName);
            // Reads the OPTION rows whose Name equals the requested name, fetching only the Value
            // column.
            var query = new ReadQuery(svEnt, AttributeConstraint.Equal(svEnt.GetAttribute("Name"), name));
            var svAttr = svEnt.GetAttribute("Value");
            query.AddAttribute(svAttr);
            var result = SimpleDataLoader.GetData(Container.DataManager, query);
            var table = result.DataTable;
            // A missing option is logged at debug level and reported as an empty string rather
            // than null.
            if (table.Rows.Count == 0)
            {
                log.DebugFormat("GetOption(`{0}`): не задан", name);
                return string.Empty;
            }
            // When several rows match, only the first one is used.
            object o = table.Rows[0][svAttr.Name];
            log.DebugFormat("GetOption(`{0}`): `{1}`", name, o);
            return o.ConvertTo<string>();
        }

        /// <summary>
        /// One static logger, created for the declaring type, is shared by all instances.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
