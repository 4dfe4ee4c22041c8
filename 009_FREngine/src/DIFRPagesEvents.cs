/*
 * Declares a dispatch-only COM event interface on an FRPages sender that reports a removed page
 * with its index, an added page by index alone, or a renumbering with no details. None of the
 * events has a flag or output parameter, so handlers only observe the changes. A sink helper
 * implements the interface with one delegate per event. The event provider keeps the connection
 * point container, the connection point and a list of sink helpers.
 */
namespace FREngine {
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [Guid("90001087-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport()]
    public interface DIFRPagesEvents {
        
        /// <summary>
        /// The sender parameters carry no In attribute, but parameters passed by value marshal in
        /// only by default, so they behave like the marked ones.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void PageRemoved([MarshalAs(UnmanagedType.Interface)] FRPages sender, [In()] [MarshalAs(UnmanagedType.Interface)] FRPage page, [In()] int index);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void PageAdded([MarshalAs(UnmanagedType.Interface)] FRPages sender, [In()] int index);
        
        /// <summary>
        /// Carries only the sender, with no index or page.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void PagesRenumbered([MarshalAs(UnmanagedType.Interface)] FRPages sender);
    }

    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed partial class DIFRPagesEvents_SinkHelper : DIFRPagesEvents {
        
        public DIFRPagesEvents_PageRemovedEventHandler m_PageRemovedDelegate;
        
        public DIFRPagesEvents_PageAddedEventHandler m_PageAddedDelegate;
        
        public DIFRPagesEvents_PagesRenumberedEventHandler m_PagesRenumberedDelegate;
        
        /// <summary>
        /// Advise cookie needed to disconnect this sink.
        /// </summary>
        public int m_dwCookie;
    }
    
    [ComVisible(false)]
    public delegate void DIFRPagesEvents_PageRemovedEventHandler([MarshalAs(UnmanagedType.Interface)] FRPages sender, [In()] [MarshalAs(UnmanagedType.Interface)] FRPage page, [In()] int index);
    
    [ComVisible(false)]
    public delegate void DIFRPagesEvents_PageAddedEventHandler([MarshalAs(UnmanagedType.Interface)] FRPages sender, [In()] int index);
    
    [ComVisible(false)]
    public delegate void DIFRPagesEvents_PagesRenumberedEventHandler([MarshalAs(UnmanagedType.Interface)] FRPages sender);
    
    internal sealed partial class DIFRPagesEvents_EventProvider : DIFRPagesEvents_Event, System.IDisposable {
        
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        private ArrayList m_aEventSinkHelpers;
        
        private IConnectionPoint m_ConnectionPoint;
    }
}
