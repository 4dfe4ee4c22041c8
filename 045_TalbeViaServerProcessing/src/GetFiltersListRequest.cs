/*
 * Finds the saved filters for the view table behind a journal. Execute chains
 * GetObjectsListRequest calls, each run as a sub-request of this one. It reads the journal's
 * CardID, then walks OBJECTTYPE rows upward through ParentID until one has a ViewTableID. Finally
 * it lists FILTER rows for that table, restricted to one owner or to filters without an owner.
 * Only the last request uses the caller's attributes and serialization settings, and its Response
 * becomes this request's Response.
 */
namespace TalbeVia.Server.Processing {
    using System;
    using System.Data;
    using System.Xml.Serialization;
    using System.Reflection;
    using TalbeVia.Server.Repository.Interfaces;
    using TalbeVia.Server.DataLayer;
    using TalbeVia.Server.DataLayer.Interfaces;
    using log4net;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.CommonTypes.Exceptions;
    using TalbeVia.CommonTypes.ServerTypes;
    using TalbeVia.Common.Interfaces.CommonTypes.Utils;

    public sealed class GetFiltersListRequest : ReadRequest {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private long _journalID;
        private long _userID;
        private GroupAttributes _groupAttributes;
        private string[] _members;

        /// <summary>
        /// journalID is looked up in ABSTRACTJOURNAL; groupAttributes and members only shape the
        /// final FILTER result.
        /// </summary>
        public GetFiltersListRequest(IObjectContainer container, IUserData user, long journalID, long userID, GroupAttributes groupAttributes, string[] members)
            : base(container, user, null, null) {

            _journalID = journalID;
            _userID = userID;
            _groupAttributes = groupAttributes;
            _members = members;
        }

        public override void Execute() {

            //Выбираем тип документа по его ID
            string tableConstraints = string.Empty;
            GetObjectsListRequest request;
            string requestResult = string.Empty;
            DataSet serializedEntity = null;

            long entityID = -1;
            long tableID = -1;
            
            tableConstraints = string.Format("<CONSTRAINTS><EQUAL field=\"ID\" value=\"{0}\"/></CONSTRAINTS>", _journalID);

            // Only CardID is read; the Response is cast to string and deserialized into a DataSet
            // below.
            request = new GetObjectsListRequest(Container, User, "ABSTRACTJOURNAL", -1, -1, GroupAttributes.ATTRIBUTES, 
                new string[1] { "CardID" }, tableConstraints, false );
            request.Execute(this);

            requestResult = (string)request.Response;

            // A null or empty response, or an empty first table, means the journal was not found.
            if (requestResult == null || requestResult == string.Empty) {
                throw new ProcessingException(log, "Журнал с ID = {0} не найден, запрос GetFiltersListRequest", _journalID);
            }

            serializedEntity = DataSerializer.DeserializeDataSet(requestResult);

            if (serializedEntity.Tables[0].Rows.Count == 0) {
                throw new ProcessingException(log, "Журнал с ID = {0} не найден, запрос GetFiltersListRequest", _journalID);
            }

            entityID = serializedEntity.Tables[0].Rows[0].AsLong("CardID");
            object viewTableID = DBNull.Value;

            // Walks the type hierarchy. If type 10 has no ViewTableID but has ParentID 5, the next
            // pass reads type 5. The loop ends at the first type whose ViewTableID is set, for
            // example 42, which becomes tableID.
            while (viewTableID == DBNull.Value) {
                tableConstraints = string.Format("<CONSTRAINTS><EQUAL field=\"ID\" value=\"{0}\"/></CONSTRAINTS>", entityID);

                request = new GetObjectsListRequest(Container, User, "OBJECTTYPE", -1, -1, GroupAttributes.ATTRIBUTES, 
                    new string[1] { "ViewTableID" }, tableConstraints, false );

                request.Execute(this);

                requestResult = (string)request.Response;

                if (requestResult == null || requestResult == string.Empty) {
                    throw new ProcessingException(log, "Тип документа с ID = {0} не найден, запрос GetFiltersListRequest", entityID);
                }

                serializedEntity = DataSerializer.DeserializeDataSet(requestResult);

                if (serializedEntity.Tables[0].Rows.Count == 0) {
                    throw new ProcessingException(log, "Тип документа с ID = {0} не найден, запрос GetFiltersListRequest", entityID);
                }

                viewTableID = serializedEntity.Tables[0].Rows[0]["ViewTableID"];

                if (viewTableID == DBNull.Value) {
                    entityID = serializedEntity.Tables[0].Rows[0].AsLong("ParentID");
                } else {
                    tableID = CommonUtils.ConvertToLong(viewTableID);
                }
            }
            
            // With userID -1 the constraint uses ISNULL on OwnerID; otherwise it matches OwnerID
            // exactly. Both forms also require NumericTableID to equal the resolved table.
            if (_userID == -1) {
                tableConstraints = string.Format("<CONSTRAINTS><EQUAL field=\"NumericTableID\" value=\"{0}\"/><ISNULL field=\"OwnerID\"/></CONSTRAINTS>", tableID);
            } else {
                tableConstraints = string.Format("<CONSTRAINTS><EQUAL field=\"NumericTableID\" value=\"{0}\"/><EQUAL field=\"OwnerID\" value=\"{1}\"/></CONSTRAINTS>", tableID, _userID);
            }
            
            request = new GetObjectsListRequest(Container, User, "FILTER", -1, -1, _groupAttributes, _members, tableConstraints, false );

            // The final request inherits this request's serialization mode and memory limit, so
            // its Response can be passed through unchanged.
            request.ResultSerialization = this.ResultSerialization;
            request.MemoryStreamLimit = this.MemoryStreamLimit;
            request.Execute(this);
            
            this.Response = request.Response;
        }
    }
}
