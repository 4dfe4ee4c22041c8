/*
 * Turns a full-text search condition into a constraint on the ID attribute of an entity derived
 * from DOCUMENT. TranslateConstraint checks the entity type, then calls FindDocuments.
 * FindDocuments runs the search through the document server wrapper and reduces the matched
 * document versions to distinct document IDs. The number of IDs then decides whether the result is
 * a blocking constraint, an equality or an IN list.
 */
namespace TalbeVia.Server.DataLayer
{
    using System.Linq;
    using System.Reflection;
    using System.Collections.Generic;

    using TalbeVia.CommonTypes.Exceptions;
    using TalbeVia.Repository;
    using TalbeVia.Server.Repository.Constraints;
    using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
    using TalbeVia.Server.Repository.Interfaces;
    using TalbeVia.Server.Repository.Interfaces.Data;
    using TalbeVia.Server.DataLayer.DataProvider.DocServer;
    using TalbeVia.Server.DataLayer.Interfaces;

    using log4net;

    /// <summary>
    /// Предоставляет функции для полнотекстового поиска
    /// </summary>
    public class FullTextSearchProvider : IFullTextSearchProvider
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const int DefaultMaxFullTextSearch = 10000;

        /// <summary>
        /// Пустой массив для больших с целью экономии памяти
        /// </summary>
        private readonly long[] EmptyArray = new long[0];

        // ReSharper disable once IdentifierTypo
        private readonly IDataManagerEx _dataManager;

        // ReSharper disable once IdentifierTypo
        public FullTextSearchProvider(IDataManagerEx dataManager)
        {
            // The data manager supplies the repository used to find the DOCUMENT entity and is
            // passed to the search wrapper.
            _dataManager = dataManager;
        }

        // ReSharper disable once IdentifierTypo
        private IDataManagerEx DataManager
        {
            get
            {
                return _dataManager;
            }
        }

        public IConstraint TranslateConstraint(IFileContentConstraint constraint, IQuery query, IUserData userData)
        {
            log.DebugFormat("TranslateConstraint. Вход. query = {0}", constraint.Query);
            // DOCUMENT is resolved from the current repository on every call.
            var documentEntity = DataManager.RepositoryManager.CurrentRepository.GetEntity("DOCUMENT");
            var entity = query.Entity;
            // The entity is checked before the query text, so an unsuitable entity throws even
            // when the search string is empty.
            if (!entity.IsSuccessorOf(documentEntity))
            {
                throw new ProcessingException(log, "Ограничение полнотекстового поиска применимо только к сущностям типа DOCUMENT и ее наследникам. Получена сущность [{0}]", entity.Name);
            }

            // An empty or whitespace-only search gives no constraint at all, instead of a blocking
            // one.
            if (string.IsNullOrWhiteSpace(constraint.Query))
            {
                return null;
            }

            // The search runs for the physical user, not the session user.
            var documentIDs = FindDocuments(constraint.Query, userData.PhysiсalUserID);
            IConstraint idsConstraint = null;
            var entityID = entity.GetAttribute("ID");
            switch (documentIDs.Count())
            {
                case 0:
                    // No matches produce the blocking system constraint, so the query returns
                    // nothing instead of running unfiltered.
                    idsConstraint = TalbeVia.Server.DataLayer.Interfaces.SystemConstraint.Blocking;
                    break;
                case 1:
                    // Exactly one match, for example [17], gives the condition ID = 17.
                    idsConstraint = new AttributeConstraint(ConstraintOperations.Equal, entityID, documentIDs.First(), false, true);
                    break;
                default:
                    // Several matches, for example [3, 8], give ID IN (3, 8).
                    idsConstraint = new AttributeConstraint(
                        ConstraintOperations.In, entityID, documentIDs.ToList(), false, true);
                    break;
            }

            log.Debug("TranslateConstraint. Выход.");
            return idsConstraint;
        }

        public long[] FindDocuments(string searchString, long userId)
        {
            log.DebugFormat("FindDocuments. Вход. query = {0}, userId = {1}", searchString, userId);
            var documentVersions = DocumentServerWrapper.FullTextSearchQuery(DataManager, searchString, userId);
            long[] result;
            // A null or empty search result returns the shared empty array instead of allocating a
            // new one.
            if (documentVersions != null && documentVersions.Any())
            {
                // Several versions of one document collapse to a single ID, so versions of
                // documents 5, 5 and 9 give {5, 9}; the order of the IDs is not fixed.
                var ids = new HashSet<long>(documentVersions.Select(x => x.DocumentId));
                result = ids.ToArray();
            }
            else
            {
                result = EmptyArray;
            }

            return result;
        }
    }
}
