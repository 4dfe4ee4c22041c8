using System;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Wrapper for data send by SkinChanged event
    /// from <see cref="ITalbeViaSkinManager"/>.
    /// </summary>
    public class SkinChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The skin name is set only here; the property has a private setter.
        /// </summary>
        public SkinChangedEventArgs(string activeSkinName)
        {
            this.ActiveSkinName = activeSkinName;
        }

        /// <summary>
        /// Current skin.
        /// </summary>
        public string ActiveSkinName { get; private set; }
    }
}
