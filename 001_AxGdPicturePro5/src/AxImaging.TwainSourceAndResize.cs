/*
 * Forwards TWAIN scanner queries and settings, version and icon retrieval, FTP upload, the HTTP
 * buffer size, and image clear, rotate, resize, scale and border operations from this AxHost
 * wrapper to the ActiveX object held in ocx. Every method first checks that ocx is not null and
 * throws InvalidActiveXStateException naming itself if it is, so the ActiveX instance must exist
 * before any call. Overloads with fewer arguments fill in fixed defaults: Bilinear interpolation,
 * black borders, or a window handle of 0. Two overloads, GetIcon and UploadFileToFTP, reach the
 * object through reflection on the GdPicturePro5._Imaging interface. Results come back from the
 * object unchanged; the wrapper adds no checks or conversions of its own apart from the picture
 * conversions in GetIcon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AxGdPicturePro5
{
	public partial class AxImaging:AxHost
	{
		public virtual System.Boolean TwainGetHideUI()
		{
			// The null guard is the only check the wrapper makes. The exception carries the method
			// name and the MethodInvoke kind so a caller can tell which call ran against a missing
			// ActiveX instance. Each method below repeats the same guard with its own name.
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetHideUI",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The Boolean comes straight from the ActiveX object; this wrapper keeps no copy of
			// the hide-UI flag, so it reflects whatever TwainSetHideUI or the object last set.
			return ocx.TwainGetHideUI();
		}
		public virtual GdPicturePro5.TwainConditionCode TwainGetLastConditionCode()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetLastConditionCode",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Condition and result codes are read back from the object after a TWAIN call, so they
			// describe whatever operation ran last on ocx, not anything tracked here.
			return ocx.TwainGetLastConditionCode();
		}
		public virtual GdPicturePro5.TwainResultCode TwainGetLastResultCode()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetLastResultCode",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainGetLastResultCode();
		}
		public virtual GdPicturePro5.TwainPaperSize TwainGetPaperSize()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetPaperSize",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainGetPaperSize();
		}
		/// <summary>
		/// arValues is passed by ref, so after the call the caller's reference holds whatever array
		/// the object leaves in it, which may be a different array from the one passed in. The
		/// returned Int32 is the object's own result and is not derived from the array length here.
		/// </summary>
		public virtual System.Int32 TwainGetAvailablePaperSize(ref System.Array arValues)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailablePaperSize",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainGetAvailablePaperSize(ref arValues);
		}
		/// <summary>
		/// Together with TwainGetAvailablePaperSizeNo this lets a caller walk the supported paper
		/// sizes one at a time instead of using the array form above.
		/// </summary>
		public virtual System.Int32 TwainGetAvailablePaperSizeCount()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailablePaperSizeCount",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainGetAvailablePaperSizeCount();
		}
		/// <summary>
		/// nNumber goes through without any bounds check, so the valid index range is whatever the
		/// ActiveX object accepts.
		/// </summary>
		public virtual GdPicturePro5.TwainPaperSize TwainGetAvailablePaperSizeNo(int nNumber)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetAvailablePaperSizeNo",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainGetAvailablePaperSizeNo(nNumber);
		}
		/// <summary>
		/// Width and height are read separately from the object; any unit conversion happens inside
		/// it, not here.
		/// </summary>
		public virtual System.Double TwainGetPhysicalHeight()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetPhysicalHeight",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainGetPhysicalHeight();
		}
		public virtual System.Double TwainGetPhysicalWidth()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetPhysicalWidth",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainGetPhysicalWidth();
		}
		/// <summary>
		/// Paired with TwainGetSourceName to enumerate installed sources; the count is fetched
		/// fresh from the object on every call.
		/// </summary>
		public virtual System.Int32 TwainGetSourceCount()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetSourceCount",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainGetSourceCount();
		}
		/// <summary>
		/// nSourceNo is forwarded unchecked; a name returned here is the kind of value
		/// TwainOpenSource takes.
		/// </summary>
		public virtual System.String TwainGetSourceName(System.Int32 nSourceNo)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetSourceName",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainGetSourceName(nSourceNo);
		}
		/// <summary>
		/// The TWAIN state is whatever the object reports at call time, so it changes as sources
		/// are opened, used and the source manager is unloaded.
		/// </summary>
		public virtual GdPicturePro5.TwainStatus TwainGetState()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainGetState",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainGetState();
		}
		public virtual System.Boolean TwainIsAvailable()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainIsAvailable",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainIsAvailable();
		}
		public virtual System.Boolean TwainIsDuplexEnabled()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainIsDuplexEnabled",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainIsDuplexEnabled();
		}
		public virtual System.Boolean TwainIsPixelTypeAvailable(GdPicturePro5.TwainPixelType nPixelType)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainIsPixelTypeAvailable",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainIsPixelTypeAvailable(nPixelType);
		}
		/// <summary>
		/// Opening a source, by default or by name, is done by the object; the Boolean tells the
		/// caller whether it succeeded, and this wrapper does not throw on false.
		/// </summary>
		public virtual System.Boolean TwainOpenDefaultSource()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainOpenDefaultSource",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainOpenDefaultSource();
		}
		/// <summary>
		/// sSourceName is forwarded as given, including null or an empty string; how those are
		/// handled is up to the object.
		/// </summary>
		public virtual System.Boolean TwainOpenSource(System.String sSourceName)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainOpenSource",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainOpenSource(sSourceName);
		}
		/// <summary>
		/// Resets what TwainSetImageLayout set, through the same ActiveX object, so the two calls
		/// act on shared state inside ocx.
		/// </summary>
		public virtual System.Boolean TwainResetImageLayout()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainResetImageLayout",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainResetImageLayout();
		}
		public virtual System.Boolean TwainSelectSource()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSelectSource",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The parameterless overload passes 0 as the window handle, so calling
			// TwainSelectSource() is the same as calling TwainSelectSource(0).
			return ocx.TwainSelectSource(0);
		}
		public virtual System.Boolean TwainSelectSource(Int32 hwnd)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSelectSource",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// hwnd is taken as Int32 and forwarded as is; a caller holding an IntPtr handle has to
			// convert it before calling.
			return ocx.TwainSelectSource(hwnd);
		}
		public virtual System.Boolean TwainSetAutoBrightness(System.Boolean bAutoBrightness)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetAutoBrightness",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// This setter and the ones after it return the object's Boolean result unchanged, so a
			// false return has to be checked by the caller; nothing here retries or throws.
			return ocx.TwainSetAutoBrightness(bAutoBrightness);
		}
		public virtual System.Boolean TwainSetAutoFeed(System.Boolean bAutoFeed)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetAutoFeed",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainSetAutoFeed(bAutoFeed);
		}
		public virtual System.Boolean TwainSetAutomaticBorderDetection(System.Boolean bAutoBorderDetect)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetAutomaticBorderDetection",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// TwainIsAutomaticBorderDetectionAvailable can be queried first; this setter does not
			// consult it before forwarding.
			return ocx.TwainSetAutomaticBorderDetection(bAutoBorderDetect);
		}
		public virtual System.Boolean TwainIsAutomaticBorderDetectionAvailable()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainIsAutomaticBorderDetectionAvailable",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainIsAutomaticBorderDetectionAvailable();
		}
		public virtual System.Boolean TwainSetAutomaticDeskew(System.Boolean bAutoDeskew)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetAutomaticDeskew",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// As with border detection, availability of deskew is a separate query and is not
			// checked before this call.
			return ocx.TwainSetAutomaticDeskew(bAutoDeskew);
		}
		public virtual System.Boolean TwainIsAutomaticDeskewAvailable()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainIsAutomaticDeskewAvailable",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainIsAutomaticDeskewAvailable();
		}
		public virtual System.Boolean TwainSetAutomaticRotation(System.Boolean bAutoRotate)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetAutomaticRotation",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Automatic rotation likewise has its own availability query, which this setter does
			// not call.
			return ocx.TwainSetAutomaticRotation(bAutoRotate);
		}
		public virtual System.Boolean TwainIsAutomaticRotationAvailable()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainIsAutomaticRotationAvailable",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainIsAutomaticRotationAvailable();
		}
		public virtual System.Boolean TwainSetAutoScan(System.Boolean bAutoScan)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetAutoScan",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainSetAutoScan(bAutoScan);
		}
		public virtual System.Boolean TwainSetCurrentBitDepth(System.Int32 nBitDepth)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetCurrentBitDepth",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Bit depth, brightness, contrast and resolution are plain Int32 values forwarded
			// without range checks, so out-of-range input is reported only through the Boolean the
			// object returns.
			return ocx.TwainSetCurrentBitDepth(nBitDepth);
		}
		public virtual System.Boolean TwainSetCurrentBrightness(System.Int32 nBrightnessValue)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetCurrentBrightness",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainSetCurrentBrightness(nBrightnessValue);
		}
		public virtual System.Boolean TwainSetCurrentContrast(System.Int32 nContrastValue)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetCurrentContrast",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainSetCurrentContrast(nContrastValue);
		}
		public virtual System.Boolean TwainSetCurrentPixelType(GdPicturePro5.TwainPixelType nPixelType)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetCurrentPixelType",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// TwainIsPixelTypeAvailable can tell beforehand whether this pixel type is supported;
			// this setter does not check.
			return ocx.TwainSetCurrentPixelType(nPixelType);
		}
		public virtual System.Boolean TwainSetCurrentResolution(System.Int32 nResolution)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetCurrentResolution",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainSetCurrentResolution(nResolution);
		}
		public virtual void TwainSetDebugMode(System.Boolean bDebugMode)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetDebugMode",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.TwainSetDebugMode(bDebugMode);
		}
		public virtual void TwainSetErrorMessage(System.Boolean bShowErrors)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetErrorMessage",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			ocx.TwainSetErrorMessage(bShowErrors);
		}
		public virtual System.Boolean TwainSetImageLayout(System.Double nLeft, System.Double nTop, System.Double nRight, System.Double nBottom)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetImageLayout",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The four edges are forwarded in left, top, right, bottom order; swapping any two
			// changes the requested area, and their units are defined by the object.
			return ocx.TwainSetImageLayout(nLeft,nTop,nRight,nBottom);
		}
		public virtual void TwainSetHideUI(System.Boolean bHide)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetHideUI",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Sets the flag that TwainGetHideUI reads back.
			ocx.TwainSetHideUI(bHide);
		}
		public virtual System.Boolean TwainSetIndicators(System.Boolean bShowIndicator)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetIndicators",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainSetIndicators(bShowIndicator);
		}
		public virtual void TwainSetMultiTransfer(System.Boolean bMultiTransfer)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetMultiTransfer",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// No result is returned; the effect shows only in later transfers made through the
			// object.
			ocx.TwainSetMultiTransfer(bMultiTransfer);
		}
		public virtual System.Boolean TwainSetPaperSize(GdPicturePro5.TwainPaperSize nSize)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetPaperSize",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// nSize is one of the TwainPaperSize values, such as one returned by
			// TwainGetAvailablePaperSizeNo; the Boolean reports whether the object accepted it.
			return ocx.TwainSetPaperSize(nSize);
		}
		public virtual System.Boolean TwainSetXferCount(System.Int32 nXfers)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetXferCount",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// nXfers goes through unchanged, so any special meaning of zero or negative counts is
			// decided by the object.
			return ocx.TwainSetXferCount(nXfers);
		}
		public virtual System.Boolean TwainShowSetupDialogSource()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainShowSetupDialogSource",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// As with TwainSelectSource, the parameterless overload passes a window handle of 0.
			return ocx.TwainShowSetupDialogSource(0);
		}
		public virtual System.Boolean TwainShowSetupDialogSource(Int32 hwnd)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainShowSetupDialogSource",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			return ocx.TwainShowSetupDialogSource(hwnd);
		}
		public virtual System.Boolean TwainUnloadSourceManager()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainUnloadSourceManager",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Unloading the source manager affects every later TWAIN call on this object, which
			// may need a source to be opened again.
			return ocx.TwainUnloadSourceManager();
		}
		public virtual System.Double GetVersion()
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetVersion",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The version is returned as a Double from the object.
			return ocx.GetVersion();
		}
		public virtual System.Int32 GetIcon(ref System.Drawing.Image oInputPicture)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetIcon",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The caller's Image is converted to the COM picture type that the ActiveX call
			// expects; the cast to stdole.StdPicture fails if the conversion yields a different
			// type.
			stdole.StdPicture ioInputPicture = (stdole.StdPicture)System.Windows.Forms.AxHost.GetIPictureFromPicture(oInputPicture);
			
			// The argument order must match the COM method: picture, destination file, transparent
			// colour. This overload fixes the last two at an empty string and -1.
			object[] _GetIconParams = new Object[]{ioInputPicture,"",-1};
			Type _GetIconType = typeof(GdPicturePro5._Imaging);
			// The method is looked up by name on the _Imaging interface type and invoked on ocx.
			// Exceptions raised inside the call reach the caller wrapped in a
			// TargetInvocationException, unlike the direct call in the other overload.
			System.Reflection.MethodInfo _GetIconInfo = _GetIconType.GetMethod("GetIcon");
			// Invoke returns the result boxed as an object, which is unboxed to Int32 here.
			System.Int32 ret = (System.Int32)_GetIconInfo.Invoke(ocx, _GetIconParams);
			// MethodInfo.Invoke writes by-ref results back into the argument array, so the picture
			// the object produced has to be read back from element 0, not from the local.
			ioInputPicture = (stdole.StdPicture)_GetIconParams[0];
			
			// The caller's Image reference is replaced with a new Image built from the returned
			// picture; the Image that was passed in is not updated in place.
			oInputPicture = System.Windows.Forms.AxHost.GetPictureFromIPicture(ioInputPicture);
			return ret;
		}
		public virtual System.Int32 GetIcon(ref System.Drawing.Image oInputPicture,System.String sFileDest,System.Int32 nRGBTransparentColor)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetIcon",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Same conversion as the other overload, but the destination file and transparent
			// colour come from the caller.
			stdole.StdPicture ioInputPicture = (stdole.StdPicture)System.Windows.Forms.AxHost.GetIPictureFromPicture(oInputPicture);
			// A direct call passes the picture by ref, so the local already holds the updated
			// picture when the call returns.
			System.Int32 ret = ocx.GetIcon(ref ioInputPicture, sFileDest,nRGBTransparentColor);
			// The converted result replaces the caller's Image reference, as in the reflection
			// overload.
			oInputPicture = System.Windows.Forms.AxHost.GetPictureFromIPicture(ioInputPicture);
			return ret;
		}
		public virtual GdPicturePro5.GdPictureStatus UploadFileToFTP(string sFilePath, string sHost, string sPath)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UploadFileToFTP",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The argument order must match the COM method: file, host, remote path, login,
			// password, port. Login and password are empty strings and the port is 21, the
			// standard FTP control port.
			object[] _UploadFileToFTPParams = new Object[]{sFilePath,sHost,sPath,"","",21};
			Type _UploadFileToFTPType = typeof(GdPicturePro5._Imaging);
			System.Reflection.MethodInfo _UploadFileToFTPInfo = _UploadFileToFTPType.GetMethod("UploadFileToFTP");
			// Invoke's boxed result is cast back to GdPictureStatus; errors thrown inside the call
			// arrive wrapped in TargetInvocationException.
			return (GdPicturePro5.GdPictureStatus)_UploadFileToFTPInfo.Invoke(ocx, _UploadFileToFTPParams);
		}
		public virtual GdPicturePro5.GdPictureStatus UploadFileToFTP(string sFilePath, string sHost, string sPath, string sLogin, string sPassword, int nFTPPort)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UploadFileToFTP",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// All six values come from the caller and are forwarded without checks; the returned
			// status reports success or failure.
			return ocx.UploadFileToFTP(sFilePath,sHost,sPath,sLogin,sPassword,nFTPPort);
		}
		public virtual void SetHttpTransfertBufferSize(System.Int32 nBuffersize)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetHttpTransfertBufferSize",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The buffer size goes to the object unchecked, and nothing is returned to confirm it
			// was applied.
			ocx.SetHttpTransfertBufferSize(nBuffersize);
		}
		public virtual GdPicturePro5.GdPictureStatus ClearImage(GdPicturePro5.Colors nColorARGB)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ClearImage",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The colour is a GdPicturePro5.Colors value, not a System.Drawing.Color, so a caller
			// must convert before calling.
			return ocx.ClearImage(nColorARGB);
		}
		public virtual GdPicturePro5.GdPictureStatus RotateAngleBackColor(System.Single nAngle,GdPicturePro5.Colors nBackColor)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("RotateAngleBackColor",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The angle is a Single and the uncovered area is filled with nBackColor; both are
			// forwarded without normalising the angle.
			return ocx.RotateAngleBackColor(nAngle,nBackColor);
		}
		public virtual GdPicturePro5.GdPictureStatus ResizeImage(System.Int32 nNewImageWidth, System.Int32 nNewImageHeight)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ResizeImage",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The two-argument overload fixes Bilinear interpolation, so ResizeImage(800, 600) is
			// the same request as ResizeImage(800, 600, InterpolationMode.Bilinear).
			return ocx.ResizeImage(nNewImageWidth,nNewImageHeight,GdPicturePro5.InterpolationMode.Bilinear);
		}
		public virtual GdPicturePro5.GdPictureStatus ResizeImage(System.Int32 nNewImageWidth, System.Int32 nNewImageHeight, GdPicturePro5.InterpolationMode nInterpolationMode)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ResizeImage",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Width and height are forwarded unchecked; zero or negative sizes are reported only
			// through the returned status.
			return ocx.ResizeImage(nNewImageWidth,nNewImageHeight,nInterpolationMode);
		}
		public virtual GdPicturePro5.GdPictureStatus ResizeHeightRatio(System.Int32 nNewImageHeight)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ResizeHeightRatio",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Only the target height is given, with Bilinear interpolation by default; how the
			// width changes is decided by the object.
			return ocx.ResizeHeightRatio(nNewImageHeight,GdPicturePro5.InterpolationMode.Bilinear);
		}
		public virtual GdPicturePro5.GdPictureStatus ResizeHeightRatio(System.Int32 nNewImageHeight, GdPicturePro5.InterpolationMode nInterpolationMode)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ResizeHeightRatio",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Same as the shorter overload but with the caller's interpolation mode.
			return ocx.ResizeHeightRatio(nNewImageHeight,nInterpolationMode);
		}
		public virtual GdPicturePro5.GdPictureStatus ResizeWidthRatio(System.Int32 nNewImageWidth)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ResizeWidthRatio",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Only the target width is given, with Bilinear interpolation by default; how the
			// height changes is decided by the object.
			return ocx.ResizeWidthRatio(nNewImageWidth,GdPicturePro5.InterpolationMode.Bilinear);
		}
		public virtual GdPicturePro5.GdPictureStatus ResizeWidthRatio(System.Int32 nNewImageWidth, GdPicturePro5.InterpolationMode nInterpolationMode)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ResizeWidthRatio",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Same as the shorter overload but with the caller's interpolation mode.
			return ocx.ResizeWidthRatio(nNewImageWidth,nInterpolationMode);
		}
		public virtual GdPicturePro5.GdPictureStatus ScaleImage(System.Single nScalePercent)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ScaleImage",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// nScalePercent is a Single forwarded as given, so a call with 50 sends 50.0f with
			// Bilinear interpolation.
			return ocx.ScaleImage(nScalePercent,GdPicturePro5.InterpolationMode.Bilinear);
		}
		public virtual GdPicturePro5.GdPictureStatus ScaleImage(System.Single nScalePercent, GdPicturePro5.InterpolationMode nInterpolationMode)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ScaleImage",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Same as the shorter overload but with the caller's interpolation mode.
			return ocx.ScaleImage(nScalePercent,nInterpolationMode);
		}
		public virtual GdPicturePro5.GdPictureStatus AddBorders(System.Int32 nBorderWidth)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddBorders",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// The one-argument overload fixes the border colour at Colors.Black, so AddBorders(10)
			// equals AddBorders(10, Colors.Black).
			return ocx.AddBorders(nBorderWidth, GdPicturePro5.Colors.Black);
		}
		public virtual GdPicturePro5.GdPictureStatus AddBorders(System.Int32 nBorderWidth, GdPicturePro5.Colors nBorderColor)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddBorders",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Width and colour are forwarded unchecked; the returned status reports the outcome.
			return ocx.AddBorders(nBorderWidth,nBorderColor);
		}
		public virtual GdPicturePro5.GdPictureStatus AddBorderTop(System.Int32 nBorderHeight)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddBorderTop",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Adds to the top edge only, with black as the default colour, like the other
			// single-edge overloads below.
			return ocx.AddBorderTop(nBorderHeight, GdPicturePro5.Colors.Black);
		}
		public virtual GdPicturePro5.GdPictureStatus AddBorderTop(System.Int32 nBorderHeight, GdPicturePro5.Colors nBorderColor)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddBorderTop",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Same as the shorter overload but with the caller's colour.
			return ocx.AddBorderTop(nBorderHeight,nBorderColor);
		}
		public virtual GdPicturePro5.GdPictureStatus AddBorderBottom(System.Int32 nBorderHeight)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddBorderBottom",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Adds to the bottom edge only, with black by default.
			return ocx.AddBorderBottom(nBorderHeight, GdPicturePro5.Colors.Black);
		}
		public virtual GdPicturePro5.GdPictureStatus AddBorderBottom(System.Int32 nBorderHeight, GdPicturePro5.Colors nBorderColor)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddBorderBottom",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Same as the shorter overload but with the caller's colour.
			return ocx.AddBorderBottom(nBorderHeight,nBorderColor);
		}
		public virtual GdPicturePro5.GdPictureStatus AddBorderLeft(System.Int32 nBorderWidth)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddBorderLeft",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Adds to the left edge only, with black by default.
			return ocx.AddBorderLeft(nBorderWidth, GdPicturePro5.Colors.Black);
		}
		public virtual GdPicturePro5.GdPictureStatus AddBorderLeft(System.Int32 nBorderWidth, GdPicturePro5.Colors nBorderColor)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddBorderLeft",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Same as the shorter overload but with the caller's colour.
			return ocx.AddBorderLeft(nBorderWidth,nBorderColor);
		}
		public virtual GdPicturePro5.GdPictureStatus AddBorderRight(System.Int32 nBorderWidth)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddBorderRight",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Adds to the right edge only, with black by default.
			return ocx.AddBorderRight(nBorderWidth, GdPicturePro5.Colors.Black);
		}
		public virtual GdPicturePro5.GdPictureStatus AddBorderRight(System.Int32 nBorderWidth, GdPicturePro5.Colors nBorderColor)
		{
			if(this.ocx == null)
			{
				throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AddBorderRight",System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
			}
			// Same as the shorter overload but with the caller's colour; a caller wanting unequal
			// borders calls the four single-edge methods in turn.
			return ocx.AddBorderRight(nBorderWidth,nBorderColor);
		}
	}
}
