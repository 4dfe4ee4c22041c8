/*
 * Wraps each callback of the GdPicturePro5.__GdViewerCnt interface in an argument object and hands
 * it to the owning AxGdViewerCnt through the matching RaiseOn method, with that control as the
 * sender. Callbacks without data get a plain EventArgs, and the rest get one of the small classes
 * declared here, whose public fields mirror the callback's parameters. For by-ref parameters the
 * method copies the fields back after raising, so a handler that edits them changes what the
 * callback's caller receives. Parameters passed by value are only reported, and edits to their
 * fields are dropped.
 */
using System;
using System.Runtime.InteropServices;


namespace AxGdPicturePro5
{

	/// <summary>
	/// Carries the password for a PDF request; a handler sets the field, and PdfPasswordRequest
	/// returns it through its ref parameter.
	/// </summary>
	public class __GdViewerCnt_PdfPasswordRequestEvent
	{
		public  __GdViewerCnt_PdfPasswordRequestEvent(string password)
		{
			this.password = password;
		}
		public string password;
	}

	/// <summary>
	/// PrintPage reads nothing back from this object, so changing these fields in a handler has no
	/// effect.
	/// </summary>
	public class __GdViewerCnt_PrintPageEvent
	{
		public  __GdViewerCnt_PrintPageEvent(int nPage, int nPageLeft)
		{
			this.nPage = nPage;
			this.nPageLeft = nPageLeft;
		}
		public int nPage;
		public int nPageLeft;
	}

	/// <summary>
	/// DataReceived reports these three numbers as they arrive, without checking that they agree
	/// with each other.
	/// </summary>
	public class __GdViewerCnt_DataReceivedEvent
	{
		public  __GdViewerCnt_DataReceivedEvent(int nPercentProgress, int nLeftToTransfer, int nTotalLength)
		{
			this.nPercentProgress = nPercentProgress;
			this.nLeftToTransfer = nLeftToTransfer;
			this.nTotalLength = nTotalLength;
		}
		public int nPercentProgress;
		public int nLeftToTransfer;
		public int nTotalLength;
	}

	public class __GdViewerCnt_RotationEvent
	{
		public  __GdViewerCnt_RotationEvent(GdPicturePro5.RotateFlipType nRotation)
		{
			this.nRotation = nRotation;
		}
		public GdPicturePro5.RotateFlipType nRotation;
	}

	public class __GdViewerCnt_FileDropEvent
	{
		public  __GdViewerCnt_FileDropEvent(string sFilePath)
		{
			this.sFilePath = sFilePath;
		}
		public string sFilePath;
	}

	/// <summary>
	/// The field is a System.Array rather than a typed array because it mirrors the interface
	/// parameter.
	/// </summary>
	public class __GdViewerCnt_FilesDropEvent
	{
		public  __GdViewerCnt_FilesDropEvent(System.Array sFilesPath, int nFilesCount)
		{
			this.sFilesPath = sFilesPath;
			this.nFilesCount = nFilesCount;
		}
		/// <summary>
		/// Replacing this array in a handler is seen by the caller, but nFilesCount is not passed
		/// back with it, so the two may no longer match.
		/// </summary>
		public System.Array sFilesPath;
		public int nFilesCount;
	}

	/// <summary>
	/// KeyPressControl returns this field through its ref parameter, so a handler can replace the
	/// key the caller sees.
	/// </summary>
	public class __GdViewerCnt_KeyPressControlEvent
	{
		public  __GdViewerCnt_KeyPressControlEvent(short keyAscii)
		{
			this.keyAscii = keyAscii;
		}
		public short keyAscii;
	}

	/// <summary>
	/// KeyUpControl writes both fields back after the event is raised.
	/// </summary>
	public class __GdViewerCnt_KeyUpControlEvent
	{
		public  __GdViewerCnt_KeyUpControlEvent(short keyAscii, short shift)
		{
			this.keyAscii = keyAscii;
			this.shift = shift;
		}
		public short keyAscii;
		public short shift;
	}

	public class __GdViewerCnt_KeyDownControlEvent
	{
		public  __GdViewerCnt_KeyDownControlEvent(short keyAscii, short shift)
		{
			this.keyAscii = keyAscii;
			this.shift = shift;
		}
		public short keyAscii;
		public short shift;
	}

	/// <summary>
	/// The move, down and up classes have the same four fields, and each matching method writes all
	/// four back through its ref parameters.
	/// </summary>
	public class __GdViewerCnt_MouseMoveControlEvent
	{
		public  __GdViewerCnt_MouseMoveControlEvent(short button, short shift, float x, float y)
		{
			this.button = button;
			this.shift = shift;
			this.x = x;
			this.y = y;
		}
		public short button;
		public short shift;
		public float x;
		public float y;
	}

	/// <summary>
	/// ClickMenu copies menuItem back, so a handler can change the item number the caller receives.
	/// </summary>
	public class __GdViewerCnt_ClickMenuEvent
	{
		public  __GdViewerCnt_ClickMenuEvent(int menuItem)
		{
			this.menuItem = menuItem;
		}
		public int menuItem;
	}

	public class __GdViewerCnt_MouseDownControlEvent
	{
		public  __GdViewerCnt_MouseDownControlEvent(short button, short shift, float x, float y)
		{
			this.button = button;
			this.shift = shift;
			this.x = x;
			this.y = y;
		}
		public short button;
		public short shift;
		public float x;
		public float y;
	}

	public class __GdViewerCnt_MouseUpControlEvent
	{
		public  __GdViewerCnt_MouseUpControlEvent(short button, short shift, float x, float y)
		{
			this.button = button;
			this.shift = shift;
			this.x = x;
			this.y = y;
		}
		public short button;
		public short shift;
		public float x;
		public float y;
	}

	/// <summary>
	/// MouseWheelControl takes upDown by value, so a handler's change to this field is not
	/// returned.
	/// </summary>
	public class __GdViewerCnt_MouseWheelControlEvent
	{
		public  __GdViewerCnt_MouseWheelControlEvent(short upDown)
		{
			this.upDown = upDown;
		}
		public short upDown;
	}

	/// <summary>
	/// ClassInterfaceType.None stops COM interop from generating a class interface, so COM sees
	/// this object only through the interfaces it implements, here __GdViewerCnt.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	public class AxGdViewerCntEventMulticaster : GdPicturePro5.__GdViewerCnt
	{
		/// <summary>
		/// Target of every forwarded callback and the sender passed to each RaiseOn call; it is set
		/// once in the constructor, and the methods use it without a null check.
		/// </summary>
		private AxGdViewerCnt parent;

		public  AxGdViewerCntEventMulticaster(AxGdViewerCnt parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// The argument is built from the incoming password and the event is raised first; the ref
		/// value is overwritten only after RaiseOnPdfPasswordRequest returns.
		/// </summary>
		public virtual void PdfPasswordRequest(ref string password)
		{
			__GdViewerCnt_PdfPasswordRequestEvent e = new __GdViewerCnt_PdfPasswordRequestEvent(password);
			parent.RaiseOnPdfPasswordRequest(parent, e);
			// Example: the caller passes "old", a handler sets e.password to "new", and "new" goes
			// back through the ref parameter; with no change, "old" comes back.
			password = e.password;
		}

		public virtual void PrintPage(int nPage, int nPageLeft)
		{
			__GdViewerCnt_PrintPageEvent e = new __GdViewerCnt_PrintPageEvent(nPage, nPageLeft);
			parent.RaiseOnPrintPage(parent, e);
		}

		public virtual void DataReceived(int nPercentProgress, int nLeftToTransfer, int nTotalLength)
		{
			__GdViewerCnt_DataReceivedEvent e = new __GdViewerCnt_DataReceivedEvent(nPercentProgress, nLeftToTransfer, nTotalLength);
			parent.RaiseOnDataReceived(parent, e);
		}

		/// <summary>
		/// Each no-data callback like this one creates a fresh EventArgs per call.
		/// </summary>
		public virtual void ZoomChange()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnZoomChange(parent, e);
		}

		public virtual void BeforeZoomChange()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnBeforeZoomChange(parent, e);
		}

		public virtual void ScrollControl()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnScrollControl(parent, e);
		}

		public virtual void Rotation(GdPicturePro5.RotateFlipType nRotation)
		{
			__GdViewerCnt_RotationEvent e = new __GdViewerCnt_RotationEvent(nRotation);
			parent.RaiseOnRotation(parent, e);
		}

		public virtual void PageChange()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnPageChange(parent, e);
		}

		public virtual void FileDrop(string sFilePath)
		{
			__GdViewerCnt_FileDropEvent e = new __GdViewerCnt_FileDropEvent(sFilePath);
			parent.RaiseOnFileDrop(parent, e);
		}

		public virtual void FilesDrop(ref System.Array sFilesPath, int nFilesCount)
		{
			__GdViewerCnt_FilesDropEvent e = new __GdViewerCnt_FilesDropEvent(sFilesPath, nFilesCount);
			parent.RaiseOnFilesDrop(parent, e);
			// Only the array reference is written back; if no handler replaced it, the caller gets
			// the same array it passed in.
			sFilesPath = e.sFilesPath;
		}

		public virtual void PictureChange()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnPictureChange(parent, e);
		}

		public virtual void PictureChanged()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnPictureChanged(parent, e);
		}

		public virtual void Display()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnDisplay(parent, e);
		}

		public virtual void KeyPressControl(ref short keyAscii)
		{
			__GdViewerCnt_KeyPressControlEvent e = new __GdViewerCnt_KeyPressControlEvent(keyAscii);
			parent.RaiseOnKeyPressControl(parent, e);
			keyAscii = e.keyAscii;
		}

		/// <summary>
		/// Both values go back to the caller only after the event has been raised, so handlers see
		/// the original key and shift state.
		/// </summary>
		public virtual void KeyUpControl(ref short keyAscii, ref short shift)
		{
			__GdViewerCnt_KeyUpControlEvent e = new __GdViewerCnt_KeyUpControlEvent(keyAscii, shift);
			parent.RaiseOnKeyUpControl(parent, e);
			keyAscii = e.keyAscii;
			shift = e.shift;
		}

		public virtual void KeyDownControl(ref short keyAscii, ref short shift)
		{
			__GdViewerCnt_KeyDownControlEvent e = new __GdViewerCnt_KeyDownControlEvent(keyAscii, shift);
			parent.RaiseOnKeyDownControl(parent, e);
			keyAscii = e.keyAscii;
			shift = e.shift;
		}

		/// <summary>
		/// Example: a handler that sets e.x to 10 makes the caller's x equal 10 when this method
		/// returns; button, shift and y are copied back the same way.
		/// </summary>
		public virtual void MouseMoveControl(ref short button, ref short shift, ref float x, ref float y)
		{
			__GdViewerCnt_MouseMoveControlEvent e = new __GdViewerCnt_MouseMoveControlEvent(button, shift, x, y);
			parent.RaiseOnMouseMoveControl(parent, e);
			button = e.button;
			shift = e.shift;
			x = e.x;
			y = e.y;
		}

		public virtual void ClickControl()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnClickControl(parent, e);
		}

		/// <summary>
		/// The menu item number is passed in, may be changed by a handler, and is then returned
		/// through the ref parameter.
		/// </summary>
		public virtual void ClickMenu(ref int menuItem)
		{
			__GdViewerCnt_ClickMenuEvent e = new __GdViewerCnt_ClickMenuEvent(menuItem);
			parent.RaiseOnClickMenu(parent, e);
			menuItem = e.menuItem;
		}

		public virtual void DblClickControl()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnDblClickControl(parent, e);
		}

		public virtual void MouseDownControl(ref short button, ref short shift, ref float x, ref float y)
		{
			__GdViewerCnt_MouseDownControlEvent e = new __GdViewerCnt_MouseDownControlEvent(button, shift, x, y);
			parent.RaiseOnMouseDownControl(parent, e);
			button = e.button;
			shift = e.shift;
			x = e.x;
			y = e.y;
		}

		public virtual void MouseUpControl(ref short button, ref short shift, ref float x, ref float y)
		{
			__GdViewerCnt_MouseUpControlEvent e = new __GdViewerCnt_MouseUpControlEvent(button, shift, x, y);
			parent.RaiseOnMouseUpControl(parent, e);
			button = e.button;
			shift = e.shift;
			x = e.x;
			y = e.y;
		}

		/// <summary>
		/// Unlike the other mouse callbacks, nothing is copied back here because upDown is not a
		/// ref parameter.
		/// </summary>
		public virtual void MouseWheelControl(short upDown)
		{
			__GdViewerCnt_MouseWheelControlEvent e = new __GdViewerCnt_MouseWheelControlEvent(upDown);
			parent.RaiseOnMouseWheelControl(parent, e);
		}

		public virtual void ResizeControl()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnResizeControl(parent, e);
		}

		/// <summary>
		/// Like the other no-data callbacks, this forwards a new EventArgs and returns nothing to
		/// the caller.
		/// </summary>
		public virtual void PaintControl()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnPaintControl(parent, e);
		}

	}
}
