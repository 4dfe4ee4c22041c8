/*
 * Applies brightness and contrast corrections to one scanned GdPicture image, identified by the
 * handle passed to the constructor, through its own GdPictureImaging instance. The adjust methods
 * return true only when the library reports GdPictureStatus.OK, and GetBitDepth passes the
 * library's value through.
 */
using GdPicture10;
using GarroTor.Logic.Interface;

namespace GarroTor.Logic.Net
{
    /// <summary>
    /// Коррекция только что отсканированного изображения по его номеру в GdPicture.
    /// </summary>
    public class NetScannedImageProcessor : IScannedImageProcessor
    {
        private readonly GdPictureImaging _imaging = new GdPictureImaging();
        private readonly int _imageId;

        public NetScannedImageProcessor(int imageId)
        {
            _imageId = imageId;
        }

        public bool SetBrightness(int brightness)
        {
            return _imaging.SetBrightness(_imageId, brightness) == GdPictureStatus.OK;
        }

        public bool SetContrast(int contrast)
        {
            return _imaging.SetContrast(_imageId, contrast) == GdPictureStatus.OK;
        }

        public int GetBitDepth()
        {
            return _imaging.GetBitDepth(_imageId);
        }
    }
}
