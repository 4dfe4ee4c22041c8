/*
 * Creates licensed imaging objects and uses short-lived ones to turn a bitmap into an image id or
 * to merge page ids into one multipage TIFF. Both id-returning helpers dispose their imaging
 * object before they return the id.
 */
using System.Collections.Generic;
using System.Drawing;
using GdPicture10;

namespace GarroTor.Logic
{
    public static class NetImagingCreator {

        public static GdPictureImaging Create()
        {
            var imaging = new GdPictureImaging();
            imaging.SetLicenseNumber("GDPICTURE_IMAGING_LICENSE_KEY_1");
            imaging.SetLicenseNumber("GDPICTURE_IMAGING_LICENSE_KEY_2");
            return imaging;
        }

        public static int Create(Bitmap bmp)
        {
            int newImageId;
            using (var imaging = Create())
            {
                // The GDI bitmap handle from GetHbitmap is released right after conversion, so no
                // GDI object is left behind.
                var hbmp = bmp.GetHbitmap();
                newImageId = imaging.CreateGdPictureImageFromHBitmap(hbmp);
                imaging.ReleaseHBitmap(hbmp);                
            }
            return newImageId;
        }

        public static int CreateTiffFromPages(List<int> pages, bool clearPages)
        {
            int retImageId;

            using (var imaging = Create())
            {
                // Zero means no TIFF exists yet. The first nonzero page creates it, and each later
                // page is appended.
                int multiPageImageId = 0, pageId;

                foreach (int p in pages)
                {
                    pageId = p;
                    // Zero ids are skipped. For example, pages [0, 5, 7] create the TIFF from 5,
                    // append 7 and return the new id, while an empty or all-zero list returns 0.
                    if (pageId != 0)
                    {
                        if (multiPageImageId == 0)
                        {
                            multiPageImageId = imaging.TiffCreateMultiPageFromGdPictureImage(pageId);
                        }
                        else
                        {
                            imaging.TiffAppendPageFromGdPictureImage(multiPageImageId, pageId);
                        }
                        // With clearPages, each page is released once it has been copied and the
                        // list is emptied, so the caller must not reuse those ids.
                        if (clearPages)
                        {
                            imaging.ReleaseGdPictureImage(pageId);
                        }
                    }
                }
                if (clearPages)
                {
                    pages.Clear();
                }
                retImageId = multiPageImageId;
            }
            return retImageId;

        }
    }
}
