/*
 * Declares a dispatch-only COM event interface whose events pass an FRPage sender. They report
 * progress, a recognizer tip, a processed region with its recognition pass number, or a processing
 * stage. The first three return a shouldContinue flag through an out parameter, and the last
 * returns nothing. A sink helper implements the interface with one delegate per event, and the
 * event provider holds the connection point container, the connection point and a list of sink
 * helpers.
 */
namespace FREngine {
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [Guid("90001084-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport()]
    public interface DIFRPageEvents {
        
        /// <summary>
        /// As an out parameter, shouldContinue must be assigned by every handler before it returns,
        /// and no incoming value reaches the handler.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnProgress([In()] [MarshalAs(UnmanagedType.Interface)] FRPage sender, [In()] int Percentage, out bool shouldContinue);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnRecognizerTip([In()] [MarshalAs(UnmanagedType.Interface)] FRPage sender, [In()] [MarshalAs(UnmanagedType.BStr)] string tip, out bool shouldContinue);
        
        /// <summary>
        /// Passes the Region object itself as a COM interface, alongside the recognition pass
        /// number.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnRegionProcessed([In()] [MarshalAs(UnmanagedType.Interface)] FRPage sender, [In()] int RecognitionPassNumber, [In()] [MarshalAs(UnmanagedType.Interface)] Region Region, out bool shouldContinue);
        
        [DispId(4)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnPageProcessed([In()] [MarshalAs(UnmanagedType.Interface)] FRPage sender, [In()] [ComAliasName("FREngine.PageProcessingStageEnum")] PageProcessingStageEnum stage);
    }

    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed partial class DIFRPageEvents_SinkHelper : DIFRPageEvents {
        
        public DIFRPageEvents_OnProgressEventHandler m_OnProgressDelegate;
        
        public DIFRPageEvents_OnRecognizerTipEventHandler m_OnRecognizerTipDelegate;
        
        public DIFRPageEvents_OnRegionProcessedEventHandler m_OnRegionProcessedDelegate;
        
        /// <summary>
        /// OnPageProcessed is the only event of this interface whose delegate has no continuation
        /// output.
        /// </summary>
        public DIFRPageEvents_OnPageProcessedEventHandler m_OnPageProcessedDelegate;
        
        /// <summary>
        /// Cookie from IConnectionPoint.Advise, kept so Unadvise can remove this sink.
        /// </summary>
        public int m_dwCookie;
    }
    
    [ComVisible(false)]
    public delegate void DIFRPageEvents_OnProgressEventHandler([In()] [MarshalAs(UnmanagedType.Interface)] FRPage sender, [In()] int Percentage, out bool shouldContinue);
    
    [ComVisible(false)]
    public delegate void DIFRPageEvents_OnRecognizerTipEventHandler([In()] [MarshalAs(UnmanagedType.Interface)] FRPage sender, [In()] [MarshalAs(UnmanagedType.BStr)] string tip, out bool shouldContinue);
    
    [ComVisible(false)]
    public delegate void DIFRPageEvents_OnRegionProcessedEventHandler([In()] [MarshalAs(UnmanagedType.Interface)] FRPage sender, [In()] int RecognitionPassNumber, [In()] [MarshalAs(UnmanagedType.Interface)] Region Region, out bool shouldContinue);
    
    [ComVisible(false)]
    public delegate void DIFRPageEvents_OnPageProcessedEventHandler([In()] [MarshalAs(UnmanagedType.Interface)] FRPage sender, [In()] [ComAliasName("FREngine.PageProcessingStageEnum")] PageProcessingStageEnum stage);
    
    internal sealed partial class DIFRPageEvents_EventProvider : DIFRPageEvents_Event, System.IDisposable {
        
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        private ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// The IConnectionPoint whose Advise and Unadvise attach and detach sinks.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;
    }
}
