/*
 * Builds a master-detail list for a DevExpress grid. Each master row is one operation type with
 * its executer and reporter counts, and each detail row is a participant of that operation. The
 * constructor makes one pass over the queried rows. It groups them by operation type into the
 * ArrayList itself and keeps every row as a participant in a flat list. The IRelationList members
 * then expose one relation per master row, whose details are filtered from that flat list on
 * demand.
 */
namespace TalbeVia.SmartControls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using DevExpress.Data;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.Queries;

    public class DocOperationsObjectListGrouped : ArrayList, IRelationList
    {
        private List<UserForOperations> _usersForOperationsList = new List<UserForOperations>();
        public List<UserForOperations> UsersForOperationsList
        {
            get { return _usersForOperationsList; }
        }

        private IList _detail = new ArrayList();
        public IList Datail
        {
            get { return _detail; }
        }

        public DocOperationsObjectListGrouped(IObjectList data)
        {
            List<DocOperationsObject> docOperationsList = new List<DocOperationsObject>();

            if (data != null)
            {
                foreach (IDataRow docOperationItem in data.SelectMembers(UserForOperations.GetMembersString(), string.Empty))
                {
                    // Rows are grouped by OperTypeID. The first row of a type creates the master
                    // entry with Executers 1, and its IdObject is that first row's ID. Each later
                    // row of the same type adds one executer.
                    DocOperationsObject docOperation = docOperationsList.Find(item => (item.Id == docOperationItem.GetGuid("OperTypeID")));
                    if (docOperation == null)
                    {
                        docOperation = new DocOperationsObject(
                            docOperationItem.GetGuid("OperTypeID"),
                            docOperationItem.GetGuid("ID"),
                            docOperationItem.GetString("OperTypeDisplayName"),
                            1,
                            0);
                        docOperationsList.Add(docOperation);
                        this.Add(docOperation);
                    }
                    else
                    {
                        docOperation.Executers += 1;
                    }

                    // Rows with State 2 or 3 count as reports. For example, three rows of one type
                    // with states 0, 2 and 3 give Executers 3 and Reporters 2.
                    if (docOperationItem.GetInt("State") == 2 ||
                            docOperationItem.GetInt("State") == 3)
                    {
                        docOperation.Reporters += 1;
                    }

                    UserForOperations user = new UserForOperations(docOperationItem);

                    UsersForOperationsList.Add(user);
                }
            }
        }

        /// <summary>
        /// Присвоение ордера
        /// </summary>
        public void SetOrdNum(Guid itemId, int newOrdNum)
        {
            // An id absent from the list makes Find return null, and the assignment then throws
            // NullReferenceException.
            var item = UsersForOperationsList.Find(oper => oper.Id == itemId);
            item.OrdNum = newOrdNum;
        }

        #region IRelationList Implementation
        string IRelationList.GetRelationName(int index, int relationIndex)
        {
            return "Detail";
        }

        int IRelationList.RelationCount
        {
            get { return 1; }
        }

        IList IRelationList.GetDetailList(int index, int relationIndex)
        {
            // The shared _detail field is replaced on every call, so Datail reflects only the
            // master row asked for last.
            _detail = new ArrayList();

            foreach (UserForOperations item in _usersForOperationsList)
            {
                // A participant belongs to a master row when its OperTypeId equals that row's Id,
                // which was taken from OperTypeID during grouping.
                if (item.OperTypeId == this[index].Id)
                    _detail.Add(item);
            }
            return _detail;
        }

        bool IRelationList.IsMasterRowEmpty(int index, int relationIndex)
        {
            return false;
        }
        #endregion

        public virtual new DocOperationsObject this[int index]
        {
            get { return (DocOperationsObject)base[index]; }
        }
    }
}
