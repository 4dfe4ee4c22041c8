/*
 * Runs a full-text search and returns the matching registered documents as one page of data. The
 * search yields document IDs, which become an OR of equality constraints on the entity key. A
 * caller constraint, parsed from XML in the constructor, can narrow this further. The chosen
 * attributes and child data are then loaded, and the result is serialized either to a stream or to
 * a string.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Streaming;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Data;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository;
using ConstraintLoader = TalbeVia.Server.Repository.ConstraintLoader;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class FullTextSearchRequest : ReadRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly int _startPosition;
        private readonly int _itemCount;
        private readonly GroupAttributes _attributesGroup;
        private readonly string[] _members;
        private readonly IConstraint _constraint;
        private readonly string _text;

        /// <summary>
        /// startPosition and itemCount become the query's StartFrom and Count, which select the
        /// page; constraint is XML text parsed here, and the base request gets DOCUMENTLIST with
        /// -1.
        /// </summary>
        public FullTextSearchRequest(IObjectContainer container, IUserData user, string text, int startPosition, int itemCount, 
                                        GroupAttributes groupAttributes, string[] members, string constraint)
            : base(container, user, "DOCUMENTLIST", -1)
        {
            _text = text;
            _startPosition = startPosition;
            _itemCount = itemCount;
            _attributesGroup = groupAttributes;
            _members = members;
            _constraint = ConstraintLoader.LoadXmlConstraints(constraint);
        }

        public override void Execute()
        {
            log.Debug("Метод Execute FullTextSearchRequest, вход");
            var repository = Container.DataManager.RepositoryManager.CurrentRepository;
            var regEntity = repository.GetEntity("REGISTEREDDOCUMENT");

            var docDS = (DataSet)null;
            // The search runs for the current user, and its hits are collected once into a list.
            var docIDCollection = 
                DocumentServerWrapper.FullTextSearchQuery(Container.DataManager, _text, User.ID).ToList();
            // With no hits no query runs and docDS stays null.
            if (docIDCollection.Count() != 0)
            {
                var query = new ReadQuery(regEntity, null);
                var recordConstraint = new GroupConstraint(ConstraintGroups.Or);
                AttributeConstraint docSearchConstraint;
                foreach (var docRegNum in docIDCollection)
                {
                    // Each hit adds one equality test on the entity's single key to the OR group,
                    // so a row matches if its key equals any hit.
                    docSearchConstraint = new AttributeConstraint(ConstraintOperations.Equal,
                        regEntity.SingleModelKey, docRegNum, true, false);
                    recordConstraint.AddSubConstraint(docSearchConstraint);
                    recordConstraint.SetEntity(regEntity);
                    query.AddConstraint(recordConstraint);
                }

                AddLoadingAttributes(query, _attributesGroup, _members);

                // The caller constraint is bound to the registered-document entity before it is
                // added next to the ID group.
                if (_constraint != null)
                {
                    _constraint.SetEntity(regEntity);
                    query.AddConstraint(_constraint);
                }

                // No total count is computed; only the requested page is read.
                query.CalculateCount = false;
                query.StartFrom = _startPosition;
                query.Count = _itemCount;

                try
                {
                    docDS = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
                }
                catch (Exception ex)
                {
                    // Logs the exit before wrapping the error.
                    log.Debug("Метод Execute FullTextSearchRequest, выход");
                    throw new ProcessingException("Возникли ошибки при получении списка журналов, запрос FullTextSearchRequest", ex, log);
                }

                // Child data is loaded for each selected child only when the main read returned
                // data.
                var childs = GetLoadingChild(regEntity, _attributesGroup, _members);
                if (docDS != null)
                    foreach (var child in childs)
                    {
                        ExecSubRequest(regEntity, child, docDS);
                    }
            }

            // STREAM mode writes through a stream created with MemoryStreamLimit; otherwise the
            // DataSet is serialized to a string, or an empty string when there were no hits.
            if (ResultSerialization == SerializationMode.STREAM)
                using (var stream = new HybridDoubleStream(MemoryStreamLimit, Container.DataManager.PerformanceMonitor))
                using (var dataWriter = new StreamDataWriter(stream, regEntity.Name))
                {
                    dataWriter.Append(docDS);
                    Response = dataWriter.GetStream();
                }
            else
                Response = docDS != null ? DataSerializer.SerializeDataSet(docDS, true) : "";
        }
    }
}
