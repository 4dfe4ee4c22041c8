/*
 * Declares a dispatch-only COM event interface for a scan manager. One event passes a scanned
 * image as a string and lets the handler set a cancel flag, and the other signals that scanning
 * stopped. A sink helper holds one delegate per event. The event provider keeps the connection
 * point container, the connection point and a list of sink helpers.
 */
namespace FREngine {
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [Guid("90001044-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport()]
    public interface DIScanManagerEvents {
        
        /// <summary>
        /// CancelScanning is ref with In and Out, so the handler sees the current value and any
        /// change it makes is marshaled back.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void NewImage([In()] [MarshalAs(UnmanagedType.BStr)] string scannedImage, [In()] [Out()] ref bool CancelScanning);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void ScanStopped();
    }

    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed partial class DIScanManagerEvents_SinkHelper : DIScanManagerEvents {
        
        public DIScanManagerEvents_NewImageEventHandler m_NewImageDelegate;
        
        /// <summary>
        /// Delegate for the argument-free ScanStopped event.
        /// </summary>
        public DIScanManagerEvents_ScanStoppedEventHandler m_ScanStoppedDelegate;
        
        public int m_dwCookie;
    }
    
    [ComVisible(false)]
    public delegate void DIScanManagerEvents_NewImageEventHandler([In()] [MarshalAs(UnmanagedType.BStr)] string scannedImage, [In()] [Out()] ref bool CancelScanning);
    
    [ComVisible(false)]
    public delegate void DIScanManagerEvents_ScanStoppedEventHandler();
    
    internal sealed partial class DIScanManagerEvents_EventProvider : DIScanManagerEvents_Event, System.IDisposable {
        
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        private ArrayList m_aEventSinkHelpers;
        
        private IConnectionPoint m_ConnectionPoint;
    }
}
