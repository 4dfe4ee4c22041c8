using System;
using System.Windows.Forms;

namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Дополнительное диалоговое окно для интерфейса программы.
    /// </summary>
    public interface IFenreMexDialogForm : IDisposable
    {
        /// <summary>
        /// Отображает диалоговое окно предоставляя возможность указать его родителя.
        /// </summary>
        /// <param name="handle">Окно, которое вызывает диалоговое окно.</param>
        /// <returns>Результат выбора в диалоговом окне.</returns>
        DialogResult ShowDialog(IWin32Window handle);
    }
}
