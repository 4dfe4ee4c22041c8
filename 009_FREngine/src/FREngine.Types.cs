// Stand-in for the FREngine interop types that the event sinks in 009 and the OCR code in 069 call.
namespace FREngine {
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    
    /// <summary>
    /// The engine object handed out by GetEngineObject.
    /// </summary>
    public interface IEngine {
        
        int ParentWindow { get; set; }
        
        string ApplicationTitle { get; set; }
        
        /// <summary>
        /// Opens an image file as a recognition document. PrepareMode is typed object, so the
        /// compiler checks nothing about the value passed, null included.
        /// </summary>
        FRDocument CreateFRDocumentFromImage(string ImageFile, object PrepareMode);
        
        /// <summary>
        /// Returns a parameters object. Its RecognizerParams carries the text language through
        /// SetPredefinedTextLanguage, and the object itself is the first argument that
        /// FRDocument.Process takes.
        /// </summary>
        PageProcessingParams CreatePageProcessingParams();
    }
    
    public interface FRDocument {
        
        /// <summary>
        /// Both synthesis parameters are typed object, so the compiler accepts any value for them,
        /// null included.
        /// </summary>
        void Process(PageProcessingParams PageProcessingParams, object SynthesisParamsForPage, object SynthesisParamsForDocument);
        
        /// <summary>
        /// Writes the document to FileName in the format picked from FileExportFormatEnum.
        /// ExportParams is an untyped object, like the synthesis arguments of Process.
        /// </summary>
        void Export(string FileName, FileExportFormatEnum ExportFormat, object ExportParams);
    }
    
    public interface PageProcessingParams {
        
        /// <summary>
        /// Read-only: callers reach the recognizer settings through this property but cannot
        /// replace the object.
        /// </summary>
        RecognizerParams RecognizerParams { get; }
    }
    
    public interface RecognizerParams {
        
        /// <summary>
        /// The language is passed as a plain string, so the compiler does not check the name.
        /// </summary>
        void SetPredefinedTextLanguage(string TextLanguage);
    }
    
    /// <summary>
    /// The members carry no explicit values, so they number 0, 1, 2 in order (FEF_RTF 0, FEF_DOCX
    /// 1, FEF_PDF 2). Inserting or reordering members changes the number each name stands for.
    /// </summary>
    public enum FileExportFormatEnum {
        
        FEF_RTF,
        
        FEF_DOCX,
        
        FEF_PDF,
    }
    
    /// <summary>
    /// Declares no members, so the only value reachable without a cast is the default, zero.
    /// </summary>
    public enum PageProcessingStageEnum {
    }
    
    /// <summary>
    /// Also memberless. A RotationTypeEnum value, such as the one TransformationMade receives, is
    /// just a number with no name here.
    /// </summary>
    public enum RotationTypeEnum {
    }
    
    /// <summary>
    /// Declares no members. FRPage references are only passed along: as the sender of page events
    /// and as the page argument of PageRemoved.
    /// </summary>
    public interface FRPage {
    }
    
    public interface FRPages {
    }
    
    public interface Region {
    }
    
    public interface StringsCollection {
    }
    
    public interface LongsCollection {
    }
    
    public interface EnumDictionaryWords {
    }
    
    public interface IDictionaryDescription {
    }
    
    /// <summary>
    /// A word list; DictionaryClass implements it.
    /// </summary>
    public interface IDictionary {
        
        void Edit();
        
        /// <summary>
        /// Weight defaults to 100. C# copies an optional parameter's default into each call site at
        /// compile time, so changing it here affects only callers that are recompiled.
        /// </summary>
        void AddWord(string Word, int Weight = 100);
        
        /// <summary>
        /// Weights may be omitted, and then it arrives as null.
        /// </summary>
        void AddWords(StringsCollection Words, LongsCollection Weights = null);
        
        void DeleteWord(string Word);
        
        void DeleteWords(StringsCollection Words);
        
        void DeleteAllWords();
        
        EnumDictionaryWords EnumWords();
    }
    
    /// <summary>
    /// Adds nothing to IDictionary and only gives the same member set a second type name.
    /// </summary>
    public interface Dictionary : IDictionary {
    }
    
    public interface IDictionaryDescriptions {
        
        /// <summary>
        /// Descriptions are addressed by integer index. Remove also takes an index, and RemoveAll
        /// takes none.
        /// </summary>
        IDictionaryDescription Item(int index);
        
        void Add(IDictionaryDescription description);
        
        void Remove(int index);
        
        void RemoveAll();
    }
    
    public interface DictionaryDescriptions : IDictionaryDescriptions {
    }
    
    /// <summary>
    /// Events of DIDocumentAnalyzerEvents; the sink helpers carry the handlers.
    /// </summary>
    public interface DIDocumentAnalyzerEvents_Event {
    }
    
    public sealed partial class DIDocumentAnalyzerEvents_SinkHelper {
        
        /// <summary>
        /// Forwards to the handler only when one is set. ShouldTerminate is ref, so with no handler
        /// the caller's value comes back unchanged, while a handler can overwrite it.
        /// </summary>
        public void ReportRecognizedRect(int RecognitionPassNumber, int Left, int Top, int Right, int Bottom, ref bool ShouldTerminate) {
            if ((this.m_ReportRecognizedRectDelegate != null)) {
                this.m_ReportRecognizedRectDelegate(RecognitionPassNumber, Left, Top, Right, Bottom, ref ShouldTerminate);
            }
        }
        
        /// <summary>
        /// Same pattern: a null handler makes the call do nothing, and ShouldTerminate keeps its
        /// incoming value.
        /// </summary>
        public void ReportPercentage(int Percentage, ref bool ShouldTerminate) {
            if ((this.m_ReportPercentageDelegate != null)) {
                this.m_ReportPercentageDelegate(Percentage, ref ShouldTerminate);
            }
        }
        
        /// <summary>
        /// Same ref pattern, carrying the recognizer tip text.
        /// </summary>
        public void ReportRecognizerTip(string RecognizerTip, ref bool ShouldTerminate) {
            if ((this.m_ReportRecognizerTipDelegate != null)) {
                this.m_ReportRecognizerTipDelegate(RecognizerTip, ref ShouldTerminate);
            }
        }
    }
    
    internal sealed partial class DIDocumentAnalyzerEvents_EventProvider {
        
        /// <summary>
        /// The explicit cast throws InvalidCastException here at construction when pContainer is
        /// not an IConnectionPointContainer. A null pContainer passes the cast and is stored as
        /// null.
        /// </summary>
        public DIDocumentAnalyzerEvents_EventProvider(object pContainer) {
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pContainer));
        }
        
        /// <summary>
        /// Unadvises every sink helper still connected.
        /// </summary>
        public void Dispose() {
            // Does work only while a connection point is held. Afterwards both fields are null, so
            // a second Dispose call does nothing.
            if ((this.m_ConnectionPoint != null)) {
                // Each sink helper is unadvised by the cookie it holds. This has to happen before
                // the connection point is released below, because the Unadvise calls go through
                // that object.
                foreach (DIDocumentAnalyzerEvents_SinkHelper sink in this.m_aEventSinkHelpers) {
                    this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                // ReleaseComObject decrements the runtime callable wrapper's reference count. The
                // field is cleared right after, so nothing touches the released wrapper.
                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
        }
    }
    
    /// <summary>
    /// Events of DIExporterEvents; the sink helpers carry the handlers.
    /// </summary>
    public interface DIExporterEvents_Event {
    }
    
    public sealed partial class DIExporterEvents_SinkHelper {
        
        /// <summary>
        /// Same forwarding as the analyzer's ReportPercentage: with no handler, ShouldTerminate
        /// stays as passed.
        /// </summary>
        public void ReportPercentage(int Percentage, ref bool ShouldTerminate) {
            if ((this.m_ReportPercentageDelegate != null)) {
                this.m_ReportPercentageDelegate(Percentage, ref ShouldTerminate);
            }
        }
    }
    
    internal sealed partial class DIExporterEvents_EventProvider {
        
        /// <summary>
        /// Same cast rule as the other event providers: an object that is not a container fails
        /// here rather than later.
        /// </summary>
        public DIExporterEvents_EventProvider(object pContainer) {
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pContainer));
        }
        
        /// <summary>
        /// Unadvises every sink helper still connected.
        /// </summary>
        public void Dispose() {
            // Identical teardown: unadvise every helper by its cookie, release the connection
            // point, then clear both fields.
            if ((this.m_ConnectionPoint != null)) {
                foreach (DIExporterEvents_SinkHelper sink in this.m_aEventSinkHelpers) {
                    this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
        }
    }
    
    /// <summary>
    /// Events of DIFRDocumentEvents; the sink helpers carry the handlers.
    /// </summary>
    public interface DIFRDocumentEvents_Event {
    }
    
    public sealed partial class DIFRDocumentEvents_SinkHelper {
        
        /// <summary>
        /// cancel is an out parameter, so it must be assigned before any return. Presetting it to
        /// false means a missing handler reports no cancel, while a handler that is set overwrites
        /// it with its own value.
        /// </summary>
        public void OnProgress(FRDocument sender, int Percentage, out bool cancel) {
            cancel = false;
            if ((this.m_OnProgressDelegate != null)) {
                this.m_OnProgressDelegate(sender, Percentage, out cancel);
            }
        }
        
        /// <summary>
        /// Same out rule: false unless a handler supplies another value.
        /// </summary>
        public void OnRecognizerTip(FRDocument sender, string tip, out bool cancel) {
            cancel = false;
            if ((this.m_OnRecognizerTipDelegate != null)) {
                this.m_OnRecognizerTipDelegate(sender, tip, out cancel);
            }
        }
        
        /// <summary>
        /// There is no out or ref parameter here, so with no handler the event is simply dropped.
        /// </summary>
        public void OnPageProcessed(FRDocument sender, int index, PageProcessingStageEnum stage) {
            if ((this.m_OnPageProcessedDelegate != null)) {
                this.m_OnPageProcessedDelegate(sender, index, stage);
            }
        }
    }
    
    internal sealed partial class DIFRDocumentEvents_EventProvider {
        
        public DIFRDocumentEvents_EventProvider(object pContainer) {
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pContainer));
        }
        
        /// <summary>
        /// Unadvises every sink helper still connected.
        /// </summary>
        public void Dispose() {
            // Same unadvise, release and clear order as the other providers.
            if ((this.m_ConnectionPoint != null)) {
                foreach (DIFRDocumentEvents_SinkHelper sink in this.m_aEventSinkHelpers) {
                    this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
        }
    }
    
    /// <summary>
    /// Events of DIFRPageEvents; the sink helpers carry the handlers.
    /// </summary>
    public interface DIFRPageEvents_Event {
    }
    
    public sealed partial class DIFRPageEvents_SinkHelper {
        
        /// <summary>
        /// shouldContinue is preset to false, so with no handler attached the caller receives
        /// false, the same default that cancel gets in the document events.
        /// </summary>
        public void OnProgress(FRPage sender, int Percentage, out bool shouldContinue) {
            shouldContinue = false;
            if ((this.m_OnProgressDelegate != null)) {
                this.m_OnProgressDelegate(sender, Percentage, out shouldContinue);
            }
        }
        
        public void OnRecognizerTip(FRPage sender, string tip, out bool shouldContinue) {
            shouldContinue = false;
            if ((this.m_OnRecognizerTipDelegate != null)) {
                this.m_OnRecognizerTipDelegate(sender, tip, out shouldContinue);
            }
        }
        
        /// <summary>
        /// Passes the recognition pass number and the region to the handler. shouldContinue follows
        /// the same rule: false unless a handler sets it.
        /// </summary>
        public void OnRegionProcessed(FRPage sender, int RecognitionPassNumber, Region Region, out bool shouldContinue) {
            shouldContinue = false;
            if ((this.m_OnRegionProcessedDelegate != null)) {
                this.m_OnRegionProcessedDelegate(sender, RecognitionPassNumber, Region, out shouldContinue);
            }
        }
        
        public void OnPageProcessed(FRPage sender, PageProcessingStageEnum stage) {
            if ((this.m_OnPageProcessedDelegate != null)) {
                this.m_OnPageProcessedDelegate(sender, stage);
            }
        }
    }
    
    internal sealed partial class DIFRPageEvents_EventProvider {
        
        public DIFRPageEvents_EventProvider(object pContainer) {
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pContainer));
        }
        
        /// <summary>
        /// Unadvises every sink helper still connected.
        /// </summary>
        public void Dispose() {
            // Same teardown as the other providers.
            if ((this.m_ConnectionPoint != null)) {
                foreach (DIFRPageEvents_SinkHelper sink in this.m_aEventSinkHelpers) {
                    this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
        }
    }
    
    /// <summary>
    /// Events of DIFRPagesEvents; the sink helpers carry the handlers.
    /// </summary>
    public interface DIFRPagesEvents_Event {
    }
    
    public sealed partial class DIFRPagesEvents_SinkHelper {
        
        /// <summary>
        /// PageRemoved hands the handler both the removed page and its index. PageAdded gets only
        /// the index, and PagesRenumbered only the sender.
        /// </summary>
        public void PageRemoved(FRPages sender, FRPage page, int index) {
            if ((this.m_PageRemovedDelegate != null)) {
                this.m_PageRemovedDelegate(sender, page, index);
            }
        }
        
        public void PageAdded(FRPages sender, int index) {
            if ((this.m_PageAddedDelegate != null)) {
                this.m_PageAddedDelegate(sender, index);
            }
        }
        
        public void PagesRenumbered(FRPages sender) {
            if ((this.m_PagesRenumberedDelegate != null)) {
                this.m_PagesRenumberedDelegate(sender);
            }
        }
    }
    
    internal sealed partial class DIFRPagesEvents_EventProvider {
        
        /// <summary>
        /// Same cast rule: an object that is not a connection point container throws at
        /// construction.
        /// </summary>
        public DIFRPagesEvents_EventProvider(object pContainer) {
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pContainer));
        }
        
        /// <summary>
        /// Unadvises every sink helper still connected.
        /// </summary>
        public void Dispose() {
            // Same teardown sequence.
            if ((this.m_ConnectionPoint != null)) {
                foreach (DIFRPagesEvents_SinkHelper sink in this.m_aEventSinkHelpers) {
                    this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
        }
    }
    
    /// <summary>
    /// Events of DIImageDocumentEvents; the sink helpers carry the handlers.
    /// </summary>
    public interface DIImageDocumentEvents_Event {
    }
    
    public sealed partial class DIImageDocumentEvents_SinkHelper {
        
        /// <summary>
        /// Forwards the rotation value and the mirroring and inversion flags. With no handler,
        /// nothing happens.
        /// </summary>
        public void TransformationMade(RotationTypeEnum Rotation, bool WasMirrored, bool WasInverted) {
            if ((this.m_TransformationMadeDelegate != null)) {
                this.m_TransformationMadeDelegate(Rotation, WasMirrored, WasInverted);
            }
        }
    }
    
    internal sealed partial class DIImageDocumentEvents_EventProvider {
        
        public DIImageDocumentEvents_EventProvider(object pContainer) {
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pContainer));
        }
        
        /// <summary>
        /// Unadvises every sink helper still connected.
        /// </summary>
        public void Dispose() {
            // Same teardown as the other providers.
            if ((this.m_ConnectionPoint != null)) {
                foreach (DIImageDocumentEvents_SinkHelper sink in this.m_aEventSinkHelpers) {
                    this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
        }
    }
    
    /// <summary>
    /// Events of DIScanManagerEvents; the sink helpers carry the handlers.
    /// </summary>
    public interface DIScanManagerEvents_Event {
    }
    
    public sealed partial class DIScanManagerEvents_SinkHelper {
        
        /// <summary>
        /// CancelScanning is ref: it returns unchanged unless a handler overwrites it.
        /// </summary>
        public void NewImage(string scannedImage, ref bool CancelScanning) {
            if ((this.m_NewImageDelegate != null)) {
                this.m_NewImageDelegate(scannedImage, ref CancelScanning);
            }
        }
        
        /// <summary>
        /// Takes no arguments, and a null handler makes the call a no-op.
        /// </summary>
        public void ScanStopped() {
            if ((this.m_ScanStoppedDelegate != null)) {
                this.m_ScanStoppedDelegate();
            }
        }
    }
    
    internal sealed partial class DIScanManagerEvents_EventProvider {
        
        /// <summary>
        /// Same cast rule as the other providers.
        /// </summary>
        public DIScanManagerEvents_EventProvider(object pContainer) {
            this.m_ConnectionPointContainer = ((IConnectionPointContainer)(pContainer));
        }
        
        /// <summary>
        /// Unadvises every sink helper still connected.
        /// </summary>
        public void Dispose() {
            // Same unadvise, release and clear sequence as above.
            if ((this.m_ConnectionPoint != null)) {
                foreach (DIScanManagerEvents_SinkHelper sink in this.m_aEventSinkHelpers) {
                    this.m_ConnectionPoint.Unadvise(sink.m_dwCookie);
                }
                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                this.m_ConnectionPoint = null;
                this.m_aEventSinkHelpers = null;
            }
        }
    }
}
