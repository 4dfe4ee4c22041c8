using System.Threading.Tasks;

namespace TalbeVia.DocumentServer.Client.Protocol {
  /// <summary>
  /// Represents interface for version discoverer, which provides ability
  /// to detect server version
  /// </summary>
  public interface IVersionDiscoverer {
    /// <summary>
    /// The flag decides whether the server itself is asked for its version.
    /// </summary>
    Task<ProtocolVersion> GetServerVersionInfo(bool useServer);
  }
}
