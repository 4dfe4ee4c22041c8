/*
 * Flattens one participant of a document operation into string and id properties for display. The
 * data comes either from a DocOperationItem business object or from a row queried with the column
 * list that GetMembersString builds. DocOperationObjectListItem adds the operation name and
 * last-edit details. It also offers static helpers over a list of such items: loading it from a
 * query, setting an item's order number, and testing whether an item is first or last by that
 * order.
 */
namespace TalbeVia.SmartControls
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.Queries;
    using TalbeVia.BusinessObjects.Utils;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;

    public class UserForOperations
    {
        /// <summary>
        /// Stored in InstructionStateName in place of a resource name when the latest instruction
        /// is in the SendProject state.
        /// </summary>
        private const string projectStateName = "MS_NOTACTIVE";

        public UserForOperations(DocOperationItem docOperationItem)
        {
            OperTypeId = docOperationItem.OperTypeID;
            Id = docOperationItem.ID;
            UserId = docOperationItem.VisorId;
            Fio = docOperationItem.VisorName;
            Post = docOperationItem.Position;
            Department = docOperationItem.Department;
            // DateExecute stays null when the sign date is DateTime.MinValue. Otherwise it holds
            // the date formatted by the current culture.
            if (docOperationItem.SignDate > DateTime.MinValue)
            {
                DateExecute = docOperationItem.SignDate.ToString();
            }

            Comments = docOperationItem.Comments;
            State = docOperationItem.StateName;
            StateId = (int)docOperationItem.OperState;
            OrdNum = docOperationItem.OrdNum;
            Report = docOperationItem.Report;
            InstructionID = docOperationItem.InstructionID;
            InstructionStateName = docOperationItem.InstructionStateName;
        }

        public UserForOperations(IDataRow docOperationItem)
        {
            OperTypeId = docOperationItem.GetGuid("OperTypeID");
            Id = docOperationItem.GetGuid("ID");
            UserId = docOperationItem.GetGuid("Visor");
            Fio = docOperationItem.GetString("VisorName");
            Post = docOperationItem.GetString("Position");
            Department = docOperationItem.GetString("Department");
            DateTime signDate = docOperationItem.GetDate("SignDate");
            if (signDate > DateTime.MinValue)
            {
                DateExecute = signDate.ToString();
            }

            // The stored integer is cast to the enum, and the enum's name builds the resource key:
            // a member named X gives "DocOperationStateX". A value with no enum member puts its
            // digits into the key instead.
            DocOperationItem.DocOperationState state = (DocOperationItem.DocOperationState)docOperationItem.GetInt("State");
            string stateName = GuiBase.TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "DocOperationState" + state);
            State = stateName;
            StateId = (int)state;
            OrdNum = docOperationItem.GetInt("OrdNum");
            Report = docOperationItem.GetString("Notes");

            // Comments, InstructionID and InstructionStateName come from the latest instruction
            // row found for this operation, read through DataSetTools accessors rather than from
            // the operation row itself.
            DataRow instruction = DocOperationItem.GetLatestInstructionData(docOperationItem);
            Comments = DataSetTools.AsString(instruction, "Text");
            InstructionID = DataSetTools.AsGuid(instruction, "ID");
            if (DataSetTools.AsLong(instruction, "State") == (int)InstructionState.SendProject)
            {
                InstructionStateName = projectStateName;
            }
            else
            {
                InstructionStateName = DataSetTools.AsString(instruction, "StateNameResName");
            }
        }

        public Guid OperTypeId { get; set; }

        public Guid Id { get; set; }

        public Guid UserId { get; set; }

        public string Fio { get; set; }

        public string Post { get; set; }

        public string Department { get; set; }

        public string DateExecute { get; set; }

        public string Comments { get; set; }

        public string State { get; set; }

        public int StateId { get; set; }

        public int OrdNum { get; set; }

        public string Report { get; set; }

        public Guid InstructionID { get; set; }

        public string InstructionStateName { get; set; }

        /// <summary>
        /// Builds the comma-separated list "OperTypeID,OperTypeDisplayName,…,LastEditor" with no
        /// trailing comma. It names every column that the row constructors here and
        /// DocOperationsObjectListGrouped read, plus DocID.
        /// </summary>
        public static string GetMembersString()
        {
            System.Text.StringBuilder membersString = new System.Text.StringBuilder(string.Empty);
            membersString.Append("OperTypeID");
            membersString.Append(",");
            membersString.Append("OperTypeDisplayName");
            membersString.Append(",");
            membersString.Append("ID");
            membersString.Append(",");
            membersString.Append("Visor");
            membersString.Append(",");
            membersString.Append("VisorName");
            membersString.Append(",");
            membersString.Append("Position");
            membersString.Append(",");
            membersString.Append("Department");
            membersString.Append(",");
            membersString.Append("SignDate");
            membersString.Append(",");
            membersString.Append("State");
            membersString.Append(",");
            membersString.Append("OrdNum");
            membersString.Append(",");
            membersString.Append("Notes");
            membersString.Append(",");
            membersString.Append("DocID");
            membersString.Append(",");
            membersString.Append("LastEditDateTime");
            membersString.Append(",");
            membersString.Append("LastEditor");
            return membersString.ToString();
        }
    }

    /// <summary>
    /// Extends a participant with the operation name and the last-edit time and editor, all kept as
    /// strings.
    /// </summary>
    public class DocOperationObjectListItem : UserForOperations
    {
        public string OperationsName { get; set; }

        public string LastEditDateTime { get; set; }

        public string LastEditor { get; set; }

        public DocOperationObjectListItem(DocOperationItem docOperationItem)
            : base(docOperationItem)
        {
            OperationsName = docOperationItem.OperTypeDisplayName;
            LastEditDateTime = docOperationItem.LastEditDateTime;
            LastEditor = docOperationItem.LastEditor;
        }

        public DocOperationObjectListItem(IDataRow docOperationItem)
            : base(docOperationItem)
        {
            OperationsName = docOperationItem.GetString("OperTypeDisplayName");
            LastEditDateTime = docOperationItem.GetString("LastEditDateTime");
            LastEditor = docOperationItem.GetString("LastEditor");
        }

        /// <summary>
        /// Returns an empty list for null data. Otherwise it returns one item per queried row,
        /// ungrouped, in the order the query yields them.
        /// </summary>
        public static List<DocOperationObjectListItem> GetDocOperationList(IObjectList data)
        {
            List<DocOperationObjectListItem> docOperationList = new List<DocOperationObjectListItem>();

            if (data != null)
            {
                foreach (IDataRow docOperationItem in data.SelectMembers(GetMembersString(), string.Empty))
                {
                    DocOperationObjectListItem operationItem = new DocOperationObjectListItem(docOperationItem);

                    docOperationList.Add(operationItem);
                }
            }

            return docOperationList;
        }

        /// <summary>
        /// Присвоение ордера
        /// </summary>
        public static void SetOrdNum(Guid id, int ordNum, List<DocOperationObjectListItem> lst)
        {
            // An id absent from the list makes Find return null, and the assignment then throws
            // NullReferenceException.
            var oper = lst.Find(item => item.Id == id);
            oper.OrdNum = ordNum;
        }

        /// <summary>
        /// True when no item has a smaller OrdNum than the matching item. With OrdNums 1, 2 and 3
        /// only the item at 1 is first, and items sharing the lowest number are all first. A null
        /// operation gives false, while an ID not in the list leaves operationObject null and the
        /// comparison throws.
        /// </summary>
        public static bool IsFirst(List<DocOperationObjectListItem> lst, DocOperationItem operationItem)
        {
            if (operationItem == null)
            {
                return false;
            }

            var operationObject = lst.Find(item => item.Id == operationItem.ID);
            return lst.Find(item => item.OrdNum < operationObject.OrdNum) == null;
        }

        /// <summary>
        /// Mirror of IsFirst using the largest OrdNum: with 1, 2 and 3 only the item at 3 is last,
        /// and ties at the top are all last.
        /// </summary>
        public static bool IsLast(List<DocOperationObjectListItem> lst, DocOperationItem operationItem)
        {
            if (operationItem == null)
            {
                return false;
            }

            var operationObject = lst.Find(item => item.Id == operationItem.ID);
            return lst.Find(item => item.OrdNum > operationObject.OrdNum) == null;
        }
    }
}
