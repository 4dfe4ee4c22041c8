/*
 * Describes where one report parameter's values come from: the report id, the parameter's ordinal
 * number, a table, and its info, key and parent field names. On Execute, all six are handed to the
 * data manager's GetParameterValuesList together with the session id. Every value comes from the
 * constructor or the setters, and nothing is validated or derived here.
 */
using System;
using log4net;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.Client;
using TalbeVia.CommonTypes;
using System.Data.SqlClient;

namespace TalbeVia.Offline.Tools.Requests
{
    /// <summary>
    /// Запрос на получение списка значений параметра отчета
    /// </summary>
    public class GetParameterValuesListRequest : IRequest
    {
        /// <summary>
        /// Идентификатор отчета
        /// </summary>
        private int _reportID;
        /// <summary>
        /// Номер параметра по порядку
        /// </summary>
        private int _paramNum;
        /// <summary>
        /// Таблица
        /// </summary>
        private string _tableName;
        /// <summary>
        /// Выводимое поле
        /// </summary>
        private string _infoField;
        /// <summary>
        /// Ключевое поле
        /// </summary>
        private string _keyField;
        /// <summary>
        /// Родительское поле
        /// </summary>
        private string _parentField;

        public int ReportID
        {
            get { return _reportID; }
            set { _reportID = value; }
        }

        public int ParamNum
        {
            get { return _paramNum; }
            set { _paramNum = value; }
        }

        public string TableName
        {
            get { return _tableName; }
            set { _tableName = value; }
        }

        public string InfoField
        {
            get { return _infoField; }
            set { _infoField = value; }
        }

        public string KeyField
        {
            get { return _keyField; }
            set { _keyField = value; }
        }

        public string ParentField
        {
            get { return _parentField; }
            set { _parentField = value; }
        }

        /// <summary>
        /// Arguments are stored exactly as passed. Execute forwards them in this same order, so the
        /// table, info, key and parent names must be supplied in the positions the data manager
        /// expects.
        /// </summary>
        public GetParameterValuesListRequest(int reportID, int paramNum, string tableName,
            string infoField, string keyField, string parentField)
        {
            _reportID = reportID;
            _paramNum = paramNum;
            _tableName = tableName;
            _infoField = infoField;
            _keyField = keyField;
            _parentField = parentField;
        }

        private GetParameterValuesListRequest()
        {
        }
        #region IRequest Members

        /// <summary>
        /// The data manager's result is returned without inspection. A null table or field name is
        /// passed on unchanged, and so is a parent field the caller leaves null.
        /// </summary>
        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.GetParameterValuesList(sessionId, _reportID, _paramNum, _tableName,
                _infoField, _keyField, _parentField);
        }

        #endregion
    }
}
