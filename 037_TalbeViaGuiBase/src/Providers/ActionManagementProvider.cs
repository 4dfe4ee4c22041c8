/*
 * Shows or hides the action menu items of a form according to whether the bars named in the items'
 * tags are visible, and removes misplaced items added to the actions sub-menu. LoadActions splits
 * the links of SubItemActions into groups, each starting at a BeginGroup link. SetVisibility then
 * shows or hides all links of a group together, and SetPopupMenuVisibility decides each popup menu
 * link on its own. Bar indices come from item tags: an int tag, or the numbers in a string tag,
 * divided by ten. OnFormInitialized runs LoadActions, runs it again after every bar customization
 * ends, and sends new actions links to LinkToActionsAdded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase.Interfaces;
using log4net;

namespace TalbeVia.GuiBase.Providers
{
    public class ActionManagementProvider : IActionManagementProvider, IInitializableProvider
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IFormWithBars _form;

        public ActionManagementProvider(IFormWithBars form)
        {
            // A null form is rejected here, so the other members use _form without checking it.
            if (form == null)
                throw new ArgumentNullException("form");

            _form = form;
        }


        /// <summary>
        /// Example: five links where only link 2 begins a group give SetVisibility(0, 2) and then
        /// SetVisibility(2, 5). Link 0 always starts the first group, so the scan for group starts
        /// begins at 1.
        /// </summary>
        public virtual void LoadActions()
        {
            if ((_form.Manager == null) || (_form.SubItemActions == null))
            {
                return;
            }
            try
            {
                // The finally block calls EndUpdate on every path after this point, including the
                // early returns below and any caught exception.
                _form.Manager.BeginUpdate();
                if (_form.SubItemActions.ItemLinks.Count == 0)
                {
                    return;
                }
                // A single link forms its own group; this return also skips the popup menus.
                if (_form.SubItemActions.ItemLinks.Count == 1)
                {
                    SetVisibility(0, 1);
                    return;
                }
                var curMenu = 0;
                for (var i = 1; i < _form.SubItemActions.ItemLinks.Count; i++)
                {
                    var barItemLink = _form.SubItemActions.ItemLinks[i];
                    if (barItemLink.BeginGroup)
                    {
                        SetVisibility(curMenu, i);
                        curMenu = i;
                    }
                }
                // Closes the last group, which runs to the end of the list.
                SetVisibility(curMenu, _form.SubItemActions.ItemLinks.Count);
                if (_form.PopupMenus != null)
                {
                    foreach (var popupMenu in _form.PopupMenus)
                        SetPopupMenuVisibility(popupMenu);
                }
            }
            catch (Exception e)
            {
                // Any exception from the groups or popup menus is logged and ends the pass; links
                // already handled keep the visibility set so far.
                log.Error("LoadActions ошибка " + e.Message);
            }
            finally
            {
                // EndUpdate has its own handler, so a failure there is logged and does not escape
                // the finally block.
                try
                {
                    _form.Manager.EndUpdate();
                }
                catch (Exception e)
                {
                    log.Error("LoadActions ошибка " + e.Message);
                }
            }
        }

        #region Interface  IInitializableProvider

        public bool InitializeOnce
        {
            get { return true; }
        }

        /// <summary>
        /// Visibility is computed for the current layout first, then recomputed after each
        /// EndCustomization of the bar manager.
        /// </summary>
        public void OnFormInitialized()
        {
            LoadActions();

            if (_form.Manager != null)
            {
                _form.Manager.EndCustomization += (sender, e) => LoadActions();
            }
            if (_form.SubItemActions != null)
            {
                // The form is cast to IWin32Window so that it can own the error box shown when a
                // link is rejected.
                _form.SubItemActions.LinkAdded += (sender, e) => LinkToActionsAdded(_form.SubItemActions, e.Link, CommonUtils.Cast<IWin32Window>(_form));
            }
        }

        public void OnCollectionChanged() { }

        public void OnRemove() { }

        #endregion

        #region Privat methods

        /// <summary>
        /// Shows or hides links From to To - 1 of SubItemActions together. Bar indices are read
        /// only from the first link in the range whose tag is an int or a string. An int tag gives
        /// one index; a string tag gives the semicolon-separated numbers before the first '|'.
        /// Example: tag "35;52|70" gives bars 3 and 5.
        /// </summary>
        private void SetVisibility(int From, int To)
        {
            if (_form.SubItemActions == null)
                return;
            var alLeft = new List<int>();
            for (var i = From; i < To; i++)
            {
                if (_form.SubItemActions.ItemLinks[i].Item.Tag is int)
                {
                    // Integer division: a tag of 47 refers to bar 4.
                    alLeft.Add((int)_form.SubItemActions.ItemLinks[i].Item.Tag/ 10);
                    break;
                }
                if (_form.SubItemActions.ItemLinks[i].Item.Tag is string)
                {
                    try
                    {
                        var listItem = _form.SubItemActions.ItemLinks[i].Item.Tag.ToString();
                        var side = listItem.Split('|');
                        if (side.Length != 0)
                            side = side[0].Split(';');
                        foreach (var stringForParse in side)
                        {
                            try
                            {
                                // A piece that fails to parse is logged and skipped; the other
                                // pieces of the same tag still count.
                                alLeft.Add(int.Parse(stringForParse)/10);
                            }
                            catch (Exception e)
                            {
                                log.Warn("Неизвестно, как интерпретировать строку " + _form.SubItemActions.ItemLinks[i].Item.Tag + ": " + e.Message);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.Warn("Неизвестно, как интерпретировать строку " + _form.SubItemActions.ItemLinks[i].Item.Tag + ": " + e.Message);
                        // If the tag as a whole cannot be handled, the scan moves on to the next
                        // link.
                        continue;
                    }
                    // Only the first link with a usable tag supplies bar indices.
                    break;
                }
            }
            // bitRes becomes true if any collected bar is visible, and lib ends as the last
            // collected index. If lib is 0, either because no tag was found or because the last
            // index is bar 0, every link in the range is shown. Otherwise the links follow bitRes.
            // Example: with indices 3 and 5 and only bar 5 visible, the group is shown.
            var lib = 0;
            var bitRes = false;
            for (var i = 0; i < alLeft.Count; i++)
            {
                if (_form.Bars[alLeft[i]].Visible && !bitRes)
                    bitRes = true;
                lib = alLeft[i];
            }
            for (var i = To - 1; i >= From; i--)
            {
                if (lib == 0)
                {
                    _form.SubItemActions.ItemLinks[i].Visible = true;
                }
                else
                {
                    _form.SubItemActions.ItemLinks[i].Visible = bitRes;
                }
            }
        }

        /// <summary>
        /// Each popup link is decided from its own tag. An int tag names one bar. A string tag uses
        /// the numbers after the first '|' when there is one, or else those before it, and the link
        /// shows if any named bar is visible. A link with no such tag, or whose last bar index read
        /// is 0, is shown.
        /// </summary>
        private void SetPopupMenuVisibility(BarLinksHolder curPopupMenu)
        {
            if (curPopupMenu == null)
                return;
            var xsb = 0;
            var bit = false;
            for (var i = 0; i < curPopupMenu.ItemLinks.Count; i++)
            {
                if (curPopupMenu.ItemLinks[i].Item.Tag is int)
                {
                    xsb = (int) curPopupMenu.ItemLinks[i].Item.Tag/10;
                    // For an out-of-range int tag, the state is reset and continue skips the
                    // assignment below, so the link's visibility is left untouched.
                    if ((xsb < 0) || (xsb >= _form.Bars.ToArray().Length))
                    {
                        bit = false;
                        xsb = 0;
                        continue;
                    }
                    if (_form.Bars[xsb].Visible)
                    {
                        bit = true;
                    }
                }
                if (curPopupMenu.ItemLinks[i].Item.Tag is string)
                {
                    try
                    {
                        var tag = curPopupMenu.ItemLinks[i].Item.Tag.ToString();
                        var side = tag.Split('|');
                        // Example: "12|35;52" checks bars 3 and 5; "35" checks bar 3.
                        side = side.Length >= 2 ? side[1].Split(';') : side[0].Split(';');
                        foreach (var side_0 in side)
                        {
                            try
                            {
                                xsb = int.Parse(side_0)/10;
                                // The first visible bar ends the scan of this tag.
                                if (_form.Bars[xsb].Visible)
                                {
                                    bit = true;
                                    break;
                                }
                            }
                            catch (Exception e)
                            {
                                log.Warn("Неизвестно, как интерпретировать строку " + curPopupMenu.ItemLinks[i].Item.Tag + ": " + e.Message);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        log.Warn("Неизвестно, как интерпретировать строку " +
                                 curPopupMenu.ItemLinks[i].Item.Tag + ": " + e.Message);
                    }
                }
                if (xsb == 0)
                {
                    curPopupMenu.ItemLinks[i].Visible = true;
                }
                else
                {
                    curPopupMenu.ItemLinks[i].Visible = bit;
                }

                // Resets the state so the next link starts fresh.
                bit = false;
                xsb = 0;
            }
        }

        /// <summary>
        /// Keeps a newly added tagged link only when the two links right after it, or the two right
        /// before it, carry the same int tag as the new link. Otherwise it removes the link and
        /// shows errInvalidActionItem. Links with a null tag are always kept, and a link with a
        /// non-int tag is always removed. Example: tags [20, 20, new 20] keep the new link; [20,
        /// new 20, 30] remove it.
        /// </summary>
        private static void LinkToActionsAdded(BarCustomContainerItem subItemActions, BarItemLink link, IWin32Window owner)
        {
            if (link.Item.Tag != null)
            {
                var index = subItemActions.ItemLinks.IndexOf(link);
                for (var i = index + 1; i < subItemActions.ItemLinks.Count + 1; i++)
                {
                    // Walks forward while each link and the one after it hold equal int tags;
                    // stopping at Count - 1 keeps i + 1 a valid index.
                    if (i >= subItemActions.ItemLinks.Count - 1 || !(subItemActions.ItemLinks[i].Item.Tag is int) || !(subItemActions.ItemLinks[i + 1].Item.Tag is int) || (int)subItemActions.ItemLinks[i].Item.Tag != (int)subItemActions.ItemLinks[i + 1].Item.Tag)
                        break;

                    if (subItemActions.ItemLinks[index].Item.Tag is int && (int)subItemActions.ItemLinks[i].Item.Tag == (int)subItemActions.ItemLinks[index].Item.Tag)
                        return;
                }
                // Mirrors the forward walk, stopping at i <= 0 so that i - 1 stays valid.
                for (var i = index - 1; i >= 0; i--)
                {
                    if ((i <= 0) || !(subItemActions.ItemLinks[i].Item.Tag is int) || !(subItemActions.ItemLinks[i - 1].Item.Tag is int) || (int)subItemActions.ItemLinks[i].Item.Tag != (int)subItemActions.ItemLinks[i - 1].Item.Tag)
                        break;

                    if (subItemActions.ItemLinks[index].Item.Tag is int && (int)subItemActions.ItemLinks[i].Item.Tag == (int)subItemActions.ItemLinks[index].Item.Tag)
                        return;
                }
                subItemActions.ItemLinks.Remove(link);
                ResourceMessageBox.ShowError(owner, "errInvalidActionItem");
            }
        }

        #endregion
    }
}
