/*
 * Reads instruction settings addressed by node, instruction type ID passed as a string, and
 * element name. One read returns a bool and two return lists of DefaultValueStruct, with an expand
 * flag on the general values query.
 */
using System;
using System.Collections.Generic;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Провайдер настроек ординаров
    /// </summary>
    public interface IInstructionSettingsProvider
    {
        Boolean GetInstructionBoolSetting(String node, String instrTypeID, String elemName);
        List<DefaultValueStruct> GetInstructionSettingsValues(String node, String instrTypeID, String elemName, Boolean expand);
        List<DefaultValueStruct> GetInstructionLastValuesSettings(String node, String instrTypeID, String elemName);
    }
}
