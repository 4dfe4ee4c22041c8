/*
 * Connects .NET delegates to events raised by a COM object through one of its connection points.
 * The constructor keeps the object as a connection point container, and the first add_ call runs
 * Init, which looks up the connection point and creates the list of sinks. Each add_ method makes
 * a new sink, registers it with Advise, stores the returned cookie and one handler on it, and
 * appends it to the shared list. Each remove_ method finds the first sink holding an equal handler
 * of its kind and Unadvises it by cookie. When that sink was the last one, it releases the
 * connection point and nulls both fields, so the next add_ starts over through Init; every add_
 * and remove_ runs under a lock on this instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
namespace GdPicturePro5
{
    internal sealed partial class __GdViewerCnt_EventProvider : __GdViewerCnt_Event, IDisposable
    {
        /// <summary>
        /// Set once by the constructor and never cleared here; Init asks it for the connection
        /// point again each time the provider restarts after its last sink was removed.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink per successful add_ call, in call order, across all event kinds. It is
        /// null before the first add_ and again after the last sink is removed, which is why every
        /// remove_ method tests it for null first.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null means no connection is open; the add_ methods test this field, not the list, to
        /// decide whether Init must run. It is released with ReleaseComObject when the last sink is
        /// removed.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Looks up the connection point and starts a fresh sink list. Callers hold the lock and
        /// call it only while m_ConnectionPoint is null, so it runs on the first add_ and again
        /// after a full teardown. If the lookup throws, neither field is assigned, so the exception
        /// leaves the add_ call and a later add_ tries again.
        /// </summary>
        void Init()
        {
            // The local receives the out value, which is copied to the field only after the lookup
            // has returned.
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // These sixteen bytes form the identifier of the outgoing interface whose connection
            // point is requested. The lookup succeeds only if the container exposes a connection
            // point for exactly this identifier.
            Guid g = new Guid(new byte[] { 0xe3, 0x13, 0xc8, 0xa3, 0x01, 0x9c, 0x04, 0x47, 0xbc, 0xa1, 0xa4, 0x0e, 0x75, 0x94, 0x88, 0x78 });
            // The identifier is passed by ref because the interop signature declares it that way;
            // the container fills pCP with the matching connection point.
            m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            // Once this field is non-null, later add_ calls skip Init and reuse the same
            // connection point.
            m_ConnectionPoint = pCP;

            // Teardown in the remove_ methods nulls this list together with the connection point,
            // so Init normally starts from an empty state and the new list replaces nothing still
            // in use.
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Registers one COM sink for the given handler. Under the lock, it ensures the connection
        /// exists, advises a new sink, records the cookie and the handler on it, and appends it to
        /// the list. Adding the same handler twice creates two sinks with two cookies, so
        /// remove_PdfPasswordRequest must then be called twice.
        /// </summary>
        public void add_PdfPasswordRequest(__GdViewerCnt_PdfPasswordRequestEventHandler NewEvent)
        {
            // lockTaken starts false and Monitor.Enter sets it only once the lock is held. The
            // finally block therefore exits the monitor only if the lock was really entered, even
            // when Enter itself is interrupted by an exception.
            bool lockTaken = false;
            try
            {
                // Locks on this instance. The same lock guards every add_ and remove_ method, so
                // changes to the list and to the connection point never interleave.
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // Lazy setup: the connection point is looked up here, not in the constructor, and
                // looked up again after the last sink has been removed.
                if (m_ConnectionPoint == null)
                    Init();
                // Each handler gets a separate sink, and the sink carries its own cookie so that
                // it can later be unadvised on its own.
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                // Advise hands the sink to the COM object and returns a cookie that identifies
                // this connection. If Advise throws, the sink is never stored and the finally
                // block still releases the lock.
                m_ConnectionPoint.Advise(oSink, out nCookie);
                // Unadvise in the remove_ methods needs this cookie; without it, this one
                // connection could not be dropped.
                oSink.m_dwCookie = nCookie;
                // The code here fills only this event's handler field on the new sink, and
                // remove_PdfPasswordRequest compares that same field.
                oSink.m_PdfPasswordRequestDelegate = NewEvent;
                // The sink is appended at the end. The remove_ methods search from index 0, so
                // when duplicates exist the earliest-added sink is removed first.
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                // Runs even if Init, Advise or the list Add throws, so a failed registration never
                // leaves the monitor held.
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Drops the first sink whose PdfPasswordRequest handler equals the argument: it removes
        /// the sink from the list, unadvises its cookie and, if it was the only sink of any kind,
        /// tears the connection down. A handler that was never added, or a call made before any
        /// add_, changes nothing.
        /// </summary>
        public void remove_PdfPasswordRequest(__GdViewerCnt_PdfPasswordRequestEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // The list is null before the first add_ and after a teardown; in that case there
                // is nothing to remove and the method returns quietly.
                if (m_aEventSinkHelpers != null)
                {
                    // Count is read before RemoveAt, so after a removal nSize is one more than the
                    // list's new length.
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        // Delegate.Equals is true for delegates with the same target and method,
                        // so a newly built delegate for the same method and object still matches.
                        // The null check skips any sink whose PdfPasswordRequest field holds no
                        // delegate.
                        if (oSink.m_PdfPasswordRequestDelegate != null && oSink.m_PdfPasswordRequestDelegate.Equals(eventHandler))
                        {
                            // The sink leaves the list first and is then unadvised, using the
                            // cookie stored when it was added.
                            m_aEventSinkHelpers.RemoveAt(i);
                            // Unadvise tells the COM object to stop using this connection; other
                            // cookies on the same connection point stay active.
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            // Example: with one ZoomChange sink and one PrintPage sink, removing
                            // the PrintPage handler sees nSize 2 and keeps the connection.
                            // Removing the remaining sink later sees nSize 1 and tears the
                            // connection down.
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                // ReleaseComObject drops the runtime wrapper's reference to the
                                // connection point.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                // Nulling both fields together returns the provider to its
                                // starting state, so the next add_ of any event runs Init and
                                // builds a new list.
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            // Stops after the first match. The list is already shorter than nSize,
                            // so continuing would index past its end, and each call removes only
                            // one registration.
                            break;
                        }
                    }
                }
            }
            finally
            {
                // Releases the lock on every path, including an exception thrown by Unadvise or
                // ReleaseComObject.
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same registration sequence as the other add_ methods, with the handler stored in the
        /// sink's PrintPage field. A PrintPage sink shares the one connection point and the one
        /// list with sinks for every other event.
        /// </summary>
        public void add_PrintPage(__GdViewerCnt_PrintPageEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_PrintPageDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Matches only on the PrintPage field. Example: with the list [PrintPage A, PrintPage B]
        /// and argument B, index 0 fails Equals and index 1 matches, so B is removed and unadvised;
        /// nSize was 2, so the connection stays open for A.
        /// </summary>
        public void remove_PrintPage(__GdViewerCnt_PrintPageEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_PrintPageDelegate != null && oSink.m_PrintPageDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Registers a DataReceived handler. If this is the first registration since construction
        /// or since the last teardown, Init runs first under the same lock, so two threads adding
        /// at once cannot both create a connection point.
        /// </summary>
        public void add_DataReceived(__GdViewerCnt_DataReceivedEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                // Advise writes the cookie into nCookie; the initial 0 is only a placeholder that
                // a successful call overwrites.
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_DataReceivedDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Empty case: after one DataReceived handler is added and removed, the list is null. A
        /// second remove with the same handler then finds m_aEventSinkHelpers null and does
        /// nothing.
        /// </summary>
        public void remove_DataReceived(__GdViewerCnt_DataReceivedEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_DataReceivedDelegate != null && oSink.m_DataReceivedDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Registers a ZoomChange handler on its own COM connection, keeping the cookie on the sink
        /// for later removal.
        /// </summary>
        public void add_ZoomChange(__GdViewerCnt_ZoomChangeEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                // NewEvent is not checked, so a null handler still gets a sink, a cookie and a
                // list entry. remove_ZoomChange skips sinks whose field is null and so cannot
                // match that entry.
                oSink.m_ZoomChangeDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Example: with three ZoomChange sinks holding the same handler, each call removes the
        /// earliest one, leaving two and then one. The third call sees nSize 1 and releases the
        /// connection point.
        /// </summary>
        public void remove_ZoomChange(__GdViewerCnt_ZoomChangeEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_ZoomChangeDelegate != null && oSink.m_ZoomChangeDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Appends a BeforeZoomChange sink the same way the other add_ methods do.
        /// </summary>
        public void add_BeforeZoomChange(__GdViewerCnt_BeforeZoomChangeEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_BeforeZoomChangeDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Performs a linear search over the sinks of every kind, so the cost grows with the total
        /// number of registered handlers, not just the BeforeZoomChange ones.
        /// </summary>
        public void remove_BeforeZoomChange(__GdViewerCnt_BeforeZoomChangeEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        // The ArrayList holds plain objects, so each entry is cast back to the
                        // sink type; this holds because every add_ method here appends only sinks
                        // of that type.
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_BeforeZoomChangeDelegate != null && oSink.m_BeforeZoomChangeDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Registers a ScrollControl handler under the instance lock, so handlers added from
        /// several threads are advised one at a time.
        /// </summary>
        public void add_ScrollControl(__GdViewerCnt_ScrollControlEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                // Advise is a COM call made while the provider's monitor is held; other add_ and
                // remove_ callers wait until it returns.
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_ScrollControlDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Teardown example: with one ScrollControl sink at index 0, nSize is 1, so the sink is
        /// removed and unadvised, the connection point is released, and both fields become null.
        /// The next add_ of any event then calls Init again.
        /// </summary>
        public void remove_ScrollControl(__GdViewerCnt_ScrollControlEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_ScrollControlDelegate != null && oSink.m_ScrollControlDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Registers a Rotation handler. Advise must succeed before the sink is stored, so the list
        /// never holds a sink without a cookie from a completed Advise.
        /// </summary>
        public void add_Rotation(__GdViewerCnt_RotationEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                // If this call throws, the steps below are skipped, and the lock is still released
                // by the finally block.
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_RotationDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Finds the sink by its Rotation field. The index where it sits reflects add_ order across
        /// all event kinds; for example, it is at index 2 if two other handlers were added first.
        /// </summary>
        public void remove_Rotation(__GdViewerCnt_RotationEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_RotationDelegate != null && oSink.m_RotationDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Each PageChange registration costs one Advise, so N handlers mean N separate connections
        /// on the same connection point rather than one connection shared between them.
        /// </summary>
        public void add_PageChange(__GdViewerCnt_PageChangeEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_PageChangeDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// If the same handler object was also added for another event, only the PageChange sink is
        /// affected, because the comparison reads m_PageChangeDelegate alone.
        /// </summary>
        public void remove_PageChange(__GdViewerCnt_PageChangeEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_PageChangeDelegate != null && oSink.m_PageChangeDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Registers a FileDrop handler. The cookie and the handler are both set before the sink
        /// appears in the list, and the lock keeps remove_ calls from seeing it half set up.
        /// </summary>
        public void add_FileDrop(__GdViewerCnt_FileDropEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_FileDropDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// A remove call for a handler that was never added walks the whole list without a match
        /// and leaves the connection point untouched, even when the list is not empty.
        /// </summary>
        public void remove_FileDrop(__GdViewerCnt_FileDropEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_FileDropDelegate != null && oSink.m_FileDropDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The handler goes into the sink's FilesDrop field. remove_FilesDrop compares that field,
        /// so it is the call that undoes this registration.
        /// </summary>
        public void add_FilesDrop(__GdViewerCnt_FilesDropEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_FilesDropDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Example: with handlers H1 then H2 added here, removing H2 scans index 0 (H1, not equal)
        /// and then index 1 (equal). It removes that sink and unadvises its cookie, while H1 keeps
        /// its connection.
        /// </summary>
        public void remove_FilesDrop(__GdViewerCnt_FilesDropEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_FilesDropDelegate != null && oSink.m_FilesDropDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Registers a PictureChange handler. PictureChange and PictureChanged use distinct fields
        /// and distinct add_/remove_ pairs, so a handler must be removed through the same pair that
        /// added it.
        /// </summary>
        public void add_PictureChange(__GdViewerCnt_PictureChangeEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_PictureChangeDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// The cookie passed to Unadvise is the one Advise returned when this exact sink was
        /// registered, so other connections on the same connection point stay active.
        /// </summary>
        public void remove_PictureChange(__GdViewerCnt_PictureChangeEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_PictureChangeDelegate != null && oSink.m_PictureChangeDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Registers a PictureChanged handler, reusing the shared connection point when one is
        /// already open; Init is skipped because m_ConnectionPoint is then non-null.
        /// </summary>
        public void add_PictureChanged(__GdViewerCnt_PictureChangedEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_PictureChangedDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Removes one PictureChanged registration. If other sinks remain, m_ConnectionPoint stays
        /// open and the list keeps them in their original order, since RemoveAt shifts later
        /// entries down by one.
        /// </summary>
        public void remove_PictureChanged(__GdViewerCnt_PictureChangedEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_PictureChangedDelegate != null && oSink.m_PictureChangedDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Stores a Display handler. As in the other add_ methods, an exception from Init or Advise
        /// reaches the caller after the finally block releases the lock.
        /// </summary>
        public void add_Display(__GdViewerCnt_DisplayEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_DisplayDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Teardown relies on nSize from before the removal: when nSize is 1 the list is now empty,
        /// so the connection point is released rather than left open with no sinks.
        /// </summary>
        public void remove_Display(__GdViewerCnt_DisplayEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_DisplayDelegate != null && oSink.m_DisplayDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// KeyPressControl handlers share the single connection point opened by Init with every
        /// other event kind; a sink is told apart only by which handler field the code here fills.
        /// </summary>
        public void add_KeyPressControl(__GdViewerCnt_KeyPressControlEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_KeyPressControlDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// A handler built from the same method and target compares equal, so callers may pass a
        /// newly created delegate for a method group rather than the original instance.
        /// </summary>
        public void remove_KeyPressControl(__GdViewerCnt_KeyPressControlEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_KeyPressControlDelegate != null && oSink.m_KeyPressControlDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A multicast delegate passed here is stored as one value in one sink and gets one cookie.
        /// </summary>
        public void add_KeyUpControl(__GdViewerCnt_KeyUpControlEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_KeyUpControlDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// A multicast delegate compares equal only to a delegate with the same invocation list, so
        /// passing just one of its parts finds no sink.
        /// </summary>
        public void remove_KeyUpControl(__GdViewerCnt_KeyUpControlEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_KeyUpControlDelegate != null && oSink.m_KeyUpControlDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Follows the same steps as the other add_ methods for KeyDownControl handlers; the cookie
        /// from Advise is what ties this sink to its COM connection.
        /// </summary>
        public void add_KeyDownControl(__GdViewerCnt_KeyDownControlEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_KeyDownControlDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Example: if the list holds only [KeyDown H], nSize is 1, so after Unadvise the
        /// connection point is released. A later add_KeyDownControl(H) then goes through Init again
        /// and receives a new cookie.
        /// </summary>
        public void remove_KeyDownControl(__GdViewerCnt_KeyDownControlEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_KeyDownControlDelegate != null && oSink.m_KeyDownControlDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Each MouseMoveControl handler costs one list entry and one open connection; the list
        /// grows by one on every call, whether or not the handler is a duplicate.
        /// </summary>
        public void add_MouseMoveControl(__GdViewerCnt_MouseMoveControlEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_MouseMoveControlDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// The loop ends without changes when no sink matches, including when the list holds only
        /// sinks of other kinds.
        /// </summary>
        public void remove_MouseMoveControl(__GdViewerCnt_MouseMoveControlEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_MouseMoveControlDelegate != null && oSink.m_MouseMoveControlDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Registers a ClickControl handler. The lock, the lazy Init and the order of Advise before
        /// storing are repeated in every add_ method, so a change to that sequence belongs in all
        /// of them.
        /// </summary>
        public void add_ClickControl(__GdViewerCnt_ClickControlEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_ClickControlDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Unadvise follows RemoveAt, so once this call finishes the removed sink can no longer be
        /// reached from the list, whether or not a teardown follows.
        /// </summary>
        public void remove_ClickControl(__GdViewerCnt_ClickControlEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_ClickControlDelegate != null && oSink.m_ClickControlDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Stores ClickMenu handlers in m_ClickMenuDelegate; the cookie from Advise is recorded on
        /// the sink before the handler.
        /// </summary>
        public void add_ClickMenu(__GdViewerCnt_ClickMenuEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_ClickMenuDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Example: with three sinks and ClickMenu H at index 1, index 0 fails the test and index 1
        /// matches. RemoveAt(1) shifts index 2 down, and because nSize 3 is above 1 the connection
        /// point stays.
        /// </summary>
        public void remove_ClickMenu(__GdViewerCnt_ClickMenuEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_ClickMenuDelegate != null && oSink.m_ClickMenuDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Registers a DblClickControl handler the same way as the other add_ methods.
        /// </summary>
        public void add_DblClickControl(__GdViewerCnt_DblClickControlEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_DblClickControlDelegate = NewEvent;
                // The list is non-null at this Add because Init creates it together with the
                // connection point, and teardown clears the two only together.
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// If a handler added once is removed twice, the first call removes its sink and the second
        /// finds no match, or a null list, and does nothing.
        /// </summary>
        public void remove_DblClickControl(__GdViewerCnt_DblClickControlEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_DblClickControlDelegate != null && oSink.m_DblClickControlDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Appends a MouseDownControl sink at the end of the list, after sinks of any event added
        /// earlier; positions do not depend on event kind.
        /// </summary>
        public void add_MouseDownControl(__GdViewerCnt_MouseDownControlEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_MouseDownControlDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Only the first matching MouseDownControl sink is removed; any later sink with an equal
        /// handler stays connected until another call removes it.
        /// </summary>
        public void remove_MouseDownControl(__GdViewerCnt_MouseDownControlEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_MouseDownControlDelegate != null && oSink.m_MouseDownControlDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Registers a MouseUpControl handler. Advise connects the sink to the same connection
        /// point used by all other sinks, which is released only when the last sink of any event is
        /// removed.
        /// </summary>
        public void add_MouseUpControl(__GdViewerCnt_MouseUpControlEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_MouseUpControlDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Tests the list rather than the connection point for null. Teardown clears both together,
        /// so either test tells whether any sinks exist.
        /// </summary>
        public void remove_MouseUpControl(__GdViewerCnt_MouseUpControlEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_MouseUpControlDelegate != null && oSink.m_MouseUpControlDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Registers a MouseWheelControl handler in the same order-dependent steps: create the
        /// connection if needed, Advise, store the cookie and the handler, then append.
        /// </summary>
        public void add_MouseWheelControl(__GdViewerCnt_MouseWheelControlEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_MouseWheelControlDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Example: after adding MouseWheel H and then Paint P, removing P and then H behaves as
        /// follows. The first call sees nSize 2 and keeps the connection, and the second sees nSize
        /// 1 and releases it.
        /// </summary>
        public void remove_MouseWheelControl(__GdViewerCnt_MouseWheelControlEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_MouseWheelControlDelegate != null && oSink.m_MouseWheelControlDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Each ResizeControl registration advises a new sink, so the number of open connections
        /// equals the number of entries in the list.
        /// </summary>
        public void add_ResizeControl(__GdViewerCnt_ResizeControlEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_ResizeControlDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// After a teardown, the next add_ of any event runs Init again, which asks
        /// m_ConnectionPointContainer for the connection point anew and creates a new list.
        /// </summary>
        public void remove_ResizeControl(__GdViewerCnt_ResizeControlEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_ResizeControlDelegate != null && oSink.m_ResizeControlDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Registers a PaintControl handler. The lock object is the instance itself, so any other
        /// code that locks on this provider also contends with these calls.
        /// </summary>
        public void add_PaintControl(__GdViewerCnt_PaintControlEventHandler NewEvent)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    Init();
                __GdViewerCnt_SinkHelper oSink = new __GdViewerCnt_SinkHelper();
                Int32 nCookie = 0;
                m_ConnectionPoint.Advise(oSink, out nCookie);
                oSink.m_dwCookie = nCookie;
                oSink.m_PaintControlDelegate = NewEvent;
                m_aEventSinkHelpers.Add(oSink);
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Its matching, removal, Unadvise and teardown steps are the same as in the other remove_
        /// methods; only the m_PaintControlDelegate field it compares differs.
        /// </summary>
        public void remove_PaintControl(__GdViewerCnt_PaintControlEventHandler eventHandler)
        {
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if (m_aEventSinkHelpers != null)
                {
                    Int32 nSize = m_aEventSinkHelpers.Count;
                    for (Int32 i = 0; i < nSize; i++)
                    {
                        __GdViewerCnt_SinkHelper oSink = (__GdViewerCnt_SinkHelper)m_aEventSinkHelpers[i];
                        if (oSink.m_PaintControlDelegate != null && oSink.m_PaintControlDelegate.Equals(eventHandler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(oSink.m_dwCookie);
                            if (nSize <= 1)	//The list is empty now, release references
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(this);
            }
        }
        /// <summary>
        /// Only stores the container, so no COM call happens until the first add_. A pContainer
        /// that does not implement IConnectionPointContainer makes the cast throw
        /// InvalidCastException here.
        /// </summary>
        public __GdViewerCnt_EventProvider(object pContainer) : base()
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pContainer;
        }
        
        /// <summary>
        /// Runs the instance's non-public Finalize method, found by reflection on its runtime type,
        /// so disposal and finalization share one cleanup path. SuppressFinalize then stops the
        /// garbage collector from running that path a second time.
        /// </summary>
        public void Dispose()
        {            
            // NonPublic and Instance are both needed because Finalize is a protected instance
            // method; Invoke passes no arguments.
            GetType().GetMethod("Finalize", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(this, null);
            // Called only after the cleanup above has returned, so the object is not left without
            // either cleanup if Finalize throws.
            System.GC.SuppressFinalize(this);
        }
    }
}
