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

        /// <summary>
        /// Блоки видны на лейбле (как Recognized).
        /// </summary>
        LabelControlIsVisible = Recognized,

        /// <summary>
        /// Виден EditControl (как Editable).
        /// </summary>
        EditControlIsVisible = Editable,

        /// <summary>
        /// Обычный вид: блоки на лейбле.
        /// </summary>
        Normal = Recognized,

        /// <summary>
        /// Ввод в EditControl, поле растет по мере ввода.
        /// </summary>
        AutoExtent = Editable
    };
}
