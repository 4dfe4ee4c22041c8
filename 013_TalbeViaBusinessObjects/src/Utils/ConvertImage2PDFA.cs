/*
 * Turns a JPG, PNG or TIFF file into a PDF with GdPicture: the source is loaded as a multi-page
 * TIFF image, each page is added to a new PDF document as an image, and the document is saved. The
 * result is SuccesfullProcessed after a save, UnsuportedFormat when nothing was loaded and
 * ErrorProcessed on an exception in the try block.
 */
namespace TalbeVia.BusinessObjects.Utils
{
    using System;
    using GdPicture10;

    class ConvertImage2PDFA : IFileConverter
    {
        public const string cLicenseNumberNetV9 = "GDPICTURE_LICENSE_KEY_V9";
        public const string cLicenseNumberNetV10 = "GDPICTURE_LICENSE_KEY_V10";
        public const string cLicenseNumberForPdfPlaginV10 = "GDPICTURE_PDF_PLUGIN_LICENSE_KEY_V10";
        public ConvertionState ConvertFile(string sourceName, string destinationName)
        {
            ConvertionState result = ConvertionState.UnsuportedFormat;

            GdPicturePDF pdfFile = new GdPicturePDF();
            GdPictureImaging imagingFile = new GdPictureImaging();
            // All three license constants are set in turn; failures here or in the load below
            // happen before the try and are not caught.
            imagingFile.SetLicenseNumber(cLicenseNumberNetV9);
            imagingFile.SetLicenseNumber(cLicenseNumberNetV10);
            imagingFile.SetLicenseNumber(cLicenseNumberForPdfPlaginV10);
            // The returned value, held in pageCount, is the image handle passed to every later
            // call; the code treats 0 as nothing loaded.
            int pageCount = imagingFile.TiffCreateMultiPageFromFile(sourceName);

            try
            {
                if (pageCount != 0)
                {
                    pdfFile.NewPDF(true);

                    // Pages are numbered from 1 and the count is read again on each loop pass.
                    for (int pageNumber = 1; pageNumber <= imagingFile.TiffGetPageCount(pageCount); pageNumber++)
                    {
                        imagingFile.TiffSelectPage(pageCount, pageNumber);
                        pdfFile.AddImageFromGdPictureImage(pageCount, false, true);
                    }
                    pdfFile.SaveToFile(destinationName);
                    result = ConvertionState.SuccesfullProcessed;
                }
            }
            catch (Exception)
            {
                result = ConvertionState.ErrorProcessed;
            }
            finally
            {
                // The cleanup runs on every path, including when the handle is 0.
                pdfFile.CloseDocument();
                pdfFile.Dispose();
                imagingFile.ReleaseGdPictureImage(pageCount);
                imagingFile.TiffCloseMultiPageFile(pageCount);
            }

            return result;
        }

        public bool IsSuportedFormat(string extention)
        {
            switch (extention.ToUpper())
            {
                case "JPG":
                case "JPEG":
                case "PNG":
                case "TIF":
                case "TIFF":
                    return true;
            }
            return false;
        }
    }
}
