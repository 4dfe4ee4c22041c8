/*
 * Sends and receives document-server commands over a raw stream: a command name, then a property
 * stream and data streams, each made of a stream header and length-prefixed blocks. Every block on
 * the wire is preceded by a binary header holding its length. The formatter builds and parses all
 * headers and payloads, and the chunk object moves the bytes. Callers send the command name first,
 * then properties, then data. SendData is called repeatedly with a shrinking remained count.
 * Receiving mirrors this: read a fixed 10-byte binary header, then that many bytes, until the
 * declared total is consumed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using TalbeVia.DocumentServer.Client.Exception;
using TalbeVia.DocumentServer.Client.Utils;

namespace TalbeVia.DocumentServer.Client.Protocol
{
	class ProtocolLayer : IProtocolLayer
	{
		/// <summary>
		/// Initial capacity of the memory stream that collects received property bytes; the stream
		/// grows if the properties are larger.
		/// </summary>
		const int PropertiesBufSize = 2048;

		readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Fmt builds and parses every header and payload, while Chunks moves the raw bytes for
		/// block bodies, so both are used on every send and receive path.
		/// </summary>
		protected readonly IDataFormatter Fmt;
		protected readonly IProtocolDataChunk Chunks;

		public ProtocolLayer(IDataFormatter fmt, IProtocolDataChunk chunks)
		{
			Fmt = fmt;
			Chunks = chunks;
		}

		public async Task StartCommand(Stream conn, int cmdId, string commandName)
		{
			_log.DebugFormat("Отправляем команду {0}: CmdID={1}", commandName, cmdId);
			var cmd = Fmt.FormatCommandName(commandName, cmdId);
			await conn.WriteAsync(cmd, 0, cmd.Length).ConfigureAwait(false);
		}

		public async Task SendProperties(Stream conn, int cmdId, CommandProperties props)
		{
			_log.DebugFormat("Отправляем заголовки свойств: CmdID={0}", cmdId);
			var dat = Fmt.FormatProperties(props, cmdId);
			var ss = Fmt.FormatStreamStart(cmdId);
			var se = Fmt.FormatStreamEnd(cmdId);
			// Properties are sent as one contiguous stream of start marker, formatted properties
			// and end marker. Its total length goes into the stream header, and ReceiveProperties
			// checks both markers.
			var a = new byte[ss.Length + dat.Length + se.Length];
			Array.Copy(ss, a, ss.Length);
			Array.Copy(dat, 0, a, ss.Length, dat.Length);
			Array.Copy(se, 0, a, ss.Length + dat.Length, se.Length);
			var len = a.Length;

			// The combined buffer is split into segments, and each segment is written with its own
			// binary header carrying that segment's byte count.
			var groups = Fmt.GroupData(a, 0, a.Length, cmdId);
			// The stream header is itself a block, so it is preceded by a binary header giving its
			// fixed length.
			var hdr = Fmt.FormatBinaryHeader(Fmt.GetBlockLength(BlockType.StreamHeader), cmdId);
			await conn.WriteAsync(hdr, 0, hdr.Length).ConfigureAwait(false);

			// Properties pass false for the flag that SendData sets to true.
			hdr = Fmt.FormatStreamHeader(len, false, cmdId);
			await conn.WriteAsync(hdr, 0, hdr.Length).ConfigureAwait(false);

			_log.DebugFormat("Отправляем данные свойств: CmdID={0}", cmdId);
			foreach (var b in groups)
			{
				hdr = Fmt.FormatBinaryHeader(b.Count, cmdId);
				await conn.WriteAsync(hdr, 0, hdr.Length).ConfigureAwait(false);
				await Chunks.SendDataChunk(conn, cmdId, b.Array, b.Offset, b.Count).ConfigureAwait(false);
			}
		}

		public async Task SendData(Stream conn, int cmdId, long total, long remained, byte[] data, int offset, int length)
		{
			// Inconsistent counts write nothing and raise no error. For example, with total 100,
			// remained 40 and length 50, the method returns at once.
			if (length > remained || length > total || remained > total)
				return;

			// first call
			if (remained == total)
			{
				_log.DebugFormat("Отправляем заголовки данных: CmdID={0}", cmdId);
				var hdr = Fmt.FormatBinaryHeader(Fmt.GetBlockLength(BlockType.StreamHeader), cmdId);
				await conn.WriteAsync(hdr, 0, hdr.Length).ConfigureAwait(false);
				hdr = Fmt.FormatStreamHeader(total, true, cmdId);
				await conn.WriteAsync(hdr, 0, hdr.Length).ConfigureAwait(false);
			}

			// nothing to send - nevermind
			if (length == 0)
			{
				// On a first call with total 0, the stream headers were already written above, so
				// an empty stream still gets its header.
				_log.DebugFormat("Данные нулевой длины, ничего не отправляем: CmdID={0}", cmdId);
				return;
			}

			var groups = Fmt.GroupData(data, offset, length, cmdId);
			_log.DebugFormat("Отправляем данные: CmdID={0}", cmdId);
			foreach (var b in groups)
			{
				var l = b.Count;
				var hdr = Fmt.FormatBinaryHeader(l, cmdId);
				await conn.WriteAsync(hdr, 0, hdr.Length).ConfigureAwait(false);
				await Chunks.SendDataChunk(conn, cmdId, b.Array, b.Offset, b.Count).ConfigureAwait(false);
			}
		}

		public async Task<CommandProperties> ReceiveProperties(Stream conn, int cmdId)
		{
			var buf = new byte[10];
			await Chunks.ReceiveDataChunk(conn, cmdId, buf, 0, buf.Length).ConfigureAwait(false);
			var propLen = Fmt.ParseBinaryHeader(buf, 0, buf.Length, cmdId);

			buf = new byte[propLen];
			await Chunks.ReceiveDataChunk(conn, cmdId, buf, 0, buf.Length).ConfigureAwait(false);

			long totalLen;
			bool isFinal;
			Fmt.ParseStreamHeader(buf, 0, buf.Length, out totalLen, out isFinal, cmdId);

			// read all data and parse properties after reading all stream data
			using (var ms = new MemoryStream(PropertiesBufSize))
			{
				var remained = totalLen;
				var chunkLen = 0;
				// Blocks are read until the declared total is used up. A block longer than what
				// remains throws rather than reading past the stream.
				while (remained > 0)
				{
					buf = new byte[10];
					await Chunks.ReceiveDataChunk(conn, cmdId, buf, 0, 10).ConfigureAwait(false);
					chunkLen = Fmt.ParseBinaryHeader(buf, 0, buf.Length, cmdId);

					remained -= chunkLen;
					if (remained < 0)
						throw new ProtocolException("Указанный размер свойств меньше чем переданный", _log);

					buf = new byte[chunkLen];
					await Chunks.ReceiveDataChunk(conn, cmdId, buf, 0, buf.Length).ConfigureAwait(false);
					await ms.WriteAsync(buf, 0, buf.Length);
				}

				var rawProps = ms.ToArray();

				// The markers are found by their fixed lengths at each end, and the properties lie
				// between them. For example, with 4-byte markers and 100 raw bytes, the properties
				// span offset 4 for 92 bytes.
				var startLen = Fmt.GetBlockLength(BlockType.StreamStart);
				var endLen = Fmt.GetBlockLength(BlockType.StreamEnd);

				// проверяем блоки начала и конца потока данных (свойств)
				Fmt.ParseStreamStart(rawProps, 0, startLen, cmdId);
				Fmt.ParseStreamEnd(rawProps, rawProps.Length - endLen, endLen, cmdId);

				// наконец, разбираем свойства команды
				return Fmt.ParseProperties(rawProps, startLen, rawProps.Length - startLen - endLen, cmdId);
			}
		}

		public async Task ReceiveData(Stream conn, int cmdId, Stream output)
		{
			var buf = new byte[10];
			await Chunks.ReceiveDataChunk(conn, cmdId, buf, 0, buf.Length).ConfigureAwait(false);
			var bhdDataLen = Fmt.ParseBinaryHeader(buf, 0, buf.Length, cmdId);

			buf = new byte[bhdDataLen];
			await Chunks.ReceiveDataChunk(conn, cmdId, buf, 0, buf.Length).ConfigureAwait(false);
			long totalLength;
			bool isFinal;
			Fmt.ParseStreamHeader(buf, 0, buf.Length, out totalLength, out isFinal, cmdId);

			var remained = totalLength;
			// Each block is written to output as it arrives, so the whole file is never held in
			// memory at once.
			while (remained > 0)
			{
				buf = new byte[10];
				await Chunks.ReceiveDataChunk(conn, cmdId, buf, 0, 10).ConfigureAwait(false);
				var blkLen = Fmt.ParseBinaryHeader(buf, 0, buf.Length, cmdId);

				remained -= blkLen;
				if (remained < 0)
					throw new ProtocolException("Указанный размер файла меньше чем переданный", _log);

				buf = new byte[blkLen];
				await Chunks.ReceiveDataChunk(conn, cmdId, buf, 0, buf.Length).ConfigureAwait(false);
				await output.WriteAsync(buf, 0, buf.Length).ConfigureAwait(false);
			}
		}

		public async Task<IEnumerable<DocumentFileVersion>> ReceiveQueryResult(Stream conn, int hits, int cmdId)
		{
			// read result block header
			var buf = new byte[10];
			await Chunks.ReceiveDataChunk(conn, cmdId, buf, 0, buf.Length).ConfigureAwait(false);
			// The block header is read before checking hits so it leaves the stream. With zero
			// hits, a nonzero block length is only logged, and its body is not read.
			var blockHeader = Fmt.ParseBinaryHeader(buf, 0, buf.Length, cmdId);

			// query returned 0 result
			if (hits == 0)
			{
				if (blockHeader != 0)
					_log.WarnFormat("Поиск не дал результатов, однако сервер вернул ненулевой блок данных результатов поиска; cmdId={0}", cmdId);

				return new List<DocumentFileVersion>();
			}

			// read chunk and parse documents versions
			buf = new byte[blockHeader];
			await Chunks.ReceiveDataChunk(conn, cmdId, buf, 0, buf.Length).ConfigureAwait(false);

			var offset = 0;
			var rowLen = 0;
			var hs = new HashSet<DocumentFileVersion>();
			// Rows are parsed back to back, and each reports its own length through rowLen to
			// advance the offset. Rows that are equal by DocumentFileVersion equality are kept
			// once, so fewer than hits may be returned.
			for(var i = 0; i < hits; i++)
			{
				var dfv = Fmt.ParseDocumentVersion(buf, offset, out rowLen, cmdId);
				offset += rowLen;
				hs.Add(dfv);
			}

			return hs;
		}
	}
}
