/*
 * Exposes a COM object's connection-point events as .NET events. Each subscription to any of the
 * twenty-five events advises the connection point with a new sink helper that carries the handler.
 * Each unsubscription finds that helper, unadvises it by its cookie and drops it from the list.
 * The wrapped object is stored as an IConnectionPointContainer at construction. The connection
 * point and the helper list are created by Init only on the first add, and both are released and
 * nulled when the last helper is removed, so a later add starts over. Every add and remove
 * accessor locks the same instance, so they run one at a time.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using GdPicturePro5;
namespace GdPicturePro5
{
  [ComVisible(false)]
  [DebuggerStepThrough()]
  [DebuggerNonUserCode()]
  internal sealed partial class __GdViewer_EventProvider
    : __GdViewer_Event, System.IDisposable
  {
    #region  // Private 
    
    /// <summary>
    /// Set once by the constructor and never cleared. This lets Init look the connection point up
    /// again after a full teardown in remove.
    /// </summary>
    private IConnectionPointContainer m_ConnectionPointContainer;
    /// <summary>
    /// Holds one sink helper per successful add, in subscription order across all events. It is
    /// null before the first add and after the last helper is removed, which is why remove tests it
    /// for null before reading Count.
    /// </summary>
    private ArrayList m_aEventSinkHelpers;
    /// <summary>
    /// The single connection point that every add advises. Null means it is not yet initialized or
    /// has been torn down, and each add accessor uses exactly that test to decide whether to call
    /// Init.
    /// </summary>
    private IConnectionPoint m_ConnectionPoint;
    
    /// <summary>
    /// Must run before any Advise. It resolves the connection point from the container and creates
    /// an empty helper list. It is reached only from add accessors, under their lock, when
    /// m_ConnectionPoint is null, so the two fields are set together here and nulled together in
    /// remove.
    /// </summary>
    private void Init()
    {
      // Receives the out parameter of the lookup. It is copied into the field only after
      // FindConnectionPoint returns.
      IConnectionPoint pcpTmp = null;
      
      // The interface ID passed to FindConnectionPoint. It selects which outgoing interface's
      // connection point the container returns, so every event in this class shares that one
      // connection point.
      Guid GUID = new Guid(0xc6bc22e2,0xfc7d,0x4c19,0xb5,0xd0,0xa0,0xae,0xde,0x72,0x01,0xb9);
      
      // The ComTypes declaration turns a failing HRESULT into an exception. If the lookup fails,
      // the field stays null, no list is created, and the calling add accessor throws before
      // touching the list.
      m_ConnectionPointContainer.FindConnectionPoint(ref GUID,out pcpTmp);
      m_ConnectionPoint = pcpTmp;
      // A new list is made on each Init. Init runs only when the connection point is null, and
      // remove nulls the connection point together with the list, so no live helpers are dropped
      // here.
      m_aEventSinkHelpers = new ArrayList();
    }
    
    #endregion
    
    #region  __GdViewer_Event Members
    
    /// <summary>
    /// Each event block below follows one pattern and differs only in which helper delegate field
    /// it sets and tests. Add advises a new helper and appends it. Remove unadvises and drops the
    /// first helper whose field equals the handler.
    /// </summary>
    public event __GdViewer_PdfPasswordRequestEventHandler PdfPasswordRequest
    {
      // Returns only after the handler's helper is connected. If Init or Advise throws, no new
      // helper is appended.
      add
      {
        // Locks the provider itself. Every add and remove in this class takes this same lock, so
        // changes to the shared list and connection point never interleave, even across different
        // events.
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          // Lazy setup: the first subscription, or the first one after the last helper was
          // removed, creates the connection point and the list.
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          // A new helper is created for every subscription, even for a handler that was already
          // added. Adding the same handler twice therefore yields two helpers and two COM
          // connections.
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          // Advise registers the helper as a sink and returns the cookie that Unadvise needs
          // later. If Advise throws, the helper is never stored and the list is unchanged.
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          // The cookie is the only way remove can undo this Advise, so it has to be kept on the
          // helper.
          pEventSinkHelper.m_dwCookie = pdwCookie;
          // Only this one delegate field is set on the new helper, and its other event fields stay
          // null. That is how remove tells apart helpers for different events.
          pEventSinkHelper.m_PdfPasswordRequestDelegate = value;
          // Appending after Advise succeeds keeps the list in step with the connections that
          // actually exist.
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      // Does nothing if there is no subscription or no helper matches. Otherwise it removes
      // exactly one helper: the first match in list order.
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          // Null means the provider was never initialized or has been torn down, so there is
          // nothing to unadvise.
          if (m_aEventSinkHelpers != null)
          {
            // The count is read before any removal. The teardown test below uses this original
            // value, not the count after removal.
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            // Guards the do-while loop, which would otherwise read index 0 of an empty list.
            if (0 < lEventSinkHelpersCount)
            {
              do {
                // Only the add accessors put entries in this list, and each entry is a sink
                // helper, so this cast holds for every element.
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                // Helpers created for other events have this field null and are skipped.
                if (pEventSinkHelper.m_PdfPasswordRequestDelegate != null)
                {
                  // Delegate equality compares the target and the method, and the whole invocation
                  // list for multicast delegates. A new delegate built from the same method and
                  // instance matches the one that was added.
                  if (pEventSinkHelper.m_PdfPasswordRequestDelegate.Equals(value))
                  {
                    // The loop breaks right after RemoveAt, so the index shift that RemoveAt
                    // causes never makes the scan skip an entry.
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    // Uses the stored cookie to end only this helper's connection. Other helpers
                    // stay connected.
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    // Worked case: with helpers [A, B] the captured count is 2, so removing A
                    // leaves B and the connection point stays in use. With only [A] the count is
                    // 1, and the code falls through to release everything.
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    // Releases the runtime callable wrapper reference to the connection point once
                    // no helper depends on it.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    // Both fields are cleared together, so the next add sees null and runs Init,
                    // which rebuilds them from the container that is still held.
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                // Advances only when this entry did not match. A match always leaves the loop
                // through one of the breaks.
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_PrintPageDelegate. Teardown depends on the total number of helpers, so PrintPage
    /// helpers share the connection point with handlers for every other event.
    /// </summary>
    public event __GdViewer_PrintPageEventHandler PrintPage
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_PrintPageDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_PrintPageDelegate != null)
                {
                  if (pEventSinkHelper.m_PrintPageDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    // Example: PrintPage handler P is added, then ZoomChange handler Z. Removing P
                    // reads count 2 here and breaks, so Z stays advised on the same connection
                    // point.
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_DataReceivedDelegate. Subscribing the same handler twice appends two helpers with
    /// different cookies. Each remove takes out only the first of them in list order, so it takes
    /// two removes to end both connections.
    /// </summary>
    public event __GdViewer_DataReceivedEventHandler DataReceived
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_DataReceivedDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_DataReceivedDelegate != null)
                {
                  if (pEventSinkHelper.m_DataReceivedDelegate.Equals(value))
                  {
                    // The helper leaves the list before Unadvise runs. If Unadvise throws, the
                    // helper is already gone from the list and the exception propagates out of the
                    // lock.
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_ZoomChangeDelegate. Removing a handler that was never added scans the whole list,
    /// finds no match, and leaves the list, the cookies and the connection point untouched.
    /// </summary>
    public event __GdViewer_ZoomChangeEventHandler ZoomChange
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          // Advise runs while the lock is held, so the cookie and the append finish before any
          // other add or remove on this provider can start.
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_ZoomChangeDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_ZoomChangeDelegate != null)
                {
                  if (pEventSinkHelper.m_ZoomChangeDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_BeforeZoomChangeDelegate. This field is separate from ZoomChange's, so neither
    /// event's remove ever matches a helper created for the other.
    /// </summary>
    public event __GdViewer_BeforeZoomChangeEventHandler BeforeZoomChange
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_BeforeZoomChangeDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_BeforeZoomChangeDelegate != null)
                {
                  if (pEventSinkHelper.m_BeforeZoomChangeDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    // Compared with the count captured before RemoveAt. A value of 1 means the
                    // list has just become empty.
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_ScrollControlDelegate. Worked order: add S1, add S2, remove S1 (count 2, break),
    /// remove S2 (count 1, release and null both fields). A later add S3 then runs Init again and
    /// gets a new list and a new connection point lookup.
    /// </summary>
    public event __GdViewer_ScrollControlEventHandler ScrollControl
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_ScrollControlDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_ScrollControlDelegate != null)
                {
                  if (pEventSinkHelper.m_ScrollControlDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    // Unadvise runs while m_ConnectionPoint is still set. On the last-helper path
                    // the release comes after this call, so the cookie is never used on a released
                    // reference.
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_RotationDelegate. If add receives a null handler, it still advises a helper whose
    /// field is null. Remove never matches such a helper because of the null check, so that helper
    /// stays in the list.
    /// </summary>
    public event __GdViewer_RotationEventHandler Rotation
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_RotationDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_RotationDelegate != null)
                {
                  if (pEventSinkHelper.m_RotationDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    // The cookie from the Advise in this event's add accessor selects which
                    // connection ends.
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_PageChangeDelegate. Helpers for every event share one list, so the scan in remove
    /// takes time in proportion to all subscriptions, not just PageChange ones.
    /// </summary>
    public event __GdViewer_PageChangeEventHandler PageChange
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_PageChangeDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_PageChangeDelegate != null)
                {
                  if (pEventSinkHelper.m_PageChangeDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    // Example: only a PageChange handler is subscribed. The count is 1, so after
                    // Unadvise the connection point is released and the provider returns to its
                    // state before Init.
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_FileDropDelegate, which is distinct from the FilesDrop field below. Each event's
    /// remove inspects only its own field.
    /// </summary>
    public event __GdViewer_FileDropEventHandler FileDrop
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          // Each add makes its own Advise call, so three FileDrop handlers register three sinks on
          // the same connection point, each with its own cookie.
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_FileDropDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_FileDropDelegate != null)
                {
                  if (pEventSinkHelper.m_FileDropDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_FilesDropDelegate. Matching is by delegate value, not by reference, so removing
    /// with a newly built delegate for the same method and target finds the helper made by an
    /// earlier add.
    /// </summary>
    public event __GdViewer_FilesDropEventHandler FilesDrop
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_FilesDropDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                // Testing for null first also avoids calling Equals on a null field, which would
                // throw.
                if (pEventSinkHelper.m_FilesDropDelegate != null)
                {
                  if (pEventSinkHelper.m_FilesDropDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_PictureChangeDelegate. If a multicast delegate was added, remove must be given a
    /// delegate with an equal invocation list. Removing one of its parts on its own does not match.
    /// </summary>
    public event __GdViewer_PictureChangeEventHandler PictureChange
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_PictureChangeDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_PictureChangeDelegate != null)
                {
                  if (pEventSinkHelper.m_PictureChangeDelegate.Equals(value))
                  {
                    // List removal and Unadvise both happen inside the lock, so no add can see the
                    // helper gone while its connection is still active.
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_PictureChangedDelegate, a different field from the one PictureChange uses above.
    /// </summary>
    public event __GdViewer_PictureChangedEventHandler PictureChanged
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_PictureChangedDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_PictureChangedDelegate != null)
                {
                  if (pEventSinkHelper.m_PictureChangedDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    // ReleaseComObject lowers the wrapper's reference count. The field is nulled
                    // right after, so nothing here uses the released wrapper again.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_DisplayDelegate. The add path needs m_aEventSinkHelpers to be non-null whenever
    /// m_ConnectionPoint is. That holds because Init sets both fields and the teardown in remove
    /// clears both.
    /// </summary>
    public event __GdViewer_DisplayEventHandler Display
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_DisplayDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            // A non-null but empty list occurs when Init ran and the Advise after it threw. In
            // that case this test skips the loop.
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_DisplayDelegate != null)
                {
                  if (pEventSinkHelper.m_DisplayDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_KeyPressControlDelegate. The shared lock serializes subscriptions from different
    /// threads, so two first-time adds cannot both run Init: the second sees the connection point
    /// already set.
    /// </summary>
    public event __GdViewer_KeyPressControlEventHandler KeyPressControl
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_KeyPressControlDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_KeyPressControlDelegate != null)
                {
                  if (pEventSinkHelper.m_KeyPressControlDelegate.Equals(value))
                  {
                    // Index example: with helpers [X, K, Y] and K matching at index 1, RemoveAt(1)
                    // leaves [X, Y]. The loop exits at once, so the shifted Y is neither skipped
                    // nor checked again.
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_KeyUpControlDelegate. The list is in subscription order across all events, so the
    /// earliest matching KeyUpControl helper is the one unadvised.
    /// </summary>
    public event __GdViewer_KeyUpControlEventHandler KeyUpControl
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          // The helper for this subscription carries only this handler. Its cookie is stored
          // before it joins the list, so every listed helper has a valid cookie.
          pEventSinkHelper.m_KeyUpControlDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_KeyUpControlDelegate != null)
                {
                  if (pEventSinkHelper.m_KeyUpControlDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_KeyDownControlDelegate. Teardown is triggered only by the last helper of any
    /// event, so removing the final KeyDownControl handler leaves the connection point held while
    /// other events still have subscribers.
    /// </summary>
    public event __GdViewer_KeyDownControlEventHandler KeyDownControl
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_KeyDownControlDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_KeyDownControlDelegate != null)
                {
                  if (pEventSinkHelper.m_KeyDownControlDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_MouseMoveControlDelegate. Every add and remove makes a COM call to Advise or
    /// Unadvise, so each resubscription costs a connection rather than a delegate combine.
    /// </summary>
    public event __GdViewer_MouseMoveControlEventHandler MouseMoveControl
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_MouseMoveControlDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_MouseMoveControlDelegate != null)
                {
                  // Example: handler M is added twice, giving helpers [M1, M2]. The first remove
                  // matches M1 at index 0 with count 2 and breaks, leaving M2 connected.
                  if (pEventSinkHelper.m_MouseMoveControlDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_ClickControlDelegate. A remove with no earlier add on this provider finds the
    /// helper list null and returns at once, without calling Init or touching the container.
    /// </summary>
    public event __GdViewer_ClickControlEventHandler ClickControl
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_ClickControlDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_ClickControlDelegate != null)
                {
                  if (pEventSinkHelper.m_ClickControlDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    // The connection point stays held for the remaining helpers whenever the count
                    // check below breaks.
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_ClickMenuDelegate. After a full teardown the container field still holds the
    /// wrapped object, which lets a new subscription rebuild the connection point through Init.
    /// </summary>
    public event __GdViewer_ClickMenuEventHandler ClickMenu
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_ClickMenuDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_ClickMenuDelegate != null)
                {
                  if (pEventSinkHelper.m_ClickMenuDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    // Nulling the connection point is what makes the next add call Init. If it
                    // stayed set, add would advise on a released wrapper.
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_DblClickControlDelegate, kept in its own field, separate from the one
    /// ClickControl uses. Removing a handler from one of these events never unadvises a helper of
    /// the other.
    /// </summary>
    public event __GdViewer_DblClickControlEventHandler DblClickControl
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_DblClickControlDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_DblClickControlDelegate != null)
                {
                  if (pEventSinkHelper.m_DblClickControlDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_MouseDownControlDelegate. Add works in a fixed order: Init if needed, create the
    /// helper, Advise, store the cookie, set the delegate, append. This order keeps the list
    /// limited to helpers that were advised successfully.
    /// </summary>
    public event __GdViewer_MouseDownControlEventHandler MouseDownControl
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_MouseDownControlDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_MouseDownControlDelegate != null)
                {
                  if (pEventSinkHelper.m_MouseDownControlDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_MouseUpControlDelegate. The lock is held across the COM calls, so a slow Advise
    /// or Unadvise blocks every other subscription change on this provider until it returns.
    /// </summary>
    public event __GdViewer_MouseUpControlEventHandler MouseUpControl
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_MouseUpControlDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_MouseUpControlDelegate != null)
                {
                  if (pEventSinkHelper.m_MouseUpControlDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_MouseWheelControlDelegate. Example: with five helpers across several events and
    /// this handler at index 3, the scan checks indices 0 to 3, removes index 3, unadvises its
    /// cookie, and breaks because the captured count 5 is above 1.
    /// </summary>
    public event __GdViewer_MouseWheelControlEventHandler MouseWheelControl
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_MouseWheelControlDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_MouseWheelControlDelegate != null)
                {
                  if (pEventSinkHelper.m_MouseWheelControlDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_ResizeControlDelegate. A remove that matches the last remaining helper resets the
    /// provider fully, so a later add makes a new FindConnectionPoint call on the container.
    /// </summary>
    public event __GdViewer_ResizeControlEventHandler ResizeControl
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_ResizeControlDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_ResizeControlDelegate != null)
                {
                  if (pEventSinkHelper.m_ResizeControlDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Keyed on m_PaintControlDelegate. Like the other events, remove neither reports nor throws
    /// when nothing matched.
    /// </summary>
    public event __GdViewer_PaintControlEventHandler PaintControl
    {
      add
      {
        lock (this)
        {
          __GdViewer_SinkHelper pEventSinkHelper;
          int pdwCookie;
          
          if (m_ConnectionPoint == null)
          {
            Init();
          }
          
          pEventSinkHelper = new __GdViewer_SinkHelper();
          
          pdwCookie = 0;
          m_ConnectionPoint.Advise(pEventSinkHelper,out pdwCookie);
          pEventSinkHelper.m_dwCookie = pdwCookie;
          pEventSinkHelper.m_PaintControlDelegate = value;
          m_aEventSinkHelpers.Add(pEventSinkHelper);
        }
      }
      
      remove
      {
        lock (this)
        {
          int lEventSinkHelpersCounter;
          int lEventSinkHelpersCount;
          __GdViewer_SinkHelper pEventSinkHelper;
          
          if (m_aEventSinkHelpers != null)
          {
            lEventSinkHelpersCount = m_aEventSinkHelpers.Count;
            lEventSinkHelpersCounter = 0;
            if (0 < lEventSinkHelpersCount)
            {
              do {
                pEventSinkHelper = (__GdViewer_SinkHelper) m_aEventSinkHelpers[lEventSinkHelpersCounter];
                if (pEventSinkHelper.m_PaintControlDelegate != null)
                {
                  if (pEventSinkHelper.m_PaintControlDelegate.Equals(value))
                  {
                    m_aEventSinkHelpers.RemoveAt(lEventSinkHelpersCounter);
                    m_ConnectionPoint.Unadvise(pEventSinkHelper.m_dwCookie);
                    if (lEventSinkHelpersCount > 1)
                    {
                      break;
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                    
                    break;
                  }
                }
                
                lEventSinkHelpersCounter++;
              } while (lEventSinkHelpersCounter < lEventSinkHelpersCount);
            }
          }
        }
      }
    }
    
    #endregion
    
    #region  Constructor, destructor, and finalizer
    
    /// <summary>
    /// Only stores the wrapped object. No connection point call is made until the first event
    /// subscription triggers Init.
    /// </summary>
    public __GdViewer_EventProvider(object TypedObjectToWrap)
    {
      // The cast queries the object for IConnectionPointContainer and throws InvalidCastException
      // if it is not supported, so an unsuitable object fails here rather than on the first
      // subscription.
      m_ConnectionPointContainer = (IConnectionPointContainer) TypedObjectToWrap;
    }
    
    /// <summary>
    /// Runs finalization on demand instead of waiting for the garbage collector.
    /// </summary>
    public void Dispose()
    {
      // Reflection looks up an instance, non-public method named Finalize on the runtime type and
      // invokes it on this instance with no arguments.
      GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
      // Suppresses finalization so the garbage collector does not run the finalizer again later.
      // If the invoked method throws, Invoke wraps the error in a TargetInvocationException and
      // this line is not reached.
      System.GC.SuppressFinalize(this);
    }
    
    #endregion
  }
}
