/*
 * Describes joins to a table or view owned by a server entity. An added join hangs off another
 * join, FromJoin, through a FromColumn and ToColumn pair and a Required flag.
 */
using TalbeVia.CommonTypes;


namespace TalbeVia.Repository
{
    public interface IAddedJoin : IJoin
    {
        IJoin FromJoin { get; }
        string FromColumn { get; }
        string ToColumn { get; }
        bool Required { get; }
    }

    public interface IJoin
    {
        string Alias { get; }
        /// <summary>
        /// The type name is only partly qualified and resolves inside the enclosing TalbeVia
        /// namespace.
        /// </summary>
        Server.Repository.Interfaces.IServerEntity Owner { get; }
        string Table { get; }
        string View { get; }
        bool RequiredForCreate { get; }
    }
}
