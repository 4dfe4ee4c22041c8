/*
 * Creates database connections and gives the connection string with parts of it masked.
 */
namespace TalbeVia.MetaData.CardConverter.BusinessLogic.Interfaces
{
    using System.Data;

    /// <summary>
    /// The database provider.
    /// </summary>
    public interface IDatabaseProvider
    {
        IDbConnection CreateConnection();

        string GetMaskedConnectionString();
    }
}
