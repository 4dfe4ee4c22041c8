namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    /// <summary>
    /// Возможные состояния контрола MVTextBox.
    /// </summary>
    public enum MVTextBoxVisibilityMode
    {
        /// <summary>
        /// Блоки лежат на лейбле, EditControl - невиден.
        /// </summary>
        Recognized,

        /// <summary>
        /// Блоки - невидимы, EditControl - отображается.
        /// </summary>
        Editable,
    };
}
