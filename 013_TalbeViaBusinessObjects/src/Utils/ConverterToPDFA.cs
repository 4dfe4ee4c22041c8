/*
 * Converts files to PDF/A by picking a converter from the source file's extension. The constructor
 * builds a table once, mapping lowercase, dot-prefixed extensions to converters. Image types
 * always map to the image converter. Text-like and spreadsheet types map to the first converter
 * found installed, or else to a fallback that throws when asked to convert. Both the format check
 * and the conversion normalize the extension the same way before the lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TalbeVia.BusinessObjects.Utils
{
    public class ConverterToPDFA : IFileConverter
    {
        /// <summary>
        /// Keys are lowercase and start with a dot. Adding the same key twice throws
        /// ArgumentException, so each extension is added in exactly one branch.
        /// </summary>
        private Dictionary<string, IFileConverter> _implementations;
        public ConverterToPDFA()
        {
            Initialize();
        }

        private void Initialize()
        {
            _implementations = new Dictionary<string, IFileConverter>();
            var imageConverter = new ConvertImage2PDFA();
            var txtConverter = new ConvertText2PDFA();
            var pdfConverter = new ConvertPdf2PDFA();
            var msofficeXls = new ConvertXLS2PDFA();
            var blankConverter = new NotImplementedConverter();
            _implementations.Add(".jpg", imageConverter);
            _implementations.Add(".jpeg", imageConverter);
            _implementations.Add(".tif", imageConverter);
            _implementations.Add(".tiff", imageConverter);
            _implementations.Add(".png", imageConverter);
            // Installation is checked only when the object is constructed, so installing a
            // converter later does not change an existing instance.
            if (ConvertText2PDFA.IsInstalled())
            {
                _implementations.Add(".txt", txtConverter);
                _implementations.Add(".doc", txtConverter);
                _implementations.Add(".docx", txtConverter);
                _implementations.Add(".rtf", txtConverter);
                _implementations.Add(".html", txtConverter);
                _implementations.Add(".xml", txtConverter);
            }
            else if (OpenOfficeConverter2PDF.IsInstalled())
            {
                // This instance is separate from the one created in the spreadsheet branch below.
                var oo2pdf = new OpenOfficeConverter2PDF();
                _implementations.Add(".txt", oo2pdf);
                _implementations.Add(".doc", oo2pdf);
                _implementations.Add(".docx", oo2pdf);
                _implementations.Add(".rtf", oo2pdf);
                _implementations.Add(".html", oo2pdf);
                _implementations.Add(".xml", oo2pdf);
            }
            else
            {
                // The fallback keeps these extensions reported as supported by IsSuportedFormat,
                // but ConvertFile then throws NotImplementedException instead of returning
                // ErrorProcessed.
                _implementations.Add(".txt", blankConverter);
                _implementations.Add(".doc", blankConverter);
                _implementations.Add(".docx", blankConverter);
                _implementations.Add(".rtf", blankConverter);
                _implementations.Add(".html", blankConverter);
                _implementations.Add(".xml", blankConverter);
            }

            if (ConvertXLS2PDFA.IsInstalled())
            {
                _implementations.Add(".xls", msofficeXls);
                _implementations.Add(".xlsx", msofficeXls);

            }else if (OpenOfficeConverter2PDF.IsInstalled())
            {
                var oo2pdf = new OpenOfficeConverter2PDF();
                _implementations.Add(".xls", oo2pdf);
                _implementations.Add(".xlsx", oo2pdf);
            }
            else
            {
                _implementations.Add(".xls", blankConverter);
                _implementations.Add(".xlsx", blankConverter);
            }
        }


        /// <summary>
        /// Makes any input match the key format, for example "PDF" becomes ".pdf" and ".TXT"
        /// becomes ".txt". An empty string stays empty and matches no key, while null throws at
        /// ToLower.
        /// </summary>
        private string GetKeyByExtention(string extention)
        {
            string result = extention.ToLower();
            if (!string.IsNullOrEmpty(result) && result[0] != '.')
                result = string.Format(".{0}", result);
            return result.ToLower();
        }

        public bool IsSuportedFormat(string extention)
        {
            return _implementations.ContainsKey(GetKeyByExtention(extention));
        }

        public ConvertionState ConvertFile(string sourceFile, string destinationFile)
        {
            IFileConverter converter;
            string sourceExtention = Path.GetExtension(sourceFile);
            // Path.GetExtension includes the dot, for example "a/Scan.JPG" gives ".JPG", which is
            // looked up as ".jpg". A name with no extension gives an empty string, which finds
            // nothing.
            _implementations.TryGetValue(GetKeyByExtention(sourceExtention), out converter);
            if (converter != null)
            {
                if (sourceFile != null)
                {
                    return converter.ConvertFile(sourceFile, destinationFile);
                }
            }
            // Reached for unmapped extensions such as ".bmp", or for files without an extension.
            return ConvertionState.ErrorProcessed;
        }

        /// <summary>
        /// Its IsSuportedFormat expects extensions without a leading dot, unlike the outer class.
        /// </summary>
        private class NotImplementedConverter : IFileConverter
        {
            public bool IsSuportedFormat(string extention)
            {
                // For example, "docx" becomes "DOCX" and returns true, while ".docx" returns
                // false.
                switch (extention.ToUpper())
                {
                    case "XML":
                    case "HTML":
                    case "DOC":
                    case "DOCX":
                    case "TXT":
                    case "RTF":
                        
                        return true;
                    default:
                        return false;
                }
            }

            public ConvertionState ConvertFile(string sourceName, string destinationName)
            {
                throw new NotImplementedException();
            }
        }
    }
}
