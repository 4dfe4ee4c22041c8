using DevExpress.XtraBars;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// Подписка для <see cref="BarItem.ItemClick"/>
    /// </summary>
    public sealed class ItemClickSubscription : DisposableSubscription<BarItem, ItemClickEventHandler>
    {
        /// <summary>
        /// c-tor
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        public ItemClickSubscription(BarItem source, ItemClickEventHandler handler)
            : base(source, handler)
        {
        }

        /// <summary>
        /// c-tor
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        /// <param name="weakRef"></param>
        public ItemClickSubscription(BarItem source, ItemClickEventHandler handler, bool weakRef)
            : base(source, handler, weakRef)
        {
        }

        #region Overrides
        /// <summary>
        /// Subscribe on <paramref name="source"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        protected override void Subscribe(BarItem source, ItemClickEventHandler handler)
        {
            // Adds the handler to ItemClick of the given bar item. Disposing the subscription
            // removes it again.
            source.ItemClick += handler;
        }

        /// <summary>
        /// Unsubscribe on <paramref name="source"/>
        /// </summary>
        /// <param name="source"></param>
        /// <param name="handler"></param>
        protected override void Unsubscribe(BarItem source, ItemClickEventHandler handler)
        {
            // Removes the same handler instance that Subscribe added.
            source.ItemClick -= handler;
        }

        #endregion
    }
}
