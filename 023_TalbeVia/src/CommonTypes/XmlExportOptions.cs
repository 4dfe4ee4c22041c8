namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Что выгружается в XML документа
    /// </summary>
    public enum XmlExportOptions
    {
        Document,
        DocumentWithDictionaries,
    }
}
