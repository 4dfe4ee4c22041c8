namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// Предоставляет свойство, указывающее на то, что контрол отображается на компоненте WEB
    /// </summary>
    public interface IWebView
    {
        /// <summary>
        /// Определяет, когда контрол отображается на компоненте WEB
        /// </summary>
        bool WebVisibility { get; set; }
    }
}
