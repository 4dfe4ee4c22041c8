/*
 * Keeps one image in three forms: an Image, its PNG bytes, and those bytes as one decimal string
 * per byte. It converts between them lazily and caches each result. SetString goes through
 * SetBytes, which decodes the image and pushes it to a control through the constructor's delegate.
 * OnSetImage replaces the image from outside and drops both cached forms.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TalbeVia.VisualControls
{
	public sealed class ImageConverter
	{
		public delegate void SetImageDelegate(Control control, Image image);

		private static readonly string[] byteToStringMap = BuildByteToStringMapping();

		private readonly SetImageDelegate setter;

		/// <summary>
		/// True only while UpdateControl runs the setter. If that setter leads back into
		/// OnSetImage, the image just decoded and its bytes are kept instead of being cleared.
		/// </summary>
		private bool internalCall;
		private byte[] imgBytes;
		private string[] imgString;
		private Image imgValue;

		public ImageConverter(SetImageDelegate imageSetter)
		{
			setter = imageSetter;
		}

		public void OnSetImage(Image image)
		{
			if (internalCall)
				return;

			imgValue = image;
			imgBytes = null;
			imgString = null;
		}

		#region Bytes conversion
		public byte[] GetBytes()
		{
			if ((imgBytes == null) && (imgValue != null))
			{
				using (var stream = new MemoryStream())
				{
					imgValue.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
					imgBytes = stream.ToArray();
					imgString = null;
				}
			}

			return imgBytes;
		}

		public void SetBytes(Control thisControl, byte[] imageBytes)
		{
			imgBytes = imageBytes;
			imgString = null;

			// A null array and an empty array both reach the else branch, which clears the image
			// and sends null to the control.
			if (imgBytes != null && imageBytes.Length > 0)
			{
				using (var stream = new MemoryStream(imgBytes))
				using (var loaded = Image.FromStream(stream))
				{
					// The image is copied from one read from a stream that is closed as soon as
					// this using block ends, so the copy does not depend on that stream.
					imgValue = new Bitmap(loaded);
				}

				UpdateControl(thisControl, imgValue);
			}
			else
			{
				imgValue = null;
				imgBytes = null;
				UpdateControl(thisControl, imgValue);
			}
		}
		#endregion

		#region String conversion
		public string[] GetString()
		{
			var imgBytes = GetBytes();
			if (imgString == null && imgBytes != null && imgBytes.Length > 0)
				imgString = BytesToString(imgBytes);

			return imgString;
		}

		public void SetString(Control thisControl, string[] imageString)
		{
			if (imageString != null)
			{
				var imgBytes = ParseStrings(imageString);
				SetBytes(thisControl, imgBytes);
			}
			else
				SetBytes(thisControl, null);
		}
		#endregion

		#region Auxiliary methods
		private static byte[] ParseStrings(string[] imageString)
		{
			if (imageString == null || imageString.Length == 0)
				return null;

			var imgBytes = new byte[imageString.Length];
			for (int i = 0; i < imageString.Length; i++)
				imgBytes[i] = byte.Parse(imageString[i]);

			return imgBytes;
		}

		private static string[] BuildByteToStringMapping()
		{
			var mapping = new string[256];
			// A byte counter can never exceed 255, so a b <= 255 condition would loop forever. The
			// loop therefore stops at 254, and the last entry is set on its own.
			for (byte b = 0; b < 255; b++)
				mapping[b] = b.ToString();
			mapping[255] = "255";

			return mapping;
		}

		private static string[] BytesToString(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0)
				return null;

			var strings = new string[bytes.Length];

			for (int i = 0; i < bytes.Length; i++)
				strings[i] = byteToStringMap[bytes[i]];

			return strings;
		}

		private void UpdateControl(Control thisControl, Image image)
		{
			internalCall = true;

			try
			{
				setter(thisControl, image);
			}
			finally
			{
				internalCall = false;
			}
		}
		#endregion
	}
}
