/*
 * Fixed string names for a names-list entity and its child entry.
 */
namespace TalbeVia.Server.Processing
{
    public class CheckNameEntitiesConstants
    {
        public const string NamesListEntityName = "NAMESLIST";
        public const string NamesListChildName = "NAMES";

    }
}
