/*
 * Contract for the document server protocol blocks. The Format methods build the bytes for command
 * names, properties, binary and stream headers, and stream start and end markers, while the Parse
 * methods read the same blocks from a buffer slice. Every method takes the cmdId of the command it
 * serves.
 */
using System;
using System.Collections.Generic;
using TalbeVia.DocumentServer.Client.Utils;

namespace TalbeVia.DocumentServer.Client.Protocol
{
    /// <summary>
    /// Кодирует и разбирает блоки протокола сервера документов
    /// </summary>
    internal interface IDataFormatter
    {
        /// <summary>
        /// Byte length of a block of the given type, which tells a caller how much to read before
        /// passing the bytes to the matching Parse method.
        /// </summary>
        int GetBlockLength(BlockType block);
        void ParseStreamEnd(byte[] buf, int offset, int length, int cmdId);
        void ParseStreamStart(byte[] buf, int offset, int length, int cmdId);
        CommandProperties ParseProperties(byte[] buf, int offset, int length, int cmdId);
        int ParseBinaryHeader(byte[] buf, int offset, int length, int cmdId);
        /// <summary>
        /// A stream header yields its block size and whether the block is a file through out
        /// parameters.
        /// </summary>
        void ParseStreamHeader(byte[] buf, int offset, int length, out long blockSize, out bool isFile, int cmdId);
        /// <summary>
        /// numRead reports how many bytes were consumed, so the caller can advance offset to the
        /// next version.
        /// </summary>
        DocumentFileVersion ParseDocumentVersion(byte[] buf, int offset, out int numRead, int cmdId);
        byte[] FormatProperties(CommandProperties props, int cmdId);
        /// <summary>
        /// Returns the given data slice as a list of byte segments.
        /// </summary>
        IList<ArraySegment<byte>> GroupData(byte[] data, int offset, int length, int cmdId);
        byte[] FormatBinaryHeader(int length, int cmdId);
        byte[] FormatStreamHeader(long length, bool isFile, int cmdId);
        byte[] FormatStreamStart(int cmdId);
        byte[] FormatStreamEnd(int cmdId);
        byte[] FormatCommandName(string cmd, int cmdId);
    }
}
