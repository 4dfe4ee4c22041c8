/*
 * Wraps an ActiveX imaging control hosted through AxHost, exposing its image export, picture and
 * handle conversion, EXIF/IPTC tag access and TWAIN acquisition calls as virtual members of this
 * partial class. The only state involved is the ocx field, which holds the control's interface.
 * Every method first checks ocx and throws InvalidActiveXStateException naming itself when ocx is
 * null, then forwards its arguments to the matching ocx member. Shorter overloads fill in fixed
 * defaults before forwarding. Three of them (SaveAsPDF, SaveToFTP and TwainPdfStart) reach the
 * control by reflection on the _Imaging interface rather than by a direct call.
 */
namespace AxGdPicturePro5
{
	
	
	public partial class AxImaging : System.Windows.Forms.AxHost
	{
	    
	    /// <summary>
	    /// Returns the control's int result unchanged. Like every wrapper in this class it can only
	    /// run while ocx is non-null; otherwise the guard below throws before the control is
	    /// touched.
	    /// </summary>
	    public virtual int GetNativeImage()
	    {
	        // The guard passes the method's own name and ActiveXInvokeKind.MethodInvoke, so the
	        // exception tells the caller which call was made while ocx was null.
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetNativeImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.GetNativeImage();
	    }
	    
	    /// <summary>
	    /// The identifier is forwarded as given. A failure comes back as a GdPictureStatus value,
	    /// not an exception, so the caller has to check the returned status.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus CloseImage(int nImageID)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CloseImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.CloseImage(nImageID);
	    }
	    
	    /// <summary>
	    /// Takes no identifier and forwards nothing, so which image it closes is decided entirely
	    /// by the control. The status is passed back unchecked.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus CloseNativeImage()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CloseNativeImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.CloseNativeImage();
	    }
	    
	    /// <summary>
	    /// The control hands back an OLE picture (stdole.StdPicture). AxHost.GetPictureFromIPicture
	    /// turns it into a System.Drawing.Image, so callers get a managed image rather than the COM
	    /// object.
	    /// </summary>
	    public virtual System.Drawing.Image GetPicture()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetPicture", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        stdole.StdPicture retVal = this.ocx.GetPicture();
	        return System.Windows.Forms.AxHost.GetPictureFromIPicture(retVal);
	    }
	    
	    /// <summary>
	    /// Works the same way as GetPicture, but asks the control for the picture of one image
	    /// selected by nImageID.
	    /// </summary>
	    public virtual System.Drawing.Image GetPictureFromGdPictureImage(int nImageID)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetPictureFromGdPictureImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        stdole.StdPicture retVal = this.ocx.GetPictureFromGdPictureImage(nImageID);
	        return System.Windows.Forms.AxHost.GetPictureFromIPicture(retVal);
	    }
	    
	    /// <summary>
	    /// Round-trips the caller's Image through OLE form so the control can work on it, then
	    /// converts the result back to a managed Image.
	    /// </summary>
	    public virtual void DeletePictureObject(ref System.Drawing.Image oPictureObject)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DeletePictureObject", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        // The managed Image is turned into an IPicture and cast to stdole.StdPicture, because
	        // the control's DeletePictureObject takes that COM type by reference.
	        stdole.StdPicture tmpoPictureObject = ((stdole.StdPicture)(System.Windows.Forms.AxHost.GetIPictureFromPicture(oPictureObject)));
	        this.ocx.DeletePictureObject(ref tmpoPictureObject);
	        // The caller's ref variable is overwritten with the converted form of whatever the
	        // control left in tmpoPictureObject, so afterwards it need not refer to the Image that
	        // was passed in.
	        oPictureObject = System.Windows.Forms.AxHost.GetPictureFromIPicture(tmpoPictureObject);
	    }
	    
	    /// <summary>
	    /// The bitmap handle comes back as a plain int. DeleteHBitmap below takes a handle in the
	    /// same int form.
	    /// </summary>
	    public virtual int GetHBitmap()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetHBitmap", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.GetHBitmap();
	    }
	    
	    /// <summary>
	    /// Returns the control's int value as is; no conversion to a managed type is done here.
	    /// </summary>
	    public virtual int GetGdiplusImage()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetGdiplusImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.GetGdiplusImage();
	    }
	    
	    /// <summary>
	    /// Has no return value, so the caller gets no status telling whether the handle was
	    /// released.
	    /// </summary>
	    public virtual void DeleteHBitmap(int nHbitmap)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DeleteHBitmap", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        this.ocx.DeleteHBitmap(nHbitmap);
	    }
	    
	    /// <summary>
	    /// Like GetHBitmap, the icon handle is returned as an int without any wrapping.
	    /// </summary>
	    public virtual int GetHICON()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetHICON", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.GetHICON();
	    }
	    
	    /// <summary>
	    /// Forwards the path unchanged and returns the control's status. Path validation and
	    /// file-writing errors are left to the control.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsBmp(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsBmp", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsBmp(sFilePath);
	    }
	    
	    /// <summary>
	    /// Same pattern as SaveAsBmp: the path goes through untouched and the status comes back
	    /// unchanged.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsWBMP(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsWBMP", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsWBMP(sFilePath);
	    }
	    
	    /// <summary>
	    /// Same path-in, status-out pattern as the other single-path saves.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsXPM(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsXPM", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsXPM(sFilePath);
	    }
	    
	    /// <summary>
	    /// Same path-in, status-out pattern as the other single-path saves.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsPNM(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsPNM", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsPNM(sFilePath);
	    }
	    
	    /// <summary>
	    /// Passes 0 for the encoder parameter. arBytes and nBytesRead are ref so that values the
	    /// control assigns to them reach the caller.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsByteArray(ref System.Array arBytes, ref int nBytesRead, string sImageFormat)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsByteArray", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsByteArray(ref arBytes, ref nBytesRead, sImageFormat, 0);
	    }
	    
	    /// <summary>
	    /// Full form: the caller's nEncoderParameter replaces the 0 used by the shorter overload.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsByteArray(ref System.Array arBytes, ref int nBytesRead, string sImageFormat, int nEncoderParameter)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsByteArray", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsByteArray(ref arBytes, ref nBytesRead, sImageFormat, nEncoderParameter);
	    }
	    
	    /// <summary>
	    /// Passes false and -1 for the two transparency arguments, so the shorter overload never
	    /// asks for a transparent colour.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsICO(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsICO", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsICO(sFilePath, false, -1);
	    }
	    
	    /// <summary>
	    /// Full form: both transparency arguments are forwarded exactly as given.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsICO(string sFilePath, bool bTransparentColor, int nTransparentColor)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsICO", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsICO(sFilePath, bTransparentColor, nTransparentColor);
	    }
	    
	    /// <summary>
	    /// Calls the control by reflection instead of directly. Because it goes through
	    /// MethodInfo.Invoke, any exception from the control arrives wrapped in a
	    /// TargetInvocationException, unlike the five-argument overload.
	    /// </summary>
	    public virtual bool SaveAsPDF(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsPDF", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        // The order must match the five-parameter SaveAsPDF: path, then an empty title,
	        // "GdPicture ToolKit" as both creator and author, and an empty producer.
	        object[] paramsArray = new object[] {
	                sFilePath,
	                "",
	                "GdPicture ToolKit",
	                "GdPicture ToolKit",
	                ""};
	        System.Type oType = typeof(GdPicturePro5._Imaging);
	        // The method is looked up by name on the _Imaging interface type, not on the runtime
	        // type of ocx, and then invoked on ocx.
	        System.Reflection.MethodInfo oUnderlyingMethod = oType.GetMethod("SaveAsPDF");
	        // Invoke returns object, so the result is unboxed to bool.
	        return ((bool)(oUnderlyingMethod.Invoke(this.ocx, paramsArray)));
	    }
	    
	    /// <summary>
	    /// Forwards all four metadata strings directly, so exceptions from the control are not
	    /// wrapped as they are in the reflection overload.
	    /// </summary>
	    public virtual bool SaveAsPDF(string sFilePath, string sTitle, string sCreator, string sAuthor, string sProducer)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsPDF", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsPDF(sFilePath, sTitle, sCreator, sAuthor, sProducer);
	    }
	    
	    /// <summary>
	    /// Same path-in, status-out pattern as the other single-path saves.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsGIF(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsGIF", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsGIF(sFilePath);
	    }
	    
	    /// <summary>
	    /// A separate control entry point from SaveAsGIF, taking only the path. Its status is
	    /// returned unchanged.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsGIFi(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsGIFi", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsGIFi(sFilePath);
	    }
	    
	    /// <summary>
	    /// Same path-in, status-out pattern as the other single-path saves.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsPNG(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsPNG", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsPNG(sFilePath);
	    }
	    
	    /// <summary>
	    /// Passes a fixed quality of 75, so for example SaveAsJPEG(path) behaves like
	    /// SaveAsJPEG(path, 75).
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsJPEG(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsJPEG", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsJPEG(sFilePath, 75);
	    }
	    
	    /// <summary>
	    /// The quality value is forwarded without range checks; the control decides how
	    /// out-of-range values are handled.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsJPEG(string sFilePath, int nQuality)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsJPEG", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsJPEG(sFilePath, nQuality);
	    }
	    
	    /// <summary>
	    /// Same path-in, status-out pattern as the other single-path saves.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsTGA(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsTGA", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsTGA(sFilePath);
	    }
	    
	    /// <summary>
	    /// Passes a fixed nRate of 16, so SaveAsJ2K(path) behaves like SaveAsJ2K(path, 16).
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsJ2K(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsJ2K", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsJ2K(sFilePath, 16);
	    }
	    
	    /// <summary>
	    /// nRate is forwarded with no bounds check.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsJ2K(string sFilePath, int nRate)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsJ2K", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsJ2K(sFilePath, nRate);
	    }
	    
	    /// <summary>
	    /// Reflection-based short form that fills the login and password with empty strings and the
	    /// port with 21, the standard FTP control port. Control exceptions arrive wrapped in a
	    /// TargetInvocationException.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveToFTP(string sImageFormat, int nEncoderParameter, string sHost, string sPath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveToFTP", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        // The order follows the seven-parameter SaveToFTP: format, encoder parameter, host,
	        // path, login, password, port. 21 is boxed as an int for the port slot.
	        object[] paramsArray = new object[] {
	                sImageFormat,
	                nEncoderParameter,
	                sHost,
	                sPath,
	                "",
	                "",
	                21};
	        System.Type oType = typeof(GdPicturePro5._Imaging);
	        System.Reflection.MethodInfo oUnderlyingMethod = oType.GetMethod("SaveToFTP");
	        // The boxed return value is cast back to GdPictureStatus.
	        return ((GdPicturePro5.GdPictureStatus)(oUnderlyingMethod.Invoke(this.ocx, paramsArray)));
	    }
	    
	    /// <summary>
	    /// Direct call with every argument, including credentials and port, forwarded as given.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveToFTP(string sImageFormat, int nEncoderParameter, string sHost, string sPath, string sLogin, string sPassword, int nFTPPort)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveToFTP", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveToFTP(sImageFormat, nEncoderParameter, sHost, sPath, sLogin, sPassword, nFTPPort);
	    }
	    
	    /// <summary>
	    /// Passes 0 as the encoder parameter. oStream is a ref object, so the control may replace
	    /// the caller's stream reference.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsStream(ref object oStream, string sImageFormat)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsStream", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsStream(ref oStream, sImageFormat, 0);
	    }
	    
	    /// <summary>
	    /// Full form: the caller's encoder parameter replaces the default 0.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsStream(ref object oStream, string sImageFormat, int nEncoderParameter)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsStream", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsStream(ref oStream, sImageFormat, nEncoderParameter);
	    }
	    
	    /// <summary>
	    /// Passes 0 for the encoder parameter. The image comes back as a string rather than a
	    /// status, so failure reporting depends on the string the control returns.
	    /// </summary>
	    public virtual string SaveAsString(string sImageFormat)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsString", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsString(sImageFormat, 0);
	    }
	    
	    /// <summary>
	    /// Full form: the caller's encoder parameter replaces the default 0.
	    /// </summary>
	    public virtual string SaveAsString(string sImageFormat, int nEncoderParameter)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsString", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsString(sImageFormat, nEncoderParameter);
	    }
	    
	    /// <summary>
	    /// Uses TifCompression.TiffCompressionLZW when no compression mode is given.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsTIFF(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsTIFF", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsTIFF(sFilePath, GdPicturePro5.TifCompression.TiffCompressionLZW);
	    }
	    
	    /// <summary>
	    /// The caller's compression mode is forwarded unchanged.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus SaveAsTIFF(string sFilePath, GdPicturePro5.TifCompression nModeCompression)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsTIFF", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.SaveAsTIFF(sFilePath, nModeCompression);
	    }
	    
	    /// <summary>
	    /// The image ID and target size are forwarded unchecked. The control's int result is
	    /// returned with no status enum alongside it.
	    /// </summary>
	    public virtual int CreateThumbnail(int nImageID, int nWidth, int nHeight)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CreateThumbnail", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.CreateThumbnail(nImageID, nWidth, nHeight);
	    }
	    
	    /// <summary>
	    /// Takes the same three arguments as CreateThumbnail but calls the control's separate HQ
	    /// entry point.
	    /// </summary>
	    public virtual int CreateThumbnailHQ(int nImageID, int nWidth, int nHeight)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CreateThumbnailHQ", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.CreateThumbnailHQ(nImageID, nWidth, nHeight);
	    }
	    
	    /// <summary>
	    /// Only sets a flag on the control; nothing is returned to confirm it took effect.
	    /// </summary>
	    public virtual void TagsSetPreserve(bool bPreserve)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TagsSetPreserve", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        this.ocx.TagsSetPreserve(bPreserve);
	    }
	    
	    /// <summary>
	    /// The count is returned as is. The EXIF accessors below take a position nTagNo, which
	    /// callers can bound with this count.
	    /// </summary>
	    public virtual int ExifTagCount()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExifTagCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.ExifTagCount();
	    }
	    
	    /// <summary>
	    /// The IPTC counterpart of ExifTagCount, used to bound the nTagNo arguments of the IPTC
	    /// accessors.
	    /// </summary>
	    public virtual int IPTCTagCount()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("IPTCTagCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.IPTCTagCount();
	    }
	    
	    /// <summary>
	    /// Deletes by position nTagNo, not by tag ID. The index is not checked against ExifTagCount
	    /// here.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus ExifTagDelete(int nTagNo)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExifTagDelete", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.ExifTagDelete(nTagNo);
	    }
	    
	    /// <summary>
	    /// Takes no arguments and returns the control's status for removing every EXIF tag.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus ExifTagDeleteAll()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExifTagDeleteAll", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.ExifTagDeleteAll();
	    }
	    
	    /// <summary>
	    /// Maps a position nTagNo to the tag's ID. Get methods work by position, while the Set
	    /// methods below take a Tags ID instead.
	    /// </summary>
	    public virtual int ExifTagGetID(int nTagNo)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExifTagGetID", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.ExifTagGetID(nTagNo);
	    }
	    
	    /// <summary>
	    /// Maps an IPTC position to its ID, in the same way as ExifTagGetID.
	    /// </summary>
	    public virtual int IPTCTagGetID(int nTagNo)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("IPTCTagGetID", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.IPTCTagGetID(nTagNo);
	    }
	    
	    /// <summary>
	    /// Returns the length the control reports for the IPTC tag at position nTagNo.
	    /// </summary>
	    public virtual int IPTCTagGetLength(int nTagNo)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("IPTCTagGetLength", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.IPTCTagGetLength(nTagNo);
	    }
	    
	    /// <summary>
	    /// Returns the length the control reports for the EXIF tag at position nTagNo.
	    /// </summary>
	    public virtual int ExifTagGetLength(int nTagNo)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExifTagGetLength", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.ExifTagGetLength(nTagNo);
	    }
	    
	    /// <summary>
	    /// Position-indexed like the other EXIF getters; the name string is returned unchanged.
	    /// </summary>
	    public virtual string ExifTagGetName(int nTagNo)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExifTagGetName", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.ExifTagGetName(nTagNo);
	    }
	    
	    /// <summary>
	    /// Returns the TagTypes value the control reports for that position.
	    /// </summary>
	    public virtual GdPicturePro5.TagTypes ExifTagGetType(int nTagNo)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExifTagGetType", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.ExifTagGetType(nTagNo);
	    }
	    
	    /// <summary>
	    /// Returns the IPTC tag's TagTypes value for that position.
	    /// </summary>
	    public virtual GdPicturePro5.TagTypes IPTCTagGetType(int nTagNo)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("IPTCTagGetType", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.IPTCTagGetType(nTagNo);
	    }
	    
	    /// <summary>
	    /// Returns the control's string form of the tag value at position nTagNo.
	    /// </summary>
	    public virtual string ExifTagGetValueString(int nTagNo)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExifTagGetValueString", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.ExifTagGetValueString(nTagNo);
	    }
	    
	    /// <summary>
	    /// Returns the control's string form of the IPTC tag value at position nTagNo.
	    /// </summary>
	    public virtual string IPTCTagGetValueString(int nTagNo)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("IPTCTagGetValueString", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.IPTCTagGetValueString(nTagNo);
	    }
	    
	    /// <summary>
	    /// Passes arTagData by reference so the control can fill it, and returns the control's int
	    /// result.
	    /// </summary>
	    public virtual int ExifTagGetValueBytes(int nTagNo, ref System.Array arTagData)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExifTagGetValueBytes", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.ExifTagGetValueBytes(nTagNo, ref arTagData);
	    }
	    
	    /// <summary>
	    /// Also fills arTagData by reference, but unlike the EXIF version it returns a string.
	    /// </summary>
	    public virtual string IPTCTagGetValueBytes(int nTagNo, ref System.Array arTagData)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("IPTCTagGetValueBytes", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.IPTCTagGetValueBytes(nTagNo, ref arTagData);
	    }
	    
	    /// <summary>
	    /// Identified by a Tags ID, not a position, together with an explicit type. The byte array
	    /// goes by reference to the control.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus ExifTagSetValueBytes(GdPicturePro5.Tags nTagID, GdPicturePro5.TagTypes nTagType, ref System.Array arTagData)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExifTagSetValueBytes", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.ExifTagSetValueBytes(nTagID, nTagType, ref arTagData);
	    }
	    
	    /// <summary>
	    /// Same ID-and-type addressing as ExifTagSetValueBytes, with the value given as a string.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus ExifTagSetValueString(GdPicturePro5.Tags nTagID, GdPicturePro5.TagTypes nTagType, string sTagData)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ExifTagSetValueString", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.ExifTagSetValueString(nTagID, nTagType, sTagData);
	    }
	    
	    /// <summary>
	    /// Passes 0 as the window handle.
	    /// </summary>
	    public virtual int CreateImageFromTwain()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CreateImageFromTwain", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.CreateImageFromTwain(0);
	    }
	    
	    /// <summary>
	    /// The window handle is an int and is forwarded as given.
	    /// </summary>
	    public virtual int CreateImageFromTwain(int hwnd)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CreateImageFromTwain", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.CreateImageFromTwain(hwnd);
	    }
	    
	    /// <summary>
	    /// Reflection-based short form with the same metadata defaults as SaveAsPDF. Control
	    /// exceptions are wrapped in a TargetInvocationException.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus TwainPdfStart(string sFilePath)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainPdfStart", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        // The order matches the five-parameter TwainPdfStart: path, empty title, "GdPicture
	        // ToolKit" as creator and author, empty producer.
	        object[] paramsArray = new object[] {
	                sFilePath,
	                "",
	                "GdPicture ToolKit",
	                "GdPicture ToolKit",
	                ""};
	        System.Type oType = typeof(GdPicturePro5._Imaging);
	        // Looked up by name on the _Imaging interface and invoked on ocx.
	        System.Reflection.MethodInfo oUnderlyingMethod = oType.GetMethod("TwainPdfStart");
	        // The boxed result is cast back to GdPictureStatus.
	        return ((GdPicturePro5.GdPictureStatus)(oUnderlyingMethod.Invoke(this.ocx, paramsArray)));
	    }
	    
	    /// <summary>
	    /// Direct call that forwards all metadata strings unchanged.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus TwainPdfStart(string sFilePath, string sTitle, string sCreator, string sAuthor, string sProducer)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainPdfStart", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.TwainPdfStart(sFilePath, sTitle, sCreator, sAuthor, sProducer);
	    }
	    
	    /// <summary>
	    /// Forwards the image ID unchanged and returns the control's status.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus TwainAddGdPictureImageToPdf(int nImageID)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainAddGdPictureImageToPdf", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.TwainAddGdPictureImageToPdf(nImageID);
	    }
	    
	    /// <summary>
	    /// Takes no arguments and returns the control's status.
	    /// </summary>
	    public virtual GdPicturePro5.GdPictureStatus TwainPdfStop()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainPdfStop", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.TwainPdfStop();
	    }
	    
	    /// <summary>
	    /// Passes 0 as the window handle. The int returned by the control is passed back as is.
	    /// </summary>
	    public virtual int TwainAcquireToDib()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainAcquireToDib", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.TwainAcquireToDib(0);
	    }
	    
	    /// <summary>
	    /// The window handle is forwarded as given.
	    /// </summary>
	    public virtual int TwainAcquireToDib(int hwnd)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainAcquireToDib", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.TwainAcquireToDib(hwnd);
	    }
	    
	    /// <summary>
	    /// The control's bool result is returned without conversion.
	    /// </summary>
	    public virtual bool TwainCloseSource()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainCloseSource", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.TwainCloseSource();
	    }
	    
	    /// <summary>
	    /// Passes 0 as the window handle, like the other short TWAIN overloads.
	    /// </summary>
	    public virtual bool TwainCloseSourceManager()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainCloseSourceManager", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.TwainCloseSourceManager(0);
	    }
	    
	    /// <summary>
	    /// The window handle is forwarded as given.
	    /// </summary>
	    public virtual bool TwainCloseSourceManager(int hwnd)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainCloseSourceManager", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.TwainCloseSourceManager(hwnd);
	    }
	    
	    /// <summary>
	    /// Only forwards the flag; nothing is returned to confirm the setting.
	    /// </summary>
	    public virtual void TwainDisableAutoSourceClose(bool bDisableAutoSourceClose)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainDisableAutoSourceClose", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        this.ocx.TwainDisableAutoSourceClose(bDisableAutoSourceClose);
	    }
	    
	    /// <summary>
	    /// Returns the control's bool result unchanged.
	    /// </summary>
	    public virtual bool TwainDisableSource()
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainDisableSource", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.TwainDisableSource();
	    }
	    
	    /// <summary>
	    /// Forwards the duplex flag and returns the control's bool result.
	    /// </summary>
	    public virtual bool TwainEnableDuplex(bool bDuplex)
	    {
	        if ((this.ocx == null)) {
	            throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainEnableDuplex", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
	        }
	        return this.ocx.TwainEnableDuplex(bDuplex);
	    }
	}
}
