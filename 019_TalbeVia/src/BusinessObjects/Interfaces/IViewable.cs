/*
 * Declares a serializable viewable event delegate and the events a viewable keyed object raises:
 * Changing and Changed, Deleting and Deleted, plus object change and GUID change notifications.
 */
using System;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Security;

namespace TalbeVia.BusinessObjects.Interfaces
{
    [Serializable]
    public delegate void ViewableEventHandler(object sender, ViewableEventArgs e);
    
    public interface IViewable : IMultiKeyObject
    {
        event ViewableEventHandler Changed;
        event ObjectChangedEventHandler ObjectChanged;
        event ViewableEventHandler Changing;
        event ViewableEventHandler Deleted;
        event ViewableEventHandler Deleting;
        event GuidChangedEventHandler GuidChanged;    
    }
}
