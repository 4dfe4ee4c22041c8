using System;
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Interfaces.ExternalCall
{
    /// <summary>
    /// Launches the external scanning program. Callers own the instance and must dispose it.
    /// </summary>
    public interface IFenreMexCaller : IDisposable
    {
         /// <summary>
         /// метод осуществляет запуск программы FenreMex и возвращает путь до файла
         /// </summary>
         /// <param name="owner">владелец окна сканирования</param>
         /// <param name="defaultFilePath">путь, куда сохранять файл после сканирования</param>
         /// <returns>путь к файлу результата сканирования или null</returns>
        string ScanFile(IWin32Window owner, string defaultFilePath);
    }
}
