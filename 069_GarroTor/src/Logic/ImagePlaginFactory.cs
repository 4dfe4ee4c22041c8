/*
 * Abstract factory that supplies an imaging backend's processor, viewer control, TWAIN and WIA
 * scanners and imaging library, and sets up a viewer from ini parameters.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace GarroTor.Logic
{
    public abstract class ImagePlaginFactory {

        public abstract Interface.IImageProcessing GetReadonlyProcessor();
        public abstract Control GetViewer();
        public abstract Interface.IScanner GetScannerTWAIN(IniParametrs iniParams);
        public abstract Interface.IScanner GetScannerWIA(IniParametrs iniParams);
        public abstract Interface.IImagingLibrary GetImaginLibrary(Control view, Control preview);

        public abstract void InitializeViewer(Control viewer, IniParametrs iniParams);

        /// <summary>
        /// Applies resources keyed by the control's Name. For an ActiveX host it also restores the
        /// control state stored under "&lt;Name&gt;.OcxState".
        /// </summary>
        public void ApplyResources(ComponentResourceManager res, Control currentControl) {
            res.ApplyResources(currentControl, currentControl.Name);
            var axHost = currentControl as AxHost;
            if (axHost != null) {
                axHost.OcxState = (AxHost.State)res.GetObject(axHost.Name + ".OcxState");
            }
        }
    }
}
