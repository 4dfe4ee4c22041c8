/*
 * Builds the objects of the viewer-based imaging backend: read-only processors, a preset viewer
 * control, TWAIN and WIA scanners, and the imaging library. It also applies the configured zoom to
 * a viewer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GdPicture10;
using GarroTor.Logic.Interface;
using GarroTor.Logic.Net;

namespace GarroTor.Logic {
    internal class NetImagePlaginFactory : ImagePlaginFactory
    {
        public override IImageProcessing GetReadonlyProcessor()
        {
            return new NetImageReadonlyProcessors();
        }

        public override Control GetViewer()
        {
            // Selection rectangles are drawn blue and 2 pixels wide, and the viewer's built-in
            // menu is turned off.
            return new GdViewer()
            {
                RectBorderColor = Color.Blue,
                RectBorderSize = 2,
                EnableMenu = false
            };
        }

        public override IScanner GetScannerTWAIN(IniParametrs iniParams)
        {
            return new NetScannerTWAIN(iniParams);
        }

        public override IImagingLibrary GetImaginLibrary(Control view, Control preview)
        {
            // Both controls must be of the viewer type that GetViewer builds; any other control
            // makes the cast throw InvalidCastException.
            return new NetImageLibrary((GdViewer)view, (GdViewer)preview);
        }

        public override IScanner GetScannerWIA(IniParametrs iniParams)
        {
            return new NetScannerWia(iniParams);
        }

        public override void InitializeViewer(Control viewer, IniParametrs iniParams)
        {
            var gdViewer = viewer as GdViewer;
            // A control of any other type is left unchanged.
            if (gdViewer == null) return;

            int userScale = Convert.ToInt32(iniParams.UserScale);
            switch (userScale)
            {
                case 0: // По ширине
                    gdViewer.ZoomMode = ViewerZoomMode.ZoomModeWidthViewer;
                    break;
                case -1: // По высоте
                    gdViewer.ZoomMode = ViewerZoomMode.ZoomModeHeightViewer;
                    break;
                case -2: // По странице
                    gdViewer.ZoomMode = ViewerZoomMode.ZoomModeToViewer;
                    break;
                case 100: // Подлинный размер
                    gdViewer.ZoomMode = ViewerZoomMode.ZoomMode100;
                    break;
                default:
                    // A value that matches no special code is treated as a percentage: 150 gives
                    // Zoom 1.5, and 50 gives 0.5.
                    gdViewer.Zoom = userScale/100.0;
                    break;
            }
        }
    }
}
