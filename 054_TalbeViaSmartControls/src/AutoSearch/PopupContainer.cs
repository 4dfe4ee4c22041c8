/*
 * Shows a borderless drop-down list of auto-search items under an editor supplied as an
 * ISearchableControl, and reports the item the user picks through ItemSelected. ShowPopup attaches
 * the list handlers and the editor's KeyDown, places the popup under the editor and opens it;
 * HidePopup reverses all of that, so the two are called in pairs. SetItems feeds the list through
 * a BindingSource, and the arrow keys, pressed in the list or in the editor, move that source's
 * position. Enter, Tab or a left click raise ItemSelected with the current row and clear the
 * selection, while Escape hides the popup.
 */
namespace TalbeVia.SmartControls.AutoSearch
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;
    using DevExpress.XtraBars;
    using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
    using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
    using log4net;
    using DevExpress.XtraEditors;

    public partial class PopupContainer : Component, IPopupContainer
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// True except while HidePopup closes the container, so a CloseUp caused by that call does
        /// not raise Closed.
        /// </summary>
        private bool _raiseClosed;

        /// <summary>
        /// Editor given to the last ShowPopup; Escape uses it to hide the popup, and HidePopup sets
        /// it back to null.
        /// </summary>
        private ISearchableControl _adapter;

        #region Properties

        /// <summary>
        /// Pass-through to the container's CloseOnOuterMouseClick; Init sets it to true.
        /// </summary>
        [Category(@"2. Отображение всплывающего окна")]
        [Description(@"Закрытие при клике вне списка")]
        public bool CloseOnOuterClick
        {
            get
            {
                return popupControlContainerItems.CloseOnOuterMouseClick;
            }
            set
            {
                popupControlContainerItems.CloseOnOuterMouseClick = value;
            }
        }

        /// <summary>
        /// Width and Height read and write the popup container's size directly; the designer starts
        /// it at 200 by 100.
        /// </summary>
        [Category(@"2. Отображение всплывающего окна")]
        [Description(@"Ширина всплывающего окна")]
        public int Width
        {
            get
            {
                return popupControlContainerItems.Width;
            }
            set
            {
                popupControlContainerItems.Width = value;
            }
        }

        [Category(@"2. Отображение всплывающего окна")]
        [Description(@"Высота всплывающего окна")]
        public int Height
        {
            get
            {
                return popupControlContainerItems.Height;
            }
            set
            {
                popupControlContainerItems.Height = value;
            }
        }

        /// <summary>
        /// Extra gap in pixels between the editor's bottom edge and the popup's top, used by
        /// ShowPopup; Init sets it to 12.
        /// </summary>
        [Description(@"Смещение относительно текстового редактора")]
        [Category(@"2. Отображение всплывающего окна")]
        public int OffsetY { get; set; }

        #endregion

        #region Constructor

        public PopupContainer()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Adding itself to the container first lets that container dispose this component along
        /// with the others.
        /// </summary>
        public PopupContainer(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Disposes the designer components and detaches the list and container handlers; the
        /// handler on an adapter's KeyDown is removed only by HidePopup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                Unsubscribe();
            }

            base.Dispose(disposing);
        }

        private void Init()
        {
            _raiseClosed = true;
            // The designer creates the list but does not place it in the popup, so it is added
            // here; its Fill dock then sizes it to the popup.
            popupControlContainerItems.Controls.Add(listSearchItems);
            OffsetY = 12;
            CloseOnOuterClick = true;
            // Hot tracking selects the row under the pointer, so that row is already selected when
            // MouseDown picks it.
            listSearchItems.HotTrackItems = true;
            listSearchItems.HotTrackSelectMode = HotTrackSelectMode.SelectItemOnHotTrack;
            // The list shows items in the order given to SetItems, so arrow keys moving the binding
            // source follow the on-screen order.
            listSearchItems.SortOrder = SortOrder.None;
        }

        /// <summary>
        /// Called by ShowPopup; each call adds the handlers again, so it has to be balanced by the
        /// Unsubscribe inside HidePopup to keep one of each attached.
        /// </summary>
        private void Subscribe()
        {
            listSearchItems.MouseDown += listSearchItems_MouseDown;
            popupControlContainerItems.CloseUp += popupControlContainerItems_CloseUp;
            listSearchItems.GotFocus += listSearchItems_GotFocus;
            listSearchItems.LostFocus += listSearchItems_LostFocus;
            listSearchItems.KeyDown += listSearchItems_KeyDown;
        }

        private void Unsubscribe()
        {
            listSearchItems.MouseDown -= listSearchItems_MouseDown;
            popupControlContainerItems.CloseUp -= popupControlContainerItems_CloseUp;
            listSearchItems.GotFocus -= listSearchItems_GotFocus;
            listSearchItems.LostFocus -= listSearchItems_LostFocus;
            listSearchItems.KeyDown -= listSearchItems_KeyDown;
        }
        #endregion


        #region Обработчики событий

        /// <summary>
        /// Handles keys from the list itself and, after ShowPopup, from the editor's KeyDown;
        /// setting Handled on Down, Up, Tab and Enter tells the adapter the key was consumed.
        /// </summary>
        private void listSearchItems_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Down:

                    if (IsOpen)
                    {
                        e.Handled = true;
                        MoveNext();
                    }

                    break;


                case Keys.Up:

                    if (IsOpen)
                    {
                        e.Handled = true;
                        MovePrevious();
                    }

                    break;


                // Hides for the editor stored by ShowPopup, whether or not the popup is open.
                case Keys.Escape:
                    HidePopup(_adapter);
                    break;

                // Tab and Enter pick the current row only while open, so with the popup closed
                // they keep their normal meaning in the editor.
                case Keys.Tab:
                case Keys.Enter:

                    if (IsOpen)
                    {
                        e.Handled = true;
                        RaiseSelectedItem();
                    }

                    break;
            }
        }

        private void listSearchItems_LostFocus(object sender, EventArgs e)
        {
            if (LostFocus != null)
            {
                LostFocus(sender, e);
            }
        }

        private void listSearchItems_GotFocus(object sender, EventArgs e)
        {
            if (GotFocus != null)
            {
                GotFocus(sender, e);
            }
        }

        /// <summary>
        /// Closed is raised only for closings not started by HidePopup, which clears _raiseClosed
        /// around its own calls.
        /// </summary>
        private void popupControlContainerItems_CloseUp(object sender, EventArgs e)
        {
            if (!_raiseClosed)
            {
                return;
            }

            if (Closed != null)
            {
                Closed(sender, e);
            }
        }

        /// <summary>
        /// Only the left button selects; right or middle clicks leave the list as it is.
        /// </summary>
        private void listSearchItems_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                RaiseSelectedItem();
            }
        }
        #endregion

        #region Implementation of ISelectableControl

        [Browsable(false)]
        public bool IsFocused
        {
            get
            {
                return listSearchItems.Focused;
            }
        }

        [Category(@"3. События потери/приобретения фокуса ввода")]
        [Description(@"Происходит при приобретении фокуса ввода")]
        public event EventHandler GotFocus;

        [Description(@"Происходит при потере фокуса ввода")]
        [Category(@"3. События потери/приобретения фокуса ввода")]
        public event EventHandler LostFocus;

        [Browsable(false)]
        public IAutoSearchItem CurrentItem
        {
            get
            {
                // Null when no row is selected or the selected row is not an IAutoSearchItem.
                return listSearchItems.SelectedItem as IAutoSearchItem;
            }
        }

        /// <summary>
        /// Вызывается, когда необходимо "выбрать" элемент из списка
        /// </summary>
        public void RaiseSelectedItem()
        {
            // The item is read before the selection is cleared, because afterwards SelectedItem no
            // longer returns it; handlers receive null if nothing was selected.
            IAutoSearchItem itemToSelect = CurrentItem;
            listSearchItems.SelectedIndex = -1;

            if (ItemSelected != null)
            {
                ItemSelected(this, new AutoSearchSelectionEventArgs(itemToSelect));
            }
        }

        /// <summary>
        /// Undoes ShowPopup: detaches the editor's KeyDown, forgets the adapter, closes and hides
        /// the container without raising Closed, then detaches the list handlers.
        /// </summary>
        public void HidePopup(ISearchableControl adapter)
        {
            _log.Debug(@"HidePopup");
            adapter.KeyDown -= listSearchItems_KeyDown;
            _adapter = null;
            _raiseClosed = false;
            popupControlContainerItems.HidePopup();
            popupControlContainerItems.Hide();
            _raiseClosed = true;
            Unsubscribe();
        }

        /// <summary>
        /// Subscribes first so the list handlers are live when the popup appears, and routes the
        /// editor's KeyDown into the list handler so arrows typed in the editor move the list.
        /// </summary>
        public void ShowPopup(ISearchableControl adapter)
        {
            _log.Debug(@"ShowPopup");
            Subscribe();
            _adapter = adapter;
            adapter.KeyDown += listSearchItems_KeyDown;
            Point editorPoint = adapter.EditorTopLeftPoint;
            Size editorSize = adapter.EditorSize;
            // Below the editor by its height plus OffsetY: an editor at (100, 200) with height 20
            // and OffsetY 12 gives (100, 232).
            var location = new Point(editorPoint.X, editorPoint.Y + editorSize.Height + OffsetY);
            popupControlContainerItems.ShowPopup(location);
        }

        /// <summary>
        /// Moves the BindingSource back one row and the bound list's selection follows; at the
        /// first row the position stays where it is.
        /// </summary>
        public void MovePrevious()
        {
            bindingSourcePoupup.MovePrevious();
        }

        #endregion

        #region Implementation of IPopupItemsController

        [Category(@"1. Выбор элементов")]
        [Description(@"Событие выбора значения из списка автоподбора")]
        public event EventHandler<AutoSearchSelectionEventArgs> ItemSelected;

        [Description(@"Событие закрытия ниспадающего списка")]
        public event EventHandler Closed;

        /// <summary>
        /// Устанавливает элементы для автоподбора
        /// </summary>
        /// <param name="items">Список элементов автоподбора</param>
        /// <param name="hasMore">Есть ли еще элементы, которые не передаются в этот метод, но можно найти</param>
        public void SetItems(IList<IAutoSearchItem> items, bool hasMore)
        {
            // Replaces the bound items; ResetBindings makes the list read them again. The designer
            // binds AdvancedText as the shown text and Id as the value.
            bindingSourcePoupup.DataSource = items;
            listSearchItems.ResetBindings();
        }

        #endregion

        /// <summary>
        /// Moves one row forward; at the last row the position stays on it.
        /// </summary>
        public void MoveNext()
        {
            bindingSourcePoupup.MoveNext();
        }

        [Browsable(false)]
        public bool IsOpen
        {
            get
            {
                // Follows the container's Visible flag, which HidePopup clears by calling Hide.
                return popupControlContainerItems.Visible;
            }
        }
    }
}
