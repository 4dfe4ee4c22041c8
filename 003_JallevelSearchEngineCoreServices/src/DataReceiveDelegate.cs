using System.Runtime.InteropServices;

namespace Jallevel.SearchEngine.Core.Services
{
    /// <summary>
    /// Делегат для обработки события, произошедшего при получении данных
    /// </summary>
    [ComVisible(false)]
    public delegate void DataReceiveDelegate();
}
