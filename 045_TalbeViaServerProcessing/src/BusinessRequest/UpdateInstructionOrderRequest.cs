/*
 * Writes new Order values for a set of instructions inside one transaction. Execute looks up the
 * INSTRUCTIONSHEAF and INSTRUCTION entities from the current repository. For each id/order pair it
 * updates the instruction row and then the matching sheaf rows. It commits once after the loop,
 * and every update carries the request's Hints and User.
 */
using System.Collections.Generic;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.CommonConstants;
using TalbeVia.Server.Constants;
using TalbeVia.Server.Processing;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public class UpdateInstructionOrderRequest : WriteRequest
    {
        /// <summary>
        /// Maps instruction id to the Order value that both the instruction and its sheaf rows
        /// receive.
        /// </summary>
        private readonly IDictionary<long, int> _instrWithOrders;

        /// <summary>
        /// The base gets null for its two other arguments; the id-to-order map is the request's
        /// only input.
        /// </summary>
        public UpdateInstructionOrderRequest(IObjectContainer container, IUserData user, IDictionary<long, int> instrWithOrders)
            : base(container, user, null, null)
        {
            _instrWithOrders = instrWithOrders;
        }

        public override void Execute()
        {
            var repository = this.Container.DataManager.RepositoryManager.CurrentRepository;
            var currentSheafEntityKey = "INSTRUCTIONSHEAF";
            var entitySheaf = repository.GetEntity(currentSheafEntityKey);
            var currentInstructionEntityKey = "INSTRUCTION";
            var entityInstruction = repository.GetEntity(currentInstructionEntityKey);
            // Every update in the loop shares this transaction, and the commit runs only after all
            // pairs are processed. An exception in any update skips the commit.
            using (var transaction = this.Container.DataManager.CreateTransaction())
            {
                foreach (var entry in _instrWithOrders)
	            {
                    // An empty map runs no updates and commits an empty transaction.
                    UpdateInstruction(transaction, entry.Key, entry.Value, entityInstruction);
                    UpdateSheafs(transaction, entry.Key, entry.Value, entitySheaf);
            }
                this.Container.DataManager.CommitTransaction(transaction);
            }
        }

        private void UpdateSheafs(ITransactionEntry transaction, long instuctionId, int newOrder, IServerEntity entitySheaf)
        {
            // Sheaf rows are selected by constraint rather than by key, so every matching row gets
            // the same Order, whether zero, one or many match.
            var query = new WriteQuery(entitySheaf, GetSheafConstraint(instuctionId, entitySheaf));
            var attributes = new Dictionary<string, object>();
            attributes.Add("Order", newOrder);
            query.CheckAttributesForUpdateQuery(attributes);
            query.SetHints(Hints);
            SimpleDataLoader.UpdateData(this.Container.DataManager, query, transaction, this.User);
        }


        private IConstraint GetSheafConstraint(long instuctionId, IEntity instructionSheaf)
        {
            var childAttr = instructionSheaf.GetAttribute("ChildID");
            var sheafTypeAttr = instructionSheaf.GetAttribute("INSTRUCTIONSHEAFTYPE");
            IConstraint instructionConstraint = new AttributeConstraint(ConstraintOperations.Equal, childAttr, instuctionId, false, false);
            IConstraint sheafTypeConstraint = new AttributeConstraint(ConstraintOperations.In, sheafTypeAttr,
                new[] { MailSheafType.Sheaf, MailSheafType.NorthernSheaf }, false, false
            );
            // Both conditions must hold: for id 42, only rows with ChildID 42 and type Sheaf or
            // NorthernSheaf are updated.
            IConstraint finalConstraint = new GroupConstraint(ConstraintGroups.And, instructionConstraint, sheafTypeConstraint);
            return finalConstraint;
        }

        private void UpdateInstruction(ITransactionEntry transaction, long instuctionId, int newOrder, IServerEntity entityInstruction)
        {
            var attributes = new Dictionary<string, object>();
            // The row is identified by putting the key attribute and id into the same attribute
            // set as Order, because the query itself is built with a null constraint.
            attributes.Add(entityInstruction.SingleModelKey.Name, instuctionId);
            attributes.Add("Order", newOrder);
            var instructionUpdateQuery = new WriteQuery(entityInstruction, null);
            BuildUpdateQuery(instructionUpdateQuery, null, attributes, null);
            instructionUpdateQuery.SetHints(Hints);
            SimpleDataLoader.UpdateData(this.Container.DataManager, instructionUpdateQuery, transaction, this.User);
        }
    }
}
