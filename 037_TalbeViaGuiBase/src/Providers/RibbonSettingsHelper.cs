/*
 * Stores and restores a ribbon form's quick access toolbar in configuration: its location and the
 * list of commands on it. Both values live under the given configuration node, with keys
 * QuickAccessToolBar_Position and QuickAccessToolBar_Commands. Saving writes each toolbar link as
 * id_name joined by semicolons; loading reads that list back and re-adds the matching bar items
 * from the ribbon's manager.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Interfaces;

namespace TalbeVia.GuiBase.Providers
{
    public class RibbonSettingsHelper
    {
        private const string QuickAccessToolBarPrefix = "QuickAccessToolBar";
        private const string PositionSuffix = "Position";
        private const string CommandsSuffix = "Commands";
        private const char KeySeparator = '_';
        private const char CommandSeparator = ';';

        private readonly IConfigurationHelper _configurationHelper;
        private readonly RibbonForm _form;

        public BarManager Manager
        {
            get { return _form.Ribbon.Manager; }
        }

        public RibbonControl Ribbon
        {
            get { return _form.Ribbon; }
        }

        public RibbonSettingsHelper(RibbonForm form, IConfigurationHelper configurationHelper)
        {
            _configurationHelper = configurationHelper;
            _form = form;
        }

        public void LoadCommandsFromSettings(string configurationNode)
        {
            string position = _configurationHelper.GetConfigurationString(configurationNode, 
                 string.Format("{0}{1}{2}", QuickAccessToolBarPrefix, KeySeparator, PositionSuffix),
                 RibbonQuickAccessToolbarLocation.Default.ToString());

            string rawCommandList = _configurationHelper.GetConfigurationString(configurationNode, 
                string.Format("{0}{1}{2}", QuickAccessToolBarPrefix, KeySeparator, CommandsSuffix), string.Empty);

            // Empty pieces, such as those from a trailing or doubled semicolon, are dropped; a
            // missing setting gives an empty list.
            var commandList = rawCommandList.Split(new[] {CommandSeparator.ToString()}, 
                StringSplitOptions.RemoveEmptyEntries).ToList();

            if (!string.IsNullOrEmpty(position))
            {
                // The enum's type converter turns the stored name back into a toolbar location
                // value.
                var converter = TypeDescriptor.GetConverter(Ribbon.ToolbarLocation);
                Ribbon.ToolbarLocation = (RibbonQuickAccessToolbarLocation)converter.ConvertFrom(position);
            }

            int keySeparator;
            string rawCommandId;
            foreach (var rawCommand in commandList)
            {
                int commandId;
                BarItem barItem;

                // The id ends at the first underscore, so names may contain underscores:
                // "7_bar_Save" gives id "7" and name "bar_Save". An entry without an underscore
                // takes the whole text as id and an empty name, and is then skipped.
                keySeparator = rawCommand.IndexOf(KeySeparator);
                if (keySeparator < 0)
                {
                    keySeparator = rawCommand.Length;
                }

                rawCommandId = rawCommand.Substring(0, keySeparator);
                var commandName = rawCommand.Substring(keySeparator == rawCommand.Length ? keySeparator : keySeparator + 1);

                if (int.TryParse(rawCommandId, out commandId) && !string.IsNullOrEmpty(commandName))
                {
                    // An item is restored only when both its id and its name match a manager item,
                    // and it is not added again if the toolbar already links it.
                    barItem = Manager.Items.Cast<BarItem>().FirstOrDefault(x => x.Id == commandId && x.Name == commandName);
                    if (barItem != null && 
                        Ribbon.Toolbar.ItemLinks.Cast<BarItemLink>().FirstOrDefault(x => x.Item == barItem) == null)
                    {
                        Ribbon.Toolbar.ItemLinks.Add(barItem);
                    }
                }
            }
        }

        public void SaveCommandsToSettings(string configurationNode)
        {
            _configurationHelper.SetConfigurationString(configurationNode,
                string.Format("{0}{1}{2}", QuickAccessToolBarPrefix, KeySeparator, PositionSuffix),
                Ribbon.ToolbarLocation.ToString());

            // Written in the same id_name format that LoadCommandsFromSettings parses, for example
            // "12_barOpen;15_barPrint".
            string rawItemsCommands = string.Join(CommandSeparator.ToString(),
                Ribbon.Toolbar.ItemLinks.Cast<BarItemLink>().Select(x => string.Format("{0}{1}{2}", x.ItemId, KeySeparator, x.Item.Name)));

            _configurationHelper.SetConfigurationString(configurationNode,
                string.Format("{0}{1}{2}", QuickAccessToolBarPrefix, KeySeparator, CommandsSuffix), rawItemsCommands);
        }
    }
}
