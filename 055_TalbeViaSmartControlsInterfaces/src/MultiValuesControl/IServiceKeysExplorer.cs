namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    /// <summary>
    /// Интерфейс для доступа к клавишам-модификаторам
    /// </summary>
    public interface IServiceKeysExplorer
    {
        /// <summary>
        /// Проверяет, нажата ли клавиша Shift
        /// </summary>
        /// <returns>true - клавиша Shift нажата</returns>
        bool IsShift();

        /// <summary>
        /// Проверяет, нажата ли клавиша Ctrl
        /// </summary>
        /// <returns>true - клавиша Ctrl нажата</returns>
        bool IsCtrl();

        /// <summary>
        /// Проверить, был ли взведён флаг нажатия Shift
        /// </summary>
        bool IsShiftFlag();

        /// <summary>
        /// Проверить, был ли взведён флаг нажатия Ctrl
        /// </summary>
        bool IsCtrlFlag();
    }
}
