/*
 * Looks up the document ID stored on an INSTRUCTION record. Execute reads the record whose ID
 * equals the ObjectID given to the base ReadRequest, asking only for its DocumentID attribute, and
 * puts that value in Response. The read runs inside a transaction that is committed afterwards.
 */
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using System.Reflection;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class GetInstructionDocumentIDRequest : ReadRequest
    {
        public GetInstructionDocumentIDRequest(IObjectContainer container, IUserData user, string operTypeName, object objectID)
            : base(container, user, operTypeName, objectID)
        {
        }

        public override void Execute()
        {
            IServerRepository rep = Container.DataManager.RepositoryManager.CurrentRepository;
            using (var entry = Container.DataManager.CreateTransaction())
            {
                const string InstructionEntity = "INSTRUCTION";
                IServerEntity instructionEntity = rep.GetEntity(InstructionEntity);
                IConstraint instrConstr = new AttributeConstraint(ConstraintOperations.Equal, instructionEntity.GetAttribute("ID"),
                    this.ObjectID, true, true);
                IReadQuery query = Container.DataManager.CreateReadQuery(instructionEntity, instrConstr);
                query.AddAttribute(instructionEntity.GetAttribute("DocumentID"));

                var data = SimpleDataLoader.GetData(Container.DataManager, query, entry).DataTable;
                // When no row matches, Response is not assigned here and keeps whatever value the
                // base class gave it; if several rows come back, only the first one is used.
                if (data != null && data.Rows.Count > 0)
                {
                    Response = data.Rows[0]["DocumentID"];
                }
                // The commit runs whether or not a row was found, so an empty result still ends
                // the transaction normally.
                Container.DataManager.CommitTransaction(entry);
            }
        }
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
