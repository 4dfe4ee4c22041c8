namespace TalbeVia.Client.Offline.Data
{
    /// <summary>
    /// Атрибут детали списка (строка таблицы DetailAttribute): поле строки ObjectListDetail, в
    /// котором хранится значение детали списка ListAttributeId.
    /// </summary>
    internal class LocalDetailAttribute : ILocalBaseAttribute
    {
        public long DetailAttributeId { get; set; }
        public long ListAttributeId { get; set; }
        public string Name { get; set; }
        public string FieldName { get; set; }
        public int RowNumber { get; set; }
    }
}
