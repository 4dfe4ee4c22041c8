/*
 * Moves pages between an IImageProcessing document and the clipboard through a ClipboardImage
 * under its private key. Copying gathers the chosen pages into one clipboard object, and pasting
 * inserts its bitmaps back into the document.
 */
using GarroTor.Logic.Interface;
using GarroTor.Logic;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace GarroTor.Logic.Clipboard
{
    static class ClipboardManager
    {
        internal static ClipboardImage RetrieveImageFromClipboard()
        {
            if (System.Windows.Forms.Clipboard.ContainsData(ClipboardImage.ClipboardKey))
            {
                return System.Windows.Forms.Clipboard.GetData(ClipboardImage.ClipboardKey) as ClipboardImage;
            }
            return null;
        }

        /// <summary>
        /// An existing clipboard object is reused but emptied first, so only the listed pages end
        /// up there. Pages whose SetCurrentPage returns false are skipped, and an empty page list
        /// still places an object with no pages.
        /// </summary>
        internal static void PutToClipboard(IImageProcessing processor, params Int32[] pages)
        {
            var clipboardImage = RetrieveImageFromClipboard() ?? new ClipboardImage();

            clipboardImage.Bitmaps.Clear();

            foreach (var page in pages)
            {
                if (processor.SetCurrentPage(page))
                {
                    clipboardImage.AddBitmap(processor.GetBitmap());
                }
            }
            System.Windows.Forms.Clipboard.SetData(ClipboardImage.ClipboardKey, clipboardImage);
        }

        internal static Boolean HasImage
        {
            get
            {
                return System.Windows.Forms.Clipboard.ContainsData(ClipboardImage.ClipboardKey) || System.Windows.Forms.Clipboard.ContainsImage();
            }
        }

        /// <summary>
        /// Only this application's format is pasted; a plain image counted by HasImage yields null.
        /// Bitmaps go in at consecutive positions, so page 2 with three bitmaps inserts at 2, 3 and
        /// 4, and the clipboard object's list is returned.
        /// </summary>
        internal static List<Bitmap> GetFromClipboard(IImageProcessing processor, Int32 page)
        {
            

            if (HasImage && System.Windows.Forms.Clipboard.ContainsData(ClipboardImage.ClipboardKey))
            {
                var image = ClipboardManager.RetrieveImageFromClipboard();

                if (image != null)
                {
                    foreach (var bitmap in image.Bitmaps)
                    {
                        processor.InsertPage(page++, bitmap);
                    }
                    return image.Bitmaps;
                }
            }
            return null;
        }
    }
}
