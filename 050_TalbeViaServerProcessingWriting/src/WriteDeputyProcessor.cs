/*
 * Sends the deputy a notification after a deputy record is written. Process runs the base write,
 * then NeedNotifyDeputy checks the sub-action and request attributes. When a notice is needed,
 * NotifyDeputy calls FormNotificationData first. That method fills the name, date and text fields,
 * which FormDeputyPeriod and the instruction row then read. The nested Activator, named in the
 * class attribute, is what creates each instance.
 */
using System;
using System.Collections.Generic;
using TalbeVia.Server.DataLayer;
using TalbeVia.CommonTypes;
using log4net;
using System.Reflection;
using TalbeVia.Server.Repository;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Processing.BusinessRequest;
using TalbeVia.Server.Processing.Instructions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using System.Globalization;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.Writing
{
    /// <summary>
    /// Процессор записи заместителя.
    /// </summary>
    [ProcessorActivator(typeof(Activator))]
    internal class WriteDeputyProcessor : WritingProcessor
    {
        #region Члены

        /// <summary>
        /// One logger shared by every instance, named after the declaring type.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set to DateTime.MinValue when the request attribute is missing or empty;
        /// FormDeputyPeriod treats MinValue as "no date given".
        /// </summary>
        private DateTime _beginDate;
        private DateTime _endDate;
        /// <summary>
        /// FullName loaded for request.User; it is substituted as {0} into the subject and text
        /// formats.
        /// </summary>
        private string _replacedUserName;

        /// <summary>
        /// Тема уведомления.
        /// </summary>
        private string _notificationSubject;

        /// <summary>
        /// Текст уведомления.
        /// </summary>
        private string _notificationText;

        #endregion

        #region Конструторы и завершители

        /// <summary>
        /// Only passes the parent processor to the base class and logs.
        /// </summary>
        public WriteDeputyProcessor(IProcessor parentProcessor) : base(parentProcessor)
        {
            _log.Debug("Конструктор");
        }

        #endregion

        #region Методы

        /// <summary>
        /// Основной метод обработки запроса.
        /// </summary>
        /// <param name="request">Запрос.</param>
        protected override bool Process(TalbeVia.Server.RequestInfo request)
        {
            // The base write runs first, so a notification is considered only after it reports
            // success; a base failure returns its result unchanged.
            bool ret = base.Process(request);
            if (!ret || !NeedNotifyDeputy(request))
                return ret;

            // An exception from NotifyDeputy propagates out of Process instead of returning true.
            NotifyDeputy(request);
            return true;
        }

        /// <summary>
        /// Определяет, нужно ли уведомить пользователя о назначении заместителем.
        /// </summary>
        private bool NeedNotifyDeputy(RequestInfo request)
        {
            // Every CREATE notifies.
            if (Action.SubActionName == "CREATE")
            {
                return true;
            }

            if (Action.SubActionName == "UPDATE")
            {
                // An UPDATE notifies only if BeginDate or EndDate is non-null; since only null is
                // checked, an attribute with an empty value still triggers a notice.
                if (request.RequestXml.GetAttribute("BeginDate") != null || request.RequestXml.GetAttribute("EndDate") != null)
                    return true;
            }

            // Any other sub-action sends nothing.
            return false;
        }

        /// <summary>
        /// Оповещает пользователя о назначении заместителем.
        /// </summary>
        private void NotifyDeputy(RequestInfo request)
        {
            try
            {
                // Must come first: it sets _notificationSubject and _notificationText, which are
                // copied into the row below.
                FormNotificationData(request);

                InstructionDataSet NotificationInstructions = new InstructionDataSet();
                InstructionDataSet.InstructionsRow NotificationInstructionRow = NotificationInstructions.Instructions.NewInstructionsRow();

                // The row carries no ID, parent, order or copies, so all of these are explicitly
                // nulled.
                NotificationInstructionRow.SetF_IDNull();
                NotificationInstructionRow.SetF_ParentIDNull();
                NotificationInstructionRow.SetF_OrderNull();
                NotificationInstructionRow.SetF_CopiesNull();

                NotificationInstructionRow.F_EXECAUDITOR = 0;

                NotificationInstructionRow.F_INITIATOR = request.User.ID;
                NotificationInstructionRow.SetF_ChildCountNull();
                    
                // The receiver is the record's ID attribute from the request, converted to long;
                // the initiator is the requesting user.
                NotificationInstructionRow.F_RECEIVER = CommonUtils.ConvertToLong(request.RequestXml.GetAttribute("ID"));

                NotificationInstructionRow.F_INSTRUCTIONPRIORITY = 2; //Нормальный
                NotificationInstructionRow.F_SendTypeID = 10; //в личный кабинет

                NotificationInstructionRow.F_INSTRUCTIONTYPE = 130; // Вид поручения: Уведомление
                NotificationInstructionRow.SetF_StartDateNull();
                NotificationInstructionRow.SetF_ExecutionDateNull();
                NotificationInstructionRow.SetF_ExecIntervalNull();
                NotificationInstructionRow.F_INSTRUCTIONSTATE = 1;
                NotificationInstructionRow.F_Subject = _notificationSubject;
                NotificationInstructionRow.F_Text = _notificationText;

                NotificationInstructionRow.SetF_ObjectIDNull();
                NotificationInstructionRow.SetF_ATTACHEDDOCUMENTNull();
                NotificationInstructionRow.SetF_VersionCountNull();
                NotificationInstructionRow.SetF_WORKERNull();
                NotificationInstructionRow.SetF_INSTRUCTIONRESULTNull();

                NotificationInstructionRow.F_DeliveryNotice = "-";
                NotificationInstructionRow.F_ConfMessage = "-";

                NotificationInstructions.Instructions.AddInstructionsRow(NotificationInstructionRow);

                // Submitted as a new instruction. SkipReceiversListCheck is set before Execute so
                // the hint applies to this send.
                SendInstructionRequest sendRequest = new SendInstructionRequest(Container, request.User,
                    NotificationInstructions,
                    InstructionEditType.New);
                sendRequest.Hints.SkipReceiversListCheck = true;
                sendRequest.Execute(this);
            }
            catch (Exception)
            {
                // On any failure the save result is marked UnknownFailure and the exception is
                // rethrown, even though base.Process has already succeeded.
                _log.Error("NotifyDeputy: ошибка отправки уведомления.");
                ProcessSaveObjectResult.SetSaveResult(SaveObjectResult.SaveResults.UnknownFailure);
                _log.Debug("Метод NotifyDeputy, выход");
                throw;
            }
        }

        /// <summary>
        /// Loads the requesting user's FullName through a read query, parses both dates, then
        /// builds the subject and text. Each comes from an option value, with a built-in format as
        /// the fallback.
        /// </summary>
        private void FormNotificationData(RequestInfo request)
        {
            //ФИО заменяемого сотрудника
            string tableName = "USER";
            IServerEntity tbl = Action.Entity.Repository.GetEntity(tableName);
            IServerAttribute fullNameAttribute = tbl.GetAttribute("FullName");

            IList<IAttributeEntry<IServerAttribute>> attributesCollection = new List<IAttributeEntry<IServerAttribute>>();
            attributesCollection.Add(new AttributeEntry<IServerAttribute>(fullNameAttribute));

            // Filters USER rows on ID equal to request.User.ID; the single FullName value is read
            // from the collector below.
            AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, tbl.GetAttribute("ID"), request.User.ID, true, false);
            ReadQuery readQuery = new ReadQuery(tbl, attributesCollection, constraint);
            SyncDataCollector data = SimpleDataLoader.GetData(Container.DataManager, readQuery);

            _replacedUserName = data.Item("FullName").Cast<string>();

            //Даты
            string beginDateString = request.RequestXml.GetAttribute("BeginDate");
            // A missing or empty value becomes MinValue. Anything else goes through DateTime.Parse
            // with the current culture, so a bad string throws and NotifyDeputy rethrows it.
            _beginDate = string.IsNullOrEmpty(beginDateString) ? DateTime.MinValue : DateTime.Parse(beginDateString); //парсится по-русски, с учетом настроек пользователя

            string endDateString = request.RequestXml.GetAttribute("EndDate");
            _endDate = string.IsNullOrEmpty(endDateString) ? DateTime.MinValue : DateTime.Parse(endDateString); //парсится по-русски, с учетом настроек пользователя

            // Both texts use {0} for the user name and {1} for the period. Only the UPDATE subject
            // is a format; the CREATE subject is used as is.
            if (Action.SubActionName == "CREATE")
            {
                _notificationSubject = DeputyNotificationHelper.GetOptionValue("DeputyCreatedSubject", "Уведомление о назначении заместителем", Container.DataManager);
                string notificationTextFormat = DeputyNotificationHelper.GetOptionValue("DeputyCreatedText", "Вас назначили заместителем сотрудника {0}.\r\nПериод замещения: {1}.\r\nНазначил: {0}.", Container.DataManager);
                _notificationText = string.Format(notificationTextFormat, _replacedUserName, FormDeputyPeriod());
            }
            else if (Action.SubActionName == "UPDATE")
            {
                string subjectFormat = DeputyNotificationHelper.GetOptionValue("DeputyPeriodUpdatedSubject", "Изменение периода замещения сотрудника {0}", Container.DataManager);
                _notificationSubject = string.Format(subjectFormat, _replacedUserName);
                string notificationTextFormat = DeputyNotificationHelper.GetOptionValue("DeputyPeriodUpdatedText", "Ваш период замещения сотрудника {0} был изменен.\r\nПериод замещения: {1}.\r\nПериод замещения изменил: {0}.", Container.DataManager);
                _notificationText = string.Format(notificationTextFormat, _replacedUserName, FormDeputyPeriod());
            }
        }

        /// <summary>
        /// Builds the period text in ru-ru short-date form. With no dates it returns "Не
        /// определен". With only an end date, today's date is the start, giving "c &lt;today&gt; по
        /// &lt;end&gt;". With only a begin date it gives the open-ended "c &lt;begin&gt;". With
        /// both it gives "c &lt;begin&gt; по &lt;end&gt;".
        /// </summary>
        private string FormDeputyPeriod()
        {
            if (_beginDate == DateTime.MinValue && _endDate == DateTime.MinValue)
            {
                return "Не определен";
            }

            if (_beginDate == DateTime.MinValue)
            {
                return string.Format("c {0} по {1}",
                        DateTime.Now.Date.ToString("d", new CultureInfo("ru-ru")),
                        _endDate.ToString("d", new CultureInfo("ru-ru"))
                    );
            }
            if (_endDate == DateTime.MinValue)
            {
                return string.Format("c {0}",
                        _beginDate.ToString("d", new CultureInfo("ru-ru"))
                    );
            }

            return string.Format("c {0} по {1}",
                    _beginDate.ToString("d", new CultureInfo("ru-ru")),
                    _endDate.ToString("d", new CultureInfo("ru-ru"))
                );
        }
        #endregion

        #region Вложенные классы
        /// <summary>
        /// Ignores processorClass and always returns a new WriteDeputyProcessor with the given
        /// parent.
        /// </summary>
        private class Activator : IProcessorActivator
        {
            IProcessor IProcessorActivator.CreateProcessorInstance(Type processorClass, IProcessor parent)
            {
                return new WriteDeputyProcessor(parent);
            }
        }
        #endregion
    }
}
