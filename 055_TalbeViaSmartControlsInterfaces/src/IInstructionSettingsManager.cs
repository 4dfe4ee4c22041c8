/*
 * Adds setters to IInstructionSettingsProvider for bool, string and last-value settings, each
 * addressed by node, instruction type ID string and element name.
 */
using System;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IInstructionSettingsManager : IInstructionSettingsProvider
    {
        void SetInstructionBoolSetting(String node, String instrTypeID, String elem, Boolean value);
        void SetInstructionStringSetting(String node, String instrTypeID, String elem, String value);
        /// <summary>
        /// Takes a single string, whereas the provider's GetInstructionLastValuesSettings returns a
        /// list of DefaultValueStruct.
        /// </summary>
        void SetInstructionLastValueSettings(String node, String instrTypeID, String elem, String value);
    }
}
