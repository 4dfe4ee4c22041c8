namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    /// <summary>
    /// Делегат получения разрешения на начало DragDrop операции
    /// </summary>
    /// <param name="control">Источник разрешения DragDrop операции</param>
    /// <returns>true - разрешение</returns>
    public delegate bool PromptDragDrop(IMultipleValuesTextBox control);
}
