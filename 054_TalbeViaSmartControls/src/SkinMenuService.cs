/*
 * Exposes the DevExpress skin list and skin switching through ISkinMenuService. Skins yields skin
 * names from SkinManager.Default, optionally loading each unloaded skin while it is enumerated.
 * SkinChanged and SetSkin delegate to the static WinFormsUtils event and method, so this class
 * keeps no state beyond LoadSkinOnInit.
 */
namespace TalbeVia.SmartControls
{
    using System;
    using System.Collections.Generic;
    using DevExpress.Skins;
    using GuiBase;

    /// <summary>
    /// Сервис, работающий со скинами меню.
    /// </summary>
    public class SkinMenuService : ISkinMenuService
    {
        public SkinMenuService()
        {
            // Keeping this false lets Skins list names without loading skin data.
            LoadSkinOnInit = false;
        }

        /// <summary>
        /// Загружать ли скин при инициализации. Установка в true замедляет инициализацию системы.
        /// </summary>
        public bool LoadSkinOnInit { get; set; }

        public IEnumerable<string> Skins
        {
            get
            {
                // As an iterator, this runs on each enumeration, so loads happen while iterating
                // rather than when the property is read.
                foreach (SkinContainer skinContainer in SkinManager.Default.Skins)
                {
                    if (LoadSkinOnInit && !skinContainer.Loaded)
                    {
                        skinContainer.Load();
                    }

                    yield return skinContainer.SkinName;
                }
            }
        }

        public event EventHandler<SkinChangedEventArgs> SkinChanged
        {
            add
            {
                // Handlers attach to a static event and stay referenced until removed.
                WinFormsUtils.SkinChanged += value;
            }

            remove
            {
                WinFormsUtils.SkinChanged -= value;
            }
        }

        public void SetSkin(string skinName)
        {
            WinFormsUtils.SetWindowSkin(skinName);
        }
    }
}
