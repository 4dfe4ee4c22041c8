/*
 * When one instruction replaces another, repoints instruction sheafs from the old instruction to
 * the new one. It runs a separate update for each of the UpdMaster and UpdSlave columns. Each
 * update sets the column to the new ID on rows where that column equals the old ID and the sheaf
 * type is not 13. Both updates come before a single commit. Logged exceptions pass through
 * unchanged, and any other exception is wrapped in ProcessingException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.BusinessRequest
{
    public sealed class UpdateInstructionSheafsOnReplace : WriteRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly long _oldInstructionID;
        /// <summary>
        /// Either a plain ID or an IFutureValue whose value is read when each update is built.
        /// </summary>
        private readonly object _newInstructionID;

        public UpdateInstructionSheafsOnReplace(IObjectContainer container, IUserData user, long oldInstructionID, object newInstructionID)
            : base(container, user)
        {
            _oldInstructionID = oldInstructionID;
            _newInstructionID = newInstructionID;
        }

        public override void Execute()
        {
            log.DebugFormat("oldInstructionID {0} newInstructionID {1}", _oldInstructionID, _newInstructionID);
            using (var tran = Container.DataManager.CreateTransaction())
            {
                try
                {
                    var inssheafEntity = RepositoryManager.GetEntity(this.Container.DataManager, "INSTRUCTIONSHEAF");

                    // Master and slave links are updated separately, so a sheaf that links the old
                    // instruction on both sides has both columns changed.
                    var attrsToUpdate = new[] { inssheafEntity.GetAttribute("UpdMaster"), inssheafEntity.GetAttribute("UpdSlave") };

                    foreach (var attr in attrsToUpdate)
                    {
                        var constraint = this.CreateSheafConstraint(attr, inssheafEntity);
                        var members = this.CreateUpdateMembers(attr);
                        var updQuery = new WriteQuery(inssheafEntity, constraint);
                        updQuery.SetHints(this.Hints);
                        // Set after copying the request hints, so this value overrides whatever
                        // the copied hints held.
                        updQuery.Hints.UpdateKeys = true;
                        this.BuildUpdateQuery(updQuery, members);
                        SimpleDataLoader.UpdateData(Container.DataManager, updQuery, User);
                    }
                    Container.DataManager.CommitTransaction(tran);
                }
                catch (LoggedException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new ProcessingException("Возникли ошибки при обновлении связок поручений", e, log);
                } 
            }
        }
        
        /// <summary>
        /// Builds a one-entry member map keyed by the given column's name. An IFutureValue is
        /// resolved on each call, so the master and slave updates each read it separately.
        /// </summary>
        private IDictionary<string, object> CreateUpdateMembers(IAttribute attr)
        {
            object value;
            if (_newInstructionID is IFutureValue) {
                value = (_newInstructionID as IFutureValue).GetValue();
            }
            else {
                value = _newInstructionID;
            }

            return new Dictionary<string, object>
            {
                {attr.Name, value}
            };
        }

        /// <summary>
        /// Builds the row filter for one column: sheaf type not equal to 13 and the column equal to
        /// the old instruction ID. Sheafs of type 13 keep pointing at the old instruction.
        /// </summary>
        private IConstraint CreateSheafConstraint(IAttribute attr, IServerEntity sheafEntity)
        {
            const int oldInstructionSheafType = 13;
            var sheafTypeAttr = sheafEntity.GetAttribute("INSTRUCTIONSHEAFTYPE");

            //constrains base: AND( INSTRUCTIONSHEAFTYPE <> T_OLD_INSTRUCTION, @Attr = _oldInstructionID)
            var constraint = new GroupConstraint(TalbeVia.Repository.ConstraintGroups.And,
                new AttributeConstraint(ConstraintOperations.NotEqual, sheafTypeAttr, oldInstructionSheafType),
                new AttributeConstraint(ConstraintOperations.Equal, attr, _oldInstructionID));
            return constraint;
        }
    }
}
