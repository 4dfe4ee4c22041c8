/*
 * Copies a source string into a buffer and replaces each percent-delimited token that is a key of
 * the dictionary with the callback's output; unknown tokens stay as they are. Replace must run
 * before Result is read. The buffer is never cleared, so a second Replace appends to the first
 * result.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TalbeVia.Server.DataLayer
{
  /// <summary>
  /// Заменяет все вхождения макросов, заключённые в символ процента (%), на результат работы переданного метода.
  /// </summary>
  [Obsolete("Используйте MacroReplacerEx и IMacroProvider")]
  public sealed class MacroReplacer
  {
    private const char MACRO = '%';
    private readonly StringBuilder result;


    private IDictionary<string, string> macros;
    private Func<string, bool, string> onFoundDelegate;
    private string source;
    /// <summary>
    /// Index of the first source character not yet copied into result; Write and Flush advance it.
    /// </summary>
    private int _startToWrite;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="source">Исходная строка для замены.</param>
    /// <param name="macros">Словарь с ключами-маркерами (с процентами) и значениями.</param>
    /// <param name="onFoundDelegate">Метод, вызываемый при нахождении вхождения.</param>
    public MacroReplacer(string source, IDictionary<string, string> macros, Func<string, bool, string> onFoundDelegate)
    {
      result = new StringBuilder(source.Length + 32);
      this.source = source;
      this.onFoundDelegate = onFoundDelegate;
      this.macros = macros;
    }

    /// <summary>
    /// Выполнить замену.
    /// </summary>
    public bool Replace()
    {
      bool isMacroFound = false;

      int startPosition = 0;
      _startToWrite = 0;
      int index = 0;

      while (startPosition < source.Length)
      {
        index = source.IndexOf(MACRO, startPosition);
        // A percent sign as the last character cannot open a macro, so scanning stops and Flush
        // copies the rest.
        if (index < 0 || index == source.Length - 1)
          break;

        // A doubled "%%" is copied as both characters unless the second percent opens a known
        // macro. In that case the token starts at the second percent and the first is kept as
        // text. For "5%%X%" with key "%X%", the output is "5%" followed by the substitution.
        if (source[index + 1] == MACRO && !macros.ContainsKey("%%"))
        {
          if (!IsMacros(index + 1))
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

        // The token includes both percent signs, which is why dictionary keys must be written with
        // them.
        string macro = source.Substring(index, end - index + 1);

        if (macros.ContainsKey(macro))
        {
          // True only when the token is the entire source, e.g. "%X%" on its own.
          bool isEntire = index == 0 && end == source.Length - 1;
          string value = onFoundDelegate(macros[macro], isEntire);
          // Copies the text before the token. If the callback returns null, the token is simply
          // dropped.
          Write(index - 1);
          if (value != null)
            result.Append(value);
          _startToWrite = end + 1;
          startPosition = end + 1;
          isMacroFound = true;
        }
        else
          startPosition = index + 1;
      }
      Flush();

      return isMacroFound;
    }

    private bool IsMacros(int startPos)
    {
      int index = source.IndexOf(MACRO, startPos + 1);
      if (index < 0)
        return false;

      string macro = source.Substring(startPos, index - startPos + 1);
      return macros.ContainsKey(macro);
    }

    /// <summary>
    /// Готовый результат.
    /// </summary>
    public StringBuilder Result => result;

    private void Write(int upto)
    {
      if (upto < _startToWrite)
        return;
      result.Append(source, _startToWrite, upto - _startToWrite + 1);
      _startToWrite = upto + 1;
    }

    private void Flush()
    {
      if (_startToWrite < source.Length)
        result.Append(source, _startToWrite, source.Length - _startToWrite);
    }
  }
}
