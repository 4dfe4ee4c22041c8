/*
 * Fills a popup menu with one check item per skin name from an ISkinMenuService, and clicking an
 * item asks the service to apply that skin. The service's SkinChanged event drives
 * SelectSkinButton, which checks the item whose Name matches the active skin. Service falls back
 * to a new SkinMenuService on first read, and replacing it moves the event subscription to the new
 * instance. Items exist only after Init, which registers them with the ribbon's BarManager when a
 * ribbon is set, otherwise with the menu's own.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using log4net;
using System.Reflection;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls
{
    public class SkinMenu : PopupMenu
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private ISkinMenuService _service;

        public SkinMenu()
        {
            InitializeComponent();
        }

        [System.ComponentModel.Browsable(false)]
        public ISkinMenuService Service
        {
            get
            {
                // Creating the default through the setter ensures SkinChanged is subscribed.
                if (_service == null)
                    Service = new SkinMenuService();
                return _service;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Assigning the current instance again returns early, so the handler is not
                // subscribed twice.
                if (value == _service)
                    return;
                RemoveServiceSubscriptions(_service);
                _service = value;
                AddServiceSubscriptions(_service);
            }
        }

        private void AddServiceSubscriptions(ISkinMenuService service)
        {
            service.SkinChanged += _skinService_SkinChanged;
        }

        private void RemoveServiceSubscriptions(ISkinMenuService service)
        {
            if (service != null)
                service.SkinChanged -= _skinService_SkinChanged;
        }

        private void _skinService_SkinChanged(object sender, GuiBase.SkinChangedEventArgs e)
        {
            var skinName = e.ActiveSkinName;
            SelectSkinButton(skinName);
        }

        public bool LoadSkinOnInit { get; set; }

        public void Init()
        {
            if (Ribbon != null)
            {
                LoadSkins(Ribbon.Manager);
            }
            else
            {
                LoadSkins(Manager);
            }
        }

        public void SelectSkinButton(string activeSkinName)
        {
            // Matches on item Name, which LoadSkins sets to the skin name; with no items yet, for
            // example before Init, the error branch is logged.
            var barCheckItem = ItemLinks
                .OfType<BarCheckItemLink>()
                .Select(link => link.Item as BarCheckItem)
                .FirstOrDefault(item => item.Name == activeSkinName);
            if (barCheckItem != null)
            {
                barCheckItem.Checked = true;
            }
            else
            {
                _log.Error("Ошибка смены стиля приложения на "+activeSkinName);                
            }
        }

        /// <summary>
        /// Загрузка доступных скинов
        /// </summary>
        /// <param name="barManager">BarManager конкретного приложения</param>
        private void LoadSkins(BarManager barManager)
        {
            foreach (var skin in Service.Skins)
            {
                // Caption, Description and Name all hold the skin name, and Name is the key used
                // by both the click handler and SelectSkinButton.
                var barCheckItem = new BarCheckItem
                {
                    Caption = skin,
                    Description = skin,
                    Name = skin,
                    RibbonStyle = RibbonItemStyles.SmallWithText,
                    GroupIndex = -1,
                };

                barCheckItem.ItemClick += barCheckItem_ItemClick;
                ItemLinks.Add(barCheckItem);
                // Without a BarManager the item is still added to the menu, only not registered
                // with a manager.
                if (barManager != null)
                {
                    barManager.Items.Add(barCheckItem);
                }
            }
        }

        private void barCheckItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            Service.SetSkin(e.Item.Name);
        }

        private System.ComponentModel.IContainer _components;

        protected override void Dispose(bool disposing)
        {
            // The service subscription is removed only on explicit disposal while the container
            // exists.
            if (disposing && (_components != null))
            {
                RemoveServiceSubscriptions(_service);
                _components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this._components = new System.ComponentModel.Container();
        }
}
}
