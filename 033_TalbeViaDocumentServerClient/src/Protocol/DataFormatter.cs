using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using log4net;
using TalbeVia.DocumentServer.Client.Exception;
using TalbeVia.DocumentServer.Client.Utils;

namespace TalbeVia.DocumentServer.Client.Protocol
{
    /// <summary>
    /// Encodes and decodes the wire blocks of the document protocol; all multi-byte integers go
    /// through BitConverter, so they are in the machine's byte order (little-endian on the .NET
    /// Framework).
    /// </summary>
    internal class DataFormatter : IDataFormatter
    {
        private readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal const int BinaryHeaderLength = 10;
        internal const int StreamHeaderLength = 11;
        internal const int StreamStartLength = 1;
        internal const int StreamEndLength = 1;


        private const int BufSize = 4096;

        /// <summary>
        /// Upper bound on one outgoing segment in GroupData; it is not checked for being positive,
        /// and zero or less would make GroupData loop forever.
        /// </summary>
        protected readonly int ChunkLength;
        /// <summary>
        /// Largest data length ParseBinaryHeader accepts from the server before raising a protocol
        /// error.
        /// </summary>
        protected readonly int MaxDataLength;

        #region Others
        internal class DataType
        {
            internal const byte ANSI = 6;
            internal const byte BSTR = 18;
            internal const byte UTF8 = 20;
            internal const byte ANSI255 = 12;
        }

        #endregion

        #region Constructor

        internal DataFormatter(int chunkLength, int maxDataLength)
        {
            ChunkLength = chunkLength;

            MaxDataLength = maxDataLength;
        }

        #endregion
        #region IDataFormatter Members

        /// <summary>
        /// Возвращает длину блока данного типа
        /// </summary>
        public int GetBlockLength(BlockType block)
        {
            switch (block)
            {
                case BlockType.BinaryHeader:
                    return BinaryHeaderLength;
                case BlockType.StreamHeader:
                    return StreamHeaderLength;
                case BlockType.StreamStart:
                    return StreamStartLength;
                case BlockType.StreamEnd:
                    return StreamEndLength;
                default:
                    throw new ArgumentException("Неизвестный тип блока в протоколе документов " + block);
            }
        }

        /// <summary>
        /// Парсит блок конца потока
        /// </summary>
        /// <param name="buf">Буффер</param>
        /// <param name="offset">Смещение в буффере</param>
        /// <param name="length">Длина потока</param>
        /// <param name="cmdId">Id команды (для отладки)</param>
        public void ParseStreamEnd(byte[] buf, int offset, int length, int cmdId)
        {
            if (length != StreamEndLength)
                throw new ProtocolException(_log, "Метка окончания потока имеет длину, отличную от 1: CmdID={0}", cmdId);

            if (buf[offset] != 0)
                throw new ProtocolException(_log, "Метка окончания потока не равна 0х00: CmdID={0}", cmdId);
        }

        /// <summary>
        /// Парсит блок начала потока
        /// </summary>
        /// <param name="buf">Буффер</param>
        /// <param name="offset">Смещение в буффере</param>
        /// <param name="length">Длина потока</param>
        /// <param name="cmdId">Id команды (для отладки)</param>
        public void ParseStreamStart(byte[] buf, int offset, int length, int cmdId)
        {
            if (length != StreamStartLength)
                throw new ProtocolException(_log, "Метка начала потока имеет длину, отличную от 1: CmdID={0}", cmdId);

            if (buf[offset] != 1)
                throw new ProtocolException(_log, "Метка начала потока не равна 0х01: CmdID={0}", cmdId);
        }

        /// <summary>
        /// Парсит строку в формате PascalString
        /// </summary>
        /// <param name="buf">Буффер</param>
        /// <param name="pos">Смещение в буффере, откуда начинать считывать строку</param>
        /// <param name="cmdId">Id команды (для отладки)</param>
        /// <returns>Строку в формате PascalString из буффера</returns>
        private string ScanPascalString(byte[] buf, ref int pos, int cmdId)
        {
            // The first byte is the type tag; the check below makes sure at least one byte follows
            // it before any length is read.
            byte type = buf[pos++];

            if (buf.Length <= pos)
                throw new ProtocolException(_log, "Неожиданное заверешние блока: CmdID={0}", cmdId);

            int len = 0;
            string result = null;
            switch (type)
            {
                case DataType.ANSI:
                    // An ANSI string carries a one-byte length, so it holds at most 255 bytes; the
                    // other three types carry a 4-byte length.
                    len = buf[pos++];
                    if (pos + len > buf.Length)
                        throw new ProtocolException(_log, "Неожиданное заверешние ANSI блока: CmdID={0}", cmdId);

                    result = Encoding.Default.GetString(buf, pos, len);
                    break;
                case DataType.BSTR:
                    if (buf.Length - pos < 4)
                        throw new ProtocolException(_log, "Неожиданное заверешние BSTR блока: CmdID={0}", cmdId);
                    len = BitConverter.ToInt32(buf, pos);
                    pos += 4;
                    // The length comes from the wire, so negative values and lengths past the end
                    // of the buffer are rejected before decoding.
                    if (len < 0 || len > buf.Length - pos)
                        throw new ProtocolException(_log, "Неожиданное заверешние BSTR блока: CmdID={0}", cmdId);

                    // len is a byte count, not a character count: for a BSTR string, 10 bytes give
                    // 5 UTF-16 characters.
                    result = Encoding.Unicode.GetString(buf, pos, len);
                    break;
                case DataType.UTF8:
                    if (buf.Length - pos < 4)
                        throw new ProtocolException(_log, "Неожиданное заверешние UTF8 блока: CmdID={0}", cmdId);
                    len = BitConverter.ToInt32(buf, pos);
                    pos += 4;
                    if (len < 0 || len > buf.Length - pos)
                        throw new ProtocolException(_log, "Неожиданное заверешние UTF8 блока: CmdID={0}", cmdId);

                    result = Encoding.UTF8.GetString(buf, pos, len);
                    break;
                case DataType.ANSI255:
                    if (buf.Length - pos < 4)
                        throw new ProtocolException(_log, "Неожиданное заверешние ANSI255 блока: CmdID={0}", cmdId);
                    len = BitConverter.ToInt32(buf, pos);
                    pos += 4;
                    if (len < 0 || len > buf.Length - pos)
                        throw new ProtocolException(_log, "Неожиданное заверешние ANSI255 блока: CmdID={0}", cmdId);

                    result = Encoding.Default.GetString(buf, pos, len);
                    break;
                default:
                    throw new ProtocolException(_log,
                                                string.Format("Неизвестный тип данных в свойствах:  0x{0:X2}", type),
                                                cmdId);
            }
            // All four branches leave pos at the start of the payload, so this one step moves it
            // past the string for every type.
            pos += len;
            return result;
        }

        /// <summary>
        /// Парсит блок свойств
        /// </summary>
        /// <param name="buf">Буффер</param>
        /// <param name="offset">Смещение в буффере</param>
        /// <param name="length">Длина потока</param>
        /// <param name="cmdId">Id команды (для отладки)</param>
        /// <returns>Блок свойств</returns>
        public CommandProperties ParseProperties(byte[] buf, int offset, int length, int cmdId)
        {
            CommandProperties result = new CommandProperties();

            int pos = offset;
            int end = length + offset;
            // Entries come in name/value pairs; if the block ends right after a name, that name is
            // stored with a null value. The checks inside ScanPascalString use buf.Length, not
            // end, so a string may run past this block into later bytes in the buffer.
            while (pos < end)
            {
                string name = ScanPascalString(buf, ref pos, cmdId);
                string value = null;
                if (pos < end) value = ScanPascalString(buf, ref pos, cmdId);

                result.SetStringValue(name, value);
            }

            return result;
        }

        /// <summary>
        /// Парсит бинарный блок
        /// </summary>
        /// <param name="buf">Буффер</param>
        /// <param name="offset">Смещение в буффере</param>
        /// <param name="length">Длина потока</param>
        /// <param name="cmdId">Id команды (для отладки)</param>
        /// <returns>Длину бинарного блоке данных</returns>
        public int ParseBinaryHeader(byte[] buf, int offset, int length, int cmdId)
        {
            if (length != BinaryHeaderLength)
                throw new ProtocolException(_log, "Бинарный блок имеет неправильную длину {0}: CmdID={1}", length, cmdId);

            // Byte 0 is the signature (0x01), byte 1 is padding, bytes 2..5 hold the header size,
            // which must be 10, and bytes 6..9 hold the data length.
            if (buf[offset] != 1)
                throw new ProtocolException(_log, "Бинарный блок имеет неправильную сигнатуру 0x{0:X2}: CmdID={1}", buf[offset], cmdId);

            int size = BitConverter.ToInt32(buf, offset + 2);
            if (size != BinaryHeaderLength)
                throw new ProtocolException(_log, "Бинарный блок хранит неправильный размер блока {0}: CmdID={1}", size, cmdId);

            // offset + 10 - 4 = offset + 6, the same position as the data length in the stream
            // header.
            int datalen = BitConverter.ToInt32(buf, offset + BinaryHeaderLength - 4);
            if (datalen < 0)
                throw new ProtocolException(_log, "Размер блока не может быть меньше нуля: CmdID={0}", cmdId);
            if (datalen > MaxDataLength)
                throw new ProtocolException(_log, "Размер блока данных превышает максимально допустимый {0}: CmdID={1}", datalen, cmdId);

            return datalen;
        }

        /// <summary>
        /// Парсит блок описания потока
        /// </summary>
        /// <param name="buf">Буффер</param>
        /// <param name="offset">Смещение в буффере</param>
        /// <param name="length">Длина потока</param>
        /// <param name="blockSize">Размер закодированных данных</param>
        /// <param name="isFile">Являются ли данные файлом</param>
        /// <param name="cmdId">Id команды (для отладки)</param>
        public void ParseStreamHeader(byte[] buf, int offset, int length, out long blockSize, out bool isFile, int cmdId)
        {
            if (length != StreamHeaderLength)
                throw new ProtocolException(_log, "Блок описания потока имеет неправильную длину {0}: CmdID={1}", length, cmdId);

            if (buf[offset] != 2)
                throw new ProtocolException(_log, "Блок описания потока имеет неправильную сигнатуру 0x{0:X2}: CmdID={1}", buf[offset], cmdId);

            // Unlike the binary header, the size field read here is never compared with
            // StreamHeaderLength.
            int size = BitConverter.ToInt32(buf, offset + 2);

            int datalen = BitConverter.ToInt32(buf, offset + 6);
            if (datalen < 0)
                throw new ProtocolException(_log, "Размер блока не может быть меньше нуля: CmdID={0}", cmdId);

            // Only 4 bytes carry the length, so blockSize never exceeds int.MaxValue even though
            // it is a long.
            blockSize = datalen;

            // Byte 10 is the file flag; it lies at BinaryHeaderLength because the two headers
            // share their first 10 bytes.
            isFile = (buf[offset + BinaryHeaderLength] != 0);
        }

        /// <summary>
        /// Парсит идентификаторы документа и версии
        /// </summary>
        /// <param name="buf">Буффер</param>
        /// <param name="offset">Смещение в буффере</param>
        /// <param name="numRead">Кол-во считанных данных</param>
        /// <param name="cmdId">Id команды (для отладки)</param>
        public DocumentFileVersion ParseDocumentVersion(byte[] buf, int offset, out int numRead, int cmdId)
        {
            // The first 8 bytes are skipped; the document id is in bytes 8..11 and the version in
            // bytes 12..15. Nothing here checks the buffer length.
            int doc = BitConverter.ToInt32(buf, offset + 8);
            int version = BitConverter.ToInt32(buf, offset + 12);
            numRead = 16;
            return new DocumentFileVersion { DocumentId = doc, FileNumberId = version };
        }

        /// <summary>
        /// Форматирует блок свойств в данные для отправки в сокет
        /// </summary>
        /// <param name="props">Блок свойств</param>
        /// <param name="cmdId">Имя команды - Id команды (для отладки)</param>
        public byte[] FormatProperties(CommandProperties props, int cmdId)
        {
            using (MemoryStream result = new MemoryStream(BufSize))
            {
                using (BinaryWriter bw = new BinaryWriter(result))
                {
                    // формируем данные
                    foreach (var p in props.Props)
                    {
                        // Every key and value is written as a UTF8 string with a 4-byte length, a
                        // form ScanPascalString can read back. A null value would make GetBytes
                        // throw.
                        bw.Write(DataType.UTF8);
                        byte[] ds = Encoding.UTF8.GetBytes(p.Key);
                        bw.Write(ds.Length);
                        bw.Write(ds);

                        bw.Write(DataType.UTF8);
                        ds = Encoding.UTF8.GetBytes(p.Value);
                        bw.Write(ds.Length);
                        bw.Write(ds);
                    }

                    // создаем финальный массив
                    return result.ToArray();
                }
            }
        }

        /// <summary>
        /// Разбивает блок данных на чанки меньшего или равного размера
        /// </summary>
        /// <param name="data">Данные</param>
        /// <param name="offset">Смещение</param>
        /// <param name="length">Длина</param>
        /// <param name="cmdId">Имя команды - Id команды (для отладки)</param>
        /// <returns>Массив сегментов длины ChunkLength или меньше, отражающий данные</returns>
        public IList<ArraySegment<byte>> GroupData(byte[] data, int offset, int length, int cmdId)
        {
            // An empty range is rejected too, so the result always has at least one segment.
            if (offset < 0) throw new ArgumentException("Смещение не может быть отрицательным.");
            if (length <= 0) throw new ArgumentException("Длина не может быть отрицательной.");
            // offset + length can overflow for large values, and a negative sum passes this check.
            if (offset + length > data.Length) throw new IndexOutOfRangeException(string.Format("Требуемый диапазон выходит за рамки буффера."));

            if (length <= ChunkLength)
            {
                // если длина данных меньше чем длина чанка, то ничего резделять не нужно
                List<ArraySegment<byte>> chunks = new List<ArraySegment<byte>>();
                chunks.Add(new ArraySegment<byte>(data, offset, length));

                return chunks;
            }
            // если данных больше объеденяем их в чанки равной или меньшей длины
            List<ArraySegment<byte>> asc = new List<ArraySegment<byte>>();
            // количество уже считанных байт
            int numC = offset;
            // Example: with ChunkLength 4, offset 2 and length 10, the segments are (2,4), (6,4)
            // and (10,2).
            while (numC < offset + length)
            {
                // сколько считать данных
                int toC = Math.Min(ChunkLength, offset + length - numC);
                asc.Add(new ArraySegment<byte>(data, numC, toC));
                numC += toC;
            }

            return asc;
        }

        /// <summary>
        /// Создает бинарный блок с данной длиной данных
        /// </summary>
        /// <param name="length">Длина данных</param>
        /// <param name="cmdId">Имя команды - Id команды (для отладки)</param>
        public byte[] FormatBinaryHeader(int length, int cmdId)
        {
            byte[] b = new byte[BinaryHeaderLength];

            // 1 байт 0x01 - метка бинарного блока
            b[0] = 0x01;
            // 1 байт 0x00 - выравнивание
            b[1] = 0x00;
            // 4 байта - размер блока - 10
            b[2] = BinaryHeaderLength;

            // 4 байта длина данных
            Array.Copy(BitConverter.GetBytes(length), 0, b, 6, 4);

            return b;
        }

        /// <summary>
        /// Создает блок типа потока
        /// </summary>
        /// <param name="length">Длина данных</param>
        /// <param name="isFile">Файл ли данные?</param>
        /// <param name="cmdId">Имя команды - Id команды (для отладки)</param>
        public byte[] FormatStreamHeader(long length, bool isFile, int cmdId)
        {
            byte[] b = new byte[StreamHeaderLength];

            // 1 байт 0x02 - метка файлового потока
            b[0] = 0x02;
            // 1 байт 0x00 - выравнивание
            b[1] = 0x00;
            // 4 байта - размер блока - 11
            b[2] = StreamHeaderLength;

            // 4 байта длина данных
            Array.Copy(BitConverter.GetBytes(length), 0, b, 6, 4);

            // 1 байт 0x01 - содержимое - файл
            b[10] = (byte)(isFile ? 0x01 : 0x00);

            return b;
        }

        /// <summary>
        /// Создает блок начала потока
        /// </summary>
        /// <param name="cmdId">Имя команды - Id команды (для отладки)</param>
        public byte[] FormatStreamStart(int cmdId)
        {
            byte[] b = new byte[StreamStartLength];

            // 1 байт 0x01 - маркер начала данных
            b[0] = 0x01;

            return b;
        }

        /// <summary>
        /// Создает блок конца потока
        /// </summary>
        /// <param name="cmdId">Имя команды - Id команды (для отладки)</param>
        public byte[] FormatStreamEnd(int cmdId)
        {
            // A new array is already zero, which is the end marker 0x00 that ParseStreamEnd
            // expects.
            byte[] b = new byte[StreamEndLength];

            // 1 байт 0x00 - маркер конца потока

            return b;
        }

        /// <summary>
        /// Создает блок имени команды
        /// </summary>
        /// <param name="cmd">Имя команды</param>
        /// <param name="cmdId">Id команды (для отладки)</param>
        public byte[] FormatCommandName(string cmd, int cmdId)
        {
            // кодировка для заголовка - стандарная для win32
            return Encoding.Default.GetBytes(cmd);
        }

        #endregion
    }
}
