/*
 * Scoped lock on an image viewer for a using block. Construction records the current page and
 * locks the viewer. Dispose optionally restores that page, then unlocks with the chosen redraw
 * flag. A null viewer or image makes both steps no-ops.
 */
using System;
using GarroTor.Logic.Interface;

namespace GarroTor.Logic
{
    internal class ViewerLocker : IDisposable
    {
        private IImageViewer _viewer;
        private int _page;
        private bool _redrawOnDispose;
        private bool _restorePageOnDispose;

        public ViewerLocker(IImageViewer viewer, bool redrawOnDispose)
        {
            _redrawOnDispose = redrawOnDispose;
            _viewer = viewer;
            if (_viewer != null)
            {
                _page = _viewer.CurrentPage;
                _viewer.LockViewer();
            }
        }
        public ViewerLocker(IImage image, bool redrawOnDispose) : this(image == null ? null : image.Viewer, redrawOnDispose) { }

        /// <summary>
        /// The chained constructor already records the page; this flag only decides whether Dispose
        /// writes it back before unlocking.
        /// </summary>
        public ViewerLocker(IImageViewer viewer, bool redrawOnDispose, bool restorePageOnDispose)
            : this(viewer, redrawOnDispose)
        {
            _restorePageOnDispose = restorePageOnDispose;
        }
        public ViewerLocker(IImage image, bool redrawOnDispose, bool restorePageOnDispose)
            : this(image == null ? null : image.Viewer, redrawOnDispose, restorePageOnDispose) { }

        public void Dispose()
        {
            if (_viewer != null)
            {
                if (_restorePageOnDispose)
                    _viewer.CurrentPage = _page;
                _viewer.UnlockViewer(_redrawOnDispose);
            }
        }
    }
}
