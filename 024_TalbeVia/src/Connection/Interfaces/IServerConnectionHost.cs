/*
 * Exposes two read-only flags, Streamed and IsSessionOpen, for connection hosts.
 */
namespace TalbeVia.Connection.Interfaces
{
    public interface IServerConnectionHost
    {
        bool Streamed { get; }
        bool IsSessionOpen { get; }
    }
}
