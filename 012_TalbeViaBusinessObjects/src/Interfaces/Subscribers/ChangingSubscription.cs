/*
 * Binds a handler to the source's Changing event. It overrides the Subscribe and Unsubscribe hooks
 * of ViewableObjectSubscription, and the base class decides when they are called.
 */
namespace TalbeVia.BusinessObjects.Interfaces.Subscribers
{
   public sealed class ChangingSubscription : ViewableObjectSubscription
   {
      public ChangingSubscription(IDocumentViewDocument source, ViewableEventHandler handler) : base(source, handler)
      {
      }

      protected override void Subscribe(IDocumentViewDocument source, ViewableEventHandler handler)
      {
         source.Changing += handler;
      }


      protected override void Unsubscribe(IDocumentViewDocument source, ViewableEventHandler handler)
      {
         // Removing a handler that is not attached leaves the event unchanged.
         source.Changing -= handler;
      }
   }
}
