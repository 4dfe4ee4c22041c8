namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// Настройки для поиска по автозаполнению
    /// </summary>
    public interface ISearchSettings
    {
        /// <summary>
        /// Минимальная длина введенного текста, при которой может происходить поиск по автозаполнению.
        /// </summary>
        int MinTextLength { get; set; }

        /// <summary>
        /// Максимальное количество значений, получаемых при поиске по автозаполнению.
        /// </summary>
        int MaxItems { get; }
    }
}
