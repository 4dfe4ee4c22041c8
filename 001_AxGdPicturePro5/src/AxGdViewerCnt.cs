// Stand-in for the AxGdViewerCnt ActiveX wrapper and the __GdViewer event objects, as far as the 001 sink and delegates use them.
using System;
using System.Windows.Forms;

namespace AxGdPicturePro5
{
	/// <summary>
	/// Wrapper of the viewer container control. The sink raises each viewer event on it through
	/// the RaiseOn methods, which call the subscribed handlers.
	/// </summary>
	public class AxGdViewerCnt : AxHost
	{
		/// <summary>
		/// Set in CreateSink, where it also receives this control through its constructor. It is
		/// passed to the connection point as the object the ActiveX control calls when container
		/// events occur. It stays null if CreateSink throws before the assignment.
		/// </summary>
		AxGdViewerCntEventMulticaster eventMulticaster;
		/// <summary>
		/// Holds the link between the ActiveX control's event interface and eventMulticaster, and
		/// DetachSink breaks that link. It is null until CreateSink has finished connecting, and it
		/// stays null if connecting threw.
		/// </summary>
		AxHost.ConnectionPointCookie cookie;

		/// <summary>
		/// The clsid string goes straight to AxHost, which uses it to identify the ActiveX class to
		/// create. Nothing else happens here, so every event below starts with no subscribers.
		/// </summary>
		public AxGdViewerCnt(string clsid) : base(clsid)
		{
		}

		/// <summary>
		/// AxHost calls this once the ActiveX object exists, so GetOcx returns the live control to
		/// connect to. The multicaster has to be built before the cookie, because the cookie
		/// constructor takes it as the receiver for the __GdViewerCnt interface.
		/// </summary>
		protected override void CreateSink()
		{
			// Any exception from building the sink or connecting it is swallowed. The control
			// still loads, but none of the events below are raised, and cookie keeps whatever
			// value it had, null on a first failed attempt.
			try
			{
				this.eventMulticaster = new AxGdViewerCntEventMulticaster(this);
				// typeof(GdPicturePro5.__GdViewerCnt) picks which of the control's event
				// interfaces to connect. The multicaster is passed as the object whose methods the
				// control calls on that interface.
				this.cookie = new AxHost.ConnectionPointCookie(this.GetOcx(), this.eventMulticaster, typeof(GdPicturePro5.__GdViewerCnt));
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// AxHost calls this when tearing the control down, as the counterpart of CreateSink. After
		/// a successful disconnect, the ActiveX object no longer calls into eventMulticaster.
		/// </summary>
		protected override void DetachSink()
		{
			try
			{
				// If CreateSink never set cookie, this line throws NullReferenceException. The
				// catch absorbs that along with any disconnect error, so DetachSink never lets an
				// exception out.
				this.cookie.Disconnect();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Each public event is a field-like delegate, so subscribers attach with +=. Raising it
		/// runs the handlers in subscription order. An exception in one handler skips the remaining
		/// handlers and propagates back to whoever called the RaiseOn method.
		/// </summary>
		public event __GdViewerCnt_PdfPasswordRequestEventHandler PdfPasswordRequest;

		/// <summary>
		/// Internal, so only code in this assembly can fire the event. With no subscribers, the
		/// null check turns the call into a no-op. The same e object reaches every handler in turn,
		/// so a change one handler makes to its public fields is visible to later handlers and to
		/// the caller.
		/// </summary>
		internal void RaiseOnPdfPasswordRequest(object sender, __GdViewerCnt_PdfPasswordRequestEvent e)
		{
			if (this.PdfPasswordRequest != null)
				this.PdfPasswordRequest(sender, e);
		}

		public event __GdViewerCnt_PrintPageEventHandler PrintPage;

		internal void RaiseOnPrintPage(object sender, __GdViewerCnt_PrintPageEvent e)
		{
			if (this.PrintPage != null)
				this.PrintPage(sender, e);
		}

		/// <summary>
		/// Like the events above it, this one pairs a public event with an internal RaiseOn method.
		/// The method forwards sender and e untouched and does nothing when no handler is attached.
		/// </summary>
		public event __GdViewerCnt_DataReceivedEventHandler DataReceived;

		internal void RaiseOnDataReceived(object sender, __GdViewerCnt_DataReceivedEvent e)
		{
			if (this.DataReceived != null)
				this.DataReceived(sender, e);
		}

		public event __GdViewerCnt_RotationEventHandler Rotation;

		internal void RaiseOnRotation(object sender, __GdViewerCnt_RotationEvent e)
		{
			if (this.Rotation != null)
				this.Rotation(sender, e);
		}

		public event __GdViewerCnt_FileDropEventHandler FileDrop;

		internal void RaiseOnFileDrop(object sender, __GdViewerCnt_FileDropEvent e)
		{
			if (this.FileDrop != null)
				this.FileDrop(sender, e);
		}

		/// <summary>
		/// The multi-file drop has its own delegate and argument types, separate from FileDrop.
		/// Subscribing to one does not deliver the other.
		/// </summary>
		public event __GdViewerCnt_FilesDropEventHandler FilesDrop;

		internal void RaiseOnFilesDrop(object sender, __GdViewerCnt_FilesDropEvent e)
		{
			if (this.FilesDrop != null)
				this.FilesDrop(sender, e);
		}

		public event __GdViewerCnt_KeyPressControlEventHandler KeyPressControl;

		internal void RaiseOnKeyPressControl(object sender, __GdViewerCnt_KeyPressControlEvent e)
		{
			if (this.KeyPressControl != null)
				this.KeyPressControl(sender, e);
		}

		public event __GdViewerCnt_KeyUpControlEventHandler KeyUpControl;

		internal void RaiseOnKeyUpControl(object sender, __GdViewerCnt_KeyUpControlEvent e)
		{
			if (this.KeyUpControl != null)
				this.KeyUpControl(sender, e);
		}

		public event __GdViewerCnt_KeyDownControlEventHandler KeyDownControl;

		internal void RaiseOnKeyDownControl(object sender, __GdViewerCnt_KeyDownControlEvent e)
		{
			if (this.KeyDownControl != null)
				this.KeyDownControl(sender, e);
		}

		public event __GdViewerCnt_MouseMoveControlEventHandler MouseMoveControl;

		internal void RaiseOnMouseMoveControl(object sender, __GdViewerCnt_MouseMoveControlEvent e)
		{
			if (this.MouseMoveControl != null)
				this.MouseMoveControl(sender, e);
		}

		public event __GdViewerCnt_ClickMenuEventHandler ClickMenu;

		internal void RaiseOnClickMenu(object sender, __GdViewerCnt_ClickMenuEvent e)
		{
			if (this.ClickMenu != null)
				this.ClickMenu(sender, e);
		}

		public event __GdViewerCnt_MouseDownControlEventHandler MouseDownControl;

		internal void RaiseOnMouseDownControl(object sender, __GdViewerCnt_MouseDownControlEvent e)
		{
			if (this.MouseDownControl != null)
				this.MouseDownControl(sender, e);
		}

		public event __GdViewerCnt_MouseUpControlEventHandler MouseUpControl;

		internal void RaiseOnMouseUpControl(object sender, __GdViewerCnt_MouseUpControlEvent e)
		{
			if (this.MouseUpControl != null)
				this.MouseUpControl(sender, e);
		}

		public event __GdViewerCnt_MouseWheelControlEventHandler MouseWheelControl;

		internal void RaiseOnMouseWheelControl(object sender, __GdViewerCnt_MouseWheelControlEvent e)
		{
			if (this.MouseWheelControl != null)
				this.MouseWheelControl(sender, e);
		}

		/// <summary>
		/// From here to the end of the class, the events use the standard EventHandler delegate.
		/// Their handlers receive only the sender and whatever EventArgs the caller supplies, with
		/// no event-specific fields.
		/// </summary>
		public event EventHandler ZoomChange;

		internal void RaiseOnZoomChange(object sender, EventArgs e)
		{
			if (this.ZoomChange != null)
				this.ZoomChange(sender, e);
		}

		public event EventHandler BeforeZoomChange;

		internal void RaiseOnBeforeZoomChange(object sender, EventArgs e)
		{
			if (this.BeforeZoomChange != null)
				this.BeforeZoomChange(sender, e);
		}

		public event EventHandler ScrollControl;

		internal void RaiseOnScrollControl(object sender, EventArgs e)
		{
			if (this.ScrollControl != null)
				this.ScrollControl(sender, e);
		}

		public event EventHandler PageChange;

		internal void RaiseOnPageChange(object sender, EventArgs e)
		{
			if (this.PageChange != null)
				this.PageChange(sender, e);
		}

		public event EventHandler PictureChange;

		internal void RaiseOnPictureChange(object sender, EventArgs e)
		{
			if (this.PictureChange != null)
				this.PictureChange(sender, e);
		}

		public event EventHandler PictureChanged;

		internal void RaiseOnPictureChanged(object sender, EventArgs e)
		{
			if (this.PictureChanged != null)
				this.PictureChanged(sender, e);
		}

		public event EventHandler Display;

		internal void RaiseOnDisplay(object sender, EventArgs e)
		{
			if (this.Display != null)
				this.Display(sender, e);
		}

		public event EventHandler ClickControl;

		internal void RaiseOnClickControl(object sender, EventArgs e)
		{
			if (this.ClickControl != null)
				this.ClickControl(sender, e);
		}

		public event EventHandler DblClickControl;

		internal void RaiseOnDblClickControl(object sender, EventArgs e)
		{
			if (this.DblClickControl != null)
				this.DblClickControl(sender, e);
		}

		public event EventHandler ResizeControl;

		internal void RaiseOnResizeControl(object sender, EventArgs e)
		{
			if (this.ResizeControl != null)
				this.ResizeControl(sender, e);
		}

		public event EventHandler PaintControl;

		internal void RaiseOnPaintControl(object sender, EventArgs e)
		{
			if (this.PaintControl != null)
				this.PaintControl(sender, e);
		}
	}

	/// <summary>
	/// A plain data holder. The constructor copies its argument into a public, writable field, and
	/// nothing in this class validates or reads that field back.
	/// </summary>
	public class __GdViewer_PdfPasswordRequestEvent
	{
		public __GdViewer_PdfPasswordRequestEvent(string password)
		{
			this.password = password;
		}
		public string password;
	}

	/// <summary>
	/// Both counts are stored exactly as given. There is no range check, so zero or negative values
	/// pass through to handlers.
	/// </summary>
	public class __GdViewer_PrintPageEvent
	{
		public __GdViewer_PrintPageEvent(int nPage, int nPageLeft)
		{
			this.nPage = nPage;
			this.nPageLeft = nPageLeft;
		}
		public int nPage;
		public int nPageLeft;
	}

	/// <summary>
	/// The three counters are independent fields and no code here relates them. Whether they agree
	/// with each other depends entirely on the code that constructs the event.
	/// </summary>
	public class __GdViewer_DataReceivedEvent
	{
		public __GdViewer_DataReceivedEvent(int nPercentProgress, int nLeftToTransfer, int nTotalLength)
		{
			this.nPercentProgress = nPercentProgress;
			this.nLeftToTransfer = nLeftToTransfer;
			this.nTotalLength = nTotalLength;
		}
		public int nPercentProgress;
		public int nLeftToTransfer;
		public int nTotalLength;
	}

	/// <summary>
	/// The field uses the RotateFlipType enum from the interop namespace, not
	/// System.Drawing.RotateFlipType. Moving a value between the two types therefore needs an
	/// explicit cast.
	/// </summary>
	public class __GdViewer_RotationEvent
	{
		public __GdViewer_RotationEvent(GdPicturePro5.RotateFlipType nRotation)
		{
			this.nRotation = nRotation;
		}
		public GdPicturePro5.RotateFlipType nRotation;
	}

	public class __GdViewer_FileDropEvent
	{
		public __GdViewer_FileDropEvent(string sFilePath)
		{
			this.sFilePath = sFilePath;
		}
		public string sFilePath;
	}

	/// <summary>
	/// sFilesPath is an untyped System.Array, so handlers must cast its elements themselves.
	/// nFilesCount is stored as passed and is not derived from sFilesPath.Length.
	/// </summary>
	public class __GdViewer_FilesDropEvent
	{
		public __GdViewer_FilesDropEvent(System.Array sFilesPath, int nFilesCount)
		{
			this.sFilesPath = sFilesPath;
			this.nFilesCount = nFilesCount;
		}
		public System.Array sFilesPath;
		public int nFilesCount;
	}

	/// <summary>
	/// keyAscii is stored as a raw short, the same type the key-up and key-down events below use.
	/// It is not converted to char or to Keys.
	/// </summary>
	public class __GdViewer_KeyPressControlEvent
	{
		public __GdViewer_KeyPressControlEvent(short keyAscii)
		{
			this.keyAscii = keyAscii;
		}
		public short keyAscii;
	}

	/// <summary>
	/// The key-up and key-down classes carry the same two raw short fields and differ only in type.
	/// A handler written for one cannot receive the other without a separate subscription.
	/// </summary>
	public class __GdViewer_KeyUpControlEvent
	{
		public __GdViewer_KeyUpControlEvent(short keyAscii, short shift)
		{
			this.keyAscii = keyAscii;
			this.shift = shift;
		}
		public short keyAscii;
		public short shift;
	}

	public class __GdViewer_KeyDownControlEvent
	{
		public __GdViewer_KeyDownControlEvent(short keyAscii, short shift)
		{
			this.keyAscii = keyAscii;
			this.shift = shift;
		}
		public short keyAscii;
		public short shift;
	}

	/// <summary>
	/// The move, down and up mouse classes have identical fields: short button and shift, and float
	/// x and y. All four are copied unchanged from the constructor.
	/// </summary>
	public class __GdViewer_MouseMoveControlEvent
	{
		public __GdViewer_MouseMoveControlEvent(short button, short shift, float x, float y)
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
	/// menuItem is stored as given, with no check against any set of menu entries.
	/// </summary>
	public class __GdViewer_ClickMenuEvent
	{
		public __GdViewer_ClickMenuEvent(int menuItem)
		{
			this.menuItem = menuItem;
		}
		public int menuItem;
	}

	public class __GdViewer_MouseDownControlEvent
	{
		public __GdViewer_MouseDownControlEvent(short button, short shift, float x, float y)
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

	public class __GdViewer_MouseUpControlEvent
	{
		public __GdViewer_MouseUpControlEvent(short button, short shift, float x, float y)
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
	/// The single short upDown is stored without interpretation. Handlers must decide for
	/// themselves what its sign or magnitude means.
	/// </summary>
	public class __GdViewer_MouseWheelControlEvent
	{
		public __GdViewer_MouseWheelControlEvent(short upDown)
		{
			this.upDown = upDown;
		}
		public short upDown;
	}
}
