/*
 * Exposes the imaging, scanning, barcode-reading, PDF and GIF operations of a hosted ActiveX
 * control as ordinary methods on a Windows Forms AxHost wrapper. Every method first tests the ocx
 * interface field and, while it is null, throws InvalidActiveXStateException carrying the method's
 * name and MethodInvoke; otherwise it forwards its arguments to the same-named member of ocx and
 * hands back that member's result. Shorter overloads fill in fixed defaults before forwarding, and
 * two of them build the argument list by hand and call through reflection on the _Imaging
 * interface. No state is kept in this part of the class: images, regions, templates and scan
 * results live inside the control, so any call order is whatever the control itself requires.
 */
namespace AxGdPicturePro5 {
    
    
    public partial class AxImaging : System.Windows.Forms.AxHost {
        
        /// <summary>
        /// The status comes back from the control as a GdPictureStatus and is returned untouched;
        /// the wrapper neither inspects it nor throws on a failing value, so callers must test the
        /// result themselves.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SaveAsEXR(string sFilePath, GdPicturePro5.ExrCompression nCompression) {
            // This null test guards every forwarded call in the class; without it a null ocx would
            // surface as a NullReferenceException instead of the AxHost state exception that names
            // the method the caller tried to invoke.
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsEXR", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SaveAsEXR(sFilePath, nCompression);
        }
        
        /// <summary>
        /// Void call: the path string is passed as is, with no existence or format check here, and
        /// nothing is returned, so the caller gets no status from this wrapper.
        /// </summary>
        public virtual void TwainSetDSMPath(string sDSMPath) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainSetDSMPath", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.TwainSetDSMPath(sDSMPath);
        }
        
        /// <summary>
        /// The scan mode is forwarded and only a status is returned; the barcodes found are not
        /// copied into this class but are read back one at a time through the index-taking
        /// Barcode1DReader getters that follow.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus Barcode1DReaderDoScan(GdPicturePro5.Barcode1DReaderScanMode scanMode) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderDoScan", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderDoScan(scanMode);
        }
        
        /// <summary>
        /// The count is read from the control on each call and not cached here, so it reflects
        /// whatever the control holds at the moment of the call.
        /// </summary>
        public virtual int Barcode1DReaderGetBarcodeCount() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderGetBarcodeCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderGetBarcodeCount();
        }
        
        /// <summary>
        /// barCodeNo goes through unchecked: the wrapper does no range test against the count, so
        /// how a negative or too-large index is handled is left entirely to the control.
        /// </summary>
        public virtual GdPicturePro5.Barcode1DReaderType Barcode1DReaderGetBarcodeType(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderGetBarcodeType", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderGetBarcodeType(barCodeNo);
        }
        
        public virtual string Barcode1DReaderGetBarcodeValue(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderGetBarcodeValue", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderGetBarcodeValue(barCodeNo);
        }
        
        /// <summary>
        /// The control's return value is explicitly cast to double before it is returned; no
        /// rounding or unit change is applied in this wrapper.
        /// </summary>
        public virtual double Barcode1DReaderGetBarcodeSkewAngle(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderGetBarcodeSkewAngle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ((double)(this.ocx.Barcode1DReaderGetBarcodeSkewAngle(barCodeNo)));
        }
        
        public virtual bool Barcode1DReaderBarcodeHasChecksum(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderBarcodeHasChecksum", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderBarcodeHasChecksum(barCodeNo);
        }
        
        /// <summary>
        /// X1 through Y4 are eight separate getters, one coordinate each, all taking the same
        /// barCodeNo; reading the full set of four points for one barcode therefore costs eight
        /// calls into the control, each with its own null check.
        /// </summary>
        public virtual int Barcode1DReaderGetBarcodeX1(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderGetBarcodeX1", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderGetBarcodeX1(barCodeNo);
        }
        
        public virtual int Barcode1DReaderGetBarcodeY1(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderGetBarcodeY1", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderGetBarcodeY1(barCodeNo);
        }
        
        public virtual int Barcode1DReaderGetBarcodeX2(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderGetBarcodeX2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderGetBarcodeX2(barCodeNo);
        }
        
        public virtual int Barcode1DReaderGetBarcodeY2(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderGetBarcodeY2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderGetBarcodeY2(barCodeNo);
        }
        
        public virtual int Barcode1DReaderGetBarcodeX3(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderGetBarcodeX3", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderGetBarcodeX3(barCodeNo);
        }
        
        public virtual int Barcode1DReaderGetBarcodeY3(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderGetBarcodeY3", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderGetBarcodeY3(barCodeNo);
        }
        
        public virtual int Barcode1DReaderGetBarcodeX4(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderGetBarcodeX4", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderGetBarcodeX4(barCodeNo);
        }
        
        public virtual int Barcode1DReaderGetBarcodeY4(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderGetBarcodeY4", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Barcode1DReaderGetBarcodeY4(barCodeNo);
        }
        
        /// <summary>
        /// Takes no index and returns nothing, so the caller gets no confirmation; anything read
        /// afterwards through the count and getters is whatever the control reports after clearing.
        /// </summary>
        public virtual void Barcode1DReaderClear() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Barcode1DReaderClear", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Barcode1DReaderClear();
        }
        
        /// <summary>
        /// Void forwarding call with no arguments; which images are affected is decided inside the
        /// control, and this class holds no image list of its own to update.
        /// </summary>
        public virtual void RemoveAllImage() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("RemoveAllImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.RemoveAllImage();
        }
        
        /// <summary>
        /// The key string is passed straight through and the control's bool is returned as is; this
        /// wrapper neither stores the key nor reacts to a false result.
        /// </summary>
        public virtual bool SetLicenseNumber1DBarcodeRecognition(string sKey) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetLicenseNumber1DBarcodeRecognition", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetLicenseNumber1DBarcodeRecognition(sKey);
        }
        
        /// <summary>
        /// The DataMatrix family mirrors the 1D reader methods above, but each member forwards to
        /// its DataMatrix-named counterpart on ocx, never to the 1D members, so the two sets of
        /// getters read from different control members.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus BarcodeDataMatrixReaderDoScan(GdPicturePro5.BarcodeDataMatrixReaderScanMode scanMode) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderDoScan", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderDoScan(scanMode);
        }
        
        /// <summary>
        /// Count is fetched fresh from the control on each call, as with the 1D reader.
        /// </summary>
        public virtual int BarcodeDataMatrixReaderGetBarcodeCount() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderGetBarcodeCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderGetBarcodeCount();
        }
        
        /// <summary>
        /// The string value is returned exactly as the control gives it; barCodeNo is not
        /// range-checked here.
        /// </summary>
        public virtual string BarcodeDataMatrixReaderGetBarcodeValue(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderGetBarcodeValue", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderGetBarcodeValue(barCodeNo);
        }
        
        /// <summary>
        /// As with the 1D reader, the eight X/Y getters each forward one coordinate for the same
        /// unchecked barCodeNo.
        /// </summary>
        public virtual int BarcodeDataMatrixReaderGetBarcodeX1(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderGetBarcodeX1", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderGetBarcodeX1(barCodeNo);
        }
        
        public virtual int BarcodeDataMatrixReaderGetBarcodeY1(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderGetBarcodeY1", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderGetBarcodeY1(barCodeNo);
        }
        
        public virtual int BarcodeDataMatrixReaderGetBarcodeX2(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderGetBarcodeX2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderGetBarcodeX2(barCodeNo);
        }
        
        public virtual int BarcodeDataMatrixReaderGetBarcodeY2(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderGetBarcodeY2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderGetBarcodeY2(barCodeNo);
        }
        
        public virtual int BarcodeDataMatrixReaderGetBarcodeX3(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderGetBarcodeX3", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderGetBarcodeX3(barCodeNo);
        }
        
        public virtual int BarcodeDataMatrixReaderGetBarcodeY3(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderGetBarcodeY3", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderGetBarcodeY3(barCodeNo);
        }
        
        public virtual int BarcodeDataMatrixReaderGetBarcodeX4(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderGetBarcodeX4", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderGetBarcodeX4(barCodeNo);
        }
        
        public virtual int BarcodeDataMatrixReaderGetBarcodeY4(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderGetBarcodeY4", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderGetBarcodeY4(barCodeNo);
        }
        
        /// <summary>
        /// Rows and Columns are forwarded like the other per-barcode getters, each with the same
        /// unchecked barCodeNo and the control's int returned unchanged.
        /// </summary>
        public virtual int BarcodeDataMatrixReaderGetBarcodeRows(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderGetBarcodeRows", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderGetBarcodeRows(barCodeNo);
        }
        
        public virtual int BarcodeDataMatrixReaderGetBarcodeColumns(int barCodeNo) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderGetBarcodeColumns", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.BarcodeDataMatrixReaderGetBarcodeColumns(barCodeNo);
        }
        
        /// <summary>
        /// Void call with no arguments and no status, forwarding only to the DataMatrix clear
        /// member of the control.
        /// </summary>
        public virtual void BarcodeDataMatrixReaderClear() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BarcodeDataMatrixReaderClear", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.BarcodeDataMatrixReaderClear();
        }
        
        /// <summary>
        /// Same pattern as the 1D license call: the key is passed through and the control's bool is
        /// returned without being acted on.
        /// </summary>
        public virtual bool SetLicenseNumberDataMatrixBarcodeRecognition(string sKey) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetLicenseNumberDataMatrixBarcodeRecognition", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetLicenseNumberDataMatrixBarcodeRecognition(sKey);
        }
        
        /// <summary>
        /// length is passed by ref straight through to the control, so any value the control writes
        /// into it is visible in the caller's variable after return; hMem is forwarded as a plain
        /// int with no check.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus CreateImageFromMemory(int hMem, ref int length) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CreateImageFromMemory", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromMemory(hMem, ref length);
        }
        
        /// <summary>
        /// Each Fx method takes no arguments and passes none, so which image it affects and how is
        /// decided entirely inside the control; only a status comes back.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus FxDilate4() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxDilate4", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FxDilate4();
        }
        
        public virtual GdPicturePro5.GdPictureStatus FxErode8() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxErode8", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FxErode8();
        }
        
        public virtual GdPicturePro5.GdPictureStatus FxErode4() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxErode4", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FxErode4();
        }
        
        public virtual GdPicturePro5.GdPictureStatus FxDilateV() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxDilateV", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FxDilateV();
        }
        
        public virtual GdPicturePro5.GdPictureStatus FxDespeckle() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxDespeckle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FxDespeckle();
        }
        
        public virtual GdPicturePro5.GdPictureStatus FxDespeckleMore() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FxDespeckleMore", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FxDespeckleMore();
        }
        
        /// <summary>
        /// The one-argument overload forwards nScaleBy as 1F, so CreateImageFromMetaFile(path)
        /// behaves exactly like CreateImageFromMetaFile(path, 1F); the int result is returned
        /// unchanged.
        /// </summary>
        public virtual int CreateImageFromMetaFile(string sFilePath) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CreateImageFromMetaFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromMetaFile(sFilePath, 1F);
        }
        
        /// <summary>
        /// nScaleBy is forwarded as given, with no check for zero, negative or very large values.
        /// </summary>
        public virtual int CreateImageFromMetaFile(string sFilePath, float nScaleBy) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CreateImageFromMetaFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateImageFromMetaFile(sFilePath, nScaleBy);
        }
        
        /// <summary>
        /// nQuality is forwarded without clamping, so any range limit on it is the control's to
        /// enforce.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SaveAsTIFFjpgEx(string sFilePath, int nQuality) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsTIFFjpgEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SaveAsTIFFjpgEx(sFilePath, nQuality);
        }
        
        /// <summary>
        /// Passes 0 as hwnd, so TwainAcquireToGdPictureImage() is the same call as
        /// TwainAcquireToGdPictureImage(0); the int result comes from the control unchanged.
        /// </summary>
        public virtual int TwainAcquireToGdPictureImage() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainAcquireToGdPictureImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainAcquireToGdPictureImage(0);
        }
        
        public virtual int TwainAcquireToGdPictureImage(int hwnd) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TwainAcquireToGdPictureImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TwainAcquireToGdPictureImage(hwnd);
        }
        
        /// <summary>
        /// Void call with no arguments; nothing is tracked here, so this class cannot tell whether
        /// a region was set before.
        /// </summary>
        public virtual void ResetROI() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ResetROI", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.ResetROI();
        }
        
        /// <summary>
        /// The four ints are forwarded as given; a negative position or a zero or negative size
        /// reaches the control unvalidated.
        /// </summary>
        public virtual void SetROI(int nLeft, int nTop, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetROI", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetROI(nLeft, nTop, nWidth, nHeight);
        }
        
        /// <summary>
        /// GetDib hands back an int and RemoveDib takes one; the wrapper does not record which
        /// values it has handed out, so pairing the two calls is up to the caller.
        /// </summary>
        public virtual int GetDib() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetDib", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetDib();
        }
        
        public virtual void RemoveDib(int nDib) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("RemoveDib", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.RemoveDib(nDib);
        }
        
        /// <summary>
        /// The three-argument overload supplies Colors.Black as the background, so it matches the
        /// four-argument form called with Colors.Black.
        /// </summary>
        public virtual int CreateThumbnailHQEx(int nImageID, int nWidth, int nHeight) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CreateThumbnailHQEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateThumbnailHQEx(nImageID, nWidth, nHeight, GdPicturePro5.Colors.Black);
        }
        
        public virtual int CreateThumbnailHQEx(int nImageID, int nWidth, int nHeight, GdPicturePro5.Colors nBackColor) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CreateThumbnailHQEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateThumbnailHQEx(nImageID, nWidth, nHeight, nBackColor);
        }
        
        /// <summary>
        /// sOutputFile is passed by ref, so if the control writes a new string into it the caller's
        /// variable holds that string after return.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus TransformJPEG(string sInputFile, ref string sOutputFile, GdPicturePro5.JPEGTransformations nTransformation) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TransformJPEG", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.TransformJPEG(sInputFile, ref sOutputFile, nTransformation);
        }
        
        public virtual GdPicturePro5.GdPictureStatus AutoDeskew() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AutoDeskew", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.AutoDeskew();
        }
        
        /// <summary>
        /// The control's value is cast to double before return, matching the treatment of the
        /// barcode skew getter.
        /// </summary>
        public virtual double GetSkewAngle() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetSkewAngle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return ((double)(this.ocx.GetSkewAngle()));
        }
        
        /// <summary>
        /// Returns the control's int directly; that value is what ADRGetTemplateImageCount and
        /// similar calls take as nTemplateID, and nothing here checks it.
        /// </summary>
        public virtual int ADRCreateTemplateEmpty() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ADRCreateTemplateEmpty", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRCreateTemplateEmpty();
        }
        
        public virtual void ADRStartNewTemplateConfig() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ADRStartNewTemplateConfig", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.ADRStartNewTemplateConfig();
        }
        
        /// <summary>
        /// nTemplateID is forwarded unchecked; an unknown id is handled, if at all, by the control.
        /// </summary>
        public virtual int ADRGetTemplateImageCount(int nTemplateID) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ADRGetTemplateImageCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ADRGetTemplateImageCount(nTemplateID);
        }
        
        /// <summary>
        /// The two float values are forwarded as given, with no check for zero or negative lengths.
        /// </summary>
        public virtual void PdfSetLineDash(float nDashOn, float nDashOff) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetLineDash", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PdfSetLineDash(nDashOn, nDashOff);
        }
        
        /// <summary>
        /// nJoinType and nCapType below are plain ints, not enums, so any value reaches the control
        /// without range checking.
        /// </summary>
        public virtual void PdfSetLineJoin(int nJoinType) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetLineJoin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PdfSetLineJoin(nJoinType);
        }
        
        public virtual void PdfSetLineCap(int nCapType) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfSetLineCap", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.PdfSetLineCap(nCapType);
        }
        
        /// <summary>
        /// Short overload of PdfACreateFromMultipageTIFF that supplies preset metadata and calls
        /// the control through reflection instead of the direct interface call used by the
        /// six-argument overload below.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus PdfACreateFromMultipageTIFF(int nImageID, string sPdfFileDest) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfACreateFromMultipageTIFF", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The array slots follow the full overload's parameter order: image id, destination
            // path, then title, creator, author and producer filled with fixed values.
            object[] paramsArray = new object[6];
            paramsArray[0] = nImageID;
            paramsArray[1] = sPdfFileDest;
            paramsArray[2] = "";
            paramsArray[3] = "GdPicture ToolKit";
            paramsArray[4] = "GdPicture ToolKit";
            paramsArray[5] = "";
            // GetMethod looks the member up by name alone on the _Imaging interface type; if the
            // array length did not match that member's parameter count, Invoke would throw
            // TargetParameterCountException.
            System.Type type = typeof(GdPicturePro5._Imaging);
            System.Reflection.MethodInfo method = type.GetMethod("PdfACreateFromMultipageTIFF");
            // Invoke returns the result boxed as object and the cast unboxes it to
            // GdPictureStatus; unlike the direct calls elsewhere, an exception raised inside the
            // invoked member arrives wrapped in TargetInvocationException.
            return ((GdPicturePro5.GdPictureStatus)(method.Invoke(this.ocx, paramsArray)));
        }
        
        public virtual GdPicturePro5.GdPictureStatus PdfACreateFromMultipageTIFF(int nImageID, string sPdfFileDest, string sTitle, string sCreator, string sAuthor, string sProducer) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PdfACreateFromMultipageTIFF", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.PdfACreateFromMultipageTIFF(nImageID, sPdfFileDest, sTitle, sCreator, sAuthor, sProducer);
        }
        
        /// <summary>
        /// Both colors are forwarded in the given order; the wrapper does not check that nColorLow
        /// is below nColorHigh.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus SetColorKey(GdPicturePro5.Colors nColorLow, GdPicturePro5.Colors nColorHigh) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetColorKey", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SetColorKey(nColorLow, nColorHigh);
        }

        /// <summary>
        /// Short overload that fills title, creator, author and producer with fixed values and
        /// reaches the control through reflection, like the short PdfACreateFromMultipageTIFF
        /// overload.
        /// </summary>
        public virtual bool SaveAsPDFA(string sFilePath) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsPDFA", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // Five slots in the order of the full overload: file path first, then title, creator,
            // author and producer.
            object[] paramsArray = new object[5];
            paramsArray[0] = sFilePath;
            paramsArray[1] = "";
            paramsArray[2] = "GdPicture ToolKit";
            paramsArray[3] = "GdPicture ToolKit";
            paramsArray[4] = "";
            System.Type type = typeof(GdPicturePro5._Imaging);
            System.Reflection.MethodInfo method = type.GetMethod("SaveAsPDFA");
            // The boxed result is unboxed to bool; as with the status overload, errors thrown by
            // the invoked member come wrapped in TargetInvocationException.
            return ((bool)(method.Invoke(this.ocx, paramsArray)));
        }
        
        /// <summary>
        /// Direct interface call: all five strings are forwarded as given and the control's bool is
        /// returned unchanged.
        /// </summary>
        public virtual bool SaveAsPDFA(string sFilePath, string sTitle, string sCreator, string sAuthor, string sProducer) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SaveAsPDFA", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SaveAsPDFA(sFilePath, sTitle, sCreator, sAuthor, sProducer);
        }
        
        /// <summary>
        /// The no-argument overload forwards nConfidence as 100 and nSkipLinesCount as 0, so it
        /// equals CropBlackBordersEx(100, 0).
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus CropBlackBordersEx() {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CropBlackBordersEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CropBlackBordersEx(100, 0);
        }
        
        /// <summary>
        /// Both ints are forwarded unclamped; the wrapper does not hold nConfidence to any range.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus CropBlackBordersEx(int nConfidence, int nSkipLinesCount) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CropBlackBordersEx", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CropBlackBordersEx(nConfidence, nSkipLinesCount);
        }
        
        /// <summary>
        /// Returns the control's int directly; this wrapper does not check it for failure before
        /// handing it back.
        /// </summary>
        public virtual int GifCreateMultiPageFromFile(string sFilePath) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GifCreateMultiPageFromFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GifCreateMultiPageFromFile(sFilePath);
        }
        
        /// <summary>
        /// nImageID is forwarded unchecked and the control's int is returned as is.
        /// </summary>
        public virtual int GifCreateMultiPageFromGdPictureImage(int nImageID) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GifCreateMultiPageFromGdPictureImage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GifCreateMultiPageFromGdPictureImage(nImageID);
        }
        
        /// <summary>
        /// nLoopCount is forwarded as given, with no check for negative values; only the status
        /// comes back.
        /// </summary>
        public virtual GdPicturePro5.GdPictureStatus GifSetLoopCount(int nImageID, int nLoopCount) {
            if ((this.ocx == null)) {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GifSetLoopCount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GifSetLoopCount(nImageID, nLoopCount);
        }
    }
}
