/*
 * Reads one result row by member name, either as an untyped object or through typed getters for
 * strings, bytes, numbers, dates and GUIDs.
 */
namespace TalbeVia.BusinessObjects.Interfaces.Queries
{
    public interface IDataRow
    {
        object GetObject(string member);

        string GetString(string member);
        byte[] GetBytes(string member);
        int GetInt(string member);
        System.DateTime GetDate(string member);
        System.Guid GetGuid(string member);
        long GetLong(string member);
    }
}
