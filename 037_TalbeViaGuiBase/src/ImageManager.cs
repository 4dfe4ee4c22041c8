/*
 * Gives every caller one shared pair of image lists, 16 and 32 pixels at 32-bit color, and turns a
 * group name and resource name into an index that is valid in both lists. The indexer joins the
 * two names into a key and returns the cached index if there is one. Otherwise it loads the
 * picture once through LoadResourceImage and caches the result. Loading uses file icons for
 * "FileGroup", then an icon from the resource manager, then bitmaps with size-suffixed fallbacks.
 * AddIcon and AddImage add to both lists together, so their counts stay equal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
    public sealed class ImageManager
    {
        private readonly ImageList smallImages;
        private readonly ImageList largeImages;
        private static ImageManager _instance;

        /// <summary>
        /// Cache from the joined key to the list index. A failed load is stored as -1, so later
        /// lookups return -1 without loading again.
        /// </summary>
        private readonly IDictionary<string, int> indexMapping = new Dictionary<string,int>();


        private ImageManager()
        {
            smallImages = new ImageList
            {
                ImageSize = new Size(16, 16),
                ColorDepth = ColorDepth.Depth32Bit
            };
            
            largeImages = new ImageList
                              {
                                  ImageSize = new Size(32, 32),
                                  ColorDepth = ColorDepth.Depth32Bit
                              };
        }

        [Obsolete("use LargeImages property")]
        public ImageList LargeImageList
        {
            get { return largeImages; }            
        }

        public ImageList LargeImages
        {
            get { return largeImages; }
        }

        [Obsolete("use SmallImages property")]
        public ImageList SmallImageList
        {
            get { return smallImages; }            
        }

        public ImageList SmallImages
        {
            get { return smallImages; }
        }

        public int this[string groupName, string resourceName]
        {
            get
            {
                // For group "Tools" and resource "Save", the key is "Tools.Save".
                var key = groupName + "."+ resourceName;

                if (indexMapping.ContainsKey(key))
                {
                    return indexMapping[key];
                }

                var imageIndex = LoadResourceImage(groupName, resourceName);

                indexMapping.Add(key, imageIndex);

                return imageIndex;
            }
        }

        #region Instance of class

        /// <summary>
        /// The instance is created on first access. After that, every caller gets the same lists
        /// and cache.
        /// </summary>
        public static ImageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ImageManager();
                }
                
                return _instance;
            }
        }

        #endregion

        #region Loads images

        private int LoadResourceImage(string groupName, string resourceName)
        {
            var smallSize = new Size(16, 16);
            var largeSize = new Size(32, 32);

            if (groupName == "FileGroup")
            {
                var smallIcon = FileIconExtractor.GetSmallIcon(resourceName);
                var largeIcon = FileIconExtractor.GetLargeIcon(resourceName);
                return AddIcon(smallIcon, largeIcon);
            }
            
            var icon = TalbeViaResourceManager.Instance.GetIcon(groupName, resourceName);
            if (icon != null)            
            {
                // The Icon constructor picks the icon's version closest to each requested size.
                var sIcon = new Icon(icon, smallSize);
                var lIcon = new Icon(icon, largeSize);
                return AddIcon(sIcon, lIcon);
            }
            
            var image = TalbeViaResourceManager.Instance.GetImage(groupName, resourceName, largeSize);


            var sImage = TalbeViaResourceManager.Instance.GetImage(groupName, resourceName + "16", smallSize) ?? image;
            // Example: if only "Save16" exists, image is null and sImage is Save16. lImage then
            // falls back to sImage, so the large list gets the 16-pixel bitmap stretched to 32. If
            // all three lookups are null, AddImage returns -1.
            var lImage = TalbeViaResourceManager.Instance.GetImage(groupName, resourceName + "32", largeSize) ?? image ?? sImage;
            return AddImage(sImage, lImage);
        }

        private int AddIcon(Icon smallIcon, Icon largeIcon)
        {
            var imageIndex = -1;

            if (smallIcon != null && largeIcon != null)
            {
                smallImages.Images.Add(smallIcon);
                largeImages.Images.Add(largeIcon);
                // The new icon is last in both lists, so this index also addresses its large
                // version.
                imageIndex = smallImages.Images.Count - 1;
            }

            return imageIndex;
        }

        private int AddImage(Image smallImage, Image largeImage)
        {
            var imageIndex = -1;

            if (smallImage != null && largeImage != null)
            {
                // The back color is treated as transparent, and Add returns the new index.
                imageIndex = smallImages.Images.Add(smallImage, ResourcesConstants.ImageBackColor);
                largeImages.Images.Add(largeImage, ResourcesConstants.ImageBackColor);
            }

            return imageIndex;
        }

        #endregion
    }
}
