/*
 * Chooses image processors by file type and wraps them, together with the shared main and preview
 * viewers, into IImage objects. Two maps from file type to processor class serve the two modes:
 * Fastest uses read-only processors for raster formats, and every other mode uses the full
 * processors. PDF maps to the same processor in both. File names are resolved to a type and then
 * to a processor, while both CreateImage overloads use the Tiff entry. The scanner kind comes from
 * the ini scanner protocol.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GdPicture10;
using GarroTor.Logic.Interface;
using GarroTor.Logic.Pdf;


namespace GarroTor.Logic.Net
{
    public class NetImageLibrary : IImagingLibrary
    {
        private readonly GdViewer _viewer;
        private readonly GdViewer _preview;
        
        public NetImageLibrary(GdViewer viewer, GdViewer preview)
        {
            // Both keys are registered with the license manager, and then both license numbers are
            // set on each of the two viewers.
            LicenseManager lmgr = new LicenseManager();
           
            lmgr.RegisterKEY("GDPICTURE_VIEWER_LICENSE_KEY_1");         
            lmgr.RegisterKEY("GDPICTURE_VIEWER_LICENSE_KEY_2");            

            _viewer = viewer;
            _preview = preview;

            _viewer.SetLicenseNumber("GDPICTURE_VIEWER_LICENSE_KEY_1");
            _viewer.SetLicenseNumber("GDPICTURE_VIEWER_LICENSE_KEY_2");            

            _preview.SetLicenseNumber("GDPICTURE_VIEWER_LICENSE_KEY_1");
            _preview.SetLicenseNumber("GDPICTURE_VIEWER_LICENSE_KEY_2");            
        }

        private Dictionary<FileType, Type> _fullOperationMap = new Dictionary<FileType, Type>
                {
                      { FileType.Pdf, typeof(NetPdfImageProcessor) }
                    , { FileType.Tif, typeof(NetImageProcessor) }    
		            , { FileType.Tiff, typeof(NetImageProcessor) }
                    , { FileType.Bmp, typeof(NetImageProcessor) }
                    , { FileType.Gif, typeof(NetImageProcessor) }
                    , { FileType.Jpg, typeof(NetImageProcessor) }
                    , { FileType.Png, typeof(NetImageProcessor) }
                };

        private Dictionary<FileType, Type> _fastOperationMap = new Dictionary<FileType, Type>
                {
                      { FileType.Pdf, typeof(NetPdfImageProcessor) }
                    , { FileType.Tif, typeof(NetImageReadonlyProcessors) }                    
		            , { FileType.Tiff, typeof(NetImageReadonlyProcessors) }
                    , { FileType.Bmp, typeof(NetImageReadonlyProcessors) }
                    , { FileType.Gif, typeof(NetImageReadonlyProcessors) }
                    , { FileType.Jpg, typeof(NetImageReadonlyProcessors) }
                    , { FileType.Png, typeof(NetImageReadonlyProcessors) }
                };

        /// <summary>
        /// Only FileMode.Fastest selects the read-only map; any other mode value uses the full map.
        /// </summary>
        protected Dictionary<FileType, Type> GetOperationMap(FileMode mode) {
            switch (mode) {

                case FileMode.Fastest:
                    return _fastOperationMap;

                default:
                    return _fullOperationMap;
            }
        }


        protected IImageProcessing GetProcessorByImageType(FileMode mode, FileType type)
        {
            Type processorType;
            if (GetOperationMap(mode).TryGetValue(type, out processorType))
            {
                // Activator needs a public parameterless constructor on each mapped type. A type
                // missing from the map gives null instead of an exception.
                return Activator.CreateInstance(processorType) as IImageProcessing;
            }
            return null;
        }

        public IImageProcessing GetProcessorByFileName(FileMode mode, string fileName)
        {                     
            var type = FileManager.GetFileTypeByName(fileName);
            // An unrecognized file type gives null; GetImage then uses the Tiff processor, so a
            // file the library cannot read fails to load like any unreadable image.
            return type == null ? null : GetProcessorByImageType(mode, type.Value);
        }

        public Operations GetFileCapabilities(string fileName)
        {
            // Capabilities always come from the full-featured map, so they do not depend on the
            // mode later used to open the file. An unknown type, or a processor without
            // IImageCapabilities, gives Operations.None.
            var caps = GetProcessorByFileName(FileMode.FullFeatured, fileName) as IImageCapabilities;
            return caps == null ? Operations.None : caps.Operations;
        }

        public IImage CreateImage(FileMode mode, Operations operations, Size size)
        {
            // New images always use the Tiff processor. Mode only chooses between full and
            // read-only, and operations is not read.
            FileType type = FileType.Tiff;
            var p = GetProcessorByImageType(mode, type);
            p.NewImage(size);
            // The new image is detached to a raw id and loaded back through
            // NetImage.LoadImage(int). That call makes it the processor's current image, sets
            // ImageSize and shows it.
            var handle = p.Detach();
            var image = new NetImage(_viewer, _preview, p);
            image.LoadImage(handle.Detach());
            return image;
        }

        public IImage CreateImage(FileMode mode, Operations operations, IImageHandle image)
        {
            IImage result = null;
            // A null handle gives null. Otherwise Detach moves the id into the new image, so the
            // caller's handle no longer owns it.
            if (image != null)
            {
                FileType type = FileType.Tiff;
                IImageProcessing p = GetProcessorByImageType(mode, type);
                result = new NetImage(_viewer, _preview, p);
                result.LoadImage(image.Detach());
            }
            return result;
        }

        public IImage GetImage(FileMode mode, Operations operations, string fileName)
        {
            IImageProcessing p = GetProcessorByFileName(mode, fileName);
            // PDF files get a separate image type built on the same viewers with zero ids. Other
            // types get a NetImage, and its constructor does not load the file itself.
            if (p is NetPdfImageProcessor)
            {
                return new NetPdfImage(_viewer, 0, _preview, 0);
            }
            return new NetImage(_viewer, _preview, p ?? GetProcessorByImageType(mode, FileType.Tiff));
        }

        public IScanner GetScanner(IniParametrs iniParams)
        {            
            // This is an exact, case-sensitive match: only "WIA" picks the WIA scanner, and any
            // other value, null included, picks TWAIN.
            if (iniParams.ScannerProtocol == "WIA")
                return new NetScannerWia(iniParams); 
            
            return new NetScannerTWAIN(iniParams);
        }
    }
}
