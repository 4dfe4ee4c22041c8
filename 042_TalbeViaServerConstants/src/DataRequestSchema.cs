/*
 * Default table name, data name and children load mode strings for data requests.
 */
namespace TalbeVia.Server.Constants
{
    public class DataRequestSchema
    {
        public const string DefaultTableName = "Table";
        public const string DefaultDataName = "output";
        public const string DefaultChildrenLoadMode = "ListItem";
    }
}
