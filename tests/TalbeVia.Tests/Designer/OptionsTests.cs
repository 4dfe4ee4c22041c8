/*
 * Checks Options.ParseArguments, which sets static properties from command-line switches, so the
 * first test resets the flags it checks before parsing.
 */
namespace TalbeVia.Tests.Designer
{
    using TalbeVia.Common.Interfaces.Exceptions;
    using TalbeVia.FlexibleCardConverter.BusinessLogic;
    using Xunit;

    public class OptionsTests
    {
        [Fact]
        public void SaveTurnsOnCompilationAndLaterSwitchWins()
        {
            Options.IsUIMode = false;
            Options.NeedCompileCards = false;
            Options.NeedSaveCardsToServer = false;

            // -save also turns on NeedCompileCards, and -showui after -silent leaves IsUIMode
            // true.
            Options.ParseArguments(new[] { "-login", "admin", "-pwd", "secret", "-ui", "-save", "-silent", "-showui" });

            Assert.Equal("admin", Options.UserName);
            Assert.Equal("secret", Options.Password);
            Assert.True(Options.NeedCompileCards);
            Assert.True(Options.NeedSaveCardsToServer);
            Assert.True(Options.IsUIMode);
        }

        [Fact]
        public void SwitchesAreCaseSensitive()
        {
            // -SAVE does not match -save, so the parse throws LoggedException.
            Assert.Throws<LoggedException>(() => Options.ParseArguments(new[] { "-SAVE" }));
        }
    }
}
