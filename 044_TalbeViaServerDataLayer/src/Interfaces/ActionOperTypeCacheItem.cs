/*
 * Plain record linking an object type and action to an operation type name and a log flag.
 */
namespace TalbeVia.Server.DataLayer.Interfaces
{
    public class ActionOperTypeCacheItem
    {
        public long ObjectTypeID { get; set; }
        public long ActionID { get; set; }
        public string ActionName { get; set; }
        public string OperTypeName { get; set; }
        public bool SaveToLog { get; set; }
    }

}
