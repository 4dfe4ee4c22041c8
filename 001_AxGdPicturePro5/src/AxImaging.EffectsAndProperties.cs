/*
 * Exposes image effects, colour and channel adjustments, font queries, image property getters and
 * setters, and clipboard operations of a hosted ActiveX imaging control as .NET methods on an
 * AxHost wrapper. Each method first checks the ocx reference and, if it is null, throws
 * InvalidActiveXStateException naming itself and marking the call as a method invocation.
 * Otherwise it forwards its arguments unchanged to the same-named member on ocx and hands back
 * that member's result. ocx is the only state these methods read, so it must be set before any of
 * them is called. Two overloads fill in fixed default arguments, and four getters cast their
 * result to float.
 */
namespace AxGdPicturePro5
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    
    public partial class AxImaging : System.Windows.Forms.AxHost
    {
        #region AxImaging Methods

        /// <summary>
        /// The GdPictureStatus from the control is returned untouched. The wrapper neither inspects
        /// it nor throws on a failure status, so callers that need to know whether the effect
        /// succeeded must test the returned value themselves. The same holds for every
        /// status-returning method below.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxScanLine()
        {
            // The guard runs before any use of ocx, so calling too early surfaces as
            // InvalidActiveXStateException rather than as a NullReferenceException from the
            // forwarding line. Removing it would change which exception callers see.
            if ((this.ocx == null))
            {
                // The string is the method's own name and ends up in the exception message, which
                // is how a caller learns which call failed. Renaming a method means updating this
                // literal as well, since nothing ties the two together. MethodInvoke marks the
                // failure as a method call rather than a property get or set.
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxScanLine", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxScanLine();
        }

        /// <summary>
        /// Takes no arguments, so any settings for the effect can only come from the control
        /// itself; the wrapper supplies nothing extra.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxSepia()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxSepia", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxSepia();
        }

        /// <summary>
        /// Parameterless overload that fills in fixed defaults in hue, saturation, luminosity
        /// order. FxColorize() therefore behaves like FxColorize(0f, 50f, 100f), apart from the
        /// point noted on its forwarding line.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxColorize()
        {
            if ((this.ocx == null))
            {
                // Both FxColorize overloads report the same name, so the exception message alone
                // does not say which overload was called.
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxColorize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Calls ocx directly rather than the three-argument overload on this class, so a
            // subclass override of that overload is not reached through this one. An override
            // meant to affect both needs to replace both.
            return ocx.FxColorize(0f, 50f, 100f);
        }

        /// <summary>
        /// The three floats pass through with no range check. Out-of-range or negative values reach
        /// the control as given, and any rejection can only come back through the returned status
        /// or from the control itself.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxColorize(float nHue, float nSaturation, float nLuminosity)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxColorize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxColorize(nHue, nSaturation, nLuminosity);
        }

        /// <summary>
        /// FxDilate and FxErode both forward with no arguments; each maps to its own control
        /// member, and nothing here links the two or sets an order between them.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxDilate()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxDilate", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxDilate();
        }

        /// <summary>
        /// Like most effects here, it has no parameters. The wrapper adds no state, so calling it
        /// twice simply calls the control twice.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxStretchContrast()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxStretchContrast", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxStretchContrast();
        }

        public virtual GdPicturePro5.GdPictureStatus FxEqualizeIntensity()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxEqualizeIntensity", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxEqualizeIntensity();
        }

        public virtual GdPicturePro5.GdPictureStatus FxNegative()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxNegative", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxNegative();
        }

        public virtual GdPicturePro5.GdPictureStatus FxFire()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxFire", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxFire();
        }

        /// <summary>
        /// No region or colour arguments are passed, so the wrapper gives the control nothing to
        /// narrow where the correction applies.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxRedEyesCorrection()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxRedEyesCorrection", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxRedEyesCorrection();
        }

        /// <summary>
        /// nSoftenValue is forwarded as given. Zero, negative or very large values are not filtered
        /// here and reach the control unchanged.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxSoften(int nSoftenValue)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxSoften", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxSoften(nSoftenValue);
        }

        public virtual GdPicturePro5.GdPictureStatus FxEmboss()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxEmboss", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxEmboss();
        }

        /// <summary>
        /// nRGBColor is a plain int, not a System.Drawing.Color. Callers must pack the colour into
        /// an integer themselves, because no conversion happens here before the control receives
        /// it.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxEmbossColor(int nRGBColor)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxEmbossColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxEmbossColor(nRGBColor);
        }

        /// <summary>
        /// The More variants are separate control calls with no strength argument. The wrapper does
        /// not build them by repeating the plain effect.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxEmbossMore()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxEmbossMore", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxEmbossMore();
        }

        /// <summary>
        /// Takes the same plain int colour as FxEmbossColor, passed through without conversion.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxEmbossMoreColor(int nRGBColor)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxEmbossMoreColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxEmbossMoreColor(nRGBColor);
        }

        public virtual GdPicturePro5.GdPictureStatus FxEngrave()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxEngrave", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxEngrave();
        }

        /// <summary>
        /// Takes the same int colour parameter as the emboss colour methods and forwards it
        /// unchanged.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxEngraveColor(int nRGBColor)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxEngraveColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxEngraveColor(nRGBColor);
        }

        public virtual GdPicturePro5.GdPictureStatus FxEngraveMore()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxEngraveMore", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxEngraveMore();
        }

        /// <summary>
        /// Takes the same int colour parameter as FxEngraveColor and forwards it unchanged, with no
        /// range check.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxEngraveMoreColor(int nRGBColor)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxEngraveMoreColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxEngraveMoreColor(nRGBColor);
        }

        public virtual GdPicturePro5.GdPictureStatus FxEdgeEnhance()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxEdgeEnhance", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxEdgeEnhance();
        }

        public virtual GdPicturePro5.GdPictureStatus FxConnectedContour()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxConnectedContour", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxConnectedContour();
        }

        /// <summary>
        /// No amount or seed is passed, so the caller cannot influence the result from this side.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxAddNoise()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxAddNoise", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxAddNoise();
        }

        public virtual GdPicturePro5.GdPictureStatus FxContour()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxContour", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxContour();
        }

        public virtual GdPicturePro5.GdPictureStatus FxRelief()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxRelief", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxRelief();
        }

        public virtual GdPicturePro5.GdPictureStatus FxErode()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxErode", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxErode();
        }

        /// <summary>
        /// FxSharpen and FxSharpenMore are independent forwards. The wrapper does not chain the
        /// plain call into the stronger one.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxSharpen()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxSharpen", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxSharpen();
        }

        public virtual GdPicturePro5.GdPictureStatus FxSharpenMore()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxSharpenMore", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxSharpenMore();
        }

        /// <summary>
        /// FxDiffuse and FxDiffuseMore follow the same pattern as the sharpen pair: two
        /// parameterless control calls, each returning its own status.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxDiffuse()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxDiffuse", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxDiffuse();
        }

        public virtual GdPicturePro5.GdPictureStatus FxDiffuseMore()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxDiffuseMore", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxDiffuseMore();
        }

        public virtual GdPicturePro5.GdPictureStatus FxSmooth()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxSmooth", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxSmooth();
        }

        public virtual GdPicturePro5.GdPictureStatus FxAqua()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxAqua", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxAqua();
        }

        /// <summary>
        /// Takes no block-size argument, so whatever size is used is decided entirely by the
        /// control.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxPixelize()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxPixelize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxPixelize();
        }

        public virtual GdPicturePro5.GdPictureStatus FxGrayscale()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxGrayscale", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxGrayscale();
        }

        /// <summary>
        /// Default overload that passes mode 1, typed as Int16 to match nMode in the overload
        /// below. As with FxColorize(), it calls ocx directly, so a subclass override of the
        /// one-argument overload is bypassed.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxBlackNWhite()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxBlackNWhite", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxBlackNWhite(((System.Int16)(1)));
        }

        /// <summary>
        /// nMode is an Int16 forwarded unchanged. The wrapper accepts any short value and leaves it
        /// to the control to decide which modes are valid.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxBlackNWhite(System.Int16 nMode)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxBlackNWhite", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxBlackNWhite(nMode);
        }

        /// <summary>
        /// Threshold variant that takes an int rather than a mode. The value is forwarded without
        /// clamping, so negative numbers or values above any pixel range are passed on as given.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxBlackNWhiteT(int nThreshold)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxBlackNWhiteT", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FxBlackNWhiteT(nThreshold);
        }

        /// <summary>
        /// Returns void, so unlike the effects there is no status for a caller to check. The only
        /// failure this wrapper itself raises is the missing-control exception.
        /// </summary>
        public virtual void FontSetUnit(GdPicturePro5.UnitMode nUnitMode)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FontSetUnit", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.FontSetUnit(nUnitMode);
        }

        /// <summary>
        /// Counterpart of FontSetUnit with the same UnitMode type; the value is read from the
        /// control on each call, not cached here.
        /// </summary>
        public virtual GdPicturePro5.UnitMode FontGetUnit()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FontGetUnit", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FontGetUnit();
        }

        /// <summary>
        /// FontGetCount and FontGetName work as a pair. The count bounds the indexes a caller would
        /// pass on, but FontGetName does not consult it.
        /// </summary>
        public virtual int FontGetCount()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FontGetCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FontGetCount();
        }

        /// <summary>
        /// nFontNo is forwarded without any bounds check against FontGetCount. Whether numbering
        /// starts at 0 or 1, and what comes back for an index out of range, is left to the control.
        /// </summary>
        public virtual string FontGetName(int nFontNo)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FontGetName", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FontGetName(nFontNo);
        }

        /// <summary>
        /// sFontName may be null or empty here; the wrapper passes it on unchecked, as it does
        /// nFontStyle.
        /// </summary>
        public virtual bool FontIsStyleAvailable(string sFontName, GdPicturePro5.FontStyle nFontStyle)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FontIsStyleAvailable", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.FontIsStyleAvailable(sFontName, nFontStyle);
        }

        /// <summary>
        /// Width and height come back as ints straight from the control, with no conversion, unlike
        /// the millimetre and resolution getters below.
        /// </summary>
        public virtual int GetWidth()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetWidth", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetWidth();
        }

        public virtual int GetHeight()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetHeight", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetHeight();
        }

        /// <summary>
        /// The result goes through an explicit float cast. If the control returns a wider type such
        /// as double, precision beyond float is lost here; for example, 210.0000001 comes back as
        /// 210.
        /// </summary>
        public virtual float GetHeightMM()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetHeightMM", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ((float)(ocx.GetHeightMM()));
        }

        /// <summary>
        /// Applies the same float conversion as GetHeightMM, with the same possible loss of
        /// precision.
        /// </summary>
        public virtual float GetWidthMM()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetWidthMM", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ((float)(ocx.GetWidthMM()));
        }

        /// <summary>
        /// Returns the control's string as is. A null or empty result is passed to the caller
        /// unchanged.
        /// </summary>
        public virtual string GetImageFormat()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetImageFormat", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetImageFormat();
        }

        /// <summary>
        /// GetPixelFormatString and GetPixelFormat are two separate calls into the control. The
        /// text is not derived from the enum here, so the two are read independently.
        /// </summary>
        public virtual string GetPixelFormatString()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetPixelFormatString", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetPixelFormatString();
        }

        public virtual GdPicturePro5.PixelFormats GetPixelFormat()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetPixelFormat", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetPixelFormat();
        }

        /// <summary>
        /// Depth is returned as an int from the control. It is not computed from GetPixelFormat in
        /// this wrapper.
        /// </summary>
        public virtual int GetPixelDepth()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetPixelDepth", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetPixelDepth();
        }

        /// <summary>
        /// IsPixelFormatIndexed and IsPixelFormatHasAlpha each make their own call. The wrapper
        /// does not combine them or derive one from the other.
        /// </summary>
        public virtual bool IsPixelFormatIndexed()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("IsPixelFormatIndexed", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.IsPixelFormatIndexed();
        }

        public virtual bool IsPixelFormatHasAlpha()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("IsPixelFormatHasAlpha", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.IsPixelFormatHasAlpha();
        }

        /// <summary>
        /// Uses the same float cast as the millimetre getters. A wider return type from the control
        /// is narrowed at this point.
        /// </summary>
        public virtual float GetHorizontalResolution()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetHorizontalResolution", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ((float)(ocx.GetHorizontalResolution()));
        }

        /// <summary>
        /// Applies the same float conversion as GetHorizontalResolution.
        /// </summary>
        public virtual float GetVerticalResolution()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetVerticalResolution", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ((float)(ocx.GetVerticalResolution()));
        }

        /// <summary>
        /// The float is forwarded without checking for zero or negative values. Only the horizontal
        /// value is passed by this call.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SetHorizontalResolution(float nHorizontalresolution)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetHorizontalResolution", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SetHorizontalResolution(nHorizontalresolution);
        }

        /// <summary>
        /// Takes a GdPicturePro5.Colors enum value rather than an int, unlike the int colour
        /// parameters of SwapColor and the emboss and engrave methods.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SetTransparencyColor(GdPicturePro5.Colors nColorARGB)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetTransparencyColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SetTransparencyColor(nColorARGB);
        }

        /// <summary>
        /// The int is forwarded as given. No scaling or clamping happens in the wrapper.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SetTransparency(int nTransparencyValue)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetTransparency", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SetTransparency(nTransparencyValue);
        }

        /// <summary>
        /// Like SetContrast, SetGammaCorrection and SetSaturation below, it takes a single int
        /// forwarded without range checks.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SetBrightness(int nBrightnessPct)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetBrightness", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SetBrightness(nBrightnessPct);
        }

        public virtual GdPicturePro5.GdPictureStatus SetContrast(int nContrastPct)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetContrast", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SetContrast(nContrastPct);
        }

        /// <summary>
        /// nGammaFactor is an int, not a float. Any scaling to a fractional gamma is up to the
        /// control.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SetGammaCorrection(int nGammaFactor)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetGammaCorrection", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SetGammaCorrection(nGammaFactor);
        }

        public virtual GdPicturePro5.GdPictureStatus SetSaturation(int nSaturationPct)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSaturation", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SetSaturation(nSaturationPct);
        }

        /// <summary>
        /// The region is given as left, top, width and height, not as two corners. For example, a
        /// 100 by 50 area starting at (10, 20) is passed as (10, 20, 100, 50). Nothing here keeps
        /// the region inside the image.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus CopyRegionToClipboard(int nSrcLeft, int nSrcTop, int nWidth, int nHeight)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CopyRegionToClipboard", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.CopyRegionToClipboard(nSrcLeft, nSrcTop, nWidth, nHeight);
        }

        /// <summary>
        /// Takes no region, in contrast to CopyRegionToClipboard above, and returns the control's
        /// status unchanged.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus CopyToClipboard()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CopyToClipboard", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.CopyToClipboard();
        }

        /// <summary>
        /// Returns void, so the caller cannot tell from the return value whether anything was
        /// removed.
        /// </summary>
        public virtual void DeleteClipboardData()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DeleteClipboardData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            ocx.DeleteClipboardData();
        }

        /// <summary>
        /// The four channel flag getters, C, M, Y and K, are independent calls, one per letter.
        /// Each returns the control's int unchanged.
        /// </summary>
        public virtual int GetColorChannelFlagsC()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetColorChannelFlagsC", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetColorChannelFlagsC();
        }

        public virtual int GetColorChannelFlagsM()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetColorChannelFlagsM", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetColorChannelFlagsM();
        }

        public virtual int GetColorChannelFlagsY()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetColorChannelFlagsY", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetColorChannelFlagsY();
        }

        public virtual int GetColorChannelFlagsK()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetColorChannelFlagsK", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.GetColorChannelFlagsK();
        }

        /// <summary>
        /// The three adjustments are forwarded in red, green, blue order. Because all three are
        /// plain ints, swapping arguments at the call site compiles and silently adjusts the wrong
        /// channel.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus AdjustRGB(int nRedAdjust, int nGreenAdjust, int nBlueAdjust)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AdjustRGB", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.AdjustRGB(nRedAdjust, nGreenAdjust, nBlueAdjust);
        }

        /// <summary>
        /// Argument order matters: the first int is forwarded as the source and the second as the
        /// destination. Both are passed without conversion or validation.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SwapColor(int nARGBColorSrc, int nARGBColorDst)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SwapColor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SwapColor(nARGBColorSrc, nARGBColorDst);
        }

        /// <summary>
        /// Each Keep and Remove method takes no arguments and maps to its own control call. No
        /// shared channel parameter exists that a caller could pass instead.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus KeepRedComponent()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("KeepRedComponent", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.KeepRedComponent();
        }

        public virtual GdPicturePro5.GdPictureStatus KeepGreenComponent()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("KeepGreenComponent", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.KeepGreenComponent();
        }

        public virtual GdPicturePro5.GdPictureStatus KeepBlueComponent()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("KeepBlueComponent", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.KeepBlueComponent();
        }

        /// <summary>
        /// Remove counterpart of the Keep methods above, again one parameterless call per channel.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus RemoveRedComponent()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("RemoveRedComponent", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.RemoveRedComponent();
        }

        public virtual GdPicturePro5.GdPictureStatus RemoveGreenComponent()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("RemoveGreenComponent", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.RemoveGreenComponent();
        }

        public virtual GdPicturePro5.GdPictureStatus RemoveBlueComponent()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("RemoveBlueComponent", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.RemoveBlueComponent();
        }

        /// <summary>
        /// nFactor is a float forwarded as is, with no check for zero or negative values. The three
        /// Scale methods appear in blue, green, red order here but are independent calls.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus ScaleBlueComponent(float nFactor)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ScaleBlueComponent", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.ScaleBlueComponent(nFactor);
        }

        public virtual GdPicturePro5.GdPictureStatus ScaleGreenComponent(float nFactor)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ScaleGreenComponent", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.ScaleGreenComponent(nFactor);
        }

        public virtual GdPicturePro5.GdPictureStatus ScaleRedComponent(float nFactor)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ScaleRedComponent", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.ScaleRedComponent(nFactor);
        }

        /// <summary>
        /// Takes no arguments, forwards to the control's SwapColorsRGBtoBRG member and returns its
        /// status unchanged, like the other channel methods.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SwapColorsRGBtoBRG()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SwapColorsRGBtoBRG", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ocx.SwapColorsRGBtoBRG();
        }
        #endregion
    }
}
