using System;
using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Объект, позволяющий блокировать или делать отложенные операции над контролом
    /// </summary>
    public interface IControlBlocker: IDisposable
    {
        /// <summary>
        /// Opens a blocking scope; disposing the returned scope releases it.
        /// </summary>
        ControlBlocker.IScope Scope();

        /// <summary>
        /// Возвращает блокировку выполнения, вложенную в блокировку "отправителя" события
        /// </summary>
        /// <param name="sender">Отправитель события, подавляющего обычную обработку</param>
        ControlBlocker.IScope EventScope(object sender);

        /// <summary>
        /// Блокируем контрол для обработки событий. Для возможности под-блокировки другого контрола, открывая соответствующие области
        /// </summary>
        /// <param name="linkedControl">Связанный с другим контролом, занятый этой операцией</param>
        ControlBlocker.IScope Scope(Control linkedControl);

        /// <summary>
        /// Когда нет никаких блокировок, я выполните блок кода
        /// </summary>
        /// <param name="action">Операция выполняемая тогда, когда нет ни одной блокировки</param>
        /// <param name="background">Выполнить асинхронно в фоновой нитке</param>
        void WhenFree( Action action, bool background );

        /// <summary>
        /// Когда нет блокировок и пройдет delay, я выполните блок кода
        /// </summary>
        /// <param name="delay">Задержка выполнения</param>
        /// <param name="action">Операция выполняемая тогда, когда нет ни одной блокировки</param>
        /// <param name="background">Выполнить асинхронно в фоновой нитке</param>
        void Delayed( TimeSpan delay, Action action, bool background );

        /// <summary>
        /// Когда нет блокировок и пройдет delay, я выполните блок кода по ключу. Все предыдущие операции с таким же ключом будут отменены (не выполнены)
        /// </summary>
        /// <param name="key">Ключ фоновой операции</param>
        /// <param name="delay">Задержка выполнения</param>
        /// <param name="action">Операция выполняемая тогда, когда нет ни одной блокировки</param>
        void KeyedAction( string key, TimeSpan delay, Action action );

        /// <summary>
        /// Показана ли блокировка
        /// </summary>
        bool Locked { get; }
    }
}
