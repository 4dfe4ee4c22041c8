/*
 * Applies the configured brightness and contrast to a scanned image only when it has more than 1
 * bit per pixel, leaving black-and-white images unchanged.
 */
using GarroTor.Logic.Interface;

namespace GarroTor.Logic
{
    public static class ScannerUtils
    {
        public static void PostProcessing(IniParametrs param, IScannedImageProcessor processor)
        {
            if (processor.GetBitDepth() > 1)
            {
                // устанавливаем яркость
                processor.SetBrightness(param.Brightness);
                // устанавливаем контрастность
                processor.SetContrast(param.Contrast);
            }
        }
    }
}
