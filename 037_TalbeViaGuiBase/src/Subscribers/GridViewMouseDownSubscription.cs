/*
 * Attaches a WinForms MouseEventHandler to the MouseDown event of a DevExpress GridView and
 * detaches it again, as the pair of overrides the DisposableSubscription base declares.
 */
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;


namespace TalbeVia.GuiBase.Subscribers
{
    /// <summary>
    /// Подписка для <see cref="BaseView.MouseDown"/>
    /// </summary>
    public sealed class GridViewMouseDownSubscription : DisposableSubscription<GridView, MouseEventHandler>
    {
        /// <summary>
        /// No weakRef overload; the base gets only the source and the handler.
        /// </summary>
        public GridViewMouseDownSubscription(GridView source, MouseEventHandler handler) 
            : base(source, handler)
        {
        }

        protected override void Subscribe(GridView source, MouseEventHandler handler)
        {
            source.MouseDown += handler;
        }

        protected override void Unsubscribe(GridView source, MouseEventHandler handler)
        {
            source.MouseDown -= handler;
        }
    }
}
