/*
 * A factory creates a notificator for a document list, which raises NewObjects with a caption
 * fragment and a count. The notificator is IDisposable, so its owner should dispose it.
 */
using System;

using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface INewObjectNotificationFactory
    {
        INewObjectNotificator CreateNotificator(IDocumentViewDocument list);
    }

    public interface INewObjectNotificator : IDisposable
    {
        event EventHandler<NotifiedNewObjectsEventArgs> NewObjects;
    }

    public partial class NotifiedNewObjectsEventArgs : EventArgs
    {
        public string NodeCaptionPart { get; set; }
        /// <summary>
        /// Unsigned, so the reported count can never be negative.
        /// </summary>
        public uint Value { get; set; }

        public NotifiedNewObjectsEventArgs(string nodeCaptionPart, uint newValue)
        {
            NodeCaptionPart = nodeCaptionPart;
            Value = newValue;
        }
    }
}
