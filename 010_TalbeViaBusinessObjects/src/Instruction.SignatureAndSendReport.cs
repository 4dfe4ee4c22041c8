/*
 * Builds, signs and checks the electronic signature of an instruction, and sends a report in reply
 * to its parent instruction. The signed data is made by walking a list of SignatureVersion field
 * descriptions, resolving each column to an attribute and writing each value as raw bytes into one
 * buffer with no separators, so field order and encoding define the signed layout. Signature
 * checks compare that buffer with a stored signature, either for this object or for a list row
 * whose own version picks the field list. SendReport validates and locks the report and its
 * parent, then fills the dataset's first instruction row. It signs instructions before operations,
 * because operation signatures may embed instruction signature rows by index, and it releases both
 * locks on its failure paths and in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using log4net;
using System.Linq;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.GuiBase;
using TalbeVia.Security.Client;
using Attribute=TalbeVia.Repository.Attribute;
using IAttribute = TalbeVia.Repository.IAttribute;
using IReferenceAttribute = TalbeVia.Repository.IReferenceAttribute;
using CommonTools = TalbeVia.Common.Interfaces.CommonTypes.Utils.CommonTools;
using MailResult = TalbeVia.CommonConstants.InstructionConstants.MailResult;
using Message = TalbeVia.Common.Client.ApiInterfaces.Message;
using MessageType = TalbeVia.Common.Client.ApiInterfaces.MessageType;
using OperationResult = TalbeVia.BusinessObjects.Interfaces.OperationResult;
using Structure=TalbeVia.Common.Client.Interfaces.Structure;
using SummaryType = TalbeVia.BusinessObjects.Interfaces.SummaryType;
using TalbeVia.Security.Client.Interfaces;
using TalbeVia.Client.Core;
using TalbeVia.BusinessObjects.Interfaces.Lists;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Объект - поручение
    /// </summary>
    public sealed partial class Instruction : ObjectList, IInstruction, INotification
    {
        /// <summary>
        /// Проверка подписи над полями поручения
        /// </summary>
        /// <returns>В случае необходимости загружает список поручение и проверяет подпись</returns>
        public SignCheckResult CheckSignature()
        {
            // Without an enabled security context no verification is attempted, and the caller
            // gets SecurityDisabled rather than a failed check.
            if (!SecurityContext.Current.Enabled)
            {
                log.Warn("CheckSignature: система безопасности недоступна");
                return SignCheckResult.SecurityDisabled;
            }
            // Signature is read first because its getter fills _signatureVersion from the stored
            // signature row, which the log line below reports. DataToSign is built from the
            // current field layout, not from that stored version.
            var signature = Signature;
            var dataToSign = DataToSign;
            log.InfoFormat("CheckSignature: id {0} data {1} signature {2} version {3}",
                GuidHelper.ConvertToDecimal(UID),
                CommonUtils.ConvertTo<String>(dataToSign),
                CommonUtils.ConvertTo<String>(signature),
                _signatureVersion);
            return SecurityContext.Current.VerifyBufferSign(dataToSign, signature);
        }

        /// <summary>
        /// Проверка подписи на основе данных текущего ряда
        /// </summary>
        public override bool CheckSignature(DataRow dr, bool initializedSecurityRequired)
        {
            // The localized object name is written into the row before the basic check, so it is
            // there for display even when the check ends early.
            dr["ObjectName"] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "Instruction");
            // SignCheckHelper handles the common preconditions. A false result ends the check
            // without touching CheckSign.
            if (!SignCheckHelper.CheckSignatureBasic(dr, initializedSecurityRequired)) return false;

            string checkDetails = dr["CheckSignDetails"].ToString();
            // Existing details get a "; " separator so the text added below reads as a
            // continuation, and null or empty details stay empty. Example: "A" becomes "A; ", and
            // later "A; " plus the wrong-signature text.
            checkDetails = string.IsNullOrEmpty(checkDetails) ? string.Empty : checkDetails + "; ";

            // The cast throws if the column holds DBNull, so the row must carry a signature.
            byte[] signature = (byte[])dr["Sign"];
            Guid object_uid = GuidHelper.GetGuid(23);
            int version = CommonUtils.ConvertTo<int>(dr["Version"]);
            // The version stored with the signature chooses the field list, not the current one. A
            // signature made under an older layout is therefore checked against the fields and
            // encodings it was made with.
            SignatureVersion[] versions = SignatureVersion.GetVersion(object_uid, version);

            // Index -1 and a null dataset mean that ReportReceiverID is always read from this
            // object's attributes here.
            byte[] dataToSign = GetDataToSign(versions, -1, null);
            log.DebugFormat("CheckSignature: id {0} data {1} signature {2} version {3}",
                GuidHelper.ConvertToDecimal(UID),
                Convert.ToBase64String(dataToSign),
                Convert.ToBase64String(signature),
                version);
            SignCheckResult result;
            try
            {
                result = SecurityContext.Current.VerifyBufferSign(dataToSign, signature);
            }
            catch (SecurityClientException exc)
            {
                // A security client error counts as OtherError, and its localized message replaces the
                // earlier details.
                result = SignCheckResult.OtherError;
                checkDetails = TalbeViaResourceManager.Instance.GetString("FormsGroup", exc.ErrorCode.ToString());
            }
            // CheckSign takes the value 1 for a good signature, 2 for a bad one, and 3 for every
            // other outcome, including OtherError.
            dr.BeginEdit();
            switch (result)
            {
                case SignCheckResult.Success:
                    dr["CheckSign"] = 1;
                    dr["CheckSignDetails"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSOk");
                    break;
                case SignCheckResult.SignInvalid:
                    dr["CheckSign"] = 2;
                    dr["CheckSignDetails"] = checkDetails + TalbeViaResourceManager.Instance.GetString("FormsGroup", "SSWrongSignature");
                    break;
                default:
                    dr["CheckSign"] = 3;
                    dr["CheckSignDetails"] = checkDetails + TalbeViaResourceManager.Instance.GetString("FormsGroup", "SS_RES_DEFAULT");
                    break;
            }
            // EndEdit commits CheckSign and CheckSignDetails together, after the BeginEdit above.
            dr.EndEdit();
            return (result == SignCheckResult.Success);
        }

        /// <summary>
        /// Подпись. В случае необходимости загружается строка списка подписей.
        /// Если подпись не найдена, возвращается null
        /// </summary>
        public byte[] Signature
        {
            get
            {
                // Only a found signature is cached. When no row is found the field stays null, so
                // every later read repeats the lookup and possibly the list load.
                if (_signature == null)
                {
                    var row = GetSignatureRow();
                    if (row == null)
                        _signature = null;
                    else
                    {
                        // The version comes from the same row as the signature, which keeps the
                        // two in step for CheckSignature's log.
                        _signature = (byte[])row["Sign"];
                        _signatureVersion = CommonUtils.ConvertTo<int>(row["Version"]);
                    }
                }
                return _signature;
            }
            private set { _signature = value; }
        }

        /// <summary>
        /// Returns the signature row currently in force, loading the signature list if it has not
        /// been read yet. A negative Count is treated as not loaded: a new instruction then yields
        /// null with an error logged, while any other instruction loads the list once and throws
        /// InstructionException if Count is still negative. An empty list and a list without a "+"
        /// row both yield null with a warning.
        /// </summary>
        private DataRow GetSignatureRow()
        {
            var objectList = Signatures;
            if (objectList.Count < 0)
            {
                if (State == ObjectState.New)
                {
                    log.Error("Список подписей для нового поручения не создан");
                    return null;
                }
                LoadListGeneric(objectList.Name);
                if (objectList.Count < 0)
                {
                    log.ErrorFormat("GetSignatureRow: не удалось загрузить список подписей. id={0}", GuidHelper.ConvertToLong(UID));
                    throw new InstructionException("Не удалось загрузить список подписей", log);
                }
            }
            if (objectList.Count == 0)
            {
                log.Warn("GetSignatureRow: список подписей пуст");
                return null;
            }
            // The first row whose SignState equals "+" wins and later rows are not examined, so if
            // several rows are marked only the earliest in table order counts.
            foreach (DataRow dr in objectList._GetContent().Rows)
            {
                if (dr["SignState"].Equals("+"))
                    return dr;
            }
            log.Warn("GetSignatureRow: актуальная подпись не найдена");
            return null;
        }

        /// <summary>
        /// Список подписей
        /// </summary>
        public IObjectList Signatures
        {
            // The list is fetched by its name through the object's list indexer.
            get { return this["INSTRUCTIONESIGNS"]; }
        }

        /// <summary>
        /// The field layout for new signatures is fetched once per instance and cached. Later
        /// layout changes are not seen by this object.
        /// </summary>
        private SignatureVersion[] CurrentSignatureVersion
        {
            get
            {
                if (_currentSignatureVersion == null)
                {
                    var object_uid = GuidHelper.GetGuid(23);
                    _currentSignatureVersion = SignatureVersion.GetCurrentVersion(object_uid);
                }
                return _currentSignatureVersion;
            }
        }

        /// <summary>
        /// Builds the buffer from the current layout. CheckSignature() uses it for the object
        /// itself.
        /// </summary>
        private byte[] DataToSign
        {
            get
            {
                SignatureVersion[] versions = CurrentSignatureVersion;
                return GetDataToSign(versions, -1, null);
            }
        }

        /// <summary>
        /// Serializes the fields named by fieldInfos, in their order, into one byte array. A first
        /// pass checks that each attribute is present, or for a reference the key attribute of the
        /// model it points to, and calls Load() once if any is missing. The second pass throws
        /// BusinessLayerException for any field still missing after that load. index and ds matter
        /// only for ReportReceiverID: when index is above zero, ds must be non-null and its
        /// Instructions row at that index supplies the value.
        /// </summary>
        private byte[] GetDataToSign(SignatureVersion[] fieldInfos, int index, InstructionDataSet ds)
        {
            foreach (SignatureVersion fieldInfo in fieldInfos)
            {
                IAttribute a = GetAttributeByColumn(fieldInfo.ColumnName);
                IReferenceAttribute refAttr = a as IReferenceAttribute;
                if (refAttr != null)
                    a = refAttr.ReferencedModelPK;
                if (!Attributes.Contains(a.Name))
                {
                    //Документ не редактировался и не подгружен. Подгружаем.
                    Load();
                    // One Load() is expected to bring in every missing attribute, so the scan
                    // stops at the first gap.
                    break;
                }
            }

            //Сереализуем
            MemoryStream destination = new MemoryStream();
            foreach (SignatureVersion fieldInfo in fieldInfos)
            {
                log.DebugFormat("GetDataToSign: поле {0} uid {1}", fieldInfo.ColumnName, fieldInfo.UseUID);
                IAttribute attribute = GetAttributeByColumn(fieldInfo.ColumnName);
                var refAttr = attribute as IReferenceAttribute;
                if (refAttr != null)
                    attribute = refAttr.ReferencedModelPK;
                if (!Attributes.Contains(attribute.Name))
                {
                    throw new BusinessLayerException(string.Format(@"Атрибут {0} не подгружен", attribute.Name), log);
                }
                object attrValue;
                // Index 0 and -1 take the ordinary branch, so the first instruction of a batch is
                // signed with its own attribute value.
                if (String.Equals(attribute.Name, "ReportReceiverID", StringComparison.OrdinalIgnoreCase) && index > 0)
                {
                    // index>0 когда идёт подпись тринадцати согласованных поручений из налоговой
                    // эти поручения имеют общий UID а поле F_REPORTRECEIVER у них разное
                    var instructionsRow = ds.Instructions[index];
                    attrValue = instructionsRow.F_REPORTRECEIVER;
                }
                else
                    attrValue = Attributes[attribute.Name];
                // The value is looked up by the key attribute's name, but the reference attribute
                // itself is passed on. Serialize therefore sees the Reference type and can resolve
                // the referenced object by its type.
                Serialize(destination, refAttr ?? attribute, attrValue, fieldInfo);
            }
            byte[] data = destination.ToArray();
            destination.Close();

            return data;
        }

        /// <summary>
        /// Appends the bytes of one field to dest according to the attribute type. Null values, and
        /// references whose object is not found, add nothing. Every exception, including
        /// NotSupportedException for an unhandled type, is logged and rethrown as
        /// BusinessLayerException carrying the field name, type, value and UseUID flag.
        /// </summary>
        private void Serialize(Stream dest, IAttribute attribute, object attributeValue, SignatureVersion fieldInfo)
        {
            Type objtype = attributeValue == null ? null : attributeValue.GetType();
            log.DebugFormat("Сериализация поля. {0} {1} {2} ({3}) useuid={4}",
                attribute.Name, attribute.Type, attributeValue, objtype, fieldInfo.UseUID);
            try
            {
                switch (attribute.Type)
                {
                    case Repository.DataTypes.Integer:
                    case Repository.DataTypes.Reference:
                        // With UseUID, the bytes come from the referenced object's UID string
                        // rather than from the stored key value.
                        if (fieldInfo.UseUID)
                        {
                            IBusinessObject bo = null;
                            // A null value or an empty Guid is treated as no reference and
                            // contributes no bytes.
                            if (attributeValue != null && !CommonUtils.ObjectsEqual(attributeValue, Guid.Empty))
                            {
                                string type = GetReferenceType(attribute.Name);
                                bo = ObjectManager.Instance.GetBusinessObject(new CompoundKey(attributeValue), type);
                            }
                            if (bo == null)
                            {
                                return;
                            }
                            string uid = bo.Attributes.GetString("UID", null, null);
                            // The UID may be missing when the object was loaded with fewer
                            // attributes. Loading it with the ListItem schema brings the UID in,
                            // and the second GetString is called without the null default.
                            if (uid == null)
                            {
                                LoadSchema schema = new LoadSchema(GroupAttributes.ListItem);
                                bo.Load(schema, null, true, null);
                                uid = bo.Attributes.GetString("UID");
                            }
                            SignatureVersion.WriteUID(dest, uid);
                        }
                        else
                        {
                            if (attributeValue == null)
                            {
                                return;
                            }
                            // Without UID the value is converted to int and written as 4 bytes in
                            // BitConverter order. For example, 5 becomes 05 00 00 00 on a
                            // little-endian machine.
                            int intVal = CommonUtils.ConvertTo<int>(attributeValue);
                            byte[] bytes = BitConverter.GetBytes(intVal);
                            dest.Write(bytes, 0, bytes.Length);
                        }
                        break;
                    case Repository.DataTypes.String:
                    case Repository.DataTypes.Image:
                    case Repository.DataTypes.Text:
                        if (attributeValue == null)
                        {
                            return;
                        }
                        // UseUtf16 selects Encoding.Unicode at two bytes per character, so "AB"
                        // gives 4 bytes. Otherwise Encoding.Default decides the bytes. Image
                        // values are also turned into text through ToString() before they are
                        // encoded.
                        Encoding enc = fieldInfo.UseUtf16 ? Encoding.Unicode : Encoding.Default;
                        byte[] b = enc.GetBytes(attributeValue.ToString());
                        dest.Write(b, 0, b.Length);
                        break;
                    case Repository.DataTypes.DateTime:
                    case Repository.DataTypes.Date:
                        if (attributeValue == null)
                        {
                            return;
                        }
                        // This is a direct cast, so the value must already be a DateTime. Any
                        // other type throws and is wrapped by the catch below.
                        DateTime date = (DateTime)attributeValue;
                        byte[] bytes2 = GetTimeBytes(date, true);
                        dest.Write(bytes2, 0, bytes2.Length);
                        break;
                    default:
                        log.Error("Не реализована поддержка типа " + attribute.Type);
                        throw new NotSupportedException();
                }
            }
            catch (Exception e)
            {
                log.Error("Исключение при сериализации поля.", e);
                string bo = string.Format(@"Исключение при сериализации поля. {0} {1} {2} ({3}) useuid={4}",
                    attribute.Name, attribute.Type, attributeValue, objtype, fieldInfo.UseUID);
                throw new BusinessLayerException(bo, e, log);
            }
        }

        /// <summary>
        /// Returns the 8 bytes of the OLE Automation date for time. With roundSeconds the
        /// fractional second is dropped, not rounded: 10:15:30.750 becomes 10:15:30, so values that
        /// differ only below one second give the same bytes. The rebuilt DateTime has Kind
        /// Unspecified, and no time-zone conversion happens in either case.
        /// </summary>
        internal static byte[] GetTimeBytes(DateTime time, bool roundSeconds)
        {
            if (roundSeconds)
                time = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
            var bytes = BitConverter.GetBytes(time.ToOADate());
            return bytes;
        }

        /// <summary>
        /// Resolves a signature column to an entity attribute. An attribute whose name equals the
        /// column is used only if it is mapped to that same column. Otherwise the lookup goes by
        /// column name, and BusinessLayerException is thrown if nothing matches.
        /// </summary>
        private IAttribute GetAttributeByColumn(string columnName)
        {
            var entity = Entity;
            var field = entity.GetAttribute(columnName);
            if (field != null && field.Column == columnName)
                return field;
            field = entity.GetAttributeByColumnName(columnName);
            if (field == null)
            {
                throw new BusinessLayerException("GetAttributeByColumn: Атрибут не найден. Колонка: " + columnName, log);
            }
            return field;
        }

        /// <summary>
        /// Signs the operation rows of dsInstruction, pairing the i-th instruction of AsCollection
        /// with Operations[i] and INSTRUCTIONESIGNS[i]. It must run after SignInstructions, which
        /// adds those signature rows in the same order.
        /// </summary>
        private void SignOperations()
        {
            int i = 0;
            foreach (Instruction instriction in AsCollection)
            {
                var operRow = dsInstruction.Operations[i];
                // Rows without a SignatureVersion are left unsigned, but i still advances so that
                // later rows stay aligned.
                if (!operRow.IsSignatureVersionNull())
                {
                    if (operRow.SignatureVersion == SignVersionWithObject)
                    {
                        // Подпись объекта и вложений об исполнении операции
                        var signRow = dsInstruction.INSTRUCTIONESIGNS[i];
                        var sign = Operation.Sign(operRow.TypeID, new[] { signRow.Signature });
                        operRow.Signature = sign;
                    }
                    else
                    {
                        // Any other version signs the operation with no embedded signatures.
                        operRow.Signature = Operation.Sign(operRow.TypeID, new byte[0][]);
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Signs every instruction of AsCollection with the sign format of the given operation type
        /// and appends one INSTRUCTIONESIGNS row per instruction, in collection order. Each row
        /// stores the signature, the layout version the instruction used and the timestamp read
        /// from the signature itself.
        /// </summary>
        private void SignInstructions(string operTypeName)
        {
            SendTypeBuilder sendTypeBuilder = new SendTypeBuilder(SendTypeId);
            int i = 0;
            SignFormat sf = VocabulariesLists.Instance.GetOperTypeSignFormat(operTypeName);
            foreach (Instruction instr in AsCollection)
            {
                byte[] signature;
                // The first instruction always gets a plain signature. Later ones are signed with
                // their own report receiver from dsInstruction, but only when the send type
                // reports to a responsible executive and one exists.
                if (i > 0 && sendTypeBuilder.ReportToResposibleExecutive && sendTypeBuilder.HasResponsibleExecutive)
                {
                    // В случае подписи тринацати согласованных поручений в налоговой
                    signature = instr.SignWithReportReceiver(i, dsInstruction, sf);
                }
                else
                {
                    signature = instr.Sign(sf);
                }
                InstructionDataSet.INSTRUCTIONESIGNSRow row = dsInstruction.INSTRUCTIONESIGNS.NewINSTRUCTIONESIGNSRow();
                row.Signature = signature;
                row.SignatureVersion = instr._signatureVersion;
                // SignInfo is disposed as soon as the timestamp has been read.
                using (SignInfo si = SecurityContext.Current.GetSignInfo(signature, false))
                    row.SignDate = si.Timestamp;
                dsInstruction.INSTRUCTIONESIGNS.AddINSTRUCTIONESIGNSRow(row);
                i++;
            }
        }

        /// <summary>
        /// Signs this report and then its RelationObject, followed by the first operation row. When
        /// INSTRUCTIONESIGNS starts empty, row 1 holds the RelationObject's signature, and that is
        /// the signature embedded into the operation signature for the version that includes the
        /// object.
        /// </summary>
        private void SignTakeReport()
        {
            // Подписание вложений принять
            List<Instruction> instrs = new List<Instruction>() { this, RelationObject };
            var signFormat = VocabulariesLists.Instance.GetOperTypeSignFormat("NEWREPORTVOC");
            foreach (Instruction instr in instrs)
            {
                var signature = instr.Sign(signFormat);
                InstructionDataSet.INSTRUCTIONESIGNSRow row = dsInstruction.INSTRUCTIONESIGNS.NewINSTRUCTIONESIGNSRow();
                row.Signature = signature;
                row.SignatureVersion = instr._signatureVersion;
                using (SignInfo si = SecurityContext.Current.GetSignInfo(signature, false))
                    row.SignDate = si.Timestamp;
                dsInstruction.INSTRUCTIONESIGNS.AddINSTRUCTIONESIGNSRow(row);
            }
            InstructionDataSet.OperationsRow operationRow = dsInstruction.Operations[0];
            if (!operationRow.IsSignatureVersionNull())
            {
                if (operationRow.SignatureVersion == SignVersionWithObject)
                {
                    var signature = Operation.Sign(operationRow.TypeID, new[] { dsInstruction.INSTRUCTIONESIGNS[1].Signature });
                    operationRow.Signature = signature;
                }
                else
                {
                    operationRow.Signature = Operation.Sign(operationRow.TypeID, new byte[0][]);
                }
            }
        }
        #region IInstruction methods
        /// <summary>
        /// Отправить сразу результат
        /// </summary>
        /// <param name="result"></param>
        /// <param name="customDialog"></param>
        /// <returns></returns>
        public bool SendReport(MailResult result, ICustomDialog customDialog)
        {
            // The owner window comes from the dialog when one is given, and is null otherwise.
            return SendReport(result, customDialog, customDialog == null ? null : customDialog.OwnerInfo);
        }

        /// <summary>
        /// Отправить сразу результат
        /// </summary>
        /// <param name="result"></param>
        /// <param name="customDialog"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public bool SendReport(MailResult result, ICustomDialog customDialog, IWindowInfo owner)
        {
            // Files are brought to full attribute mode and pending changes are applied before
            // ValidateFiles runs.
            CheckAttachedDocumentExists();
            ((ILoadable)Files).EnsureMode(GroupAttributes.AllAttributes);
            ApplyChanges();
            if (!ValidateFiles(customDialog, owner)) return false;

            // A call on an object that is not a report is only logged, and the method carries on.
            if (!IsReport)
            {
                log.Error("SendReport должен быть вызван над отчётом");
            }
            log.Debug("INSTRUCTION.SendReport:Начало выполнения операции отчета по заданию");
            // BeginOperation is called only when security is enabled, as is the signing block
            // further down.
            if (SecurityContext.Current.Enabled)
                SecurityContext.Current.BeginOperation();
            bool operationOverInstruction = false;

            // The report's RelationObject is the instruction being answered. Without it nothing
            // can be sent.
            Instruction mainInstruction = RelationObject;
            if (mainInstruction == null)
            {
                throw new InstructionException("Для отправляемого отчёта не выставлено базовое задание", log);
            }

            // A non-null OperationID on the parent means a document operation is performed as part
            // of the reply.
            if (mainInstruction.Attributes["OperationID"] != null)
            {
                operationOverInstruction = true;
            }

            // Requisites are checked before any lock is taken, so a refusal here needs no
            // unlocking.
            if (!CheckRequiedRequisitesWithMsgBox(result))
            {
                log.Error("SendReport: CheckRequiedRequisites");
                return false;
            }

            int ret;
            // Only a report that is not new is locked, and a negative code means failure.
            if (State != ObjectState.New && ((ret = LockInstruction()) < 0))
            {
                log.Debug("INSTRUCTION.SendReport:Не удалось заблокировать отчет. Код:" + ret);
                BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Error, "ReportMsgLock"));
                return false;
            }
            // Блокируем задание
            ret = mainInstruction.LockInstruction();
            // If the parent cannot be locked, the report lock taken above is released before
            // returning.
            if (ret < 0)
            {
                log.Debug("INSTRUCTION.SendReport:Не удалось заблокировать поручение. Код: " + ret);
                BusinessLayerContext.ShowUserMessage(owner, new OperationResult(MessageType.Error, "InstractionMsgLock"));
                UnLockInstruction();
                return false;
            }

            // Any exception in this block releases both locks in the catch and is then rethrown.
            // The failure path that is not an exception, further down, releases them by hand.
            try
            {
            if (Attachment != null)
            {
                // Загружаем документ с сервера
                ((Document)Attachment).Load();
            }

            if (operationOverInstruction)
            {
                log.Debug("INSTRUCTION.SendReport:Требуется выполнение делопроизводственной операции");
                // The parent's full data is loaded unless it is already there or this is a new
                // report.
                if (!mainInstruction.IsFullData && !isNewReport)
                    mainInstruction.FullDataLoad();

                dsInstruction.Instructions[0].F_RECEIVER = CommonTools.ConvertToLong(ReceiverID);
                if (mainInstruction.Attachment != null)
                {
                    // Выполняем операцию
                    // У отчета объект это автоматом Attachment! Не надо заново выяснять объект поручения, а заново его грузить!
                    if (result == MailResult.Canceled/*при отказе сделка не создается для всех остальных операций возможно создание сделки*/)
                    {
                        // A refusal runs RefuseDocumentOperation, and its outcome is not checked
                        // here.
                        mainInstruction.RefuseDocumentOperation(Text, customDialog);
                    }
                    else
                    {
                        // Создаём сделку, которая в случае ошибки создания поручений откатится
                        // При любом результате выполнения, кроме отказа в выполнении операции, идёт попыытка принять
                        // документ к оперативному хранению (см. INSTRUCTION_PKG.TASKOPERATIONSSTORING_OPERE).
                        // Если пользователь не имеет соответствующих прав, то в случае ошибки блокировка с поручения не снимется,
                        // так как вложения уже в оперативном хранении.
                        bool documentOperationCreated = mainInstruction.CompleteDocumentOperation(owner, Text, customDialog);
                        // A false result raises no exception, so the catch would not run, and both
                        // locks are released here before returning.
                        if (!documentOperationCreated)
                        {
                            log.Error("SendReport: !documentOperationCreated");
                            ret = mainInstruction.UnLockInstruction();
                            log.Debug("INSTRUCTION.SendReport:Снятие блокировки 1 код:" + ret);
                            UnLockInstruction();
                            return false;
                        }
                    }
                }
            }
            else
            {
                log.Debug("INSTRUCTION.SendReport:Не требуется выполнение делопроизводственной операции");
            }
            // The dataset row is filled in terms of the parent: F_ID holds the parent's ID. The
            // report's own ID goes to F_ReportID, or, while it is still a new-object ID, to
            // F_ClientID with F_ReportID set to null. The finally block puts the report's ID back
            // into F_ID.
            long reportId = ID;
            dsInstruction.Instructions[0].F_ID = mainInstruction.ID;
            if (GuidHelper.IsNewObjectID(reportId))
            {
                dsInstruction.Instructions[0].SetF_ReportIDNull();
                dsInstruction.Instructions[0].F_ClientID = reportId; 
            }
            else
            {
                dsInstruction.Instructions[0].F_ReportID = reportId;
            }
            // The Answered state is set both on the object and in the dataset row, and the result
            // is stored as its numeric value.
            Attributes["State"] = GuidHelper.GetGuid(MailState.Answered);
            dsInstruction.Instructions[0].F_INSTRUCTIONSTATE = (long)MailState.Answered;
            dsInstruction.Instructions[0].F_INSTRUCTIONRESULT = (long)result;

            // The OPENMESSAGE operation type used here is the same one whose sign format the
            // instructions are signed with below.
            CreateOperations("OPENMESSAGE");
            }
            catch
            {
                ret = mainInstruction.UnLockInstruction();
                log.Debug("INSTRUCTION.SendReport:Снятие блокировки поручения 2 код:" + ret);
                ret = UnLockInstruction();
                log.Debug("INSTRUCTION.SendReport:Снятие блокировки отчета 2 код:" + ret);
                throw;
            }
            try
            {
                // Instructions are signed before operations because SignOperations reads the
                // INSTRUCTIONESIGNS rows that SignInstructions adds.
                if (SecurityContext.Current.Enabled)
                {
                    log.Debug("Подписание отчёта");
                    SignInstructions("OPENMESSAGE");
                    SignOperations();
                }
                SetTempAttribute("ParentID", mainInstruction.UID);
                bool isCoexecutersRecall = false;
                // AskUser is reached only when the parent reports to a responsible executive and
                // an active co-executor exists. A yes switches the edit type to the group report.
                if (mainInstruction.IsReportsToResponsExec && CheckActiveCoexecuter() && 
                    BusinessLayerContext.AskUser(owner, new OperationResult(MessageType.Question, "InstractionMsgRecallActiveCoexecuter")))
                    isCoexecutersRecall = true;
                
                // The returned ID is the instruction that AutoAccept may accept below.
                long instructionToAcceptID = ExecuteOperationOverInstruction(
                    isCoexecutersRecall ? InstructionEditTypeOptions.InstructionGroupReport : InstructionEditTypeOptions.GetIgnore);
                // Информация передана и снимаем все признаки изменения строк dataset`a
                dsInstruction.AcceptChanges();
                // Оригинал мы тут разослали и все изменения полей этого задания приняли, а его списки не перечитывали.
                // Поэтому просто запутываем объект, в другом случае грузли бы заново все его нетранзакционные атрибуты.
                if (State != ObjectState.New)
                {
                    Invalidate();
                }
                // Т.к. ответ через письмо, то проверяем на автоматическое принятие
                AutoAccept(this, instructionToAcceptID, owner);
                // Устанавливаем признак необходимости перечитывания списка поручений для основного задания
                Document mDoc = (Document)mainInstruction.Attachment;
                // The parent's document marks its INSTRUCTIONS list for reload, and this is
                // skipped when the parent has no attachment.
                if (mDoc != null) mDoc["INSTRUCTIONS"].NeedsReload = true;
            }
            finally
            {
                // Runs after success and after an exception alike. It restores F_ID, clears the
                // change flags and unlocks the parent and then the report, and an exception still
                // propagates afterwards.
                dsInstruction.Instructions[0].F_ID = ID; //временный ключ
                // Информация передана и снимаем все признаки изменения строк dataset`a (ключ может быть уже изменён)
                dsInstruction.AcceptChanges();
                ret = mainInstruction.UnLockInstruction();
                log.Debug("INSTRUCTION.SendReport:Снятие блокировки поручения 4 код:" + ret);
                ret = UnLockInstruction();
                log.Debug("INSTRUCTION.SendReport:Снятие блокировки отчета 4 код:" + ret);
            }
            return true;
        }
       
        private bool CheckDeletedOperType()
        {
            // Looks up the operation type in the OPERTYPES vocabulary by DocOperationTypeId. A
            // true result means deleted, and in that case the user has already been shown an
            // error.
            IBusinessObject bo = VocabulariesLists.Instance["OPERTYPES"][(CompoundKey)DocOperationTypeId];
            int state = bo.Attributes.GetInt("State");
            bool isDeleted = state == (int)ObjectState.Deleted;
            if (isDeleted)
            {
                BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Error, "errSendReportByDeletedOperType", OperationResult.MessageButtonsType.OK));
            }
            return isDeleted;
        }


        /// <summary>
        /// Decides whether the report has the document or message that its instruction type
        /// requires for the given result, and returns the requirement through requirements for
        /// message selection. A null or empty Text counts as no message, while whitespace counts as
        /// one.
        /// </summary>
        public bool CheckRequiedRequisites(MailResult mailResult, out CheckRequiredRequisitesResult requirements)
        {
            bool isAttachmentExits = CurrentAttachedDocument != null;
            bool isMessageExits = (!string.IsNullOrEmpty(Text));

            Instruction report = RelationObject;
            // A wrong mode is only logged. EnsureMode below then loads all attributes anyway.
            if (!report.IsInMode("ListItem"))
                log.Warn("При проверке обязательных реквизитов отчета поручение оказалось не в режиме ListItem");
            report.EnsureMode(GroupAttributes.AllAttributes);

            if (CommonUtils.ConvertTo<long>(report.InstructionTypeID) <= 0)
                log.WarnFormat("При проверке обязательных реквизитов отчета тип поручения оказался некорректным: ID={0}", CommonUtils.ConvertTo<long>(report.InstructionTypeID));

            IBusinessObject instrType = report.FindInstructionType();
            int type;
            // The positive or negative rule is chosen by the result. Any result other than Completed
            // uses the negative rule.
            if (mailResult == MailResult.Completed)
                type = instrType.Attributes.GetInt("CheckReportTypePositive");
            else
                type = instrType.Attributes.GetInt("CheckReportTypeNegative");
            
            // Values outside 1 to 5 are logged here and again in the default branch, and are then
            // handled like 5.
            if (type < 1 || type > 5)
                log.WarnFormat("При проверке обязательных реквизитов отчета системный флаг имеет некорректное значение: value={0}", type);

            bool allow;
            // Example: type 4 with an attachment but an empty Text gives allow false and
            // ReqDocumentAndText, while type 5 in the same case gives true.
            switch (type)
            {
                case 5: //Документ или сообщение
                    allow = isAttachmentExits || isMessageExits;
                    requirements = CheckRequiredRequisitesResult.ReqDocumentOrText;
                    break;
                case 1: //Не проверять, сообщение и документ
                    allow = true;
                    requirements = CheckRequiredRequisitesResult.OK;
                    break;
                case 2: //Только сообщение
                    allow = isMessageExits;
                    requirements = CheckRequiredRequisitesResult.ReqText;
                    break;
                case 3: //Только документ
                    allow = isAttachmentExits;
                    requirements = CheckRequiredRequisitesResult.ReqDocument;
                    break;
                case 4: //Документ и сообщение
                    allow = isAttachmentExits && isMessageExits;
                    requirements = CheckRequiredRequisitesResult.ReqDocumentAndText;
                    break;
                default:
                    log.WarnFormat("При проверке обязательных реквизитов отчета системный флаг имеет некорректное значение: value={0}", type);
                    allow = isAttachmentExits || isMessageExits;
                    requirements = CheckRequiredRequisitesResult.ReqDocumentOrText;
                    break;
            }
            log.InfoFormat("При проверке обязательных реквизитов отчета системный флаг имеет значение: value={0}, allow={1}", type, allow);
            return allow;
        }

        /// <summary>
        /// Wraps CheckRequiedRequisites and, when it refuses, shows an error whose text matches the
        /// requirement. The allow result is passed through unchanged.
        /// </summary>
        private bool CheckRequiedRequisitesWithMsgBox(MailResult mailResult)
        {
            CheckRequiredRequisitesResult requirements;
            bool allow = CheckRequiedRequisites(mailResult, out requirements);
            if (!allow)
            {
                string msgName;
                switch (requirements)
                {
                    case CheckRequiredRequisitesResult.ReqDocumentOrText:
                        msgName = "msgReportDocumentOrTextRequied";
                        break;
                    case CheckRequiredRequisitesResult.ReqText:
                        msgName = "msgReportTextRequied";
                        break;
                    case CheckRequiredRequisitesResult.ReqDocument:
                        msgName = "msgReportDocumentRequied";
                        break;
                    case CheckRequiredRequisitesResult.ReqDocumentAndText:
                        msgName = "msgReportDocumentAndTextRequied";
                        break;
                    // OK never reaches this point because type 1 always allows. Any other value
                    // uses the document-or-text message.
                    default:
                        msgName = "msgReportDocumentOrTextRequied";
                        break;
                }
                string msg = TalbeViaResourceManager.Instance.GetString("MessagesGroup", msgName);
                BusinessLayerContext.ShowUserMessage(null, new OperationResult(MessageType.Error, msg, OperationResult.MessageButtonsType.OK));
            }
            return allow;
        }

        /// <summary>
        /// Принять отчет
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        public bool TakeReport(IWindowInfo owner)
        {
            // Delegates to the three-argument overload with both flags set to true.
            return TakeReport(true, true, owner);
        }
        #endregion
    }
}
