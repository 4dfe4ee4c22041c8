/*
 * Wraps a connection-point container. Init looks up one connection point by a fixed interface id
 * and creates an empty list for sink helpers, and Dispose runs finalization through reflection.
 * The sink helper class holds only a cookie that starts at zero.
 */
namespace GdPicturePro5
{
    using System;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class __Imaging_SinkHelper : __Imaging
    {
        public int m_dwCookie;

        internal __Imaging_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }

    internal sealed partial class __Imaging_EventProvider : __Imaging_Event, IDisposable
    {
        private IConnectionPointContainer m_ConnectionPointContainer;
        private ArrayList m_aEventSinkHelpers;
        private IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            IConnectionPoint ppCP = null;
            // The interface id is built from this fixed 16-byte array. FindConnectionPoint takes
            // it by ref and writes the connection point it finds into ppCP.
            Guid riid = new Guid(new byte[] { 0x91, 0x24, 0x76, 0xae, 0x1c, 0xec, 0x22, 0x4b, 0xb8, 0x4f, 0x5b, 0x58, 0x5f, 0x75, 0x76, 250 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref riid, out ppCP);
            this.m_ConnectionPoint = ppCP;
            this.m_aEventSinkHelpers = new ArrayList();
        }

        public __Imaging_EventProvider(object pContainer)
        {
            // The cast throws InvalidCastException when pContainer does not implement
            // IConnectionPointContainer. The connection point and the list stay null until Init
            // runs.
            this.m_ConnectionPointContainer = (IConnectionPointContainer)pContainer;
        }

        public void Dispose()
        {
            // Invoking object's Finalize on this instance dispatches to the most derived override.
            // SuppressFinalize then stops the collector from finalizing the object a second time.
            typeof(object).GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
            GC.SuppressFinalize(this);
        }
    }
}
