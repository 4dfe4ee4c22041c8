/*
 * Declares a dispatch-only COM event interface whose three events each pass an FRDocument sender:
 * a progress percentage, a recognizer tip string, or a page index with its processing stage. The
 * sink helper implements the interface with one delegate field per event. The event provider keeps
 * the connection point container, the connection point and a list of sink helpers. The first two
 * events return a cancel value through an out parameter.
 */
namespace FREngine {
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [Guid("90001089-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport()]
    public interface DIFRDocumentEvents {
        
        /// <summary>
        /// Because cancel is an out parameter, C# requires every managed handler to assign it
        /// before returning, and no incoming value reaches the handler.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void OnProgress([In()] [MarshalAs(UnmanagedType.Interface)] FRDocument sender, [In()] int Percentage, out bool cancel);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnRecognizerTip([In()] [MarshalAs(UnmanagedType.Interface)] FRDocument sender, [In()] [MarshalAs(UnmanagedType.BStr)] string tip, out bool cancel);
        
        /// <summary>
        /// The only event here with no cancel output, so a handler returns nothing to the caller;
        /// the stage arrives typed as PageProcessingStageEnum through its type library alias.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnPageProcessed([In()] [MarshalAs(UnmanagedType.Interface)] FRDocument sender, [In()] int index, [In()] [ComAliasName("FREngine.PageProcessingStageEnum")] PageProcessingStageEnum stage);
    }

    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed partial class DIFRDocumentEvents_SinkHelper : DIFRDocumentEvents {
        
        public DIFRDocumentEvents_OnProgressEventHandler m_OnProgressDelegate;
        
        public DIFRDocumentEvents_OnRecognizerTipEventHandler m_OnRecognizerTipDelegate;
        
        public DIFRDocumentEvents_OnPageProcessedEventHandler m_OnPageProcessedDelegate;
        
        /// <summary>
        /// Connection cookie needed to Unadvise this sink.
        /// </summary>
        public int m_dwCookie;
    }
    
    [ComVisible(false)]
    public delegate void DIFRDocumentEvents_OnProgressEventHandler([In()] [MarshalAs(UnmanagedType.Interface)] FRDocument sender, [In()] int Percentage, out bool cancel);
    
    [ComVisible(false)]
    public delegate void DIFRDocumentEvents_OnRecognizerTipEventHandler([In()] [MarshalAs(UnmanagedType.Interface)] FRDocument sender, [In()] [MarshalAs(UnmanagedType.BStr)] string tip, out bool cancel);
    
    [ComVisible(false)]
    public delegate void DIFRDocumentEvents_OnPageProcessedEventHandler([In()] [MarshalAs(UnmanagedType.Interface)] FRDocument sender, [In()] int index, [In()] [ComAliasName("FREngine.PageProcessingStageEnum")] PageProcessingStageEnum stage);
    
    internal sealed partial class DIFRDocumentEvents_EventProvider : DIFRDocumentEvents_Event, System.IDisposable {
        
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        private ArrayList m_aEventSinkHelpers;
        
        private IConnectionPoint m_ConnectionPoint;
    }
}
