/*
 * Declares a dispatch-only COM event interface with one event that reports an image transformation
 * as a rotation value plus whether mirroring and inversion were applied. The sink helper
 * implements it with a single delegate field. The event provider keeps the connection point
 * container, the connection point and a list of sink helpers.
 */
namespace FREngine {
    using System;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    [Guid("9000103D-0000-1056-976E-008048D53AE3")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport()]
    public interface DIImageDocumentEvents {
        
        /// <summary>
        /// No output parameter, so a handler only receives the transformation and returns nothing
        /// to the caller.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void TransformationMade([In()] [ComAliasName("FREngine.RotationTypeEnum")] RotationTypeEnum Rotation, [In()] bool WasMirrored, [In()] bool WasInverted);
    }

    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed partial class DIImageDocumentEvents_SinkHelper : DIImageDocumentEvents {
        
        public DIImageDocumentEvents_TransformationMadeEventHandler m_TransformationMadeDelegate;
        
        /// <summary>
        /// Advise cookie for disconnecting this sink.
        /// </summary>
        public int m_dwCookie;
    }
    
    [ComVisible(false)]
    public delegate void DIImageDocumentEvents_TransformationMadeEventHandler([In()] [ComAliasName("FREngine.RotationTypeEnum")] RotationTypeEnum Rotation, [In()] bool WasMirrored, [In()] bool WasInverted);
    
    internal sealed partial class DIImageDocumentEvents_EventProvider : DIImageDocumentEvents_Event, System.IDisposable {
        
        private IConnectionPointContainer m_ConnectionPointContainer;
        
        private ArrayList m_aEventSinkHelpers;
        
        private IConnectionPoint m_ConnectionPoint;
    }
}
