namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Коды типов объектов (ObjectTypeID), с которыми сравниваются строки списков подписей.
    /// </summary>
    public enum ObjectTypes
    {
        /// <summary>Запрос ссылки: value not given by any source; next free value (known object type codes end at 80).</summary>
        otLinkRequest = 81
    }
}
