/*
 * Declares a dispatch-only COM event interface for document analysis and the managed pieces that
 * let .NET handlers receive its calls. A sink helper implements the interface and holds one
 * delegate per event, matched by three delegate types. An event provider keeps the source object's
 * connection point container, its connection point and a list of sink helpers. Each event carries
 * an in/out termination flag, so whatever value a handler leaves in it is marshaled back to the
 * caller.
 */
namespace FREngine {
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The Guid is the interface ID the COM source is connected through, and each DispId fixes
    /// which IDispatch member number a call arrives on, so changing either stops calls from
    /// matching.
    /// </summary>
    [Guid("9000103F-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport()]
    public interface DIDocumentAnalyzerEvents {
        
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ReportRecognizedRect([In()] int RecognitionPassNumber, [In()] int Left, [In()] int Top, [In()] int Right, [In()] int Bottom, [In()] [Out()] ref bool ShouldTerminate);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ReportPercentage([In()] int Percentage, [In()] [Out()] ref bool ShouldTerminate);
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ReportRecognizerTip([In()] [MarshalAs(UnmanagedType.BStr)] string RecognizerTip, [In()] [Out()] ref bool ShouldTerminate);
    }

    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed partial class DIDocumentAnalyzerEvents_SinkHelper : DIDocumentAnalyzerEvents {
        public DIDocumentAnalyzerEvents_ReportRecognizedRectEventHandler m_ReportRecognizedRectDelegate;
        
        public DIDocumentAnalyzerEvents_ReportPercentageEventHandler m_ReportPercentageDelegate;
        
        public DIDocumentAnalyzerEvents_ReportRecognizerTipEventHandler m_ReportRecognizerTipDelegate;
        
        /// <summary>
        /// Cookie of the kind IConnectionPoint.Advise returns; Unadvise needs this same value to
        /// drop this sink's connection.
        /// </summary>
        public int m_dwCookie;
    }
    
    [ComVisible(false)]
    public delegate void DIDocumentAnalyzerEvents_ReportRecognizedRectEventHandler([In()] int RecognitionPassNumber, [In()] int Left, [In()] int Top, [In()] int Right, [In()] int Bottom, [In()] [Out()] ref bool ShouldTerminate);
    
    [ComVisible(false)]
    public delegate void DIDocumentAnalyzerEvents_ReportPercentageEventHandler([In()] int Percentage, [In()] [Out()] ref bool ShouldTerminate);
    
    [ComVisible(false)]
    public delegate void DIDocumentAnalyzerEvents_ReportRecognizerTipEventHandler([In()] [MarshalAs(UnmanagedType.BStr)] string RecognizerTip, [In()] [Out()] ref bool ShouldTerminate);
    
    internal sealed partial class DIDocumentAnalyzerEvents_EventProvider : DIDocumentAnalyzerEvents_Event, System.IDisposable {
        
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        private ArrayList m_aEventSinkHelpers;
        
        private IConnectionPoint m_ConnectionPoint;
    }
}
