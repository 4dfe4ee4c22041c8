using System.Drawing;

namespace GarroTor.Logic
{
    /// <summary>
    /// Settings for saving pages in optimized form.
    /// </summary>
    public class OptimizeData
    {
        ///<summary> Разрешение для сохранения </summary>
        public SizeF Resolution { get; set; }
        ///<summary> Применить ко всем страницам </summary>
        public bool Commit2AllPages { get; set; }
        ///<summary> Цветовая модель для сохранения </summary>
        public int ColorModel { get; set; }
    }
}
