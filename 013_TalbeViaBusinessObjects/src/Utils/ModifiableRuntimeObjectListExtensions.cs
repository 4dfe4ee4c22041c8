namespace TalbeVia.BusinessObjects.Utils
{
    /// <summary>
    /// Программное (не ручное) изменение списка.
    /// </summary>
    public static class ModifiableRuntimeObjectListExtensions
    {
        /// <summary>
        /// Начало изменения списка кодом, не пользователем: <c>BeginChange(false)</c>.
        /// </summary>
        public static void BeginChange(this IModifiableRuntimeObjectList list)
        {
            list.BeginChange(false);
        }

        /// <summary>
        /// Окончание изменения списка кодом, не пользователем: <c>EndChange(false)</c>.
        /// </summary>
        public static void EndChange(this IModifiableRuntimeObjectList list)
        {
            list.EndChange(false);
        }
    }
}
