/*
 * Builds and sends an internal instruction that tells a deputy they were assigned to replace a
 * user, had the replacement period changed, or were removed from it. Notify first reads the
 * replaced user's full name. It then fills one InstructionDataSet row, taking subject and text
 * from the action, and passes the set to SendInstructionRequest in Add mode. Subject, text and
 * period wording come from OPTION records read by GetOptionValue, with built-in Russian templates
 * as the fallback. A date equal to DateTime.MinValue means that end of the period is unset. Errors
 * raised during Notify are logged and rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Interfaces;
using TalbeVia.Server.Processing.Instructions;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    /// <summary>
    /// Преднаначен для формирования и отправки уведомлений о назначении / снятии с замещения.
    /// </summary>
    public static class DeputyNotificationHelper
    {
        /// <summary>
        /// One logger is shared by every static member and named after the declaring type.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region public

        /// <summary>
        /// The same user both initiates the instruction and is named in it as the person being
        /// replaced; deputyId only becomes the receiver. The dates matter only for Create and
        /// Update, since Delete text has no period.
        /// </summary>
        public static void Notify(long deputyId, IUserData user, DateTime beginDate, DateTime endDate, NotificationAction action, IObjectContainer objectContainer)
        {
            try
            {
                // This runs before the row is built, so a failed name lookup aborts the call
                // before anything is sent.
                string replacedUserName = GetReplacedUserName(user, objectContainer.DataManager);

                // Формирование запроса на отправку нового поручения
                var instructionDataSet = new InstructionDataSet();
                // NewInstructionsRow only creates a row with the table schema. The row joins the
                // table at AddInstructionsRow below, after all fields are set.
                var instructionRow = instructionDataSet.Instructions.NewInstructionsRow();

                // Identity, parent, ordering and count fields are nulled explicitly, leaving them
                // to the send request and storage.
                instructionRow.SetF_IDNull();
                instructionRow.SetF_ParentIDNull();
                instructionRow.SetF_OrderNull();
                instructionRow.SetF_CopiesNull();
                instructionRow.F_EXECAUDITOR = 0;
                instructionRow.F_INITIATOR = user.ID;
                instructionRow.SetF_ChildCountNull();
                instructionRow.F_RECEIVER = deputyId;
                instructionRow.F_INSTRUCTIONPRIORITY = 2;
                instructionRow.F_SendTypeID = 10;

                instructionRow.F_INSTRUCTIONTYPE = 130;
                instructionRow.SetF_StartDateNull();
                instructionRow.SetF_ExecutionDateNull();
                instructionRow.SetF_ExecIntervalNull();
                instructionRow.F_INSTRUCTIONSTATE = 1L; // На контроле
                // Subject and text each query the OPTION entity at least once. For an undefined
                // action both become empty strings instead of throwing.
                instructionRow.F_Subject = GetNotificationSubject(action, replacedUserName, objectContainer.DataManager);
                instructionRow.F_Text = GetNotificationText(action, replacedUserName, beginDate, endDate, objectContainer.DataManager);

                instructionRow.SetF_ObjectIDNull();
                instructionRow.SetF_ATTACHEDDOCUMENTNull();
                instructionRow.SetF_VersionCountNull();
                instructionRow.SetF_WORKERNull();
                instructionRow.SetF_INSTRUCTIONRESULTNull();
                instructionRow.F_DeliveryNotice = "-";
                instructionRow.F_ConfMessage = "-";

                // The row must be in the table before the request is built, because
                // SendInstructionRequest receives the whole dataset.
                instructionDataSet.Instructions.AddInstructionsRow(instructionRow);

                // Отправка нового поручения
                var request = new SendInstructionRequest(objectContainer, user, instructionDataSet, InstructionEditType.Add)
                                  {
                                      Container = objectContainer,
                                      Hints = { SkipReceiversListCheck = true }
                                  };
                // Execute runs inside the try, so any failure in sending reaches the catch block
                // below.
                request.Execute();
            }
            catch
            {
                // The message is logged without the exception object, so the details travel only
                // with the rethrown exception.
                _log.Error("Notify: ошибка отправки уведомления.");
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        #endregion

        #region private

        /// <summary>
        /// Reads the USER entity row whose ID equals user.ID, loading only the FullName attribute,
        /// and casts the value to string.
        /// </summary>
        private static string GetReplacedUserName(IUserData user, IDataManagerEx dataManager)
        {
            var userMeta = dataManager.RepositoryManager.GetEntity("USER");
            var fullNameAttr = userMeta.GetAttribute("FullName");
            var attributesList = new List<IAttributeEntry<IServerAttribute>>
                                     {
                                         new AttributeEntry<IServerAttribute>(fullNameAttr)
                                     };
            // Filters on the USER ID attribute with an equality constraint, so at most the one
            // matching user is expected.
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, userMeta.GetAttribute("ID"), user.ID, true, false);
            var readQuery = new ReadQuery(userMeta, attributesList, constraint);
            var loader = SimpleDataLoader.GetData(dataManager, readQuery);
            return CommonUtils.Cast<string>(loader.Item("FullName"));
        }

        /// <summary>
        /// Получает тему уведомления в зависимости от действия (создание / редактирование / удаление).
        /// </summary>
        /// <param name="action">Действие.</param>
        /// <param name="replacedUserName">ФИО сотрудника, которого замещают.</param>
        /// <param name="dataManager">Менеджер данных.</param>
        /// <returns>Тема уведомления.</returns>
        private static string GetNotificationSubject(NotificationAction action, string replacedUserName, IDataManagerEx dataManager)
        {
            // Only the Update subject has a {0} placeholder for the replaced user's name; Create
            // and Delete subjects are returned unformatted.
            if (action == NotificationAction.Create)
            {
                return GetOptionValue("DeputyCreatedSubject", "Уведомление о назначении заместителем", dataManager);
            }
            if (action == NotificationAction.Update)
            {
                string subject = GetOptionValue("DeputyPeriodUpdatedSubject", "Изменение периода замещения сотрудника {0}",
                                                dataManager);
                // A configured subject without {0} just drops the name. One that uses {1} or
                // higher makes string.Format throw, and Notify then logs and rethrows.
                return string.Format(subject, replacedUserName);
            }
            if (action == NotificationAction.Delete)
            {
                return GetOptionValue("DeputyDeletedSubject", "Уведомление о снятии с замещения", dataManager);
            }
            // Any enum value other than the three named members, such as an integer cast, lands
            // here and gets an empty subject.
            _log.ErrorFormat("Действие не определено: {0}", action);
            return string.Empty;
        }

        /// <summary>
        /// Получает текст уведомления в зависимости от действия (создание / редактирование / удаление).
        /// </summary>
        /// <param name="action">Действие.</param>
        /// <param name="replacedUserName">ФИО сотрудника, которого замещают.</param>
        /// <param name="beginDate">Дата начала периода замещения.</param>
        /// <param name="endDate">Дата конца периода замещения.</param>
        /// <param name="dataManager">Менеджер данных.</param>
        /// <returns>Текст уведомления.</returns>
        private static string GetNotificationText(NotificationAction action, string replacedUserName,
                                                  DateTime beginDate, DateTime endDate, IDataManagerEx dataManager)
        {
            if (action == NotificationAction.Create)
            {
                // Create text uses {0} for the replaced user's name and {1} for the period string
                // that FormDeputyPeriod builds.
                var text = GetOptionValue("DeputyCreatedText",
                                          @"Вас назначили заместителем сотрудника {0}." +
                                              "\r\nПериод замещения: {1}." +
                                              "\r\nНазначил: {0}.", dataManager);
                // Both arguments are always supplied, so a configured template may use {0} and {1}
                // in any order or repeat them.
                return string.Format(text,
                                     replacedUserName,
                                     FormDeputyPeriod(beginDate, endDate, dataManager));
            }
            if (action == NotificationAction.Update)
            {
                // The Update template takes the same two arguments as Create: name as {0}, period
                // as {1}.
                var text = GetOptionValue("DeputyPeriodUpdatedText",
                                          @"Ваш период замещения сотрудника {0} был изменен." +
                                              "\r\nПериод замещения: {1}." +
                                              "\r\nПериод замещения изменил: {0}.", dataManager);
                return string.Format(text,
                                     replacedUserName,
                                     FormDeputyPeriod(beginDate, endDate, dataManager));
            }
            if (action == NotificationAction.Delete)
            {
                var text = GetOptionValue("DeputyDeletedText",
                                          @"Вас сняли с замещения сотрудника {0}." +
                                              "\r\nСнял с замещения: {0}.", dataManager);
                // The Delete text is formatted with the name only, so a configured value that uses
                // {1} would make string.Format throw.
                return string.Format(text, replacedUserName);
            }
            // Same fallback as the subject: log and return an empty text.
            _log.ErrorFormat("Действие не определено: {0}", action);
            return string.Empty;
        }

        /// <summary>
        /// Создает строку с периодом замещения.
        /// </summary>
        /// <param name="beginDate">Дата начала периода замещения.</param>
        /// <param name="endDate">Дата конца периода замещения.</param>
        /// <param name="dataManager">Менеджер данных.</param>
        /// <returns>Строка с периодом замещения.</returns>
        private static string FormDeputyPeriod(DateTime beginDate, DateTime endDate, IDataManagerEx dataManager)
        {
            // MinValue is the marker for a missing date. When both ends are missing, the text
            // comes from the DeputyPeriodUndefined option.
            if (beginDate == DateTime.MinValue && endDate == DateTime.MinValue)
            {
                return GetOptionValue("DeputyPeriodUndefined", "Не определен", dataManager);
            }
            if (beginDate == DateTime.MinValue)
            {
                // With no begin date, today's date stands in as the start. For example, an end of
                // 31.12 gives "c <today> по 31.12.yyyy". All three branches read the same option
                // key, DeputyPeriodFromTo; the open-ended branch passes an empty second argument, so a
                // configured two-placeholder value leaves the end blank there.
                var text =GetOptionValue("DeputyPeriodFromTo", "c {0} по {1}", dataManager);
                return string.Format(text, 
                                     DateTime.Now.Date.ToString("d", new System.Globalization.CultureInfo("ru-ru")), 
                                     endDate.ToString("d", new CultureInfo("ru-ru")));
            }
            // With no end date, the fallback template "c {0}" has no slot for the end, so the
            // empty second argument simply goes unused.
            if (endDate == DateTime.MinValue)
            {
                var text = GetOptionValue("DeputyPeriodFromTo", "c {0}", dataManager);
                return string.Format(text, beginDate.ToString("d", new CultureInfo("ru-ru")), string.Empty);
            }
            // Both dates are set. They are formatted exactly as given with the ru-RU short date
            // pattern, day.month.year, and their order is not checked.
            var text2 = GetOptionValue("DeputyPeriodFromTo", "c {0} по {1}", dataManager);
            return string.Format(text2, 
                                 beginDate.ToString("d", new CultureInfo("ru-ru")), 
                                 endDate.ToString("d", new CultureInfo("ru-ru")));
        }

        /// <summary>
        /// Возвращает значение опции по названию.
        /// </summary>
        /// <param name="optionName">Название опции.</param>
        /// <param name="defaultValue">Значение по-умолчанию (заглушка).</param>
        /// <param name="dataManager">Менеджер данных.</param>
        /// <returns>Строку со значением опции.</returns>
        public static string GetOptionValue(string optionName, string defaultValue, IDataManagerEx dataManager)
        {
            IServerEntity entity = RepositoryManager.GetEntity(dataManager, "OPTION");
            IServerAttribute reqAttr = entity.GetAttribute("Name");
            IServerAttribute resAttr = entity.GetAttribute("Value");
            // Selects OPTION rows whose Name equals optionName, and AddAttribute then restricts
            // the load to the Value attribute.
            var query = new ReadQuery(entity, AttributeConstraint.Equal(reqAttr, optionName));

            query.AddAttribute(resAttr);

            var loader = SimpleDataLoader.GetData(dataManager, query);
            // The value comes back from whichever row the loader exposes; when no row matches, the
            // code relies on Item giving null.
            object val = loader.Item("Value");
            // Only null falls back to the default. Any non-null stored value, even an empty
            // string, replaces it, and ToString turns non-string values into text.
            if (val == null)
            {
                return defaultValue;
            }

            return val.ToString();
        }

        #endregion

        /// <summary>
        /// Selects the subject and text templates. The helpers compare against these three members
        /// only and treat any other value as undefined.
        /// </summary>
        public enum NotificationAction
        {
            Create = 0,
            Update = 1,
            Delete = 2,
        }
    }
}
