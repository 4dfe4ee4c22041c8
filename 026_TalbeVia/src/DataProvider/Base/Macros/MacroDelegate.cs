/*
 * Wraps a callback as a macro value that is computed anew on every read of Value. In text-only
 * mode the result is converted to a string, and null becomes an empty string, so readers can cast
 * Value to string directly.
 */
using System;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.DataProvider.Base.Macros
{
  internal class MacroDelegate : IMacroValue
  {
    private readonly Func<object> _source;
    private readonly bool _textOnly;

    public MacroDelegate(Func<object> source)
      : this(false, source)
    {
    }

    public MacroDelegate(bool textOnly, Func<object> source)
    {
      _source = source;
      _textOnly = textOnly;
    }

    public bool TextOnly => _textOnly;
    public object Value
    {
      get
      {
        var result = _source.Invoke();
        if (!_textOnly)
          return result;
        if (result != null)
          return result.ConvertTo<string>();
        return string.Empty;
      }
    }
  }
}
