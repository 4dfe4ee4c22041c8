/*
 * Keeps the grid's group-panel visibility under a configuration node built from the parent object
 * type and the list name. The constructor reads the stored flag into the view straight away, with
 * hidden as the default. Dispose writes the current flag back, so a change made while the grid is
 * open is kept only if Dispose runs.
 */
using System;
using System.Linq;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.Utils
{
    //запоминает в конфиг состояние вариативных компонентов GridView:
    //сейчас это показ GroupPanel
    //создаём при создания контрола
    //уничтожаем (dispose) при закрытии формы.
    public class GridViewShowPanelConfigurationHelper : IDisposable
    {
        private const string GroupPanelVisible = "GroupPanelVisible";
        private readonly GridView _gridView;
        private readonly string _configurationNode;
        private readonly IConfigurationHelper _configurationHelper;

        public GridViewShowPanelConfigurationHelper(IConfigurationHelper configurationHelper, GridView gridView, string parentObjectType, string listName)
        {
            _configurationHelper = configurationHelper;
            _gridView = gridView;
            _configurationNode = GetNodeName(parentObjectType, listName);
            LoadSettings();
        }

        /// <summary>
        /// Falls back to the per-user configuration when no configuration helper is supplied.
        /// </summary>
        public GridViewShowPanelConfigurationHelper(GridView gridView, string parentObjectType, string listName)
            : this(ConfigurationHelper.UserConfig, gridView, parentObjectType, listName)
        {
        }

        public void Dispose()
        {
            SaveSettings();
        }

        private string GetNodeName(string parentObjectType, string listName)
        {
            // Keeps the text of parentObjectType up to its first underscore: "Document_Card" with
            // "Files" gives "Document_Files", and a type with no underscore is used whole.
            // parentObjectType must not be null.
            return string.Format("{0}{1}{2}", new string(parentObjectType.TakeWhile(x => x != '_').ToArray()), '_',  listName);
        }

        private void LoadSettings()
        {
            _gridView.OptionsView.ShowGroupPanel = _configurationHelper.GetConfigurationBool(_configurationNode, GroupPanelVisible, false);
        }

        private void SaveSettings()
        {
            _configurationHelper.SetConfigurationBool(_configurationNode, GroupPanelVisible, _gridView.OptionsView.ShowGroupPanel);
        }
    }
}
