/*
 * Replaces percent-delimited tokens as MacroReplacer does, but asks IMacroProvider instances to
 * resolve them and records what kind of resolution each produced. Each Replace call clears the
 * buffer and state, so one instance can be reused, and Output, ResultType and ResolvedValue
 * describe the latest call. ResultType gains SingleReplacement when a token spans the whole
 * source, plus each resolution's kind; ReplaceResultExtender tests these flags.
 */
using System;
using System.Linq;
using System.Text;
using TalbeVia.DataProvider.Base.Macros;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
  public sealed class MacroReplacerEx
  {
    private const char MACRO = '%';
    private readonly StringBuilder output;
    private IValueWrapper wrapper;
    private IParameterAllocator allocator;
    private int _startToWrite;
    private string source;
    private ReplaceResult resultType;
    private object resolvedValue;

    public MacroReplacerEx(IParameterAllocator allocator, IValueWrapper wrapper)
    {
      this.output = new StringBuilder(128);
      this.wrapper = wrapper;
      this.allocator = allocator;
    }

    /// <summary>
    /// Joins providers so the main one takes precedence, followed by the first extra provider that
    /// claims the token. A null extras array counts as empty.
    /// </summary>
    private sealed class MacroProvidersJoin : IMacroProvider
    {
      private IMacroProvider _first;
      private IMacroProvider[] _providers;

      public MacroProvidersJoin(IMacroProvider first, IMacroProvider[] providers)
      {
        this._first = first;
        this._providers = providers ?? new IMacroProvider[0];
      }

      public bool IsMacro(string testString)
      {
        return _first.IsMacro(testString) || _providers.Any(x => x.IsMacro(testString));
      }

      public ResolvedMacro ResolveMacro(string macro, bool isEntireString, DataTypes targetType, IParameterAllocator allocator, IValueWrapper wrapper)
      {
        if (_first.IsMacro(macro))
          return _first.ResolveMacro(macro, isEntireString, targetType, allocator, wrapper);

        var next = _providers.FirstOrDefault(x => x.IsMacro(macro));
        // Reached only if no provider claims the token, which Replace has already ruled out with
        // IsMacro. The token then comes back unchanged as text.
        if (next == null)
          return ResolvedMacro.FromText(macro);

        return next.ResolveMacro(macro, isEntireString, targetType, allocator, wrapper);
      }
    }

    public bool Replace(IMacroProvider mainMacroProvider, string source, DataTypes targetType, params IMacroProvider[] extraProviders)
    {
      var provider = new MacroProvidersJoin(mainMacroProvider, extraProviders);

      bool called = false;

      int startPosition = 0;
      _startToWrite = 0;

      output.Clear();
      this.source = source;
      resultType = ReplaceResult.None;
      resolvedValue = null;

      while (startPosition < source.Length)
      {
        int index = source.IndexOf(MACRO, startPosition);
        if (index < 0 || index == source.Length - 1)
          break;

        // Handles a doubled percent as MacroReplacer does, except that "%%" itself is checked
        // against the joined providers.
        if (source[index + 1] == MACRO && !provider.IsMacro("%%"))
        {
          if (!IsMacros(index + 1, provider))
          {
            Write(index + 1);
            startPosition = index + 2;
            continue;
          }
          else
            index++;
        }

        int end = source.IndexOf(MACRO, index + 1);
        if (end < 0)
          break;

        string macro = source.Substring(index, end - index + 1);

        if (provider.IsMacro(macro))
        {
          bool isEntire = index == 0 && end == source.Length - 1;
          // A null resolution is treated like text null, which removes the token from the output.
          var resolved = provider.ResolveMacro(macro, isEntire, targetType, allocator, wrapper) ?? ResolvedMacro.FromText(null);

          // Only the latest Value-type resolution is kept, so with several tokens ResolvedValue
          // belongs to the last one of that kind.
          if (resolved.ResolvedMacroType == ResolvedMacroType.Value)
            resolvedValue = resolved.Value;

          if (isEntire)
            resultType |= ReplaceResult.SingleReplacement;
          // The cast relies on each ResolvedMacroType value matching a ReplaceResult flag bit.
          // Flags from all tokens in the string accumulate.
          resultType |= (ReplaceResult) resolved.ResolvedMacroType;

          string value = resolved.Text;
          Write(index - 1);
          if (value != null)
            output.Append(value);
          _startToWrite = end + 1;
          startPosition = end + 1;
          called = true;
        }
        else
          startPosition = index + 1;
      }
      Flush();

      return called;
    }

    /// <summary>
    /// While no flag is set, the untouched source is returned instead of the buffer. Before any
    /// Replace call this is null, because source is unset.
    /// </summary>
    public string Output => ResultType != ReplaceResult.None ? output.ToString() : source;
    public ReplaceResult ResultType => resultType;
    public object ResolvedValue => resolvedValue;

    private void Write(int upto)
    {
      if (upto < _startToWrite)
        return;
      output.Append(source, _startToWrite, upto - _startToWrite + 1);
      _startToWrite = upto + 1;
    }

    private void Flush()
    {
      if (_startToWrite < source.Length)
        output.Append(source, _startToWrite, source.Length - _startToWrite);
    }

    /// <summary>
    /// Checks whether the text from startPos to the next percent sign forms a token the providers
    /// know. Replace uses this to decide whether a doubled percent opens a macro.
    /// </summary>
    private bool IsMacros(int startPos, IMacroProvider macros)
    {
      int index = source.IndexOf(MACRO, startPos + 1);
      if (index < 0)
        return false;

      string macro = source.Substring(startPos, index - startPos + 1);
      return macros.IsMacro(macro);
    }
  }
}
