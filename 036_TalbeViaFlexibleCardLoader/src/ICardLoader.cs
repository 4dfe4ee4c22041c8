/*
 * Contract for creating a card for an entity, use case and document mode.
 */
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.FlexibleCard.Loader
{
    public interface ICardLoader
    {
         IFlexibleCard CreateCard(IEntity entity, string useCase, DocumentMode documentMode);
    }
}
