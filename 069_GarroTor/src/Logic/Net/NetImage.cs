/*
 * Binds one image processor to a main viewer and a preview viewer. The constructor hands the main
 * viewer's image to the processor. Loading by file name or by image id updates the processor,
 * records its size and shows the image in the main viewer. UpdatePreview then renders the
 * navigator's current page at the preview's size, and each page change in the main viewer
 * refreshes the preview in the same way.
 */
using System.Drawing;
using GdPicture10;
using GarroTor.Logic.Interface;

namespace GarroTor.Logic.Net
{
    public class NetImage : IImage
    {
        private readonly IImageProcessing _processing;
        private readonly NetImageViewer _viewer;
        private readonly NetImageViewer _preview;
        /// <summary>
        /// Stays 0×0 until a LoadImage call sets it.
        /// </summary>
        private Size _imageSize = new Size(0, 0);

        public NetImage(GdViewer viewer, GdViewer preview, IImageProcessing processing)
        {
            _viewer = new NetImageViewer(viewer);
            _preview = new NetImageViewer(preview);
            _viewer.OnPageChanged += _viewer_OnPageChanged;
            _processing = processing;

            _processing.GdImage = _viewer.GdImage;
        }

        private void _viewer_OnPageChanged(object sender, System.EventArgs e)
        {
            UpdatePreview();
        }
        
        public IImageProcessing Processing
        {
            get { return _processing; }
        }

        public IImageViewer Viewer
        {
            get { return _viewer; }
        }

        public INavigator Navigator
        {
            // This is null when the processor does not implement INavigator, and UpdatePreview
            // calls through it without a check.
            get { return _processing as INavigator; }
        }

        public Size ImageSize
        {
            get { return _imageSize; }
        }

        public IImageViewer Preview
        {
            get { return _preview; }
        }

        public bool LoadImage(string fileName)
        {
            if (_processing.LoadImageFromFile(fileName))
            {
                _imageSize = _processing.Size;
                _viewer.LoadImage(_processing.GdImage, 1);

                UpdatePreview();

                return true;
            }
            return false;
        }

        public bool LoadImage(int imageId)
        {
            // Loading by id always returns true. The id becomes the processor's current image
            // before its size is read.
            _processing.GdImage = imageId;
                _imageSize = _processing.Size;
                _viewer.LoadImage(imageId, 1);

                UpdatePreview();

            return true;
        }

        public void UpdatePreview()
        {
            // Detach returns the page id and zeroes the handle, so the id goes to the preview
            // instead of staying with the handle.
            var p = Navigator.GetCurrentPage(_preview.Viewer.Size).Detach();
            _preview.LoadImage(p, 1);
        }

        public void Dispose()
        {
            _viewer.Dispose();
            _preview.Dispose();
            _processing.Dispose();
        }
    }
}
