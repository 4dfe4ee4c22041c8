/*
 * Declares the asynchronous transport steps of a document server command over a stream: starting
 * it by name, exchanging properties, and moving query results or data, with every call tagged by a
 * command ID.
 */
using System.Collections.Generic;
using System.IO;
using TalbeVia.DocumentServer.Client.Utils;
using System.Threading.Tasks;

namespace TalbeVia.DocumentServer.Client.Protocol {
	/// <summary>
	/// Represents interface of transport layer of TalbeVia DocumentServer protocol
	/// </summary>
	public interface IProtocolLayer {
		Task StartCommand(Stream conn, int cmdId, string commandName);
		Task SendProperties(Stream conn, int cmdId, CommandProperties props);
		Task<CommandProperties> ReceiveProperties(Stream conn, int cmdId);

		/// <summary>
		/// Here hits comes before cmdId, unlike the parameter order of the other members.
		/// </summary>
		Task<IEnumerable<DocumentFileVersion>> ReceiveQueryResult(Stream conn, int hits, int cmdId);
		Task SendData(Stream conn, int cmdId, long total, long remained, byte[] data, int offset, int length);
		Task ReceiveData(Stream conn, int cmdId, Stream output);
	}
}
