using System.IO;
using System.Threading.Tasks;

namespace TalbeVia.DocumentServer.Client.Protocol {
  /// <summary>
  /// Moves file data in chunks tagged with the command ID, so one stream can carry the data of a
  /// given command.
  /// </summary>
  public interface IProtocolDataChunk {
    /// <summary>
    /// Reads data chunk of maximum length specified from <c>conn</c> to <c>buf</c>, starting from <c>offset</c> from the begin of the buffer
    /// </summary>
    /// <param name="conn">The conn.</param>
    /// <param name="cmdId">The ID of command.</param>
    /// <param name="buf">Where to store data</param>
    /// <param name="offset">Offset from the begin of the buffer where data should be stored</param>
    /// <param name="length">The maximum length of chunk.</param>
    Task ReceiveDataChunk(Stream conn, int cmdId, byte[] buf, int offset, int length);
    /// <summary>
    /// Writes chunk of data of maximum length specified to <c>conn</c> starting from <c>offset</c> of the buffer
    /// </summary>
    /// <param name="conn">The conn.</param>
    /// <param name="cmdId">The ID of command.</param>
    /// <param name="data">Data to send</param>
    /// <param name="offset">Offset from the begin of the buffer to the begin of the chunk</param>
    /// <param name="length">The maximum length of chunk.</param>
    Task SendDataChunk(Stream conn, int cmdId, byte[] data, int offset, int length);
  }
}
