/*
 * Reads default and last-used values for each instruction type from the user configuration and
 * parses them into lists of ID/text pairs. Stored values are semicolon-separated "guid|text"
 * entries; anything that does not fit that shape becomes a single entry with an empty Guid holding
 * the raw text. When the configured value is empty, a fallback is taken from system defaults,
 * chosen by a mode derived from the node name and then by element name. Configuration keys are
 * built by appending the instruction type, converted through long, to the node name.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.SmartControls.Interfaces;
using log4net;

#endregion

namespace TalbeVia.SmartControls.InstructionSmartControls.InstructionSettings
{
  public class InstructionSettingsProvider : IInstructionSettingsProvider
  {
    public enum DefModes
    {
      New,
      Copy,
      Forward
    };

    /// <summary>
    /// Fallback values per mode, then per element name; the constructor copies the outer
    /// dictionary, but the inner dictionaries are shared with the caller.
    /// </summary>
    private Dictionary<DefModes, Dictionary<string, string>> _defSystemValues;
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public InstructionSettingsProvider(Dictionary<DefModes, Dictionary<string, string>> defSystemValues)
    {
      if (defSystemValues != null)
        _defSystemValues = new Dictionary<DefModes, Dictionary<string, string>>(defSystemValues);
      else
        _defSystemValues = new Dictionary<DefModes, Dictionary<string, string>>();
    }

    public InstructionSettingsProvider()
      : this(null)
    { }

    public static List<DefaultValueStruct> ParseValues(string val, bool expand)
    {
      var result = new List<DefaultValueStruct>();

      // Without a pipe the value is treated as plain text rather than ID/text pairs.
      if (string.IsNullOrEmpty(val) || val.Contains("|") == false)
      {
        if (expand && !string.IsNullOrEmpty(val))
        {
          // A value containing the currentUser marker becomes the logged-in user's ID and name,
          // ignoring the rest of the text.
          if (val.Contains("currentUser"))
            return new List<DefaultValueStruct>
                {
                  new DefaultValueStruct(GuidHelper.GetGuid(ObjectManager.Instance.CurrentUser.UserID), ObjectManager.Instance.CurrentUser.Name)
                };

          // For example, "a;b" becomes "a b", while a value containing "undefined" has its
          // semicolons removed instead.
          val = val.Contains("undefined") ? val.Replace(";", string.Empty) : val.Replace(";", " ");
        }

        result.Add(new DefaultValueStruct(Guid.Empty, val));
        return result;
      }

      // For example, "g1|A;g2|B;" splits into three parts; the empty last part is dropped, leaving
      // two pairs.
      var values = val.Split(';').ToList();
      if (values.Last() == string.Empty)   //jest puste bo ostatni element konczy sie srednikiem
        values.RemoveAt(values.Count - 1);

      foreach (string s in values)
      {
        string[] tmp = s.Split('|');
        // One malformed entry discards every parsed pair and returns the raw string as a single
        // entry.
        if (tmp.Length != 2)
        {
          result.Clear();
          result.Add(new DefaultValueStruct(Guid.Empty, val));
          return result;
        }

        // An ID that fails to convert is handled the same way as a malformed entry.
        try
        {
          result.Add(new DefaultValueStruct(GuidHelper.GetGuid(tmp[0]), tmp[1]));
        }
        catch (Exception)
        {
          result.Clear();
          result.Add(new DefaultValueStruct(Guid.Empty, val));
          return result;
        }
      }
      return result;
    }

    public Boolean GetInstructionBoolSetting(string node, string instrTypeID, string elemName)
    {
      // A missing setting reads as false.
      return ConfigurationHelper.UserConfig.GetConfigurationBool(node + FormatInstructionType(instrTypeID), elemName, false);
    }

    public List<DefaultValueStruct> GetInstructionSettingsValues(string node, string instrTypeID, string elemName, bool expand)
    {
      var result = ParseValues(ConfigurationHelper.UserConfig.GetConfigurationString(node + FormatInstructionType(instrTypeID), elemName, ""), expand);
      if (result.Any())
      {
        var d = result.First();
        // An empty configured value parses to a single entry with an empty ID and empty text,
        // which triggers the system default lookup.
        if (d.ID == Guid.Empty && string.IsNullOrEmpty(d.Text))
        {
          DefModes mode = ConfigurationNodeToDefMode(node);
          string defSysVal;
          if (_defSystemValues.ContainsKey(mode) && _defSystemValues[mode].TryGetValue(elemName, out defSysVal))
            return ParseValues(defSysVal, expand);
        }
      }

      return result;
    }


    /// <summary>
    /// Stored under the element name with a "lastValue" suffix and never expanded.
    /// </summary>
    public List<DefaultValueStruct> GetInstructionLastValuesSettings(string node, string instrTypeID, string elemName)
    {
      return ParseValues(ConfigurationHelper.UserConfig.GetConfigurationString(node + FormatInstructionType(instrTypeID), elemName + "lastValue", ""), false);
    }

    public static DefModes ConfigurationNodeToDefMode(string node)
    {
      switch (node)
      {
        case "newInstruction":
        case "newNotification":
          return DefModes.New;
        case "newInstructionCopy":
        case "newNotificationCopy":
          return DefModes.Copy;
        case "newInstructionForward":
        case "newNotificationForward":
          return DefModes.Forward;
        // Unknown node names fall back to New.
        default:
          return DefModes.New;
      }
    }

    protected static string FormatInstructionType(string instructionTypeId)
    {
      return CommonUtils.ConvertTo<long>(instructionTypeId).ToString();
    }
  }
}
