/*
 * Immutable cache key of entity name plus use case, compared by both fields; ToString gives e.g.
 * Doc[Edit].
 */
namespace TalbeVia.FlexibleCard.Loader
{
    public struct CardID
    {
        public readonly string EntityName;
        public readonly string UseCase;

        public CardID(string entityName, string useCase)
        {
            EntityName = entityName;
            UseCase = useCase;
        }

        public override string ToString()
        {
            return EntityName + '[' + UseCase + ']';
        }
    }
}
