/*
 * Finds names that begin with a given text among the NAMES child of the NAMESLIST entity, keeping
 * only rows whose ObjectName is one of the object kinds allowed for the requested field type. The
 * constructor stores the prefix and the field type. Execute then builds an AND of a LIKE match on
 * Name and an IN match on ObjectName. It runs that constraint through the base class's
 * ExecSubRequest and serializes the filled DataSet into Response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.DataProvider.Interface;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class FindNamesBySubstringRequest : ReadRequest
    {
        readonly string _nameSubstring;
        readonly string _fieldType;
        /// <summary>
        /// Fixed table from field type to the ObjectName values a match may have; it uses the
        /// default comparer, so "receiver" does not find the "Receiver" entry.
        /// </summary>
        private readonly Dictionary<string, string[]> _fieldTypeToObjectTypesMap = new Dictionary<string, string[]>()
                {
                    {"Receiver", new[] {"User", "Role", "Department", "Organization", "Citizen", "GroupUser", "SendingGroupOrgPartner" }},
                    {"ReportReceiver", new[] {"User"}},
                    {"TaskAuthor", new[] {"User"}},
                    {"Accessible", new []{"User", "GroupUser"}}
                };

        public FindNamesBySubstringRequest(IObjectContainer container, IUserData user, string operTypeName,
                                                object objectId, string nameSubstring, string fieldType)
            : base(container, user, operTypeName, objectId)
        {
            // Only null is rejected here, so an empty prefix still reaches Execute.
            if (nameSubstring == null)
            {
                throw new ArgumentNullException("nameSubstring");
            }
            if (fieldType == null)
            {
                throw new ArgumentNullException("fieldType");
            }
            _nameSubstring = nameSubstring;
            _fieldType = fieldType;
        }
        public override void Execute()
        {
            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;
            const string entityName = "NAMESLIST";
            IServerEntity entity = repository.GetEntity(entityName);
            IServerChild child = entity.GetChild("NAMES");

            // Only a trailing wildcard is added, so "Iv" becomes "Iv%" and matches names starting
            // with "Iv", not names that merely contain it.
            IAttributeConstraint constraint1 = new AttributeConstraint(ConstraintOperations.Like, child.Entity.GetAttribute("Name"), _nameSubstring + "%");
            string[] constraintValues = GetFieldTypeConstraintValues(_fieldType);
            IAttributeConstraint constraint2 = new AttributeConstraint(ConstraintOperations.In,
                                                                       child.Entity.
                                                                           GetAttribute(
                                                                               "ObjectName"),
                                                                       constraintValues);

            // Both sub-constraints must hold for a row to be returned.
            GroupConstraint rootConstraint = new GroupConstraint(ConstraintGroups.And);
            rootConstraint.AddSubConstraint(constraint1);
            rootConstraint.AddSubConstraint(constraint2);
            var responseDataSet = new DataSet();
            // Rows are written into responseDataSet, which is why it is created just before and
            // serialized right after.
            ExecSubRequest(entity, child, responseDataSet, -1, -1, GroupAttributes.NoGroupAttributes, null, rootConstraint, null, null, true);
            
            Response = DataSerializer.SerializeDataSet(responseDataSet, true);
        }

        /// <summary>
        /// For "TaskAuthor" this returns {"User"}, so only user names are matched.
        /// </summary>
        private string[] GetFieldTypeConstraintValues(string fieldType)
        {
            if (_fieldTypeToObjectTypesMap.ContainsKey(fieldType))
            {
                return _fieldTypeToObjectTypesMap[fieldType];
            }
            // An unknown field type gives an empty value list for the IN constraint instead of
            // throwing.
            return new string[0];
        }
    }
}
