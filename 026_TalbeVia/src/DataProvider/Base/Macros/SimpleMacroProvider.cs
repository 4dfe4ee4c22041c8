/*
 * Holds a small set of named values, matched case-insensitively, and substitutes them into text
 * through MacroReplacer or resolves single macros for IMacroProvider callers. Keys are compared
 * with the whole percent-delimited token, so a key such as "%X%" can match but "X" never does.
 * Values that implement IMacroValue are read at substitution time: text-only ones go in as raw
 * text, and the rest become command parameters.
 */
using System;
using System.Collections.Generic;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.DataProvider.Base.Macros
{
  public sealed class SimpleMacroProvider : IMacroProvider
  {
    private readonly Dictionary<string, string> _macros = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    public SimpleMacroProvider(string key1, object value1)
    {
      AddMacro(key1, value1);
    }

    public SimpleMacroProvider(string key1, object value1, string key2, object value2)
      : this(key1, value1)
    {
      AddMacro(key2, value2);
    }

    public SimpleMacroProvider(string key1, object value1, string key2, object value2, string key3, object value3)
      : this(key1, value1, key2, value2)
    {
      AddMacro(key3, value3);
    }

    public void AddMacro(string key, object value)
    {
      // The key maps to itself because MacroReplacer passes the dictionary value to the callback,
      // which then looks up _values by that same key. Adding an existing key replaces its value.
      _macros[key] = key;
      _values[key] = value;
    }

    #region IMacroProvider Members

    public bool IsMacro(string testString)
    {
      return _macros.ContainsKey(testString);
    }


    public string ReplaceAll(string target, DataTypes targetType, IParameterAllocator allocator)
    {
      var s = target;
      if (s == null)
        return s;

      var mr = new MacroReplacer(target.ToString(), _macros, (macro, isEntireString) => GetSubstitution(macro, isEntireString, targetType, allocator));

      var result = mr.Replace();
      // When no macro was found, the caller gets back the original string reference.
      if (!result)
        return s;
      else
        return mr.Result.ToString();
    }

    private string GetSubstitution(string macro, bool isEntireString, DataTypes targetType, IParameterAllocator allocator)
    {
      var value = _values[macro];
      var getValue = value as IMacroValue;
      if (getValue != null)
      {
        if (getValue.TextOnly)
          return (string)getValue.Value;
        value = getValue.Value;
      }

      // A macro that fills the whole string takes the caller's target type. Inside larger text the
      // target type describes the surrounding string, so the parameter type comes from the value's
      // runtime type instead, which needs a non-null value.
      if (isEntireString || value == null)
        return allocator.CreateParameter(targetType, value);
      else
        return allocator.CreateParameter(DataTypesConverter.FromType(value.GetType()), value);
    }


    public ResolvedMacro ResolveMacro(string macro, bool isEntireString, DataTypes targetType, IParameterAllocator allocator, IValueWrapper wrapper)
    {
      var value = _values[macro];
      var getValue = value as IMacroValue;
      if (getValue != null)
      {
        if (getValue.TextOnly)
          return ResolvedMacro.FromText((string)getValue.Value);
        value = getValue.Value;
      }

      // The order is: with an allocator the value becomes a parameter, otherwise the wrapper turns
      // it into typed SQL, otherwise it becomes its plain string form.
      if (allocator != null)
      {
        if (isEntireString || value == null)
          return ResolvedMacro.FromParameter(allocator.CreateParameter(targetType, value));
        else
          return ResolvedMacro.FromParameter(allocator.CreateParameter(DataTypesConverter.FromType(value.GetType()), value));
      }

      if (wrapper != null)
        return ResolvedMacro.FromSql(wrapper.WrapTyped(value, targetType));

      return ResolvedMacro.FromText(value == null ? null : value.ToString());
    }

    #endregion

  }
}
