/*
 * Builds and edits InstructionDataSet tables for instructions and reports from web-service request
 * objects, and answers per-user access and state questions about instruction rows. Requests come
 * in through TransformInstruction or UpdateInstructionTable. These create or update one row for
 * the main instruction and one per co-executor, fill the shared fields through
 * UpdateComonInstructionFields, and add file, signature, operation and markant rows to the same
 * data set. BuildInstructionHeader and FillInstructionRow go the other way, from rows back to
 * request data or from plain DataRows into typed rows. Rows are told apart by F_Order: the main
 * instruction keeps it null and co-executors get 1, 2, 3 and so on, which IsMainInstruction,
 * GetCurrentOrderList, UpdateMarkands and ChangeExecutionOrder rely on. AdjustInstructionFiles and
 * AddSignatures reject inconsistent file lists or signature combinations by throwing
 * InvalidOperationFault.
 */
using System.Collections.Generic;

namespace BraleMex.Instructions
{
    using log4net;

    using System;
    using System.Data;
    using System.Linq;
    using System.Reflection;

    using TalbeVia.CommonConstants;
    using TalbeVia.CommonTypes;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;
    using TalbeVia.CommonTypes.Extenders;
    using TalbeVia.Common.Interfaces.CommonTypes;
    using TalbeVia.Common.Interfaces.Exceptions;

    using TalbeVia.Web.BusinessLogic;
    using TalbeVia.Web.BusinessLogic.Exceptions.Instructions;
    using TalbeVia.Web.BusinessLogic.Instructions;
    using TalbeVia.Web.BusinessLogic.Utils;

    using TalbeVia.WebServices.Server.Interfaces;
    using TalbeVia.WebServices.Server.Classes;
    // ReSharper    disable   InconsistentNaming

    using BraleMex.Utils;

    /// <summary>
    ///     Вспомогательный класс для поручений
    /// </summary>
    public static class Instruction
    {
        /// <summary>
        ///     Лог
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        ///     Создать поручение
        /// </summary>
        /// <param name="instructionDataSet">
        ///     Таблица поручений, в которую добавляется поручений
        /// </param>
        /// <param name="projectData">
        ///     Данные для создания
        /// </param>
        /// <param name="instruction">
        ///     Исходные данные для создания
        /// </param>
        /// <param name="isMaster">
        ///     Использовать общие поля
        /// </param>
        /// <param name="index">
        ///     Порядк поручения
        /// </param>
        /// <returns>
        ///     Строка с вновь созданным поручением
        /// </returns>
        public static InstructionDataSet.InstructionsRow CreateInstruction(InstructionDataSet instructionDataSet, UpdateInstructionData projectData, UpdateSingleInstructionData instruction, bool isMaster, int index)
        {
            InstructionDataSet.InstructionsRow instructionRow;

            // The row is created from the table's schema but not added to it; callers add it with
            // AddInstructionsRow, as TransformInstruction and UpdateInstructionTable do.
            instructionRow = instructionDataSet.Instructions.NewInstructionsRow();
            // An unspecified document or document copy is passed to SetInstructionDocuments as 0.
            long ERCID = projectData.ERCIDSpecified ? projectData.ERCID : 0;
            long NDXCODE = projectData.DocumentCopyIDSpecified ? projectData.DocumentCopyID : 0;
            instructionRow.SetInstructionDocuments(ERCID, NDXCODE);
            // The main instruction starts in the awaiting-approval state; a co-executor row starts
            // in the state that waits for a co-executor result.
            instructionRow.F_INSTRUCTIONSTATE = isMaster ? (long)MailState.AWAITING_APPROVING : (long)MailState.SO_EXECUTOR_AWAITS_RESULT;
            // processingFV is false here, so per-instruction FileVersion arrays are not turned
            // into FILES rows by this call; TransformInstruction adds the main instruction's files
            // once for the whole set.
            UpdateComonInstructionFields(instructionDataSet, instructionRow, projectData, instruction, false);

            // Only co-executor rows receive an order number; the main row keeps F_Order null,
            // which is how IsMainInstruction and GetCurrentOrderList recognise it.
            if (!isMaster)
            {
                instructionRow.F_Order = index;
            }

            // Signature and operation rows go into the shared data set; index only labels the
            // exception messages raised inside AddSignatures.
            AddSignatures(instructionDataSet, instruction.ESign, index);

            return instructionRow;
        }

        /// <summary>
        ///     Трансформировать поручение
        /// </summary>
        /// <param name="projectData">
        ///     Данные для трансформации
        /// </param>
        /// <returns>
        ///     Трансформированное поручение
        /// </returns>
        public static InstructionDataSet TransformInstruction(UpdateInstructionData projectData)
        {
            var instructionDataSet = new InstructionDataSet();
            // The main instruction is created first with index 0, so it is row 0 of the table;
            // UpdateInstructionTable and GetSoExecutorsInstructions later read row 0 as the main
            // or template row.
            var row = CreateInstruction(instructionDataSet, projectData, projectData.MainInstruction, true, 0);
            instructionDataSet.Instructions.AddInstructionsRow(row);
            // A null co-executor array yields a set holding only the main row.
            if (projectData.CoExecutorInstruction != null)
                for (int i = 0; i < projectData.CoExecutorInstruction.Length; i++)
                {
                    // Co-executors follow in request order with indexes 1..n; for example, three
                    // co-executors get F_Order 1, 2 and 3.
                    row = CreateInstruction(instructionDataSet, projectData, projectData.CoExecutorInstruction[i], false, i + 1);
                    instructionDataSet.Instructions.AddInstructionsRow(row);
                }

            // Only the main instruction's file list is used here. Every row, co-executors
            // included, gets the same F_VersionCount, and the FILES table receives one row per id
            // rather than one per instruction.
            int[] ids = projectData.MainInstruction.FileVersion;
            if (ids != null && ids.Length > 0)
            {
                foreach (var instr in instructionDataSet.Instructions)
                {
                    instr.F_VersionCount = ids.Length;
                }

                // For example, FileVersion [5, 9] gives F_VersionCount 2 on every instruction row
                // and two FILES rows.
                var filesTable = instructionDataSet.FILES;
                foreach (var fileID in ids)
                {
                    var fileRow = filesTable.NewFILESRow();
                    fileRow.F_FileID = fileID;
                    filesTable.AddFILESRow(fileRow);
                }
            }

            // AcceptChanges marks all added rows, in every table of the set, as unchanged before
            // the set is returned.
            instructionDataSet.AcceptChanges();
            return instructionDataSet;
        }

        /// <summary>
        ///     Трансформировать поручение
        /// </summary>
        /// <param name="baseValueTable">
        ///     Таблица с исходными данными
        /// </param>
        /// <param name="addOperationRows">
        ///     Добавить строку с операцией
        /// </param>
        /// <param name="operTypeID">
        ///     Идентификатор операции
        /// </param>
        /// <returns>
        ///     Трансформированное поручение
        /// </returns>
        public static InstructionDataSet TransformInstruction(DataTable baseValueTable, bool addOperationRows, long operTypeID)
        {
            // Each input row becomes one instruction row, in input order. With addOperationRows,
            // each also gets an operation row of type operTypeID pointing at its F_ID. Unlike the
            // request-based overload, no AcceptChanges is called, so the rows stay in the Added
            // state.
            var instructionDataSet = new InstructionDataSet();

            for (int i = 0; i < baseValueTable.Rows.Count; i++)
            {
                var instructionRow = instructionDataSet.Instructions.NewInstructionsRow();
                // FillInstructionRow must run before FillOperationRow, because the operation row
                // reads F_ID from the filled instruction row.
                FillInstructionRow(instructionRow, baseValueTable.Rows[i]);
                instructionDataSet.Instructions.AddInstructionsRow(instructionRow);
                if (addOperationRows)
                {
                    var operationsRow = instructionDataSet.Operations.NewOperationsRow();
                    FillOperationRow(operationsRow, instructionRow, operTypeID);
                    instructionDataSet.Operations.AddOperationsRow(operationsRow);
                }
            }

            return instructionDataSet;
        }

        /// <summary>
        ///     Создать заголовок на основе строки
        /// </summary>
        /// <param name="instruction">
        ///     строка
        /// </param>
        /// <returns>
        ///     Заголовок
        /// </returns>
        public static UpdateInstructionData BuildInstructionHeader(InstructionDataSet.InstructionsRow instruction)
        {
            // Создадим строку с заголовками поручения
            var projectData = new UpdateInstructionData();

            // Идентификатор документа-основания (исходящего или входящего)
            if (instruction.IsF_ATTACHEDDOCUMENTNull() || instruction.F_ATTACHEDDOCUMENT == 0)
                projectData.ERCIDSpecified = false;
            else
            {
                // A null or zero attached document both count as no document; otherwise the value
                // is converted to int with ConvertTo.
                projectData.ERCIDSpecified = true;
                projectData.ERCID = instruction.F_ATTACHEDDOCUMENT.ConvertTo<int>();
            }

            // Тип поручения
            if (instruction.IsF_INSTRUCTIONTYPENull())
            {
                log.WarnFormat("BuildInstructionHeader.Тип поручения не пришел с сервера для поручения id={0}", instruction.F_ID);
                // A missing type becomes -1 and a warning is logged with the row id.
                projectData.InstructionTypeID = -1;

            }
            else
            {
                projectData.InstructionTypeID = instruction.F_INSTRUCTIONTYPE.ConvertTo<int>();
            }

            // Приоритет поручения
            if (instruction.IsF_INSTRUCTIONPRIORITYNull())
            {
                log.WarnFormat("BuildInstructionHeader.Приоритет поручения не пришел с сервера для поручения id={0}", instruction.F_ID);
                // A missing priority becomes 0 after the warning.
                projectData.PriorityID = 0;
            }
            else
            {
                projectData.PriorityID = instruction.F_INSTRUCTIONPRIORITY.ConvertTo<int>();
            }

            // Тип рассылки и доклад ответственному
            int sendTypeID = (int)AsfSendType.ChainType;
            // When the server sent no send type, the chain type id is decoded instead, so the
            // header still carries a send type.
            if (instruction.IsF_SendTypeIDNull())
            {
                log.WarnFormat("BuildInstructionHeader.Тип рассылки поручения не пришел с сервера для поручения id={0}", instruction.F_ID);
            }
            else
            {
                // F_SendTypeID is read directly as an int, with no conversion.
                sendTypeID = instruction.F_SendTypeID;
            }
            // SendTypeBuilder splits the stored id into a sending type and the
            // report-to-responsible flag; CreateSendType builds an id back from the same parts.
            var builder = new SendTypeBuilder(sendTypeID);

            projectData.ReportToExecutive = builder.ReportToResposibleExecutive;
            // Only the four listed sending types are mapped; any other value leaves
            // projectData.SendType at its default.
            switch (builder.SendType)
            {
                case MailSendingTypes.FanWithExecutive:
                    projectData.SendType = SendType.FanWithExecutive;
                    break;
                case MailSendingTypes.Fan:
                    projectData.SendType = SendType.Fan;
                    break;
                case MailSendingTypes.ChainWithExecutive:
                    projectData.SendType = SendType.ChainWithExecutive;
                    break;

                case MailSendingTypes.Chain:
                    projectData.SendType = SendType.Chain;
                    break;

            }

            // Обрабатываем документ-копию (не запрос)
            if (instruction.IsF_ObjectIDNull() || instruction.F_ObjectID == 0)
                projectData.DocumentCopyIDSpecified = false;
            else
            {
                // Same rule as for the document id: null or 0 means no copy.
                projectData.DocumentCopyIDSpecified = true;
                projectData.DocumentCopyID = instruction.F_ObjectID.ConvertTo<int>();
            }

            // Only header fields are filled here; MainInstruction and CoExecutorInstruction are
            // not set on the returned object.
            return projectData;
        }


        /// <summary>
        ///     Добавить версию файла
        /// </summary>
        /// <param name="instructionDataSet">
        ///     Тбалица с данными поручений
        /// </param>
        /// <param name="fileVersions">
        ///     Добаляемая версия файла
        /// </param>
        public static void AddFileVersions(InstructionDataSet instructionDataSet, DataTable fileVersions)
        {
            // Each row of fileVersions contributes its ID column as one FILES row; F_VersionCount
            // on the instruction rows is not changed here.
            var filesTable = instructionDataSet.FILES;
            for (int i = 0; i < fileVersions.Rows.Count; i++)
            {
                InstructionDataSet.FILESRow room = filesTable.NewFILESRow();
                // DataSetTools.AsLong reads the ID column of the source row by name.
                room.F_FileID = DataSetTools.AsLong(fileVersions.Rows[i], "ID");
                filesTable.AddFILESRow(room);
            }
        }


        /// <summary>
        ///     Обновить таблицу поручений
        /// </summary>
        /// <param name="inputInstruction">
        ///     Таблица для обновления
        /// </param>
        /// <param name="projectData">
        ///     Данные для обновления таблицы
        /// </param>
        public static void UpdateInstructionTable(InstructionDataSet inputInstruction, UpdateInstructionData projectData)
        {
            // Existing rows are matched by position: row 0 takes MainInstruction and row i takes
            // CoExecutorInstruction[i - 1]. Rows with no matching request entry are left as they
            // were.
            int i;
            for (i = 0; i < inputInstruction.Instructions.Count; i++)
            {
                if (i == 0)
                {
                    UpdateInstructionRow(inputInstruction, inputInstruction.Instructions[i], projectData, projectData.MainInstruction);
                }
                else if (projectData.CoExecutorInstruction != null && projectData.CoExecutorInstruction.Length > i - 1)
                {
                    // The length check keeps co-executor rows beyond the request array from
                    // indexing past its end.
                    UpdateInstructionRow(inputInstruction, inputInstruction.Instructions[i], projectData, projectData.CoExecutorInstruction[i - 1]);
                }
            }

            // A positive value only opens the loop below. The existing rows minus the main row
            // already cover that many co-executors, so the loop starts at j = Count - 1. For
            // example, 2 rows and 4 co-executors add rows for co-executors 1..3 with F_Order 2, 3
            // and 4. With no co-executors, the expression is 1 minus the row count, which is not
            // positive whenever the main row exists.
            int addingCount = projectData.CoExecutorInstruction != null ? projectData.CoExecutorInstruction.Length : -inputInstruction.Instructions.Count + 1;
            if (addingCount > 0)
            {
                for (int j = inputInstruction.Instructions.Count - 1; j < projectData.CoExecutorInstruction.Length; j++)
                {
                    var row = CreateInstruction(inputInstruction, projectData, projectData.CoExecutorInstruction[j], false, j + 1);
                    inputInstruction.Instructions.AddInstructionsRow(row);
                }
            }

            // Accepting the whole set also commits the file, signature, operation and markant rows
            // added by UpdateInstructionRow and CreateInstruction.
            inputInstruction.AcceptChanges();
        }

        /// <summary>
        ///     Обновить строку с данными поручений
        /// </summary>
        /// <param name="inputInstruction">
        ///     Данные поручений
        /// </param>
        /// <param name="row">
        ///     Таблица с данными поручений
        /// </param>
        /// <param name="projectData">
        ///     Данные поручения
        /// </param>
        /// <param name="updateData">
        ///     Новые данные поручения
        /// </param>
        public static void UpdateInstructionRow(InstructionDataSet inputInstruction, InstructionDataSet.InstructionsRow row, UpdateInstructionData projectData, UpdateSingleInstructionData updateData)
        {
            // Обработать идентификатор документа-основания
            if (projectData.ERCIDSpecified)
                row.F_ATTACHEDDOCUMENT = projectData.ERCID;
            else
                row.SetF_ATTACHEDDOCUMENTNull();

            // Shared fields are written with processingFV true, so on this path
            // updateData.FileVersion does produce FILES rows and F_VersionCount.
            UpdateComonInstructionFields(inputInstruction, row, projectData, updateData, true);

            // Добавляем электронную подпись
            if (updateData.ESign != null)
            {
                // Unlike AddSignatures, this path adds both a signature row and an operation row
                // whenever ESign is set, and it sets no InstructionID on the operation row.
                var signRow = inputInstruction.INSTRUCTIONESIGNS.NewINSTRUCTIONESIGNSRow();
                FillSign(signRow, updateData.ESign.InstructionSign1, updateData.ESign.Version);

                inputInstruction.INSTRUCTIONESIGNS.AddINSTRUCTIONESIGNSRow(signRow);

                // Устанавливаем аттрибуты
                var operRow = inputInstruction.Operations.NewOperationsRow();
                operRow.Signature = updateData.ESign.OperationSign;
                // The operation signature is stamped with the current signature version, while the
                // instruction signature row keeps the version sent in ESign.
                operRow.SignatureVersion = (int)AdobeSignatureVersion.SIGNATURE_CURRENT_VERSION;
                operRow.TypeID = updateData.ESign.OperationTypeID;
                inputInstruction.Operations.AddOperationsRow(operRow);
            }

            // Only this row is accepted here; rows added to other tables stay Added until the data
            // set itself is accepted, as UpdateInstructionTable does.
            row.AcceptChanges();
        }

        /// <summary>
        ///     Обновить общие поля в строке поручения
        /// </summary>
        /// <param name="inputInstruction">
        ///     Данные с поручениями
        /// </param>
        /// <param name="row">
        ///     Строка с поручением
        /// </param>
        /// <param name="projectData">
        ///     Данные о поручении
        /// </param>
        /// <param name="updateData">
        ///     Новые данные
        /// </param>
        /// <param name="processingFV">
        ///     Обрабатывать версии
        /// </param>
        private static void UpdateComonInstructionFields(InstructionDataSet inputInstruction, InstructionDataSet.InstructionsRow row, UpdateInstructionData projectData, UpdateSingleInstructionData updateData, bool processingFV)
        {
            // The log records only whether each argument is null, not its contents.
            log.DebugFormat("UpdateComonInstructionFields вход. instr={0}, row={1}, project={2}, update={3}, version={4}", inputInstruction != null, row != null, projectData != null, updateData != null, processingFV);
            // F_ChildCount is written only for two or more co-executors; with one or none, the row
            // keeps whatever value it already had.
            if (projectData.CoExecutorInstruction != null && projectData.CoExecutorInstruction.Length > 1)
            {
                row.F_ChildCount = projectData.CoExecutorInstruction.Length;
            }

            // Заголовок поручения
            log.Debug("UpdateComonInstructionFields заголовок");
            // Type and priority come from the project header and are the same for every row of the
            // project.
            row.F_INSTRUCTIONTYPE = projectData.InstructionTypeID;
            row.F_INSTRUCTIONPRIORITY = projectData.PriorityID;
            // Confidentiality is stored as the text flag "+" or "-".
            row.F_ConfMessage = updateData.Confidential ? "+" : "-";
            row.F_RECEIVER = updateData.ReceiverID;
            row.F_Subject = updateData.Subject;
            row.F_Text = updateData.Text;
            // A null comment is stored as an empty string on this path.
            row.F_Copies = updateData.Comments ?? string.Empty;

            log.Debug("UpdateComonInstructionFields опициональные поля");
            // Общие поля
            // Проверяем, общая для задача или нет
            bool sameData = ReferenceEquals(projectData.MainInstruction, updateData);
            // The main instruction is compared with itself by reference, so it counts as common. A
            // co-executor counts as common only when EqualsInstructionData finds every compared
            // field equal to the main instruction's.
            if (!sameData)
            {
                sameData = EqualsInstructionData(projectData.MainInstruction, updateData);
            }

            // The send type id is rebuilt from the project-level send type and report flag plus
            // this row's common-task flag. Co-executor rows of one project can therefore differ
            // only in that flag.
            row.F_SendTypeID = CreateSendType(projectData.SendType, projectData.ReportToExecutive, sameData);

            // The fields below follow the Specified pattern: an unspecified value leaves the
            // existing column untouched, except the initiator, which is set to null.
            if (projectData.DocumentCopyIDSpecified)
                row.F_ObjectID = projectData.DocumentCopyID;
            if (updateData.InitiatorIDSpecified)
                row.F_INITIATOR = updateData.InitiatorID;
            else
                row.SetF_INITIATORNull();

            if (updateData.StartDateSpecified)
                row.F_StartDate = updateData.StartDate;
            if (updateData.ExecutionDateSpecified)
                row.F_ExecutionDate = updateData.ExecutionDate;
            if (updateData.ExecIntervalSpecified)
                row.F_ExecInterval = updateData.ExecInterval;
            if (updateData.ExecAuditorIDSpecified)
                row.F_EXECAUDITOR = updateData.ExecAuditorID;
            if (updateData.ReportReceiverIDSpecified)
                row.F_REPORTRECEIVER = updateData.ReportReceiverID;
            if (updateData.WorkerIDSpecified)
                row.F_WORKER = updateData.WorkerID;

            log.Debug("UpdateComonInstructionFields версии");

            // Проверяем версии документов
            if (processingFV && updateData.FileVersion != null && updateData.FileVersion.Length > 0)
            {
                // This runs only when processingFV is true. Each version id becomes its own FILES
                // row and F_VersionCount holds the count; for example, [5, 9] gives two rows and a
                // count of 2.
                row.F_VersionCount = updateData.FileVersion.Length;
                for (int j = 0; j < updateData.FileVersion.Length; j++)
                {
                    var filesRow = inputInstruction.FILES.NewFILESRow();
                    filesRow.F_FileID = updateData.FileVersion[j];
                    inputInstruction.FILES.AddFILESRow(filesRow);
                }
            }

            // Markants are added after all row fields are set, and they read this row's F_Order.
            log.Debug("UpdateComonInstructionFields марканды");

            // Добавляем марканты
            UpdateMarkands(updateData, row, inputInstruction);

            log.Debug("UpdateComonInstructionFields выход");
        }

        /// <summary>
        /// Сравнить данные двух поручений
        /// </summary>
        /// <param name="x">первое поручение</param>
        /// <param name="y">второе поручение</param>
        /// <returns>
        ///   <c>true</c> Данные равны.
        /// </returns>
        public static bool EqualsInstructionData(UpdateSingleInstructionData x, UpdateSingleInstructionData y)
        {
            // Two nulls also compare as unequal here; UpdateComonInstructionFields handles the
            // identical-reference case before calling.
            if (x == null || y == null)
            {
                return false;
            }

            // A different ExactFileList flag alone makes the data unequal.
            if (x.ExactFileList != y.ExactFileList)
            {
                log.Debug("EqualsInstructionData. ExactFileList");
                return false;
            }

            // File lists are compared only when both sides mark them exact; two non-exact lists
            // count as equal whatever versions they hold. EqualLists compares them in order.
            if (x.ExactFileList && !EqualLists(x.FileVersion, y.FileVersion))
            {
                log.Debug("EqualsInstructionData. FileVersion");
                return false;
            }
            // The checks stop at the first difference and log its field name, so the debug log
            // shows which field broke the match.
            if (x.Confidential != y.Confidential)
            {
                log.Debug("EqualsInstructionData. Confidential");
                return false;
            }
            // CompareOrdinal treats two null strings as equal, and null versus any string,
            // including an empty one, as different.
            if (string.CompareOrdinal(x.Comments, y.Comments) != 0)
            {
                log.Debug("EqualsInstructionData. Comments");
                return false;
            }
            // Optional values go through EqualValueEx, so two unspecified values match even when
            // their stored values differ.
            if (!EqualValueEx(x.ExecAuditorID, x.ExecAuditorIDSpecified, y.ExecAuditorID, y.ExecAuditorIDSpecified))
            {
                log.Debug("EqualsInstructionData. ExecAuditorID");
                return false;
            }
            if (!EqualValueEx(x.InitiatorID, x.InitiatorIDSpecified, y.InitiatorID, y.InitiatorIDSpecified))
            {
                log.Debug("EqualsInstructionData. InitiatorID");
                return false;
            }
            if (!EqualValueEx(x.StartDate, x.StartDateSpecified, y.StartDate, y.StartDateSpecified))
            {
                log.Debug("EqualsInstructionData. StartDate");
                return false;
            }
            if (!EqualValueEx(x.ExecutionDate, x.ExecutionDateSpecified, y.ExecutionDate, y.ExecutionDateSpecified))
            {
                log.Debug("EqualsInstructionData. ExecutionDate");
                return false;
            }
            if (!EqualValueEx(x.ExecInterval, x.ExecIntervalSpecified, y.ExecInterval, y.ExecIntervalSpecified))
            {
                log.Debug("EqualsInstructionData. ExecInterval");
                return false;
            }
            if (!EqualValueEx(x.ReportReceiverID, x.ReportReceiverIDSpecified, y.ReportReceiverID, y.ReportReceiverIDSpecified))
            {
                log.Debug("EqualsInstructionData. ReportReceiverID");
                return false;
            }
            if (!EqualValueEx(x.WorkerID, x.WorkerIDSpecified, y.WorkerID, y.WorkerIDSpecified))
            {
                log.Debug("EqualsInstructionData. WorkerID");
                return false;
            }
            if (string.CompareOrdinal(x.Text, y.Text) != 0)
            {
                log.Debug("EqualsInstructionData. Text");
                return false;
            }
            if (string.CompareOrdinal(x.Subject, y.Subject) != 0)
            {
                log.Debug("EqualsInstructionData. Subject");
                return false;
            }
            // ReceiverID, markants and signatures are not among the compared fields, so
            // co-executors with different receivers can still be common.
            return true;
        }

        /// <summary>
        /// Specified flags take precedence over values. Both unspecified is equal, one unspecified
        /// is unequal, and only when both are specified are the values compared with
        /// Comparer&lt;T&gt;.Default. For example, (3, false) vs (7, false) is equal, and (3, true)
        /// vs (3, false) is not.
        /// </summary>
        public static bool EqualValueEx<T>(T x, bool xSpecified, T y, bool ySpecified)
        {
            if (!xSpecified)
            {
                return !ySpecified;
            }

            if (!ySpecified)
            {
                return false;
            }

            return Comparer<T>.Default.Compare(x, y) == 0;
        }

        /// <summary>
        /// Null equals only null. Otherwise lengths must match and elements must be equal in the
        /// same order, so [1, 2] and [2, 1] differ, unlike in IsFileVersionEqual.
        /// </summary>
        public static bool EqualLists<T>(T[] x, T[] y)
        {
            if (x == null)
            {
                return y == null;
            }

            if (y == null)
            {
                return false;
            }

            if (x.Length != y.Length)
            {
                return false;
            }

            // SequenceEqual uses the default equality of T.
            return x.SequenceEqual(y);
        }

        /// <summary>
        ///     Обновить строку с данными поручения
        /// </summary>
        /// <param name="inputInstruction">
        ///     Тибуоица с данными поручений
        /// </param>
        /// <param name="row">
        ///     Данные строки для обновления
        /// </param>
        /// <param name="updateData">
        ///     Данные для обновления
        /// </param>
        public static void UpdateInstructionRow(InstructionDataSet inputInstruction, InstructionDataSet.InstructionsRow row, UpdateSingleInstructionData updateData)
        {
            // Заголовок поручения
            if (updateData.InitiatorIDSpecified)
                row.F_INITIATOR = updateData.InitiatorID;

            // This variant, called by GetSoExecutorsInstructions on cloned rows, writes only
            // per-executor fields. An unspecified initiator keeps the cloned value instead of
            // being nulled, Comments is copied without the empty-string substitution, and type,
            // priority, send type, worker and document ids keep their cloned values.
            row.F_RECEIVER = updateData.ReceiverID;
            row.F_Subject = updateData.Subject;
            row.F_Text = updateData.Text;
            row.F_Copies = updateData.Comments;

            // Общие поля
            if (updateData.StartDateSpecified)
                row.F_StartDate = updateData.StartDate;
            if (updateData.ExecutionDateSpecified)
                row.F_ExecutionDate = updateData.ExecutionDate;
            if (updateData.ExecIntervalSpecified)
                row.F_ExecInterval = updateData.ExecInterval;
            if (updateData.ExecAuditorIDSpecified)
                row.F_EXECAUDITOR = updateData.ExecAuditorID;
            if (updateData.ReportReceiverIDSpecified)
                row.F_REPORTRECEIVER = updateData.ReportReceiverID;
            // Проверяем версии документов
            if (updateData.FileVersion != null && updateData.FileVersion.Length > 0)
            {
                // There is no processingFV switch in this variant: any non-empty FileVersion adds
                // one FILES row per id and sets F_VersionCount.
                row.F_VersionCount = updateData.FileVersion.Length;
                for (int j = 0; j < updateData.FileVersion.Length; j++)
                {
                    var filesRow = inputInstruction.FILES.NewFILESRow();
                    filesRow.F_FileID = updateData.FileVersion[j];
                    inputInstruction.FILES.AddFILESRow(filesRow);
                }
            }

            // Добавляем электронную подпись
            if (updateData.ESign != null)
            {
                // Signature handling matches the four-argument UpdateInstructionRow: a signature
                // row and an operation row are added whenever ESign is set, not through
                // AddSignatures.
                var signRow = inputInstruction.INSTRUCTIONESIGNS.NewINSTRUCTIONESIGNSRow();
                FillSign(signRow, updateData.ESign.InstructionSign1, updateData.ESign.Version);

                inputInstruction.INSTRUCTIONESIGNS.AddINSTRUCTIONESIGNSRow(signRow);

                // Устанавливаем аттрибуты
                var operRow = inputInstruction.Operations.NewOperationsRow();
                operRow.Signature = updateData.ESign.OperationSign;
                operRow.SignatureVersion = (int)AdobeSignatureVersion.SIGNATURE_CURRENT_VERSION;
                operRow.TypeID = updateData.ESign.OperationTypeID;
                inputInstruction.Operations.AddOperationsRow(operRow);
            }

            // Добавляем марканты
            UpdateMarkands(updateData, row, inputInstruction);
        }


        /// <summary>
        ///     Обновить марканты
        /// </summary>
        /// <param name="inputData">
        ///     Данные
        /// </param>
        /// <param name="targetRow">
        /// Строка поручения для обновления
        /// </param>
        /// <param name="inputInstruction">
        ///     Таблица с данными
        /// </param>
        private static void UpdateMarkands(UpdateSingleInstructionData inputData, InstructionDataSet.InstructionsRow targetRow, InstructionDataSet inputInstruction)
        {
            // Добавляем марканты
            if (inputData.Confidential && inputData.Markant != null)
            {
                // Markant rows are written only for confidential data with a non-null markant
                // list. Each markant becomes one row tagged with the instruction index read from
                // the row's F_Order at call time, or 0 when F_Order is null, as for the main
                // instruction.
                foreach (var m in inputData.Markant)
                {
                    var markandRow = inputInstruction.Markands.NewMarkandsRow();
                    // Марканты создаются в трех случаях. Новый проект, новая версия, для нового поручения
                    // При создании нового проекта и новой версии - поручение первое (работа ведется с ним)
                    // При создании нового поручения, работа ведется с ним.

                    if (targetRow.IsF_OrderNull())
                    {
                        CreateMarkandRow(m, markandRow, 0);
                    }
                    else
                    {
                        CreateMarkandRow(m, markandRow, targetRow.F_Order);
                    }

                    inputInstruction.Markands.AddMarkandsRow(markandRow);
                }
            }
        }

        /// <summary>
        /// An exact file list is taken as given, and nothing is added here. Otherwise, with no
        /// explicit versions, BMHelper.AddDocumentFiles is called for document ERCID. Explicit
        /// versions that are not marked exact are left alone here; TransformInstruction turns
        /// MainInstruction.FileVersion into FILES rows.
        /// </summary>
        public static void AdjustInstructionFiles(ITalbeViaConnection connection, int ERCID, UpdateSingleInstructionData projectData, InstructionDataSet instructionDataSet)
        {
            if (projectData.ExactFileList)
            {
                return;
            }

            // Получение версий файла из документа
            int[] fileVersion = projectData.FileVersion;
            if (fileVersion == null || fileVersion.Length == 0)
            {
                BMHelper.AddDocumentFiles(connection, instructionDataSet, ERCID);
            }
        }

        /// <summary>
        /// Decides whether a co-executor's file list is compatible with the main instruction's.
        /// Null and empty lists are treated alike, and the exact flags decide the empty cases.
        /// </summary>
        internal static bool IsFileVersionEqual(int[] mainInstructionFileVersion, bool mainInstExactFileList, int[] coExecutorFileVersion, bool coExecExactFileList)
        {
            // A missing main list cannot match a non-empty co-executor list.
            if (mainInstructionFileVersion == null && coExecutorFileVersion != null && coExecutorFileVersion.Length > 0)
            {
                return false;
            }

            // Both lists are empty: they are equal unless only the co-executor demands an exact,
            // empty list. For example, main exact false with co-executor exact true gives false;
            // every other flag pair gives true.
            if ((mainInstructionFileVersion == null || mainInstructionFileVersion.Length == 0)
                    && (coExecutorFileVersion == null || coExecutorFileVersion.Length == 0))
            {
                return mainInstExactFileList || !coExecExactFileList;
            }

            // The main list is empty but the co-executor names files: no match.
            if ((mainInstructionFileVersion == null || mainInstructionFileVersion.Length == 0)
                    && coExecutorFileVersion != null && coExecutorFileVersion.Length > 0)
            {
                return false;
            }

            // Only the main list has ids: a co-executor with a non-exact empty list takes the main
            // files and matches, while an exact empty list does not.
            if ((coExecutorFileVersion == null || coExecutorFileVersion.Length == 0)
                    && mainInstructionFileVersion != null && mainInstructionFileVersion.Length > 0)
            {
                return !coExecExactFileList;
            }

            // Both lists are non-empty: lengths and exact flags must match, then contents are
            // compared ignoring order.
            if (mainInstructionFileVersion.Length != coExecutorFileVersion.Length)
            {
                return false;
            }

            if (coExecExactFileList != mainInstExactFileList)
            {
                return false;
            }

            // Array.Sort reorders the callers' arrays in place, so the request's FileVersion
            // arrays are left sorted after this call. For example, [9, 5] and [5, 9] both become
            // [5, 9] and compare equal.
            Array.Sort(mainInstructionFileVersion);
            Array.Sort(coExecutorFileVersion);
            for (int i = 0; i < mainInstructionFileVersion.Length; i++)
            {
                if (mainInstructionFileVersion[i] != coExecutorFileVersion[i])
                {
                    return false;
                }
            }

            return true;
        }

        private static bool IsInstructionFileVersionEqual(UpdateInstructionData projectData)
        {
            // No project or no co-executors means there is nothing to compare.
            if (projectData == null || projectData.CoExecutorInstruction == null)
            {
                return true;
            }

            // Co-executors without a main instruction are treated as a mismatch.
            if (projectData.MainInstruction == null)
            {
                return false;
            }

            // Every co-executor must match the main list; the first mismatch ends the loop.
            for (int i = 0; i < projectData.CoExecutorInstruction.Length; ++i)
            {
                if (!IsFileVersionEqual(projectData.MainInstruction.FileVersion, projectData.MainInstruction.ExactFileList, projectData.CoExecutorInstruction[i].FileVersion, projectData.CoExecutorInstruction[i].ExactFileList))
                {
                    return false;
                }
            }

            return true;
        }


        public static void AdjustInstructionFiles(ITalbeViaConnection connection, UpdateInstructionData projectData, InstructionDataSet instructionDataSet)
        {
            // Если нет документа, не трогаем файлы или файлы задали явно
            if (!projectData.ERCIDSpecified)
                return;

            // A file-version mismatch between the main instruction and any co-executor raises
            // InvalidOperationFault carrying the document id. Files are resolved from the main
            // instruction only after all of them match.
            if (!IsInstructionFileVersionEqual(projectData))
            {
                throw new InvalidOperationFault("Версия файла для исполнителя отличается от версии файла для соисполнителя в поручении для (документа={0})", projectData.ERCID);
            }

            AdjustInstructionFiles(connection, projectData.ERCID, projectData.MainInstruction, instructionDataSet);
        }


        /// <summary>
        ///     Настроить файлы отчета
        /// </summary>
        /// <param name="connection">
        ///     Подключение
        /// </param>
        /// <param name="projectData">
        ///     Данные
        /// </param>
        /// <param name="instructionDataSet">
        ///     Данные поручений в виде таблицы
        /// </param>
        public static void SetupReportFiles(ITalbeViaConnection connection, UpdateReportData projectData, InstructionDataSet instructionDataSet)
        {
            // если нет документа, не трогаем файлы или файлы задали явно
            if (!projectData.ERCIDSpecified)
                return;

            // Получение версий файла из документа
            var fileVersion = projectData.FileVersion;
            // With a non-exact list and no versions given, the document's files are added through
            // BMHelper and the method returns. With an exact but empty list, nothing is added.
            if (!projectData.ExactFileList)
            {
                // Если файлы не определены, добавляем последние файлы документа
                if ((fileVersion == null || fileVersion.Length == 0) && projectData.ERCIDSpecified)
                {
                    BMHelper.AddDocumentFiles(connection, instructionDataSet, projectData.ERCID);
                    return;
                }
            }

            // Explicit versions, exact or not, become one FILES row each; F_VersionCount is not
            // set here.
            if (fileVersion != null && fileVersion.Length > 0)
            {
                // Добавляем в таблицу с файлами
                var filesRow = instructionDataSet.FILES;
                for (int i = 0; i < fileVersion.Length; i++)
                {
                    InstructionDataSet.FILESRow row = filesRow.NewFILESRow();
                    row.F_FileID = fileVersion[i];
                    filesRow.AddFILESRow(row);
                }
            }
        }

        /// <summary>
        ///     Заполнить строку поручения
        /// </summary>
        /// <param name="instructionRow">
        ///     Данные поручения
        /// </param>
        /// <param name="inputRow">
        ///     Входная строка
        /// </param>
        public static void FillInstructionRow(InstructionDataSet.InstructionsRow instructionRow, DataRow inputRow)
        {
            // Source columns are read by name, so inputRow must contain every column listed here,
            // or the DataRow indexer throws. A DBNull value leaves the target field unset. Ids go
            // through DataSetTools.AsLong; other fields go through ConvertTo.
            if (!(inputRow["ID"] is DBNull))
                instructionRow.F_ID = DataSetTools.AsLong(inputRow, "ID");
            if (!(inputRow["OperationID"] is DBNull))
                instructionRow.F_OperationID = DataSetTools.AsLong(inputRow, "OperationID");
            if (!(inputRow["ATTACHEDDOCUMENT"] is DBNull))
                instructionRow.F_ATTACHEDDOCUMENT = DataSetTools.AsLong(inputRow, "ATTACHEDDOCUMENT");
            if (!(inputRow["INSTRUCTIONRESULT"] is DBNull))
                instructionRow.F_INSTRUCTIONRESULT = DataSetTools.AsLong(inputRow, "INSTRUCTIONRESULT");
            if (!(inputRow["NextChainID"] is DBNull))
                instructionRow.F_NextChainID = DataSetTools.AsLong(inputRow, "NextChainID");
            if (!(inputRow["ObjectID"] is DBNull))
                instructionRow.F_ObjectID = DataSetTools.AsLong(inputRow, "ObjectID");
            if (!(inputRow["ParentID"] is DBNull))
                instructionRow.F_ParentID = DataSetTools.AsLong(inputRow, "ParentID");
            // Source and target column names differ for several fields: WorkerID fills F_WORKER,
            // InitiatorID fills F_INITIATOR, and ExecAuditorID fills F_EXECAUDITOR.
            if (!(inputRow["WorkerID"] is DBNull))
                instructionRow.F_WORKER = DataSetTools.AsLong(inputRow, "WorkerID");
            if (!(inputRow["InitiatorID"] is DBNull))
                instructionRow.F_INITIATOR = DataSetTools.AsLong(inputRow, "InitiatorID");
            if (!(inputRow["INSTRUCTIONTYPE"] is DBNull))
                instructionRow.F_INSTRUCTIONTYPE = DataSetTools.AsLong(inputRow, "INSTRUCTIONTYPE");
            if (!(inputRow["INSTRUCTIONSTATE"] is DBNull))
                instructionRow.F_INSTRUCTIONSTATE = DataSetTools.AsLong(inputRow, "INSTRUCTIONSTATE");
            if (!(inputRow["SendTypeID"] is DBNull))
                instructionRow.F_SendTypeID = inputRow["SendTypeID"].ConvertTo<int>();
            if (!(inputRow["RECEIVER"] is DBNull))
                instructionRow.F_RECEIVER = DataSetTools.AsLong(inputRow, "RECEIVER");
            if (!(inputRow["Subject"] is DBNull))
                instructionRow.F_Subject = inputRow["Subject"].ConvertTo<string>();
            if (!(inputRow["Text"] is DBNull))
                instructionRow.F_Text = inputRow["Text"].ConvertTo<string>();
            if (!(inputRow["Copies"] is DBNull))
                instructionRow.F_Copies = inputRow["Copies"].ConvertTo<string>();
            if (!(inputRow["StartDate"] is DBNull))
                instructionRow.F_StartDate = inputRow["StartDate"].ConvertTo<DateTime>();
            if (!(inputRow["ExecutionDate"] is DBNull))
                instructionRow.F_ExecutionDate = inputRow["ExecutionDate"].ConvertTo<DateTime>();
            if (!(inputRow["ExecInterval"] is DBNull))
                instructionRow.F_ExecInterval = inputRow["ExecInterval"].ConvertTo<int>();
            if (!(inputRow["ExecAuditorID"] is DBNull))
                instructionRow.F_EXECAUDITOR = DataSetTools.AsLong(inputRow, "ExecAuditorID");
            if (!(inputRow["ReportReceiverID"] is DBNull))
                instructionRow.F_REPORTRECEIVER = DataSetTools.AsLong(inputRow, "ReportReceiverID");
            if (!(inputRow["INSTRUCTIONPRIORITY"] is DBNull))
                instructionRow.F_INSTRUCTIONPRIORITY = DataSetTools.AsLong(inputRow, "INSTRUCTIONPRIORITY");
            // A DBNull Order leaves F_Order null, which makes the row look like a main instruction
            // to IsMainInstruction and GetCurrentOrderList.
            if (!(inputRow["Order"] is DBNull))
                instructionRow.F_Order = inputRow["Order"].ConvertTo<int>();
            if (inputRow["ConfMessage"] != DBNull.Value)
                instructionRow.F_ConfMessage = inputRow["ConfMessage"].ConvertTo<string>();
        }

        /// <summary>
        ///     Заполнить строку с операциями
        /// </summary>
        /// <param name="oper">
        ///     Строка с операцией
        /// </param>
        /// <param name="sourceRow">
        ///     Строка с поручением, на основании которой нужно заполнить строку с операцией
        /// </param>
        /// <param name="operTypeID">
        ///     Идентификатор типа операции
        /// </param>
        public static void FillOperationRow(InstructionDataSet.OperationsRow oper, InstructionDataSet.InstructionsRow sourceRow, long operTypeID)
        {
            // The operation is linked to the instruction only through its F_ID, so the instruction
            // row must already have its id.
            oper.InstructionID = sourceRow.F_ID;
            oper.TypeID = operTypeID;
        }


        public static OrderInfo[] ChangeExecutionOrder(List<OrderInfo> chain, OrderInfo instructionOrder)
        {
            // The starting order is captured through OrderComparer.Clone(chain) before any change.
            // Entries of chain itself are renumbered in place below, and the two are compared at
            // the end.
            var newOrder = new List<OrderInfo>(OrderComparer.Clone(chain));

            // An unknown instruction or an unchanged position returns null, meaning there is
            // nothing to reorder.
            var oldOrder = GetOldOrder(chain, instructionOrder.InstructionID);
            if (oldOrder == null || oldOrder.OrderNumber == instructionOrder.OrderNumber)
            {
                // Порядок без изменений.
                return null;
            }

            bool addNew = false;
            // Moving to position 1 or lower: the moved entry is given 0 so it sorts first before
            // renumbering; an entry that is already first returns null.
            if (instructionOrder.OrderNumber <= 1)
            {
                if (oldOrder.OrderNumber == 1)
                {
                    return null;
                }

                oldOrder.OrderNumber = 0;
                addNew = true;
            }

            int maxCount = chain.Count;
            // Moving to the last position or beyond: the entry gets Count + 1 so it sorts last; an
            // entry that is already last returns null.
            if (instructionOrder.OrderNumber >= maxCount)
            {
                if (oldOrder.OrderNumber == maxCount)
                {
                    return null;
                }

                oldOrder.OrderNumber = maxCount + 1;
                addNew = true;
            }

            if (addNew)
            {
                var i = 0;
                // OrderBy sorts before it hands out the first entry, so renumbering inside the
                // loop does not disturb the iteration. For example, A1 B2 C3 D4 with C set to 0
                // sorts as C A B D and becomes C1 A2 B3 D4.
                foreach (var row in chain.OrderBy(row => row.OrderNumber))
                {
                    i++;
                    row.OrderNumber = i;
                }
            }
            else
            {
                // A move to a middle position. Down means the requested number is smaller than the
                // current one.
                var chainIndex = oldOrder.OrderNumber;
                bool down = instructionOrder.OrderNumber < chainIndex;
                if (down)
                {
                    // опускаем ниже
                    var i = maxCount;
                    // Entries are walked from the highest number. The moved one takes its target,
                    // and the others are numbered down from Count, with one extra slot skipped
                    // after the entry that held the target. For example, A1 B2 C3 D4 with D moved
                    // to 2 gives C4, B3, A1, D2.
                    foreach (var row in chain.OrderByDescending(row => row.OrderNumber))
                    {
                        if (instructionOrder.InstructionID == row.InstructionID)
                        {
                            row.OrderNumber = instructionOrder.OrderNumber;
                            continue;
                        }

                        var changeOrder = row.OrderNumber;
                        row.OrderNumber = i--;
                        if (changeOrder == instructionOrder.OrderNumber)
                        {
                            i--;
                        }
                    }
                }
                else
                {
                    // поднимаем выше
                    var i = 1;
                    // Moving to a larger number mirrors the down case in ascending order. For
                    // example, A1 B2 C3 D4 with A moved to 3 gives B1, C2, A3, D4.
                    foreach (var row in chain.OrderBy(row => row.OrderNumber))
                    {
                        if (instructionOrder.InstructionID == row.InstructionID)
                        {
                            row.OrderNumber = instructionOrder.OrderNumber;
                            continue;
                        }

                        var changeOrder = row.OrderNumber;
                        row.OrderNumber = i++;
                        if (changeOrder == instructionOrder.OrderNumber)
                        {
                            i++;
                        }
                    }
                }
            }

            // The result is whatever OrderComparer.Compare reports for the snapshot against the
            // renumbered chain, sorted with OrderComparer.CompareTo; an empty result becomes null.
            var result = OrderComparer.Compare(newOrder, chain);
            result.Sort(OrderComparer.CompareTo);
            return result.Count > 0 ? result.ToArray() : null;
        }

        public static int CreateSendType(SendType sendType, bool reportToExecutive, bool isCommonTask)
        {
            // This is the inverse of the decoding in BuildInstructionHeader: the request send type
            // is mapped onto MailSendingTypes, and SendTypeBuilder combines it with the two flags
            // into one id. An unmatched value leaves the builder's default sending type.
            var builder = new SendTypeBuilder();
            builder.ReportToResposibleExecutive = reportToExecutive;
            builder.IsCommonTask = isCommonTask;
            switch (sendType)
            {
                case SendType.Chain:
                    builder.SendType = MailSendingTypes.Chain;
                    break;
                case SendType.ChainWithExecutive:
                    builder.SendType = MailSendingTypes.ChainWithExecutive;
                    break;
                case SendType.Fan:
                    builder.SendType = MailSendingTypes.Fan;
                    break;
                case SendType.FanWithExecutive:
                    builder.SendType = MailSendingTypes.FanWithExecutive;
                    break;
            }

            return builder.SendTypeID;
        }

        public static InstructionDataSet GetSoExecutorsInstructions(InstructionDataSet instructions, UpdateSingleInstructionData[] instructionData)
        {
            // Row 0 of the source set is the template for every co-executor. Each clone keeps the
            // template's F_ID, so all returned rows share that id.
            var firstRow = instructions.Instructions[0];
            var res = new InstructionDataSet();
            for (int i = 0; i < instructionData.Length; i++)
            {
                // Clone creates the row in the new set res, not in the source set.
                var row = Clone(firstRow, res);
                // Per-executor fields are applied after cloning. The order number 1..n follows the
                // position in instructionData. Nothing is accepted, so the returned rows stay
                // Added.
                UpdateInstructionRow(res, row, instructionData[i]);
                row.F_Order = i + 1;
                res.Instructions.AddInstructionsRow(row);
            }

            return res;
        }

        public static void AddSignatures(InstructionDataSet instructionDataSet, InstructionSign instructionSign, int index4log)
        {
            // With no signature object, no operation row is added at all.
            if (instructionSign == null)
            {
                return;
            }

            // An operation type of 0 is rejected before anything is added; index4log only appears
            // in the message.
            if (instructionSign.OperationTypeID == 0)
            {
                throw new InvalidOperationFault("Идентификатор операции = 0 (index={0})", index4log);
            }

            var operationRow = instructionDataSet.Operations.NewOperationsRow();

            operationRow.TypeID = instructionSign.OperationTypeID;
            // Accepted combinations are an operation signature with or without an instruction
            // signature, or neither signature, which gives an operation row with only its type. An
            // instruction signature without an operation signature throws, and then the operation
            // row is not added.
            if (instructionSign.OperationSign != null)
            {
                operationRow.Signature = instructionSign.OperationSign;
                // The operation signature gets the current signature version; the instruction
                // signature row keeps instructionSign.Version.
                operationRow.SignatureVersion = (int)AdobeSignatureVersion.SIGNATURE_CURRENT_VERSION;
                if (instructionSign.InstructionSign1 != null)
                {
                    var signRow = instructionDataSet.INSTRUCTIONESIGNS.NewINSTRUCTIONESIGNSRow();
                    FillSign(signRow, instructionSign.InstructionSign1, instructionSign.Version);

                    instructionDataSet.INSTRUCTIONESIGNS.AddINSTRUCTIONESIGNSRow(signRow);
                }
            }
            else if (instructionSign.InstructionSign1 != null)
            {
                throw new InvalidOperationFault("Передана подпись поручения, но не передана подпись операции (index={0})", index4log);
            }

            instructionDataSet.Operations.AddOperationsRow(operationRow);
        }

        public static void CreateMarkandRow(Markant m, InstructionDataSet.MarkandsRow markand, int instructionIndex)
        {
            // Copies the markant fields onto the row and tags it with the instruction index; the
            // row is not added to its table here.
            markand.KeyID = m.KeyID;
            markand.Markant = m.Markant1;
            markand.UserID = m.UserID;
            markand.InstructionIndex = instructionIndex;
        }

        /// <summary>
        /// Добавить подписи к поручениям
        /// </summary>
        /// <param name="instructionDataSet">
        /// Данные
        /// </param>
        /// <param name="signs">
        /// Данные полписей
        /// </param>
        public static void AddSign(InstructionDataSet instructionDataSet, SendInstructionSign[] signs)
        {
            for (var i = 0; i < instructionDataSet.Instructions.Count; i++)
            {
                // Each instruction row must have a non-zero id and a matching entry in signs,
                // looked up by InstructionID. The first failure throws ValidationException with
                // the row position, and signatures already added for earlier rows stay in the data
                // set.
                var targetID = instructionDataSet.Instructions[i].F_ID.ConvertToLong();
                if (targetID == 0)
                {
                    throw new ValidationException(log, "В строке {0} не удалось прочитать идентификатор", i);
                }

                // FirstOrDefault takes the first sign with that id; signs with no matching row are
                // ignored.
                var sign = signs.FirstOrDefault(s => s.InstructionID == targetID);
                if (sign == null)
                {
                    throw new ValidationException(log, "Для поручения {0} не удалось найти подпись. Подписи должны быть переданы для каждого поручения", i);
                }

                AddSignatures(instructionDataSet, sign, i);
            }
        }

        public static void FillSign(InstructionDataSet.INSTRUCTIONESIGNSRow signRow, byte[] sign, int version)
        {
            signRow.Signature = sign;
            signRow.SignatureVersion = version;
            // SignDate is the local time at the moment the row is filled, not a time sent with the
            // signature.
            signRow.SignDate = DateTime.Now;
        }

        public static bool IsMainInstruction(int id, InstructionDataSet instructionChain)
        {
            for (var i = 0; i < instructionChain.Instructions.Rows.Count; i++)
            {
                // A row is main when its id matches and its F_Order is null; a co-executor row
                // with the same id does not count.
                if (instructionChain.Instructions[i].F_ID.Equals(id) && instructionChain.Instructions[i].IsF_OrderNull())
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsCreatorEx(int userId, DataRow instruction)
        {
            // A match on either the CreatorID or the InitiatorID column counts as authorship.
            return userId == instruction.AsInt("CreatorID")
                || userId == instruction.AsInt("InitiatorID");
        }

        public static bool IsCreator(int userId, DataTable instructions, bool activeOnly)
        {
            foreach (DataRow instruction in instructions.Rows)
            {
                if (activeOnly)
                {
                    // With activeOnly, rows whose State is 5 or 8 are skipped. Every remaining row
                    // must name the user as creator or initiator, and an empty or fully skipped
                    // table returns true.
                    switch (instruction.AsInt("State"))
                    {
                        case 5:
                        case 8:
                            continue;
                    }
                }

                if (!IsCreatorEx(userId, instruction))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool HasMoveMessageToArchiveAccess(ITalbeViaConnection connection, int userId, DataRow messageRow)
        {
            // Access is granted to the creator or initiator, the direct receiver, or through the
            // receiver's department. The department check runs only when the first two fail, and
            // it is the only one that uses the connection.
            return IsCreatorEx(userId, messageRow) ||
                IsReceiver(userId, messageRow) ||
                HasDeparmentMessageAccess(connection, userId, messageRow);
        }


        public static bool HasReadAccess(int userId, DataRow instruction)
        {
            // Read access goes to the creator, initiator, receiver, report receiver, worker or
            // execution auditor, checked against the row's own columns only.
            return IsCreatorEx(userId, instruction)
                || IsReceiver(userId, instruction)
                || IsReportReceiver(userId, instruction)
                || IsWorker(instruction, userId)
                || IsExecAuditor(userId, instruction);
        }

        public static bool HasCreateReportAccess(int userId, DataRow instruction)
        {
            // Same roles as HasReadAccess, except the worker.
            return IsCreatorEx(userId, instruction)
                   || IsReceiver(userId, instruction)
                   || IsReportReceiver(userId, instruction)
                   || IsExecAuditor(userId, instruction);
        }

        private static bool IsReceiver(int userId, DataRow instruction)
        {
            // Each role check converts one id column with ConvertTo<int> and compares it with the
            // user id.
            return instruction["ReceiverID"].ConvertTo<int>() == userId;
        }

        private static bool IsReportReceiver(int userId, DataRow instruction)
        {
            return instruction["ReportReceiverID"].ConvertTo<int>() == userId;
        }

        private static bool IsWorker(DataRow instruction, int userId)
        {
            return instruction["WorkerID"].ConvertTo<int>() == userId;
        }

        private static bool IsExecAuditor(int userId, DataRow instruction)
        {
            return instruction["ExecAuditorID"].ConvertTo<int>() == userId;
        }

        private static bool IsInitiator(int userId, DataRow instruction)
        {
            return instruction["InitiatorID"].ConvertTo<int>() == userId;
        }

        private static bool IsCreator(int userId, DataRow instruction)
        {
            return instruction["CreatorID"].ConvertTo<int>() == userId;
        }

        private static bool IsDepartmentMember(ITalbeViaConnection connection, int userId, int departmentId)
        {
            // Membership comes from InstructionFacade.IsUserInOrganizationUnit; the department id
            // is passed before the user id.
            return InstructionFacade.IsUserInOrganizationUnit(connection, departmentId, userId);
        }

        private static int GetDepartmentResponsibleID(ITalbeViaConnection connection, int departmentId)
        {
            var dr = BMHelper.GetDepartmentData(connection, departmentId);
            // No department data yields 0, which HasDeparmentMessageAccess reads as no responsible
            // person.
            return dr == null ? 0 : dr["ResponsibleID"].ConvertTo<int>();
        }

        public static bool HasDeparmentMessageAccess(ITalbeViaConnection connection, int userId, DataRow instruction)
        {
            // The receiver column is taken as a department id. The department's responsible person
            // has access, and any member has access only when the department has no responsible
            // person (0). For example, with responsible 42, user 42 passes and member 7 fails;
            // with responsible 0, member 7 passes.
            var departmentId = instruction["ReceiverID"].ConvertTo<int>();
            var responsibleId = GetDepartmentResponsibleID(connection, departmentId);
            if (userId == responsibleId ||
                (responsibleId == 0 && IsDepartmentMember(connection, userId, departmentId)))
            {
                return true;
            }

            return false;
        }

        public static bool IsMessage(DataRow instruction)
        {
            // Kind detection is delegated to the DetectMailType extension on the row.
            return instruction.DetectMailType() == InstructionKind.Message;
        }

        public static bool IsState(DataTable dt, MailState ms)
        {
            // Returns true only if every row's State equals ms; an empty table returns true.
            for (var i = 0; i < dt.Rows.Count; i++)
            {
                if (dt.Rows[i].AsInt("State") != (int)ms)
                {
                    return false;
                }
            }

            return true;
        }

        public static bool IsStateGreaterOrEqual(DataRow instruction, MailState ms)
        {
            // Compares the numeric MailState values, so the result depends on the order in which
            // the enum numbers its states.
            return instruction.AsInt("State") >= (int)ms;
        }

        public static bool IsState(InstructionDataSet dt, MailState mailState)
        {
            // Same all-rows rule, reading F_INSTRUCTIONSTATE; an empty Instructions table returns
            // true.
            for (var i = 0; i < dt.Instructions.Count; i++)
            {
                if (dt.Instructions[i].F_INSTRUCTIONSTATE.ConvertTo<int>() != (int)mailState)
                {
                    return false;
                }
            }

            return true;
        }

        public static void TransformReport(InstructionDataSet instruction, UpdateReportData reportData)
        {
            // The report row is appended to the same Instructions table and takes its F_ID from
            // row 0, so the data set must already hold the source instruction.
            var reportRow = instruction.Instructions.NewInstructionsRow();
            var sourceRow = instruction.Instructions[0];
            reportRow.F_ID = sourceRow.F_ID;
            // The source row's document, the report's own document and its copy are passed to
            // SetReportDocuments, with 0 for each one that is absent.
            long ERCID = sourceRow.IsF_ATTACHEDDOCUMENTNull() ? 0 : sourceRow.F_ATTACHEDDOCUMENT;
            long ERCID2 = reportData.ERCIDSpecified ? reportData.ERCID : 0;
            long NDXCODE = reportData.DocumentCopyIDSpecified ? reportData.DocumentCopyID : 0;

            reportRow.SetReportDocuments(ERCID, ERCID2, NDXCODE);
            // The report row gets fixed values: report-formation task type, success result,
            // performance priority, awaiting-execution state and the report instruction type.
            reportRow.F_SendTypeID = (int)TaskType.ReportFormation;
            reportRow.F_INSTRUCTIONRESULT = (int)AsfTaskExecutionResults.Success;
            reportRow.F_INSTRUCTIONPRIORITY = (int)InstructionPriority.Performance;
            reportRow.F_INSTRUCTIONSTATE = (int)MailState.AWAITING_EXECUTION;
            reportRow.F_INSTRUCTIONTYPE = (int)InstructionTypeID.Report;
            instruction.Instructions.AddInstructionsRow(reportRow);
            // Request fields, the signature and markants are applied after the row is in the
            // table.
            UpdateInstructionRow(instruction, reportRow, reportData);
        }

        public static void UpdateInstructionRow(InstructionDataSet inputInstruction, InstructionDataSet.InstructionsRow row, UpdateReportData reportData)
        {
            // Receiver, subject, text and comments are overwritten as given. The document link is
            // cleared when ERCID is unspecified, while the copy id and execution date change only
            // when specified.
            row.F_RECEIVER = reportData.ReceiverID;
            row.F_Subject = reportData.Subject;
            row.F_Text = reportData.Text;
            row.F_Copies = reportData.Comments;
            if (reportData.ERCIDSpecified)
                row.F_ATTACHEDDOCUMENT = reportData.ERCID;
            else
                row.SetF_ATTACHEDDOCUMENTNull();
            if (reportData.DocumentCopyIDSpecified)
                row.F_ObjectID = reportData.DocumentCopyID;

            if (reportData.ExecutionDateSpecified)
                row.F_ExecutionDate = reportData.ExecutionDate;

            // Signatures go through AddSignatures with index 0, so its checks apply, and a bad
            // combination throws after the fields above are already written.
            AddSignatures(inputInstruction, reportData.ESign, 0);
            // Markants are written only for confidential reports, tagged with the row's F_Order,
            // or 0 when it is null.
            if (reportData.Confidential)
            {
                row.F_ConfMessage = "+";
                if (reportData.Markant != null)
                {
                    foreach (var m in reportData.Markant)
                    {
                        var markandRow = inputInstruction.Markands.NewMarkandsRow();

                        // Марканты создаются в трех случаях. Новый проект, новая версия, для нового поручения
                        // При создании нового проекта и новой версии - поручение первое (работа ведется с ним)
                        // При создании нового поручения, работа ведется с ним.
                        if (row.IsF_OrderNull())
                        {
                            CreateMarkandRow(m, markandRow, 0);
                        }
                        else
                        {
                            CreateMarkandRow(m, markandRow, row.F_Order);
                        }

                        inputInstruction.Markands.AddMarkandsRow(markandRow);
                    }
                }
            }
            else
            {
                row.F_ConfMessage = "-";
            }
        }

        public static void ChangeReportState(InstructionDataSet dataSet, InstructionDataSet.InstructionsRow drInstruction, int result, long parentObjectId)
        {
            // Swaps ids: the row's own id moves to F_ReportID and F_ID becomes parentObjectId. For
            // example, F_ID 10 with parent 3 ends as F_ID 3 and F_ReportID 10.
            long id = drInstruction.F_ID;
            drInstruction.SetF_ReportIDNull();
            drInstruction.F_ID = parentObjectId;
            drInstruction.F_ReportID = id;

            // The row is marked fulfilled with the given result; an existing execution date is
            // kept, and a missing one becomes the current local time.
            drInstruction.F_INSTRUCTIONSTATE = (long)MailState.FULFILLED;
            drInstruction.F_INSTRUCTIONRESULT = result;
            if (drInstruction.IsF_ExecutionDateNull())
            {
                drInstruction.F_ExecutionDate = DateTime.Now;
            }
        }

        public static void ChangeReportState(InstructionDataSet instructionDataSet, int result)
        {
            for (var i = 0; i < instructionDataSet.Instructions.Rows.Count; i++)
            {
                // Each row uses its own F_ParentID as its new id.
                var parentObjectId = instructionDataSet.Instructions[i].F_ParentID;
                ChangeReportState(instructionDataSet, instructionDataSet.Instructions[i], result, parentObjectId);
            }
        }

        private static OrderInfo GetOldOrder(List<OrderInfo> instructionOrderInfos, int instructionId)
        {
            // Find returns the first entry with that id, or null when none matches, which
            // ChangeExecutionOrder treats as no change.
            return instructionOrderInfos.Find(order => order.InstructionID == instructionId);
        }

        public static List<OrderInfo> GetCurrentOrderList(InstructionDataSet chain)
        {
            var rows = new List<OrderInfo>();
            for (int i = 0; i < chain.Instructions.Count; i++)
            {
                var r = chain.Instructions[i];
                // Rows with a null F_Order, that is the main instruction, are left out; the rest
                // are returned sorted by OrderComparer.CompareTo.
                if (r.IsF_OrderNull())
                {
                    continue;
                }

                var orderInfo = new OrderInfo();
                // F_ID is converted to int for OrderInfo.
                orderInfo.InstructionID = r.F_ID.ConvertTo<int>();
                orderInfo.OrderNumber = r.F_Order;
                rows.Add(orderInfo);
            }

            rows.Sort(OrderComparer.CompareTo);
            return rows;
        }

        public static InstructionDataSet.InstructionsRow Clone(InstructionDataSet.InstructionsRow sourceRow, InstructionDataSet sourceDataSet)
        {
            // The new row comes from the Instructions table of the data set passed in, which
            // receives the clone, and it is not added to that table.
            var cloneRow = sourceDataSet.Instructions.NewInstructionsRow();
            if (!sourceRow.IsF_ATTACHEDDOCUMENTNull())
            {
                cloneRow.F_ATTACHEDDOCUMENT = sourceRow.F_ATTACHEDDOCUMENT;
            }

            if (!sourceRow.IsF_ConfMessageNull())
            {
                cloneRow.F_ConfMessage = sourceRow.F_ConfMessage;
            }

            if (!sourceRow.IsF_CopiesNull())
            {
                cloneRow.F_Copies = sourceRow.F_Copies;
            }

            if (!sourceRow.IsF_DeliveryNoticeNull())
            {
                cloneRow.F_DeliveryNotice = sourceRow.F_DeliveryNotice;
            }

            if (!sourceRow.IsF_EXECAUDITORNull())
            {
                cloneRow.F_EXECAUDITOR = sourceRow.F_EXECAUDITOR;
            }

            if (!sourceRow.IsF_ExecIntervalNull())
            {
                cloneRow.F_ExecInterval = sourceRow.F_ExecInterval;
            }

            // F_ID is copied unconditionally, so the source row must have one; the other fields
            // are copied only when not null.
            cloneRow.F_ID = sourceRow.F_ID;
            if (!sourceRow.IsF_ParentIDNull())
            {
                cloneRow.F_ParentID = sourceRow.F_ParentID;
            }

            if (!sourceRow.IsF_INSTRUCTIONSTATENull())
            {
                cloneRow.F_INSTRUCTIONSTATE = sourceRow.F_INSTRUCTIONSTATE;
            }

            if (!sourceRow.IsF_INSTRUCTIONPRIORITYNull())
            {
                cloneRow.F_INSTRUCTIONPRIORITY = sourceRow.F_INSTRUCTIONPRIORITY;
            }

            if (!sourceRow.IsF_INSTRUCTIONTYPENull())
            {
                cloneRow.F_INSTRUCTIONTYPE = sourceRow.F_INSTRUCTIONTYPE;
            }

            if (!sourceRow.IsF_ObjectIDNull())
            {
                cloneRow.F_ObjectID = sourceRow.F_ObjectID;
            }

            if (!sourceRow.IsF_OrderNull())
            {
                cloneRow.F_Order = sourceRow.F_Order;
            }

            if (!sourceRow.IsF_SendTypeIDNull())
            {
                cloneRow.F_SendTypeID = sourceRow.F_SendTypeID;
            }

            if (!sourceRow.IsF_SubjectNull())
            {
                cloneRow.F_Subject = sourceRow.F_Subject;
            }

            if (!sourceRow.IsF_TextNull())
            {
                cloneRow.F_Text = sourceRow.F_Text;
            }

            if (!sourceRow.IsF_VersionCountNull())
            {
                // Receiver, initiator, worker, report receiver, start and execution dates, and the
                // operation and result fields are not copied. GetSoExecutorsInstructions sets
                // several of them per executor through UpdateInstructionRow.
                cloneRow.F_VersionCount = sourceRow.F_VersionCount;
            }


            return cloneRow;
        }
    }
}
