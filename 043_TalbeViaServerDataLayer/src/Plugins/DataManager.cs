/*
 * Exposes the internal data manager to plugins through the IDataManager interface. Each object
 * operation looks up the entity by name in the repository, builds a write, delete or read query
 * for it, and passes that query to SimpleDataLoader. Connection scopes come from
 * TransactionManager. Transaction scopes wrap a transaction from the inner data manager in a
 * DbContext. Creation and deletion run under the server account.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.Common.ServerExtensibility;
using TalbeVia.Server.DataLayer.Interfaces.Plugins;
using TalbeVia.Server.DataLayer.Transactions;
using TalbeVia.Server.Repository;

namespace TalbeVia.Server.DataLayer.Plugins
{
    internal class DataManager : TalbeVia.Common.ServerExtensibility.IDataManager
    {
        private readonly IDataManagerEx _dataManager;
        private readonly IQueryBuilder _queryBuilder;

        public DataManager(IDataManagerEx dataManager, IQueryBuilder queryBuilder)
        {
            _dataManager = dataManager;
            _queryBuilder = queryBuilder;
        }

        #region Implementation of IDataManager

        public IDisposable CreateConnectionScope()
        {
            return TransactionManager.CreateDatabaseScope();
        }

        public IDbContext CreateTransactionScope()
        {
            return new DbContext(_dataManager.CreateTransaction());
        }

        public long CreateObject(Guid sessionID, string entityName, IDictionary<string, object> members)
        {
            var entity = _dataManager.RepositoryManager.GetEntity(entityName);
            // The members dictionary is turned into the created values by BuildCreateQuery, and
            // the method returns whatever long value CreateData yields.
            var data = new WriteQuery(entity, null);
            _queryBuilder.BuildCreateQuery(data, members, null, null);
            var res = SimpleDataLoader.CreateData(_dataManager, data, null, UserData.ServerAccount);
            return res;
        }

        public void DeleteObject(Guid sessionID, string entityName, IDictionary<string, object> members)
        {
            var entity = _dataManager.RepositoryManager.GetEntity(entityName);
            var data = new DeleteQuery(entity, null);
            // Each key must name an attribute of the entity, and its value is added to the delete
            // query against that attribute.
            foreach (var member in members)
            {
                var attribute = entity.GetAttribute(member.Key);
                data.AddAttribute(attribute, member.Value);
            }
            SimpleDataLoader.DeleteData(_dataManager, data, UserData.ServerAccount);
        }

        public DataSet GetObjectList(Guid sessionID, string entityName, string constraint, int skip, int count, params string[] members)
        {
            var entity = _dataManager.RepositoryManager.GetEntity(entityName);
            // The constraint string is parsed as XML. The entity is bound to the constraint only
            // when parsing returns one, so a null result reads without a filter.
            var data = new ReadQuery(entity, ConstraintLoader.LoadXmlConstraints(constraint));
            if (data.Constraint != null)
            {
                data.Constraint.SetEntity(entity);
            }
            //added attributes
            foreach (var member in members)
            {
                var attribute = entity.GetAttribute(member);
                data.AddAttribute(attribute);
            }
            // skip and count are passed unchanged to StartFrom and Count, which makes them the
            // paging window.
            data.StartFrom = skip;
            data.Count = count;

            // Only the DataSet part of the loader's result is returned.
            return SimpleDataLoader.GetData(_dataManager, data).Data;
        }

        #endregion
    }
}
