using System.Security;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using TalbeVia.Common.Interfaces;
using CommonClasses;
using FenreMex.Connect.Interfaces;
using FenreMex.Connect;


namespace GarroTor
{
    /// <summary>
    /// Hidden from COM, so this delegate type is not exported to COM clients.
    /// </summary>
    [ComVisible(false)]
    public delegate void OnCloseEventDelegate();

  
    /// <summary>
    /// Класс, содержащий константы, характеризующие режимы инициализации ActivexControl
    /// </summary>
    public static class ConsoleRegim
    {
        /// <summary>
        /// режим - сканирование по событию открытия окна сканирования
        /// </summary>
        public const int ScanOnOpen = 1;
        /// <summary>
        /// режим - одностраничное сканирование
        /// </summary>
        public const int ScanSimplex = 2;
        /// <summary>
        /// режим - двухсторочнее сканирование
        /// </summary>
        public const int ScanDuplex = 3;
        /// <summary>
        /// режим - сканирование в рамках таких действий, предусмотренных логикой работы профессионального приложения, как сканирование выделенного файла или страниц
        /// </summary>
        public const int ScanProfile = 4;
        /// <summary>
        /// режим пустой (значение сохранения вновь созданных классов)
        /// </summary>
        public const int ScanNoRegim = 5;
        /// <summary>
        /// бетчевый режим сканирования
        /// </summary>
        public const int BatchMode = 6;
    }

}
