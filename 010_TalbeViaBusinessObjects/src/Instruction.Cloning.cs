/*
 * Builds new, not-yet-sent instructions from existing ones: a repeat of the related instruction,
 * project copies of one instruction or of all its personal instructions, a repeat of a whole
 * chain, and replace/redirect copies. It also swaps the display order of two instructions and
 * works out which receiver types and vocabularies the editor offers. Most builders follow one
 * pattern: copy the main row into a separate DataTable or DataSet, reset its state to not-active
 * with the project state-name resources, adjust creator, receiver and ID, call CreateFromRow, and
 * only then set flags, receivers and attached data on the new object. The receiver helpers all
 * start from GetReceiversType, so their output keeps that vocabulary's ObjectTypeID order.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using log4net;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.SchemeDependent;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.GuiBase;
using TalbeVia.CommonTypes.Exceptions;

#endregion

namespace TalbeVia.BusinessObjects
{
    public sealed partial class Instruction : ObjectList, IProject<IInstruction>, IProject<INotification>
    {
        public Instruction CreateRepeatedInstruction()
        {
            // The repeat is built from RelationObject, not from this instruction, and Load runs
            // first so its InstructionData, raw row and receivers are available.
            var instr = RelationObject;
            instr.Load();

            // Merging into a new DataSet keeps later edits off the relation's data. Clearing the
            // main table and loading the raw items with acceptChanges false leaves exactly one
            // row, in Added state, at index 0.
            DataSet tmpData = new DataSet();
            tmpData.Merge(instr.InstructionData);
            tmpData.Tables[InstructionEntityName].Clear();
            tmpData.Tables[InstructionEntityName].LoadDataRow(instr.MainInstructionRawData.RawItems, false);
            var tmpRow = tmpData.Tables[InstructionEntityName].Rows[0];

            tmpRow["ReportFlag"] = "-";
            tmpRow["StateName"] = "+";

            // The state block puts the copy back to not-active and gives it the project state name
            // and resource keys, so it opens as an unsent draft.
            tmpRow.SetRowValue("State", MailState.NotActive);
            tmpRow["StateName"] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",
                                                                            "InstructionStateNameAttrProject");
            tmpRow["StateNameRaw"] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",
                                                                               "InstructionStateNameAttrProject");
            tmpRow["StateNameResName"] = "MS_NOTACTIVE";
            tmpRow["StateNameResRaw"] = "MS_NOTACTIVE";
            tmpRow["CreatorName"] = ObjectManager.Instance.CurrentUser.Name;
            tmpRow.SetRowValue("CreatorID", ObjectManager.Instance.CurrentUser.UserID);

            //обработка получателя
            SubjectInfo receiverInfo = null;
            // Only the first receiver of the related instruction is carried over, so the relation
            // must have at least one receiver.
            var r = instr.ReceiverList.First();
            if (!(string.Compare(r.Type, "USER", StringComparison.OrdinalIgnoreCase) == 0))
            {
                string message = string.Format("При повторе задания ожидался тип USER, получен {0}. InstructionID = {1}",
                                               r.Type, ID);
                log.Warn(message);
                receiverInfo = r;
            }
            else
            {
                // A USER receiver is mapped through GetActualUserId. A positive result is looked
                // up in the USERS vocabulary, and that ID must be present there because First
                // throws on an empty selection. Zero or a negative result keeps the original
                // receiver.
                var actualUserId = GetActualUserId(r.ID.ConvertToLong());
                if (actualUserId > 0)
                {
                    var user =
                        VocabulariesLists.Instance["USERS"]._GetContent().Select(string.Format("ID = {0}", actualUserId)).First
                            ();
                    receiverInfo = new SubjectInfo(user, "User");
                }
                else
                {
                    receiverInfo = r;
                }
            }

            // The chosen receiver is written to both ReceiverID and RECEIVER, so the row and the
            // ReceiverList added at the end agree.
            tmpRow.SetRowValue("ReceiverID", receiverInfo.ID);
            tmpRow.SetRowValue("RECEIVER", receiverInfo.ID);
            tmpRow.SetRowValue("ReceiverName", receiverInfo.Name);

            // The initiator comes from the relation's loaded data, so a repeat keeps the first
            // initiator while the creator becomes the current user.
            tmpRow["InitiatorName"] = instr.InstructionData.Tables[InstructionEntityName].Rows[0]["InitiatorName"];
            tmpRow.SetRowValue("InitiatorID", instr.InstructionData.Tables[InstructionEntityName].Rows[0]["InitiatorID"]);

            tmpRow["Subject"] = GenerateRepeatSubject(instr.Subject);

            // The ID is cleared before CreateFromRow and the source ID is passed back through
            // SetAttributeValue afterwards. Keep that order when moving these steps.
            var sourceID = tmpRow.AsGuid("ID");
            tmpRow.Set("ID", null);

            var cInstr = CreateFromRow(tmpRow);
            cInstr.InstructionData = tmpData;
            cInstr.SetAttributeValue(sourceID, "ID", sourceID);

            cInstr.IsRepeated = true;
            // A UseControl value of "+" opens the copy on the control page, and any other value
            // opens the write page.
            var isNotSend = tmpRow["UseControl"].Equals("+"); //Поручение на контроле
            cInstr.instructionPageType = isNotSend
                                             ? InstructionConstants.MailPageType.Control
                                             : InstructionConstants.MailPageType.Write;

            // The receiver is added after creation because CreateFromRow builds the object from
            // the row alone.
            cInstr.ReceiverList.Add(receiverInfo);

            return cInstr;
        }



        private static string GenerateRepeatSubject(string subject)
        {
            // Group 1 is the optional repeat counter in parentheses and group 2 is the rest of the
            // subject after the colon and space. A counter that is empty or does not parse is
            // treated as 1.
            var math = Regex.Match(subject, @"^Повтор\(?(\d*)\)?: (.*)$");
            int rep;
            string sub;
            if (math.Groups.Count == 3)
            {
                var repStr = math.Groups[1].Value;
                int.TryParse(repStr, out rep);
                if (rep == 0)
                    rep = 1;
                sub = math.Groups[2].Value;
            }
            else
            {
                sub = subject;
                rep = 0;
            }

            // Worked examples of the matching case: "Повтор: Report" gives rep 1 and returns
            // "Повтор(2): Report", and "Повтор(2): Report" gives rep 2 and returns "Повтор(3):
            // Report".
            return "Повтор" + (rep == 0 ? ": " : string.Format("({0}): ", rep + 1)) + sub;
        }

        /// <summary>
        /// A null subject yields the report prefix on its own.
        /// </summary>
        private string GenerateReportSubject(string subject)
        {
            return "Отчет: " + (subject ?? string.Empty);
        }


        public Instruction CloneAsProject()
        {
            // The whole InstructionData is copied, and only row 0 of the copy's main table is
            // edited, so this instruction stays untouched.
            var tmpData = new DataSet();
            tmpData.Merge(InstructionData);
            var tmpRow = tmpData.Tables[InstructionEntityName].Rows[0];

            tmpRow["StateName"] = "+";
            tmpRow.SetRowValue("State", MailState.NotActive);
            tmpRow["StateName"] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",
                                                                            "InstructionStateNameAttrProject");
            tmpRow["StateNameRaw"] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",
                                                                               "InstructionStateNameAttrProject");
            tmpRow["StateNameResName"] = "MS_NOTACTIVE";
            tmpRow["StateNameResRaw"] = "MS_NOTACTIVE";

            // Unlike the repeat, the current user becomes both creator and initiator of the
            // project copy.
            var user = ObjectManager.Instance.CurrentUser;
            tmpRow["CreatorName"] = user.Name;
            tmpRow.SetRowValue("CreatorID", user.UserID);
            tmpRow["InitiatorName"] = user.Name;
            tmpRow.SetRowValue("InitiatorID", user.UserID);
            // The copy gets a fresh ID from GenerateNewID, so it is a new object rather than a
            // reference back to the source.
            tmpRow.SetRowValue("ID", GenerateNewID());
            var cInstr = CreateFromRow(tmpRow);

            // SyncFiles runs before the count check so that files not yet loaded can be fetched
            // into this["FILES"]. The files are then merged into the copy's Data and also
            // registered as its FILES child attribute.
            SyncFiles();
            if (this["FILES"].Count > 0)
            {
                cInstr.Data.Merge(this["FILES"]._GetContent());
                cInstr.Attributes.SetManyChild("FILES", this["FILES"]._GetContent());
            }
            // The page is chosen by kind: a task opens on the control page, a report on the coexec
            // page, and anything else on the write page.
            cInstr.instructionPageType = IsTask ? InstructionConstants.MailPageType.Control
                : IsReport ? InstructionConstants.MailPageType.Coexec
                : InstructionConstants.MailPageType.Write;

            return cInstr;
        }

        /// <summary>
        /// Nothing is fetched when files are already present or the FILES collection is Unchanged.
        /// Otherwise DataSource is asked for this instruction's FILES child link, filtered by its
        /// ID, and the answer goes to ReceiveFiles.
        /// </summary>
        private void SyncFiles()
        {
            var files = this["FILES"];
            if (files.Count > 0 || files.State == ObjectState.Unchanged) return;

            var id = ID;
            var idConstraint = new AttributeConstraint(ConstraintOperations.Equal, Entity.GetAttribute("ID"), id, false,
                                                       false);
            DataSource.GetObjectsList(InstructionEntityName, -1, -1, GroupAttributes.ChildLink, new[] { "FILES" }, ConstraintSaver.ConstraintSave(idConstraint), null, ReceiveFiles, true);
        }

        /// <summary>
        /// Every table except FILES is dropped from the result, so ReceiveData merges only the file
        /// rows into this object.
        /// </summary>
        private void ReceiveFiles(DataSet result, Exception exception, ParseDataOptions options = ParseDataOptions.Default)
        {
            var files = result.Tables["FILES"];
            result.Tables.Clear();
            result.Tables.Add(files);

            ReceiveData(result, exception, options);
        }

        /// <summary>
        /// Receivers, non-empty-keyed personal instructions and files are copied onto a minimal
        /// clone, and the page type is kept as is. Unlike CloneAsProject, the state, creator and
        /// initiator fields are not reset.
        /// </summary>
        public Instruction CloneAllAsProject()
        {
            var cInstr = CloneAsProjectMinimal();
            cInstr.ReceiverList.AddAll(ReceiverList);

            foreach (var item in PersonalInstructions)
            {
                // An entry with an empty Guid key is skipped and never cloned into the result.
                if (item.Key == Guid.Empty) continue;
                var gInstr = item.Value.CloneAsProjectMinimal();
                cInstr.PersonalInstructions.Add(item.Key, gInstr);
            }

            var files = this["FILES"];
            if(files.Count > 0)
            {
                cInstr.Data.Merge(files._GetContent());
                cInstr.Attributes.SetManyChild("FILES", files._GetContent());
                // AcceptChanges marks the merged file rows as Unchanged, so they are not seen as
                // pending edits of the new copy.
                cInstr.Data.AcceptChanges();
            }

            cInstr.instructionPageType = instructionPageType;
            return cInstr;
        }

        /// <summary>
        /// Copy duplicates the main table with its data, so setting the new ID does not touch this
        /// instruction. AcceptChanges keeps that ID from counting as a pending modification.
        /// </summary>
        private Instruction CloneAsProjectMinimal()
        {
            var tmpRow = Data.Tables[InstructionEntityName].Copy().Rows[0];
            tmpRow.SetRowValue("ID", GenerateNewID());
            tmpRow.AcceptChanges();

            var cInstr = CreateFromRow(tmpRow);

            return cInstr;
        }

        /// <summary>
        /// Clones the chain head as a project, points ParentID at the head's UID, and prefixes the
        /// subject as a repeat. It then collects the head's receivers plus the first receiver of
        /// each ordered child and adds personal copies for children whose send type is not a common
        /// task.
        /// </summary>
        public Instruction CreateRepeatedChain()
        {
            var head = GetChainHead();
            var result = head.CloneAsProject();

            result.SetTempAttribute("ParentID", head.UID);
            result.Subject = GenerateRepeatSubject(result.Subject);
            result.IsRepeatedChain = true;
            
            foreach (var receiverInfo in head.ReceiverList)
            {
                SubjectInfo receiver = receiverInfo;
                result.ReceiverList.Add(receiver);
            }

            // Children are visited in ascending Order, which fixes the order in which receivers
            // are appended to the result.
            var orderChilds =
                from Instruction instr in head["CHILDSHEAFS"]
                orderby instr.Order
                select instr;

            foreach (var inst in orderChilds)
            {
                var criteria = new AttributeCriteria("ID", ConstraintOperations.Equal, inst.ID);

                // FirstOrDefault yields 0 when no row matches, so such a child is not skipped.
                // Only the report and replace sheaf types are left out.
                var type = head["CHILDSHEAFS"].SelectMember<int>("SheafTypeParent", criteria).FirstOrDefault();
                if (type == (int) Instructions.TreeListDataSourceCreatorBase.SheafTypes.ReportSheafType || type == (int) Instructions.TreeListDataSourceCreatorBase.SheafTypes.ReplaceSheafType)
                    continue;

                var receivers = inst.ReceiverList;
                SubjectInfo receiver = null;
                // The loop ends after the first receiver, so each child adds at most one receiver,
                // and a receiver already present is only logged.
                foreach (var recev in receivers)
                {
                    receiver = recev;
                    var hasInResult = result.ReceiverList.Contains(recev);
                    if (!hasInResult)
                        result.ReceiverList.Add(receiver);
                    else
                        log.InfoFormat("Получатель [{0}] уже добавлен в список рассылки", recev.FullName);
                    break;
                }

                // For a non-common send type, the child's own project copy is stored as a personal
                // instruction keyed by the receiver's ID, with a repeat-prefixed subject.
                var sendTypeBuilder = new SendTypeBuilder(inst.Attributes.GetInt("SendTypeID"));
                if (!sendTypeBuilder.IsCommonTask)
                {
                    var gInstr = inst.CloneAsProject();
                    gInstr.Subject = GenerateRepeatSubject(gInstr.Subject);
                    result.PersonalInstructions.AddRecieverAttributes(receiver.ID, gInstr);
                }
            }

            return result;
        }

        /// <summary>
        /// Swaps the Order values of two instructions. The dictionary maps each DatabaseID to the
        /// other instruction's order, so both rows are updated in one call. If both share a
        /// DatabaseID, Dictionary.Add throws before anything is saved.
        /// </summary>
        public void SwitchOrder(Instruction otherInstruction)
        {
            var thisID = (int)Attributes["DatabaseID"];
            var otherID = (int)otherInstruction.Attributes["DatabaseID"];
            var thisOrder = (int) Attributes["Order"];
            var otherOrder = (int) otherInstruction.Attributes["Order"];
            var dictionary = new Dictionary<long, int>();
            dictionary.Add(thisID, otherOrder);
            dictionary.Add(otherID, thisOrder);

            // When either order is int.MinValue, nothing is saved or swapped, but both
            // instructions are still reloaded below.
            if(thisOrder != int.MinValue && otherOrder != int.MinValue)
            {
                DataSource.UpdateInstructionsOrder(dictionary);
                Attributes["Order"] = otherOrder;
                otherInstruction.Attributes["Order"] = thisOrder;
            }
                
            otherInstruction.Load();
            this.Load();
        }

    /// <summary>
    /// Builds an unsent copy of this instruction for the given edit type. Only the redirect case
    /// keeps the receivers and marks the copy as replaced, while the repeated-edit case marks it as
    /// repeated and shares the relation.
    /// </summary>
    public Instruction ReplaceInstruction(InstructionEditType SaveState)
        {
            
            // Clone copies the table schema without rows, so the single row loaded from the raw
            // items is at index 0. It is loaded with acceptChanges true.
            var tmpTable = InstructionData.Tables[InstructionEntityName].Clone();

            tmpTable.LoadDataRow(MainInstructionRawData.RawItems, true);
            var tmpRow = tmpTable.Rows[0];

            
            tmpRow.SetRowValue("State", MailState.NotActive);
            tmpRow["StateName"] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",
                                                                            "InstructionStateNameAttrProject");
            tmpRow["StateNameRaw"] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup",
                                                                               "InstructionStateNameAttrProject");
            tmpRow["StateNameResName"] = "MS_NOTACTIVE";
            tmpRow["StateNameResRaw"] = "MS_NOTACTIVE";

            // In every case except the redirect one, the receiver is cleared so the user must
            // choose a new one.
            if (SaveState != InstructionEditType.RedirectNotReplacedInWork)
            {
                tmpRow["ReceiverName"] = null;
                tmpRow["ReceiverID"] = Guid.Empty;
            }

            var sourceID = tmpRow.AsGuid("ID");
            tmpRow.Set("ID", null);

            var cInstr = CreateFromRow(tmpRow);

            // The receivers are copied after creation because the row itself carries no receiver
            // list.
            if(SaveState == InstructionEditType.RedirectNotReplacedInWork)
                cInstr.ReceiverList.AddAll(this.ReceiverList);

            // InstructionDataCopyFrom runs after CreateFromRow and before the source ID is
            // restored, so the copy holds this instruction's data.
            cInstr.InstructionDataCopyFrom(this);
            cInstr.SetAttributeValue(sourceID, "ID", sourceID);

            // A redirect is flagged as replaced. It shares the relation only if IsReplacedInWork
            // then holds for the new copy.
            if (SaveState == InstructionEditType.RedirectNotReplacedInWork)
            {
                cInstr.IsReplaced = true;
                if(cInstr.IsReplacedInWork)
                    cInstr.RelationObject = this.RelationObject;
            }
            if(SaveState == InstructionEditType.EditRepeated)
            {
                cInstr.IsRepeated = true;
                cInstr.RelationObject = this.RelationObject;
            }
            
            return cInstr;
        }

        /// <summary>
        /// Returns whether the current user holds the given member right.
        /// </summary>
        public bool CheckCoexecViewRight()
        {
            const long coexecInSplit = 2115L;
            return ObjectManager.Instance.CurrentUser.HasMemberRight(coexecInSplit);
        }

        /// <summary>
        /// Maps each receiver type allowed for this instruction to the vocabulary names that list
        /// such receivers. The result is chosen by send type and, for documents, by the
        /// attachment's access kind.
        /// </summary>
        public string[] ReceiverVocabulariesNames()
        {
            var groupUsers = new[] { "SENDINGUSERSGROUP", "SENDINGUSERSGROUPCOMMON" };
            var groupPartners = new[] { "SENDINGPARTNERGROUP", "SENDINGPARTNERGROUPCOMMON" };
            var groupOrgPartners = new[] { "SENDINGORGANIZATIONSGROUP", "SENDINGORGANIZATIONSGROUPCOMMON" };
            var groupDepartments = new[] { "SENDINGDEPARTMENTSGROUP", "SENDINGDEPARTMENTSGROUPCOMMON" };


            var types = GetReceiversType();
            var typeToVocabularyDictionary = new Dictionary<string, string[]>();

            var isComonTask = false;
            switch (this.SendType)
            {
                case MailSendingTypes.Resolutions:
                    typeToVocabularyDictionary.Add("User", new[] { "USER" });
                    typeToVocabularyDictionary.Add("Role", new[] { "ROLE" });
                    typeToVocabularyDictionary.Add("GroupUser", groupUsers);
                    break;
                case MailSendingTypes.Documents:
                    // A document with personal or confidential access offers only users, plus
                    // roles and user groups when the AllowRecieversNotFromAccessList option is on.
                    // Common access, or no attachment at all, falls through to the common-task set
                    // below.
                    if (Attachment != null)
                    {
                        if (((Document)Attachment).IsPersonalAccess || ((Document) Attachment).IsConfidentialAccess)
                        {
                                typeToVocabularyDictionary.Add("User", new[] { "USER" });
                                bool allowRecieversNotFromAccessList = Options.GetBool("AllowRecieversNotFromAccessList", false);
                                if (allowRecieversNotFromAccessList)
                                {
                                    typeToVocabularyDictionary.Add("Role", new[] { "ROLE" });
                                    typeToVocabularyDictionary.Add("GroupUser", groupUsers);
                                }
                        }
                        else if (((Document) Attachment).IsCommonAccess)
                        {
                            isComonTask = true;
                        }
                        else
                        {
                            typeToVocabularyDictionary.Add("User", new[] { "USER" });
                            typeToVocabularyDictionary.Add("Role", new[] { "ROLE" });
                            typeToVocabularyDictionary.Add("Organization", new[] { "ORGANIZATION" });
                            typeToVocabularyDictionary.Add("GroupUser", groupUsers);
                            typeToVocabularyDictionary.Add("SendingGroupOrgPartner", groupOrgPartners);
                        }

                    }
                    else
                    {
                        isComonTask = true;
                    }
                    
                    break;
                
                case MailSendingTypes.Incoming:
                case MailSendingTypes.Outgoing:
                    typeToVocabularyDictionary.Add("User", new[] { "USER" });
                    typeToVocabularyDictionary.Add("Role", new[] { "ROLE" });
                    break;
            }

            // The common-task set is only reached from the Documents branches that added nothing
            // before, so these Add calls cannot hit duplicate keys. Adding entries in those
            // branches would make them throw.
            if (isComonTask)
            {
                typeToVocabularyDictionary.Add("User", new[] { "USER" });
                typeToVocabularyDictionary.Add("Role", new[] { "ROLE" });
                typeToVocabularyDictionary.Add("Department", new[] { "DEPARTMENT" });
                typeToVocabularyDictionary.Add("Organization", new[] { "ORGANIZATION" });
                typeToVocabularyDictionary.Add("Citizen", new[] { "CITIZEN" });
                typeToVocabularyDictionary.Add("GroupUser", groupUsers);
                typeToVocabularyDictionary.Add("SendingGroupDepartment", groupDepartments);
                typeToVocabularyDictionary.Add("SendingGroupOrgPartner", groupOrgPartners);
                typeToVocabularyDictionary.Add("SendingGroupPartner", groupPartners);
            }

            // A replaced instruction cannot be sent to any group, so every group type is removed
            // whatever the send type.
            if (IsReplaced)
            {
                typeToVocabularyDictionary.Remove("SendingGroupDepartment");
                typeToVocabularyDictionary.Remove("SendingGroupOrgPartner");
                typeToVocabularyDictionary.Remove("SendingGroupPartner");
                typeToVocabularyDictionary.Remove("GroupUser");
            }

            // Types without an entry are skipped, and each mapped type expands in place. For
            // example, Resolutions with types [User, GroupUser] gives USER, SENDINGUSERSGROUP,
            // SENDINGUSERSGROUPCOMMON.
            var typesList = new List<string>();
            foreach (var type in types)
            {
                if (!typeToVocabularyDictionary.ContainsKey(type))
                    continue;
                typesList.AddRange(typeToVocabularyDictionary[type]);
            }

            return typesList.ToArray();
        }
        
        public string[] GetAllReceiversTypes()
        {
            return GetReceiversType().ToArray();
        }

        /// <summary>
        /// Returns the receiver type names, not vocabulary names, that are enabled for this
        /// instruction's send type, attachment access and replaced flag.
        /// </summary>
        public string[] ReceiverVocabularies()
        {
            var types = GetReceiversType();
            var isDisableAll = false;

            if(Attachment != null)
            {
                var attachment = Attachment.Cast<Document>();
                if(attachment.IsPersonalAccess || attachment.IsConfidentialAccess)
                {
                    bool allowRecieversNotFromAccessList = Options.GetBool("AllowRecieversNotFromAccessList", false);
                    if (!allowRecieversNotFromAccessList) isDisableAll = true;
                }
                
            }
            
            // A personal or confidential attachment without the AllowRecieversNotFromAccessList
            // option returns only "User", even if the vocabulary does not list that type for this
            // instruction.
            if (isDisableAll) return new[] {"User"};

            var enableds = new HashSet<string>();
            switch (this.SendType)
            {
                case MailSendingTypes.Resolutions:
                    enableds.AddAll(new[] {"User", "Role", "GroupUser"});
                    break;
                case MailSendingTypes.Documents:
                    // A document whose attachment is not common access gets the narrower set. No
                    // attachment, or common access, gets the full set including departments,
                    // citizens and all sending groups.
                    if(Attachment != null && !((Document)this.Attachment).IsCommonAccess)
                        enableds.AddAll(new[] {"User", "Role", "GroupUser", "Organization", "SendingGroupOrgPartner"});
                    else
                        enableds.AddAll(new[] { "User", "Role", "Department", "Organization", "Citizen", "GroupUser", "SendingGroupDepartment", "SendingGroupOrgPartner", "SendingGroupPartner" });
                    break;
                case MailSendingTypes.Outgoing:
                    enableds.AddAll(new[] { "User", "Role"});
                    break;
                case MailSendingTypes.Incoming:
                    enableds.AddAll(new[] { "User", "Role"});
                    break;
            }

            if (IsReplaced)
            {
                enableds.Remove("SendingGroupDepartment");
                enableds.Remove("SendingGroupOrgPartner");
                enableds.Remove("SendingGroupPartner");
                enableds.Remove("GroupUser");
            }

            // The filter runs over types, so the result keeps the vocabulary's ObjectTypeID order,
            // and a type missing from the vocabulary never appears.
            return types.Where(type => enableds.Contains(type)).ToArray();
        }

        private IEnumerable<string> GetReceiversType()
        {
            var vocabData = VocabulariesLists.Instance["INSTRUCTIONRECEIVERTYPES"].SelectMembers(string.Format("{0},{1}", "ObjectTypeName", "ObjectTypeID"), "MailTypeId= @1", InstructionTypeID);
            return vocabData.OrderBy(row => row.GetInt("ObjectTypeID")).Select(row => row.GetString("ObjectTypeName"));
        }
    }
}
