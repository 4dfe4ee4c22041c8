/*
 * Counts the registered documents the user can see, either within one journal or across all
 * journals, and places the count in Response. The query starts on REGISTEREDDOCUMENT.
 * JournalList.GetDocumentSon may swap the entity and supply an access group constraint, and the
 * caller's XML constraint is bound to the resulting entity. For a single journal the query is
 * further narrowed by the journal's database filter, or else by ContainerID. Any exception from
 * the count is wrapped in ProcessingException.
 */
using System;
using System.Linq;

using TalbeVia.Server.DataLayer;

using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Repository;
using ConstraintLoader = TalbeVia.Server.Repository.ConstraintLoader;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using FilterConstraint = TalbeVia.Server.Repository.Constraints.FilterConstraint;

namespace TalbeVia.Server.Processing
{
    public class GetDocumentsCountRequest : ReadRequest
    {
        private readonly long _journalID;
        private readonly IConstraint _constraint;

        #region Constructor

        /// <summary>
        /// The base request gets no operation code or object ID. The XML constraint is parsed once
        /// here and reused by Execute.
        /// </summary>
        public GetDocumentsCountRequest(IObjectContainer container, IUserData user, long journalID, string constraint)
            : base(container, user, null, null)
        {
            _journalID = journalID;
            _constraint = ConstraintLoader.LoadXmlConstraints(constraint);
        }

        #endregion

        #region Methods
        public override void Execute()
        {
            // Запись в журнале регистрации
            var rep = Container.DataManager.RepositoryManager.CurrentRepository;

            const string entityName = "REGISTEREDDOCUMENT";
            var entity = rep.GetEntity(entityName);

            var query = new ReadQuery(entity, null);

            // A journal ID of -1 selects the all-journals branch, which adds neither minimum
            // attributes nor a journal filter.
            if (_journalID != -1)
            {
                IFilterConstraint filterCnstr;
                GroupConstraint subCnstr;
                // Passes entity by ref, so it may be replaced. The query was created before this
                // call, but constraints added afterwards are bound to the returned entity.
                JournalList.GetDocumentSon(Container.DataManager, _journalID, ref entity, out filterCnstr, User.Roles, out subCnstr, User.ID, false);

                if (subCnstr != null)
                {
                    query.AddConstraint(subCnstr);
                }

                ReadRequest.AddLoadingAttributes(query, GroupAttributes.Min, null);

                if (_constraint != null)
                {
                    _constraint.SetEntity(entity);
                    query.AddConstraint(_constraint);
                }

                // A positive filter ID narrows the count with that filter on the entity key.
                // Otherwise documents are matched by ContainerID equal to the journal ID.
                var journalCode = GetFilterID(_journalID);

                if (journalCode > 0)
                {
                    var filter = new FilterConstraint(entity.SingleModelKey.Name, journalCode, false);
                    filter.SetEntity(entity);
                    query.AddConstraint(filter);
                }
                else
                {
                    var attribute = entity.GetAttribute("ContainerID");
                    var attrC = new AttributeConstraint(ConstraintOperations.Equal, attribute, _journalID, false, false);
                    query.AddConstraint(attrC);
                }
            }
            else
            {
                GroupConstraint subCnstr;
                IFilterConstraint filterCnstr;
                JournalList.GetDocumentSon(Container.DataManager, ref entity, out filterCnstr, User.Roles, out subCnstr, User.ID);

                if (subCnstr != null)
                {
                    query.AddConstraint(subCnstr);
                }

                if (_constraint != null)
                {
                    _constraint.SetEntity(entity);
                    query.AddConstraint(_constraint);
                }
            }

            try
            {
                // Failures are rethrown as ProcessingException with the original exception
                // attached.
                Response = SimpleDataLoader.GetCount(Container.DataManager, query, User);
            }
            catch (Exception ex)
            {
                throw new ProcessingException("Возникли ошибки при получении количества документов в журнале, запрос GetDocumentsCountRequest", ex, log);
            }
        }

        #endregion

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
