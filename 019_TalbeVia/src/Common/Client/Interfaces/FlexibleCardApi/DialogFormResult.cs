using System.Windows.Forms;

namespace TalbeVia.Common.Client.Interfaces.FlexibleCardApi
{
    /// <summary>
    /// Результат вывова диалога
    /// </summary>
    /// <typeparam name="T">Результат диалога</typeparam>
    public struct DialogFormResult<T>
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="dialogResult">Результат диалога</param>
        /// <param name="formResult">Результат формы</param>
        public DialogFormResult(DialogResult dialogResult, T formResult) : this()
        {
            // The chained this() initialises the auto-property backing fields, which a struct
            // constructor must do before assigning them.
            FormResult = formResult;
            DialogResult = dialogResult;
        }

        /// <summary>
        ///  Вызвается с DialogResult.OK
        /// </summary>
        /// <param name="formResult">Результат формы</param>
        public DialogFormResult(T formResult)
            : this(DialogResult.OK, formResult)
        {
        }

        /// <summary>
        ///  Вызвается с default(T), если диалог закрыт кнопкой Cancel
        /// </summary>
        /// <param name="dialogResult">Результат диалога</param>
        public DialogFormResult(DialogResult dialogResult)
            : this()
        {
            // FormResult stays default(T), e.g. null for reference types.
            DialogResult = dialogResult;
        }

        /// <summary>
        /// Результат диалога
        /// </summary>
        public DialogResult DialogResult { get; private set; }

        /// <summary>
        /// Результат формы
        /// </summary>
        public T FormResult { get; private set; }
    }
}
