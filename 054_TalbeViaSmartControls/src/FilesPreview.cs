/*
 * Shows one file's content. Image extensions are decoded into a zoomed picture and text extensions
 * into a read-only multiline box. Any other file shows only its full name in the label on top.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Область просмотра файла в превью документа и поручения: картинка показывается картинкой,
	/// текст - текстом, для прочих файлов выводится их имя.
	/// </summary>
	public class FilesPreview : UserControl
	{
		private readonly Label lblFileName = new Label();
		private readonly PictureBox picture = new PictureBox();
		private readonly TextBox text = new TextBox();

		public FilesPreview()
		{
			lblFileName.Dock = DockStyle.Top;
			lblFileName.AutoSize = false;
			lblFileName.Height = 20;
			picture.Dock = DockStyle.Fill;
			picture.SizeMode = PictureBoxSizeMode.Zoom;
			text.Dock = DockStyle.Fill;
			text.Multiline = true;
			text.ReadOnly = true;
			text.ScrollBars = ScrollBars.Both;
			// The label is added last, so it docks at the top first. Picture and text both fill
			// the rest, and PreviewFile keeps at most one of them visible.
			Controls.Add( picture );
			Controls.Add( text );
			Controls.Add( lblFileName );
		}

		public void PreviewFile( IFileSource file )
		{
			picture.Image = null;
			text.Text = string.Empty;
			picture.Visible = false;
			text.Visible = false;
			lblFileName.Text = file == null ? string.Empty : file.FullName;
			var content = file == null ? null : file.FileContent;
			if ( content == null || content.Length == 0 )
			{
				return;
			}
			// The extension is compared without leading dots and in lower case, so ".JPG" selects
			// the picture branch. A null extension becomes empty and shows only the name.
			switch ( ( file.Extension ?? string.Empty ).TrimStart( '.' ).ToLowerInvariant() )
			{
				case "bmp":
				case "gif":
				case "jpg":
				case "jpeg":
				case "png":
				case "tif":
				case "tiff":
					picture.Image = Image.FromStream( new MemoryStream( content ) );
					picture.Visible = true;
					break;
				case "txt":
				case "xml":
				case "csv":
				case "log":
					text.Text = Encoding.Default.GetString( content );
					text.Visible = true;
					break;
			}
		}
	}
}
