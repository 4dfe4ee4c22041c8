namespace TalbeVia.DocumentServer.Client.Protocol
{
    /// <summary>
    /// Служебные блоки протокола сервера документов
    /// </summary>
    internal enum BlockType
    {
        BinaryHeader,
        StreamHeader,
        StreamStart,
        StreamEnd
    }
}
