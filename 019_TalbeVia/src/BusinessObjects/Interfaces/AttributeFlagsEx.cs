namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Значения ширины колонки атрибута для <see cref="AttributeInfo"/>.
    /// </summary>
    public static class AttributeFlagsEx
    {
        /// <summary>
        /// Ширина не задана: берётся ширина по умолчанию (0, как DefaultWidth атрибута репозитория).
        /// </summary>
        public const int Default = 0;
    }
}
