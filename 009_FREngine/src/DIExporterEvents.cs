/*
 * Declares a dispatch-only COM event interface with a single percentage report. A sink helper
 * implements it by holding one delegate of the matching delegate type. An event provider keeps the
 * connection point container, the connection point and a list of sink helpers. A handler can write
 * the in/out flag to send a value back with each report.
 */
namespace FREngine {
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [Guid("90001041-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport()]
    public interface DIExporterEvents {
        
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ReportPercentage([In()] int Percentage, [In()] [Out()] ref bool ShouldTerminate);
    }

    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed partial class DIExporterEvents_SinkHelper : DIExporterEvents {
        
        public DIExporterEvents_ReportPercentageEventHandler m_ReportPercentageDelegate;
        
        /// <summary>
        /// Connection cookie kept for a later Unadvise.
        /// </summary>
        public int m_dwCookie;
    }
    
    [ComVisible(false)]
    public delegate void DIExporterEvents_ReportPercentageEventHandler([In()] int Percentage, [In()] [Out()] ref bool ShouldTerminate);
    
    internal sealed partial class DIExporterEvents_EventProvider : DIExporterEvents_Event, System.IDisposable {
        
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        private ArrayList m_aEventSinkHelpers;
        
        private IConnectionPoint m_ConnectionPoint;
    }
}
