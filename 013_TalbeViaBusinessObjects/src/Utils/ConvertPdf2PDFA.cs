/*
 * Implements IFileConverter for PDF files: IsSuportedFormat accepts only "PDF" in any letter case,
 * and ConvertFile returns ConvertionState.UnsuportedFormat without reading or writing either file.
 */
namespace TalbeVia.BusinessObjects.Utils
{
    using System;
    using GdPicture10;

    public class ConvertPdf2PDFA : IFileConverter
    {
        public const string cLicenseNumberNetV9 = "GDPICTURE_LICENSE_KEY_V9";
        public const string cLicenseNumberNetV10 = "GDPICTURE_LICENSE_KEY_V10";
        public const string cLicenseNumberForPdfPlaginV10 = "GDPICTURE_PDF_PLUGIN_LICENSE_KEY_V10";

        public ConvertionState ConvertFile(string sourceName, string destinationName)
        {
            ConvertionState result = ConvertionState.UnsuportedFormat;

            return result;
        }

        public bool IsSuportedFormat(string extention)
        {
            // A null extention throws NullReferenceException from ToUpper.
            switch (extention.ToUpper())
            {
                case "PDF":
                    return true;
            }
            return false;
        }
    }
}
