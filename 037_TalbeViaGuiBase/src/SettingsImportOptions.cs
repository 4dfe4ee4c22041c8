/*
 * Holds the options for a settings import: the mode, a version to start from, the paths of the
 * settings files and an optional security import action. DoUpdate is true by default, and Mode
 * starts at None, its first value.
 */
using System;

namespace TalbeVia.GuiBase
{
    public class SettingsImportOptions
    {
        public SettingsImportOptions()
        {
            DoUpdate = true;
        }

        public bool DoUpdate { get; set; }

        public Modes Mode { get; set; }

        public Version StartingFrom { get; set; }

        public String DefaultPath { get; set; }

        public bool SecurityImportRequired { get; set; }

        public Action SecurityImportAction { get; set; }

        public string UserSettingsConfigPath { get; set; }

        public string AppSettingsConfigPath { get; set; }

        public enum Modes
        {
            None,
            Copy  
        }
    }
}
