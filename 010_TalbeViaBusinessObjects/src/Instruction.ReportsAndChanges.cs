/*
 * Builds report instructions from an existing instruction, links instructions with their reports,
 * redirects, restores archived notices, computes execution dates and intervals, and stages pending
 * changes into typed data tables for the server. ApplyChanges drives the staging: it empties
 * tbInstruction and the dsInstruction tables, then calls PrepareChanges once per receiver, or once
 * with no receiver, and each call appends one Instructions row built from a personal instruction's
 * attributes. After the rows exist, ApplyChanges fills the first Instructions row and the FILES
 * table, then accepts changes. PrepareChanges and AdjustExecDateInterval both rely on CalcExecDate
 * and CalcExecInterval, whose results also depend on the ExecFromCurrentDate and NotCountFreeDays
 * options.
 */
namespace TalbeVia.BusinessObjects
{
    using CommonConstants = TalbeVia.CommonConstants;
    using TalbeVia.BusinessObjects.Base;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.Exceptions;
    using TalbeVia.BusinessObjects.Utils;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Client.Core.Utils;
    using TalbeVia.Common.Client.ApiInterfaces;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.GuiBase;
    using TalbeVia.Repository;
    using Common.Interfaces.Exceptions;
    using log4net;
    using ServerTypes = TalbeVia.CommonTypes.ServerTypes;

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
    using Common.Interfaces.CommonTypes;

/// <summary>
/// Класс мета-описания поручений
/// </summary>
/// <remarks>Поручения и задачи зарегистрированы как Entity и используют генерику и ObjectManager</remarks>
public sealed partial class Instruction : ObjectList, IInstruction, INotification
{
    #region Методы для работы с отчетами

    /// <summary>
    /// Создает и возвращает инстанс-отчета, связанного с данным поручением
    /// </summary>
    /// <returns></returns>
    [Obsolete("Используйте IInstruction.CreateReport()")]
    public Instruction CreateReport()
    {
        // DataTable.Clone copies only the schema, so the report gets a table with the
        // instruction's columns but none of its rows.
        DataTable reportInfo = InstructionData.Tables[InstructionEntityName].Clone();

        DataRow newRow = reportInfo.NewRow();
        //настраиваем новый объект
        newRow.ItemArray = InstructionData.Tables[InstructionEntityName].Rows[0].ItemArray;
        // The new row starts as a copy of the instruction's first row; it gets a fresh ID and its
        // document links are cleared, so the report does not point at the instruction's document.
        newRow.Set("ID", BusinessObject.GenerateNewID());
        newRow["DocumentContainer"] = null;
        newRow["DocumentNumber"] = null;
        // The registration date is reset to DateTime.MinValue rather than to null.
        newRow["DocumentRegDate"] = DateTime.MinValue;
        newRow["DocumentRegistrationNumber"] = null;
        newRow["AttachedEntityName"] = null;

        newRow.Set("DocumentID", null);

        newRow["DeliveryNotice"] = "-";

        // The subject is derived from this instruction's subject, and the report text starts out
        // empty.
        string subject = GenerateReportSubject(Subject);
        newRow["Subject"] = subject;
        newRow["Text"] = "";
        // Flags are stored as "+" or "-" strings: ReportFlag "+" marks the row as a report, and
        // UseControl "-" turns control off.
        newRow["ReportFlag"] = "+";
        newRow["UseControl"] = "-";
        newRow["StateName"] = "+";
        // The numeric state is set to MailState.INWORK, and the display and resource name columns
        // are written to match it.
        newRow.SetRowValue("State", CommonConstants.MailState.INWORK);
        newRow["StateName"] = "В работе";
        newRow["StateNameRaw"] = "В работе";
        newRow["StateNameResName"] = "MS_INWORK";
        newRow["StateNameResRaw"] = "MS_INWORK";

        newRow["Result"] = null;

        
        // Both type ID columns receive the same value so that they agree.
        newRow["InstructionTypeName"] = "Отчет";
        newRow.Set("InstructionTypeID", 132);
        newRow.Set("INSTRUCTIONTYPE", 132);
        newRow["Kind"] = "Уведомление";
        // The creation, start and execution dates are all set to the current time, and the current
        // user becomes both creator and initiator.
        newRow["CreateDateTime"] = DateTime.Now;
        newRow["StartDate"] = DateTime.Now;
        newRow["ExecutionDate"] = DateTime.Now;
        newRow["CreatorName"] = ObjectManager.Instance.CurrentUser.Name;
        newRow.SetRowValue("CreatorID", ObjectManager.Instance.CurrentUser.UserID);
        newRow["InitiatorName"] = ObjectManager.Instance.CurrentUser.Name;
        newRow.Set("InitiatorID", ObjectManager.Instance.CurrentUser.UserID);

        // The report goes to the ReportReceiverID user when one is set; otherwise it goes back to
        // the creator of this instruction.
        Guid reportReceiverID = this.ReportReceiverID;
        if (reportReceiverID != Guid.Empty)
        {
            //Уже указан пользователь - установим его имя
            newRow["ReceiverName"] = this.Attributes["ReportReceiverName"].ToString();
            newRow.Set("ReceiverID", reportReceiverID);
        }
        else
        {
            //Пользователь не указан получателем отчота является создатель поручения
            newRow["ReceiverName"] = this.Attributes.GetString("Creator");
            newRow.Set("ReceiverID", this.Attributes.GetLong("CreatorID"));            
        }
        // The report's own report-receiver fields and read date are cleared, so the new report has
        // no report target and no read date.
        newRow["ReportReceiverName"] = DBNull.Value;
        newRow.Set("ReportReceiverID", Guid.Empty);                       
        newRow["ReadDate"] = DBNull.Value;

        // The row is added to the cloned table so that it belongs to a table with the instruction
        // schema before CreateFromRow wraps it.
        reportInfo.Rows.Add(newRow);

        Instruction resultObj = (Instruction)CreateFromRow(newRow);

        // The report is linked back to this instruction and flagged as a newly created report.
        resultObj.RelationObject = this;
        resultObj.isNewReport = true;

        return resultObj;
    }

    /// <summary>
    /// Загружает данные об отчете, связанном с поручением из источника данных, и возвращает 
    /// </summary>
    /// <returns>Возвращает найденный отчет или null, если отчета нет</returns>
    public IReport GetReport()
    {
        // Returns null when LoadReportForTask finds no report for this instruction's ID.
        Instruction result = LoadReportForTask(this.ID);

        // Ставим для нового отчета связь с поручением
        if(result != null) result.RelationObject = this;

        return result;
    }

    public Instruction GetReportInstruction()
    {
        Instruction result = null;

        // Returns null when there is no related object. Otherwise both objects end up pointing at
        // each other. For example, for an instruction A linked to R: result = R, R.RelationObject
        // = A, R is fully loaded, and then A.RelationObject = R. When this object is itself a
        // report, it is returned, and its related object is linked back to it.
        if (RelationObject != null)
        {
            if(!IsReport)                
            {   
                result = RelationObject;
                result.RelationObject = this;
                result.FullDataLoad();
            }
            else 
                result = this;

            result.RelationObject.RelationObject = result;
        }

        return result;
    }

    #endregion

    #region Методы для работы с перенаправлением (Forward)
    /// <summary>
    /// Создает новое перенаправленное поручение заданного типа
    /// </summary>
    /// <returns></returns>
    public IProject<IInstruction> Redirect(IBusinessObject instructionType)
    {
        // The type name and ID are read from the passed type object; the forward is created with
        // the redirectedMessageText field as its text.
        string redirectedInstructionTypeName = instructionType.Attributes.GetString("InstructionTypeName");
        var redirectedInstructionTypeId = instructionType.Attributes.GetLong("ID");
        IInstruction result = CreateForwardedInstruction(true, redirectedInstructionTypeName, redirectedInstructionTypeId, redirectedMessageText);
        return result.AsProject();
    }
    #endregion

    #region Методы для работы с ГУИ отображением оповещений


    public void MoveToArchive() 
    {
        MoveNoticeToArchive();
    }

    public void RestoreNoticeFromArchive()
    {
        // A restore is allowed only for a notice in the Read state with no control, not flagged as
        // a report, and whose receiver is the current user or their replacer; in every other case
        // it throws.
        int  state  = Attributes.GetInt("State");
        string useControl = Attributes.GetString("UseControl");
        string report = Attributes.GetString("ReportFlag");
        
        if (state == (int)InstructionState.Read && useControl == "-" && report == "-" && CurrentUserOrReplacerIsReceiver)
        {
            // While the server writes MOVEDTOFOLDER for this UID, the object is held in the
            // Updating state; it returns to Unchanged once the update call comes back.
            State = ObjectState.Updating;
            var attrs = new NameValueCollection(1) { { "State", ((int)CommonConstants.MailState.MOVEDTOFOLDER).ToString()} };
            BusinessObject.DataSource.UpdateInstruction(UID, attrs);
            State = ObjectState.Unchanged;
        }
        else
            throw new BusinessLayerException(log, "Восстанавливать из архива можно только уведомления в состоянии [Принято] и текущий пользователь должен являться получателем.");
    }

    /// <summary>
    /// The object itself is the project view.
    /// </summary>
    IProject<IInstruction> INotification.AsProject()
    {
        return this;
    }
    #endregion

    #region IInstruction
    public IBusinessObject ExecAuditor 
    {
        get
        {
            return GetReference("EXECAUDITOR");
        }
        set
        {
            // The setter casts the value to IIdentifiableBusinessObject, so a non-null value of
            // any other type throws InvalidCastException.
            this.SetReference("EXECAUDITOR", (IIdentifiableBusinessObject)value);
        }
    }

    public bool ReportToExecutive
    {
        get
        {
            // The flag is decoded from SendTypeId each time the property is read; nothing is
            // cached.
            SendTypeBuilder descriptor = new SendTypeBuilder(SendTypeId);
            return descriptor.ReportToResposibleExecutive;
        }
        set
        {
            // Turning the flag on also turns on HasResponsibleExecutive, while turning it off
            // leaves that setting as it was; the rebuilt descriptor is then written back through
            // SetSendType.
            SendTypeBuilder descriptor = new SendTypeBuilder(SendTypeId);

            descriptor.ReportToResposibleExecutive = value;
            if (value)
                descriptor.HasResponsibleExecutive = true;
            SetSendType(descriptor);
        }
    }

    public System.DateTime ExecutionBegin
    {
        // ExecutionBegin and ExecutionEnd are views of the StartDate and ExecutionDate attributes.
        get { return Attributes.GetDateTime("StartDate"); }
        set { Attributes["StartDate"] = value; }
    }
    public System.DateTime ExecutionEnd
    {
        get { return Attributes.GetDateTime("ExecutionDate"); }
        set { Attributes.Add("ExecutionDate", value); }
    }

    IProject<IInstruction> IInstruction.AsProject()
    {
        return this;
    }

    /// <summary>
    /// Список файлов отчетной папки документа
    /// </summary>
    IList<IInstructionLink> IInstruction.Sheafs { get; set; }
    #endregion

    #region Методы для работы с общим механизмом операций
    /// <summary>
    /// Maps server validation reason codes to localized messages from the MessagesGroup resources.
    /// An unknown code is logged and returns an empty string, and the caller treats that as a
    /// signal to keep the exception's own message.
    /// </summary>
    private string ParseFaultSubCode(string faultSubCode)
    {
        switch (faultSubCode)
        {
            case "ReportHasNoDocument":
                return TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgReportDocumentRequied");
            case "ReportHasNoText":
                return TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgReportTextRequied");
            case "ReportHasNoTextAndDocument":
                return TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgReportDocumentAndTextRequied");
            case "ReportHasNoTextOrDocument":
                return TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgReportDocumentOrTextRequied");
            default:
                log.Warn("ParseFaultSubCode: неопределенно значение детализированного кода.");
                return string.Empty;
        }
    }

    /// <summary>
    /// Always runs the Report edit type with the given option. The ValidationException catch must
    /// come before the general one. A validation failure is rethrown with the localized text when
    /// its reason is known, and every other exception is wrapped with a generic message.
    /// </summary>
    private long ExecuteOperationOverInstruction(ServerTypes.InstructionEditTypeOptions option)
    {
        try
        {
            
            long result = OperInstruction(ServerTypes.InstructionEditType.Report, option);
            return result;
        }
        catch (ValidationException ex)
        {
            string subMessage = ParseFaultSubCode(ex.Reason);

            
            if (string.IsNullOrEmpty(subMessage))
                throw new InstructionException(ex.Message, ex, log);
            else
                throw new InstructionException(subMessage, ex, log);
        }
        catch (Exception ex)
        {
            string message = "Ошибка при выполнении операции над поручением";
            throw new InstructionException(message, ex, log);
        }
    }
    #endregion

    #region Методы для реализации операций со справочником

    /// <summary>
    /// The staged tables are emptied first, so repeated calls do not pile up rows or files from an
    /// earlier call.
    /// </summary>
    public void ApplyChanges()
    {
        //очищаем данные
        tbInstruction.Clear();
        dsInstruction.Operations.Clear();
        dsInstruction.INSTRUCTIONESIGNS.Clear();

        int indexRecord = 0;

        SendTypeBuilder sendType = new SendTypeBuilder(SendTypeId);
        // The send type is re-applied from the current SendTypeId, with the chain flag inverted.
        SetSendType(!sendType.IsChain, sendType.HasResponsibleExecutive);
        

        // With no receivers, one row is prepared at index 0. Otherwise each receiver gets the next
        // index: three receivers give rows 0, 1 and 2. PrepareChanges appends to ReceiverList only
        // when the list is empty, so the list is never changed during this loop.
        if (ReceiverList.Count == 0)
        {
            PrepareChanges(null, indexRecord);//0
        }
        else
        {
            foreach (var receiver in ReceiverList)
            {
                PrepareChanges(receiver, indexRecord);
                indexRecord++;
            }
        }

        // At least one PrepareChanges call has run by this point, so tbInstruction has a first
        // row; its ID becomes the client ID of the first Instructions row.
        long docId = tbInstruction[0].F_ID;
        dsInstruction.Instructions[0].F_ClientID = docId;
        dsInstruction.Instructions[0].F_EXECAUDITOR = ExecAuditorID.ConvertToLong();

        #region Установка связи с документом в случае если документ не связан с поручением
        // A nonzero DocumentCopyId overrides the object the first Instructions row is linked to.
        if (this.DocumentCopyId != 0)
        {
            dsInstruction.Instructions[0].F_ObjectID = this.DocumentCopyId;
        }
        #endregion

        #region Привязка всех файлов поручения (в том числе и ранее заведенных) к операции
        // FILES is rebuilt from every row of the file list, earlier ones included; each row
        // contributes only its ID.
        dsInstruction.FILES.Clear();
        
        if (IObjectListExtender._GetContent(this[ListName]) != null)
        {
            foreach (DataRow row in IObjectListExtender._GetContent(this[ListName]).Rows)
            {
                InstructionDataSet.FILESRow newRow = dsInstruction.FILES.NewFILESRow();
                newRow.F_FileID = row.AsLong("ID");
                dsInstruction.FILES.AddFILESRow(newRow);
                newRow.AcceptChanges();
            }
        }
        #endregion

        dsInstruction.AcceptChanges();

        // Only personal instructions in the Changed state are reset to Unchanged; those in other
        // states are left as they are.
        foreach (KeyValuePair<System.Guid, Instruction> item in PersonalInstructions)
        {
            BusinessObject reciever = item.Value;
            ObjectState recieverState = reciever.State;

            if (recieverState == ObjectState.Changed)
            {
                reciever.State = ObjectState.Unchanged;                
            }                
        }
    }



    #endregion

    #region Расчет сроков исполнения
    void AdjustExecDateInterval(Guid id)
    {
        Instruction instruction;
        // Looks up the receiver's personal instruction first and falls back to the shared entry
        // stored under Guid.Empty.
        if (!PersonalInstructions.TryGetValue(id, out instruction))
            PersonalInstructions.TryGetValue(Guid.Empty, out instruction);
        var attributes = instruction.Attributes;

        // Does nothing when the instruction has no ExecIntervalType attribute, and nothing for
        // instructions that are not tasks.
        if (!attributes.Contains("ExecIntervalType"))
            return;

        if (IsTask)
        {
            var t = GetAttrbuteValue(id, "ExecIntervalType");
            // A missing interval type is passed to the builder as int.MinValue.
            var builder = new ExecIntervalTypeBuilder(t == null ? int.MinValue : (int)Convert.ChangeType(t, typeof(int)));
            if (builder.ExecIntervalType != (ExecIntervalType)(-1))
            {
                // With a set interval type, the interval is recomputed only when
                // ExecFromCurrentDate is off, an ExecutionDate exists and the dates are not fixed.
                // CalendarDates selects the notCountFreeDays mode, and a null result is stored as
                // a null ExecInterval.
                bool forceExecFromCurrentTime = Options.GetBool("ExecFromCurrentDate");
                if (forceExecFromCurrentTime)
                    return;
                //дата исполнения должна быть определена после выбора типа исполнения/регистрации 
                if (attributes["ExecutionDate"] == null)
                {
                    log.WarnFormat("Отсутствует дата исполнения - невозможно определить длительность поручения: ID={0}", this.ID);
                    return;
                }
                if (builder.FixedDatesSpecified)
                    return;


                int? execInterval = instruction.CalcExecInterval(builder.ExecIntervalType == ExecIntervalType.CalendarDates, false, instruction.ExecutionBegin, instruction.ExecutionEnd, Calendar.Instance);
                if (execInterval.HasValue)
                    attributes.Add("ExecInterval", execInterval.Value);
                else
                    attributes.Add("ExecInterval", null);

            }
            else
            {
                // With the -1 type, the end date is recomputed from now plus the stored
                // ExecInterval, using the NotCountFreeDays option.
                bool notCountFreeDays = Options.GetBool("NotCountFreeDays");
                if (attributes["ExecInterval"] != null)
                {
                    int execInterval = attributes.GetInt("ExecInterval");
                    DateTime execDateTime = Calendar.Instance.GetEndDate(DateTime.Now, execInterval, notCountFreeDays);
                    instruction.ExecutionEnd = execDateTime;
                }
            }
        }
    }

    void AdjustExecDateInterval()
    {
        // Adjusts the Guid.Empty entry when there are no receivers; otherwise each receiver is
        // adjusted by its ID.
        if (ReceiverList.Count == 0)
            AdjustExecDateInterval(Guid.Empty);
        else
        {
            foreach (SubjectInfo reciever in ReceiverList)
                AdjustExecDateInterval(reciever.ID);
        }
    }


    /// <param name="forDisplayOrStore">если true - коли оно нужно для отображения или храннения Дата Окончания НЕ заполняется</param>
    /// <returns></returns>
    public DateTime? CalcExecDate(bool notCountFreeDays, bool forDisplayOrStore, DateTime startDate, int execInterval, CalendarHelper calendarHelper)
    {
        // A zero or negative interval is logged and gives null. For example, execInterval = 0
        // returns null before any option is read.
        if (!(execInterval > 0))
        {
            string logString = string.Format("Длительность должна быть положительной: начало={0}, длительность={1}", startDate.DateTimeToString(), execInterval);
            log.Warn(logString);
            return null;
        }

        // When ExecFromCurrentDate is on, the count starts from now and uses the NotCountFreeDays
        // option instead of the parameter, and it gives null for display or storage. Otherwise the
        // count starts from startDate and uses the notCountFreeDays parameter.
        var execFromCurrentTime = Options.GetBool("ExecFromCurrentDate");
        var freeDays = Options.GetBool("NotCountFreeDays");
        if (execFromCurrentTime)
        {
            if (forDisplayOrStore)
                return null; //т.к. дата окончания не определена

            return (calendarHelper.GetEndDate(DateTime.Now, execInterval, freeDays));
        }
        else
            return (calendarHelper.GetEndDate(startDate, execInterval, notCountFreeDays));
    }

    /// <summary>
    /// An end date earlier than the start, beyond the 500 ms tolerance passed to TimeUtils.Compare,
    /// is logged and gives null.
    /// </summary>
    public int? CalcExecInterval(bool notCountFreeDays, bool forDisplayOrStore, DateTime startDate, DateTime execDateTime, CalendarHelper calendarHelper)
    {
        if (TimeUtils.Compare(execDateTime, startDate, TimeSpan.FromMilliseconds(500)) < 0)
        {
            var logString = string.Format("Дата окончания не может быть \"до\" даты начала: начало={0}, конец={1}", startDate.DateTimeToString(), execDateTime.DateToString());
            log.Warn(logString);
            return null;
        }
        var execFromCurrentTime = Options.GetBool("ExecFromCurrentDate");
        var freeDays = Options.GetBool("NotCountFreeDays");

        // The time of day is dropped from the end date before days are counted, so an end of 17:30
        // counts as midnight of that day.
        execDateTime = this.EraseDayTime(execDateTime);

        // Unlike CalcExecDate, forDisplayOrStore gives null only when ExecFromCurrentDate is off.
        // With the option on, days are counted from now using the NotCountFreeDays option.
        if (execFromCurrentTime)
            return calendarHelper.GetDaysCount(DateTime.Now, execDateTime, freeDays);
        else if (forDisplayOrStore)
            return null;//т.к. длительность не определена и для отображения, и для хранения не нужно
        else
            return calendarHelper.GetDaysCount(startDate, execDateTime, notCountFreeDays);
    }

    /// <summary>
    /// The result keeps only the date, and its Kind is Unspecified.
    /// </summary>
    private DateTime EraseDayTime( DateTime date)
    {
        return new DateTime(date.Year, date.Month, date.Day);
    }

    #endregion

    #region Подготовка изменений

    /// <summary>
    /// Appends one Instructions row to tbInstruction for the given receiver. ApplyChanges passes a
    /// null receiver only when ReceiverList is empty, which this method relies on when it reads the
    /// receiver's ID.
    /// </summary>
    internal void PrepareChanges(SubjectInfo reciever, int indexRecord)
    {
        Guid recieverId = Guid.Empty;
        if (ReceiverList.Count > 0)
        {
            recieverId = (reciever).ID;
        }

        // A row after the first uses that receiver's own personal instruction when one exists;
        // every other row uses the shared Guid.Empty entry, which must be present.
        bool resendReceiver = (indexRecord > 0 && PersonalInstructions.ContainsKey(recieverId));

        Instruction instruction = resendReceiver ? PersonalInstructions[recieverId] : PersonalInstructions[Guid.Empty];

        IAttributeCollection attributes = instruction.Attributes;




        #region Если нет получателей -получателем должен стать "внешний" пользователь
        // With no receivers, the attribute ReceiverID is resolved to a SubjectInfo. The MEMBERS
        // vocabulary is checked first, then a one-row query on OPENVOCABULARY. The result is
        // appended to ReceiverList, so the later Count checks in this same call can already see
        // it.
        if (ReceiverList.Count == 0)
        {
            Guid extendedReceiver = attributes.GetGuid("ReceiverID");
            if (extendedReceiver != Guid.Empty)
            {
                IRuntimeObjectList openMembers = VocabulariesLists.Instance["MEMBERS"];
                var rcvr = openMembers[(CompoundKey)extendedReceiver];

                SubjectInfo subjectInfo = null;
                if (rcvr == null)
                {
                    //Спец. случай с внешними пользователями - требуется загрузить данные о получателе из БД
                    IEntity entity = SessionContext.CurrentContext.RepositoryManager.GetEntity("OPENVOCABULARY");
                    var attr = entity.GetAttribute("ID");
                    var c = new AttributeConstraint(ConstraintOperations.Equal, attr, extendedReceiver);
                    DataSet loadedData = BusinessObject.DataSource.GetObjectsList("OPENVOCABULARY", -1, 1, ServerTypes.GroupAttributes.CheckEntityList, null, c.ConstraintSave(), null);
                    if (loadedData.Tables["OPENVOCABULARY"].Rows.Count > 0)
                    {
                        DataRow memberData = loadedData.Tables["OPENVOCABULARY"].Rows[0];

                        string objectname = memberData.AsString("ObjectName");
                        string shortName = memberData.AsString("Name");
                        string fillName = memberData.AsString("FullName");
                        subjectInfo = new SubjectInfo(extendedReceiver, shortName, fillName, objectname);
                    }
                    else
                    {
                        log.WarnFormat("PrepareChanges: не удалось загрузить получателя: id={0}", recieverId);
                    }
                }
                else
                {
                    // The object type name comes from ObjectTypes when the ObjType ID is found
                    // there; otherwise the member's own ObjectType is used.
                    var objTypeId = rcvr.Attributes.GetLong("ObjType");
                    var objType = ObjectManager.Instance.ObjectTypes.FindByID(objTypeId);
                    string objectname = objType != null ? objType.Name : rcvr.ObjectType;
                    string shortName = rcvr.Attributes.GetString("Name");
                    string fillName = rcvr.Attributes.GetString("FullName");
                    subjectInfo = new SubjectInfo(extendedReceiver, shortName, fillName, objectname);
                }
                if (subjectInfo != null)
                    ReceiverList.Add(subjectInfo);
            }
        }
        #endregion
        var operations = tbInstruction;

        var rec = operations.NewInstructionsRow();

        //Общие атрибуты
        rec.F_DeliveryNotice = RequestReadNotification ? "+" : "-";
        // As elsewhere, boolean options are stored as "+" or "-" strings.
        rec.F_ConfMessage = IsConfedentional ? "+" : "-";
        rec.F_OperationID = attributes.GetLong("OperationID");
        rec.F_INSTRUCTIONTYPE = InstructionTypeID.ConvertToLong();

        
        #region Устанавливаем ID объекта (Нового или Существующего в завивимости от типа цепочки первый он элемент цепочки / Не первый).
        // The first row of a repeated chain takes ParentID, and the first row of a new forward
        // takes ForwardingId; every other row uses this.ID. For example, in a new forward to three
        // receivers, row 0 gets ForwardingId and rows 1 and 2 get this.ID.
        if (IsRepeatedChain && indexRecord == 0)
        {//При создании копированного поручения цепочки - ид должен быть равен ид оригинала
            rec.F_ID = attributes.GetLong("ParentID");
        }
        else if (IsForward && State == ObjectState.New && indexRecord == 0)
        {
            rec.F_ID = ForwardingId;
        }
        else
        {
            rec.F_ID = this.ID;
        }
        #endregion
        long? ID;
        ID = attributes.GetNLong("InitiatorID");
        if (!ID.HasValue)
            rec.SetF_INITIATORNull();
        else
            rec.F_INITIATOR = ID.Value;
        // For a project instruction, the first row gets SendProject and the rest get ProjectState;
        // other instructions store their State attribute.
        if (IsProjectInstruction)
        {//Тип поручения на проект
            rec.F_INSTRUCTIONSTATE = indexRecord == 0 ? (long)InstructionState.SendProject : (long)InstructionState.ProjectState;
        }
        else//Тип поручения не на проект.
            rec.F_INSTRUCTIONSTATE = attributes.GetLong("State");
        // Without a receiver from the list, the attribute ReceiverID is used; if that is also
        // empty, the row is saved with a null receiver and a warning is logged.
        if (recieverId == Guid.Empty)
        {
            recieverId = attributes.GetGuid("ReceiverID");
        }
        if (recieverId == Guid.Empty)
        {
            log.WarnFormat("PrepareChanges: Поручение без получателя. id={0} subj=`{1}` text=`{2}`", UID, Subject, Text);
            rec.SetF_RECEIVERNull();
        }
        else
            rec.F_RECEIVER = recieverId.ConvertToLong();

        // The first row is marked with ChildCount 1 only when there is more than one receiver.
        if (indexRecord == 0 && ReceiverList.Count > 1)
        {
            rec.F_ChildCount = 1;
        }

        #region Атрибуты поручения

        // Both a missing subject and an empty subject are stored as null.
        var value = attributes["Subject"];
        if (value == null)
            rec.SetF_SubjectNull();
        else
            if (string.IsNullOrEmpty(value.ToString()))
                rec.SetF_SubjectNull();
            else
                rec.F_Subject = value.ToString();

        var taskValue = attributes["TASK"];
        if(taskValue == null)
            rec.SetF_TASKNull();
        else
            rec.F_TASK = CommonUtils.ConvertToLong(taskValue);

        value = attributes["Copies"];
        if (value == null)
            rec.SetF_CopiesNull();
        else
        if (string.IsNullOrEmpty(value.ToString()))
            rec.SetF_CopiesNull();
        else
        {
			// Copies are cut to 1024 characters and written back to the attributes, so the object
			// matches what is saved. For example, 1500 characters become the first 1024.
			var copies = value.ToString();
			var col_len = 1024;
			if (copies.Length > col_len)
				copies = copies.Substring(0, col_len);
			rec.F_Copies = copies;
			attributes["Copies"] = copies;
		}

        value = attributes["Text"];
        if (value == null)
            rec.SetF_TextNull();
        else
            if (string.IsNullOrEmpty(value.ToString()))
                rec.SetF_TextNull();
            else
			{
				// Text is cut to 4000 characters in the same way, and the cut text replaces the
				// attribute.
				var text = value.ToString();
				var col_len = 4000;
				if (text.Length > col_len)
					text = text.Substring(0, col_len);
				rec.F_Text = text;
                attributes["Text"] = text;
            }

		#region возможность редактирования даты исполнения для отчетов
        if (IsReport)
        {
            // A report with no ExecutionDate gets the current time in both the attributes and the
            // row; an existing value must be a DateTime for the cast to succeed.
            if (attributes["ExecutionDate"] == null)
            {
                DateTime date = DateTime.Now;
                attributes["ExecutionDate"] = date;
                rec.F_ExecutionDate = date;
            }
            else
            {
                rec.F_ExecutionDate = (DateTime)attributes["ExecutionDate"];
            }
        }
        #endregion
        // A priority of 0 means none was set and is saved as the normal priority.
        rec.F_INSTRUCTIONPRIORITY = attributes.GetLong("INSTRUCTIONPRIORITY") == 0L ? (long)Talbevia.Client.CommonTypes.Constants.InstructionPriorityNormalId : attributes.GetLong("INSTRUCTIONPRIORITY");

        // For tasks the ExecInterval column starts as null. A nonzero interval without a start
        // date is saved as is. With a start date and a type other than -1, a missing end date is
        // computed first; the day count is then computed for storage, which CalcExecInterval
        // returns only when ExecFromCurrentDate is on.
        if (IsTask)
        {
            DateTime? startDate = (DateTime?)attributes["StartDate"];
            DateTime? execDateTime = (DateTime?)attributes["ExecutionDate"];

            var t = GetAttrbuteValue(recieverId, "ExecIntervalType");
            // As in AdjustExecDateInterval, a missing interval type is passed to the builder as
            // int.MinValue.
            var builder = new ExecIntervalTypeBuilder(t == null ? int.MinValue : (int)Convert.ChangeType(t, typeof(int)));

            if (!startDate.HasValue)
                rec.SetF_StartDateNull();
            else
                rec.F_StartDate = startDate.Value;
            if (!execDateTime.HasValue)
                rec.SetF_ExecutionDateNull();
            else
                rec.F_ExecutionDate = execDateTime.Value;

            builder.FixedDatesSpecified = true;

            rec.SetF_ExecIntervalNull();
            if (attributes["ExecInterval"] != null)
            {
                int execInterval = attributes.GetInt("ExecInterval");

                if (execInterval != 0)
                {
                    if (startDate.HasValue)
                    {
                        builder.FixedDatesSpecified = false;
                        if ((int) builder.ExecIntervalType != -1)
                        {
                            if (!execDateTime.HasValue)
                            {
                                // нужно указать, так как будет в дальнейшем использоваться
                                execDateTime = CalcExecDate(builder.ExecIntervalType == ExecIntervalType.CalendarDates, false, startDate.Value, execInterval, Calendar.Instance);
                                rec.F_ExecutionDate = execDateTime.Value;
                            }
                            int? days = CalcExecInterval(builder.ExecIntervalType == ExecIntervalType.CalendarDates, true, startDate.Value, execDateTime.Value, Calendar.Instance);
                            if (days.HasValue)
                                rec.F_ExecInterval = days.Value;
                        }
                        else
                        {// сохраняем сроком не определен
                        }
                    }
                    else
                    {
                        rec.F_ExecInterval = execInterval;
                    }
                }
            }
        
            // The int.MinValue marker means no type and is stored as null; any other ID is
            // converted to a byte, and Convert.ChangeType throws OverflowException outside 0 to
            // 255.
            if(builder.ExecIntervalTypeId != int.MinValue)
                rec.F_ExecIntervalType = (byte)Convert.ChangeType(builder.ExecIntervalTypeId, typeof(byte));
            else
                rec.SetF_ExecIntervalTypeNull();


            // A missing auditor or next-chain ID is saved as null.
            ID = attributes.GetNLong("ExecAuditorID");
            if (!ID.HasValue)
                rec.SetF_EXECAUDITORNull();
            else
                rec.F_EXECAUDITOR = ID.Value;
            ID = attributes.GetNLong("NextChainID");
            if (!ID.HasValue)
                rec.SetF_NextChainIDNull();
            else
                rec.F_NextChainID = ID.Value;
        }
        #endregion

        #region Порядок получателя для choice и star
        // Rows after the first record their position; the first row leaves Order unset.
        if (indexRecord > 0)
        {
            rec.F_Order = indexRecord;
        }
        #endregion

        #region Отчеты
        // The personal instruction's send type is used when its attributes contain SendTypeID, and
        // this instruction's otherwise. IsCommonTask is true for every row except per-receiver
        // resends.
        var descriptor = new SendTypeBuilder(attributes.ContainsKey("SendTypeID") ? instruction.SendTypeId : this.SendTypeId)
        {
            IsCommonTask = !resendReceiver
        };

        // Without a responsible executor, reporting to the responsible executive is switched off
        // in the stored send type.
        if(!this.HasResponsibleExecutor)
        {
            descriptor.ReportToResposibleExecutive = false;
        }


        rec.F_SendTypeID = descriptor.SendTypeID;
        
        //Идентификатор для отчета
        Guid receiverID = indexRecord > 0 && IsReportsToResponsExec && this.HasResponsibleExecutor ? ReceiverList.FirstReceiver.ID :
                         instruction.ReportReceiverID;

        // For rows after the first that report to the responsible executive, and only when one
        // exists, the report receiver is the first receiver; otherwise it is the instruction's
        // ReportReceiverID. An empty ID is stored as null.
        if (receiverID == Guid.Empty)
        {
            rec.SetF_REPORTRECEIVERNull();
        }
        else
        {
            rec.F_REPORTRECEIVER = receiverID.ConvertToLong();
        }
        // A nonzero DocumentID fills the attached document and object columns, and the version
        // count becomes the file list row count, or 0 when there is no list; otherwise all three
        // columns are null.
        long docID = attributes.GetLong("DocumentID");
        if (docID != 0)
        {
            rec.F_ATTACHEDDOCUMENT = docID;
            rec.F_ObjectID = docID;
            rec.F_VersionCount = IObjectListExtender._GetContent(this[ListName]) != null ? IObjectListExtender._GetContent(this[ListName]).Rows.Count : 0;
        }
        else
        {
            rec.SetF_ATTACHEDDOCUMENTNull();
            rec.SetF_ObjectIDNull();
            rec.SetF_VersionCountNull();
        }
        #endregion

        operations.AddInstructionsRow(rec);
    }

    /// <summary>
    /// Accepts pending changes on every personal instruction and on the Instructions table.
    /// </summary>
    public void AcceptInstructionDataChanges()
    {
        foreach (var item in PersonalInstructions)
            item.Value.AcceptChanges();

        dsInstruction.Instructions.AcceptChanges();
    }
    #endregion
}
}
