namespace TalbeVia.Common.Interfaces.CommonTypes
{
    /// <summary>
    /// Формат электронной подписи: подпись отдельно (BinaryFormat) или PKCS#7 с содержимым
    /// </summary>
    public enum SignFormat
    {
        BinaryFormat,
        Pkcs7Format,
        Content,
    }
}
