/*
 * Reports whether one object of a named entity has been created or edited since a given time and,
 * on request, returns its current data. Execute first reads only the CreateDateTime and
 * LastEditDateTime columns of the row whose key attribute equals the object ID, filtered by that
 * time when one is given. Depending on the flag it either returns that small result serialized,
 * or, if a row came back, re-reads the object with the requested attributes, runs sub-requests for
 * child data and returns that result instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Logging;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Processing.DataValidation;
using TalbeVia.Server.Processing.Interfaces;
using TalbeVia.Server.Processing.QueryGenerators;
using TalbeVia.Server.Processing.QueryGenerators.Attributes;
using TalbeVia.Server.Processing.QueryGenerators.Update;
using TalbeVia.Server.Processing.Schema;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Queries;
using Utils = TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public sealed class ObjectChangedRequest : ReadRequest
    {
        readonly long _objectID;
        readonly DateTime _lastChecked;
        readonly string _entityName;
        readonly string _objectKeyName;
        readonly GroupAttributes _attributesGroup;
        readonly string[] _members;
        /// <summary>
        /// When false, Execute replies with the timestamp query result alone; when true, a matching
        /// row triggers the full reload.
        /// </summary>
        readonly bool _isLoadChangedData;

        public ObjectChangedRequest(IObjectContainer container, IUserData user, long objectID, string objectKeyName, DateTime lastChecked, string entityName,
            GroupAttributes groupAttributes, string[] members, bool isLoadChangedData)
            : base(container, user)
        {
            _objectID = objectID;
            _lastChecked = lastChecked;
            _entityName = entityName;
            _objectKeyName = objectKeyName;
            _attributesGroup = groupAttributes;
            _members = members;
            _isLoadChangedData = isLoadChangedData;
        }

        public override void Execute()
        {
            IServerRepository rep = Container.DataManager.RepositoryManager.CurrentRepository;
            IServerEntity businessEntity = rep.GetEntity(this._entityName);
            IServerAttribute itemIDAttr = businessEntity.GetAttribute(this._objectKeyName);
            // Key equality condition shared by both queries, so the full reload targets the same
            // single object.
            AttributeConstraint condition = AttributeConstraint.Equal(itemIDAttr, this._objectID);

            ReadQuery query;
            query = new ReadQuery(businessEntity, condition);
            var lastEditAttribute = businessEntity.GetAttribute("LastEditDateTime");
            var createAttrib = businessEntity.GetAttribute("CreateDateTime");
            query.AddAttribute(createAttrib);
            query.AddAttribute(lastEditAttribute);
            // DateTime.MinValue means no previous check, so no time filter is added. Otherwise
            // NotLess is inclusive: with _lastChecked at 10:00, a LastEditDateTime or
            // CreateDateTime of 10:00 matches, while 09:00 for both yields no row.
            if (_lastChecked != DateTime.MinValue)
                query.AddConstraint(new GroupConstraint(TalbeVia.Repository.ConstraintGroups.Or, new AttributeConstraint(TalbeVia.Repository.ConstraintOperations.NotLess, lastEditAttribute, _lastChecked), new AttributeConstraint(TalbeVia.Repository.ConstraintOperations.NotLess, createAttrib, _lastChecked)));

            DataSet ds = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;

            if (ds != null)
            {
                if (!_isLoadChangedData)
                {
                    // Sent whether or not a row matched, so an empty table is the reply when
                    // nothing changed since _lastChecked.
                    Response = Utils.DataSerializer.SerializeDataSet(ds, true);

                    return;
                }
                // An empty table means no change, so the heavier reload is skipped and Response is
                // not assigned here.
                if (ds.Tables[0].Rows.Count != 0)
                {
                    // New query that keeps the key condition but drops the time filter, then takes
                    // the attributes selected by the group and member list.
                    query = new ReadQuery(businessEntity, condition);
                    ReadRequest.AddLoadingAttributes(query, _attributesGroup, _members);

                    DataSet ds2 = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;

                    IEnumerable<IServerChild> children2 = GetLoadingChild(businessEntity, _attributesGroup, _members);

                    // Each child selected by the same group and members gets a sub-request with
                    // the entity and ds2 before ds2 is serialized.
                    foreach (IServerChild child in children2)
                    {
                        ExecSubRequest(businessEntity, child, ds2);
                    }

                    if (ds2 != null)
                    {
                        Response = Utils.DataSerializer.SerializeDataSet(ds2, true);

                        return;
                    }
                }
            }
            else
                Response = string.Empty;

        }
    }
}
