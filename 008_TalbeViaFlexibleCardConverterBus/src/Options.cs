/*
 * Parses command-line arguments into static settings shared by the whole process, after logging
 * the arguments with any password value masked.
 */
using System.Reflection;
using System.Text;
using TalbeVia.Common.Interfaces.DAL.Component;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.FlexibleCardConverter.BusinessLogic
{
  public sealed class Options
  {
    #region Arguments fields

    static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public static string UserName { get;  set; }

    public static string Password { get;  set; }

    public static bool IsUIMode { get;  set; }

    public static bool NeedLoadCards { get; set; }
    
    public  static bool NeedCompileCards { get; set; }

    public static bool NeedSaveCardsToServer { get; set; }

    #endregion

    #region Support classes

    /// <summary>
    /// Walks the argument array once. Past the end GetNextArgument returns null, which the parser
    /// treats as end of input, and Retreat steps back one position.
    /// </summary>
    private sealed class ArgumentsReader
    {
      readonly string[] _args;
      int _argIndex;

      public ArgumentsReader(string[] args)
      {
        _args = args;
        _argIndex = 0;
      }

      public string GetNextArgument()
      {
        if (_argIndex < _args.Length)
        {
          return _args[_argIndex++];
        }
        return null;
      }

      public void Retreat()
      {
        _argIndex--;
      }
    }

    #endregion

    public static void ParseArguments(string[] args)
    {
      if (args.Length > 0)
      {
        var strBuilder = new StringBuilder();
        var hideNext = false;
        foreach (var arg in args)
        {
          // The value after -p, -pwd or -password is logged as asterisks, and hideNext carries
          // that decision over to the next argument.
          strBuilder.AppendLine(hideNext ? "******" : arg);
          hideNext = arg == @"-p" || arg == @"-pwd" || arg == @"-password";
        }
        log.InfoFormat("Аргументы:\n{0}", strBuilder);
      }
      var argReader = new ArgumentsReader(args);

      // Switches that take a value consume the next argument. If that value is missing it becomes
      // null, and the next read ends parsing. Example: -u admin -silent -save sets UserName to
      // admin, IsUIMode to false, and both NeedCompileCards and NeedSaveCardsToServer to true.
      while (true)
      {
        var arg = argReader.GetNextArgument();
        switch (arg)
        {
          case @"-u":
          case @"-user":
          case @"-login":
            UserName = argReader.GetNextArgument();
            continue;
          case @"-p":
          case @"-pwd":
          case @"-password":
            Password = argReader.GetNextArgument();
            continue;
          // When UI and silent switches are mixed, the last one given decides IsUIMode.
          case @"-ui":
          case @"-showui":
          case @"-uimode":
            IsUIMode = true;
            continue;
          case @"-noui":
          case @"-silent":
          case @"-silentmode":
            IsUIMode = false;
            continue;
          case @"-load":
            NeedLoadCards = true;
            continue;
          case @"-compile":
            NeedCompileCards = true;
            continue;
          // Saving to the server implies compiling, so both flags are set.
          case @"-save":
            NeedCompileCards = true;
            NeedSaveCardsToServer = true;
            continue;
          case null:
            return;
          default:
            // Any other word stops parsing with a LoggedException, including a value that appears
            // without its switch.
            throw new LoggedException(@"Неизвестный аргумент: " + arg, log);
        }
      }
    }

  }
}
