namespace TalbeVia.BusinessObjects.Interfaces.Data
{
    /// <summary>
    /// Режимы загрузки связи для <see cref="IObjectBuilder.LoadMode"/>
    /// </summary>
    public static class LinkLoadMode
    {
        /// <summary>
        /// Атрибуты узла не читаются, узел только связывает дочерние списки
        /// </summary>
        public const string None = "None";

        /// <summary>
        /// Минимальный набор атрибутов
        /// </summary>
        public const string Minimal = "Minimal";
    }
}
