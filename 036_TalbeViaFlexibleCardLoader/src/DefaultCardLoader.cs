/*
 * Implements ICardLoader by passing each request to the static CardLoader, together with the data
 * source and repository manager from the session context given at construction.
 */
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Repository;

namespace TalbeVia.FlexibleCard.Loader
{
    public class DefaultCardLoader : ICardLoader
    {
        private ISessionContext _context;
        public DefaultCardLoader(ISessionContext context)
        {
            _context = context;
        }
        #region ICardLoader Members

        public IFlexibleCard CreateCard(IEntity entity, string useCase, DocumentMode documentMode)
        {
            return CardLoader.CreateCard(entity, useCase, _context.DataSource, _context.RepositoryManager, documentMode);
        }

        #endregion
    }
}
