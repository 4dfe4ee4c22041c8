/*
 * Lists the available skin names, applies one by name, and raises SkinChanged with the skin change
 * arguments.
 */
using System;
using System.Collections.Generic;

namespace TalbeVia.SmartControls
{
    public interface ISkinMenuService
    {
        event EventHandler<TalbeVia.GuiBase.SkinChangedEventArgs> SkinChanged;

        void SetSkin(string skinName);

        IEnumerable<string> Skins
        {
            get;
        }
    }
}
