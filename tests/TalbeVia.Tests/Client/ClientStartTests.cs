/*
 * Checks the static CommandLineHelper and ConfigurationHelper used at client start. The tests set
 * CommandLineHelper.Arguments directly instead of using the process's real command line, and set
 * it back to null in finally. The settings test also saves and restores MultiUser and
 * CurrentUserUID, because these are shared statics that would otherwise carry over into other
 * tests. A change to Arguments shows up in the very next getter call, so one test can try several
 * command lines in a row.
 */
namespace TalbeVia.Tests.Client
{
    using System;
    using System.IO;
    using TalbeVia.GuiBase;
    using Xunit;

    /// <summary>
    /// The rules of the desktop client's start: its command line (as the external API starts it)
    /// and the settings it reads before the login window.
    /// </summary>
    public class ClientStartTests
    {
        [Fact]
        public void ExternalApiCommandLineStartsServiceModeWithItsUserAndServer()
        {
            // Options with values take the -name:value form: -u for the user, -p for the password
            // and -a for the server address. -service takes no value, and without -w the login is
            // not Windows authentication.
            CommandLineHelper.Arguments = new[] { "-service", "-u:ivanov", "-p:secret", "-a:tcp://srv:5777/DorvaDor" };
            try
            {
                Assert.True(CommandLineHelper.GetAsService());
                Assert.False(CommandLineHelper.IsWindowsAuthentication());
                Assert.Equal("ivanov", CommandLineHelper.GetUserName());
                Assert.Equal("secret", CommandLineHelper.GetPassword());
                Assert.Equal("tcp://srv:5777/DorvaDor", CommandLineHelper.GetServerAddress());

                // An empty list leaves the service flag off, and a missing -u reads as null, not
                // as an empty string.
                CommandLineHelper.Arguments = new string[0];
                Assert.False(CommandLineHelper.GetAsService());
                Assert.Null(CommandLineHelper.GetUserName());
            }
            finally
            {
                CommandLineHelper.Arguments = null;
            }
        }

        [Fact]
        public void EmptyUserNameIsKeptAndUnknownOrRepeatedOptionsAreRefused()
        {
            try
            {
                // -u: with nothing after the colon gives an empty string, unlike a missing -u. -w
                // turns on Windows authentication.
                CommandLineHelper.Arguments = new[] { "-w", "-u:" };
                Assert.Equal(string.Empty, CommandLineHelper.GetUserName());
                Assert.True(CommandLineHelper.IsWindowsAuthentication());

                // An unknown option, a repeated option and a value on a switch that takes none are
                // each refused with ArgumentException.
                CommandLineHelper.Arguments = new[] { "-x" };
                Assert.Throws<ArgumentException>(() => CommandLineHelper.GetAsService());
                CommandLineHelper.Arguments = new[] { "-u:a", "-u:b" };
                Assert.Throws<ArgumentException>(() => CommandLineHelper.GetUserName());
                CommandLineHelper.Arguments = new[] { "-service:yes" };
                Assert.Throws<ArgumentException>(() => CommandLineHelper.GetAsService());
            }
            finally
            {
                CommandLineHelper.Arguments = null;
            }
        }

        [Fact]
        public void MultiUserOptionPutsUserSettingsIntoTheUsersOwnFolder()
        {
            // Saves the shared settings so that finally can put them back.
            bool multiUser = ConfigurationHelper.MultiUser;
            string uid = ConfigurationHelper.CurrentUserUID;
            try
            {
                ConfigurationHelper.CurrentUserUID = "42";
                CommandLineHelper.Arguments = new string[0];
                ConfigurationHelper.MultiUser = CommandLineHelper.GetMultiUser();
                // Without -multiuser the path is the shared one. With it,
                // GetUserSettingsConfigPath adds a folder named by CurrentUserUID, so for UID 42
                // the file is ClientUserSettings.xml in subfolder 42 of the shared folder.
                string shared = ConfigurationHelper.GetUserSettingsConfigPath();

                CommandLineHelper.Arguments = new[] { "-multiuser" };
                ConfigurationHelper.MultiUser = CommandLineHelper.GetMultiUser();
                string own = ConfigurationHelper.GetUserSettingsConfigPath();

                Assert.Equal(Path.Combine(Path.GetDirectoryName(shared), "42", "ClientUserSettings.xml"), own);
                Assert.Equal("ClientUserSettings.xml", Path.GetFileName(shared));
            }
            finally
            {
                CommandLineHelper.Arguments = null;
                ConfigurationHelper.MultiUser = multiUser;
                ConfigurationHelper.CurrentUserUID = uid;
            }
        }

        [Fact]
        public void MemoryGuardLimitsFallBackToTheirDefaultsWithoutSettings()
        {
            // Without settings, GetDefault gives a 300 MB minimum heap, a 600 MB maximum and a 50
            // MB minimum change. The heap is checked every 15 seconds, with a wait of at most one
            // minute.
            var limits = ClientMemoryGuardParams.GetDefault();

            Assert.Equal(300 * 1024 * 1024, limits.MinHeapSize);
            Assert.Equal(600 * 1024 * 1024, limits.MaxHeapSize);
            Assert.Equal(50 * 1024 * 1024, limits.MinAllowedHeapSizeDelta);
            Assert.Equal(TimeSpan.FromSeconds(15), limits.CheckPeriod);
            Assert.Equal(TimeSpan.FromMinutes(1), limits.MaxTimeout);
        }
    }
}
