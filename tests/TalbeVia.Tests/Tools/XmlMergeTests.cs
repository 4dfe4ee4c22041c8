/*
 * Checks the XmlMerge program, a three-way merge of config files. New differs from Base only by an
 * added Timeout entry, and the user file is Base either as it is or with one edit. Merge writes
 * the three files to a temporary folder, runs the program's non-public static Main in-process with
 * -b, -u, -n and -o switches, and loads the output. The folder is deleted afterwards.
 */
namespace TalbeVia.Tests.Tools
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using Xunit;

    public class XmlMergeTests
    {
        private const string Base = "<configuration><appSettings><add key=\"Server\" value=\"localhost\" /><add key=\"Port\" value=\"8000\" /></appSettings></configuration>";
        private const string New = "<configuration><appSettings><add key=\"Server\" value=\"localhost\" /><add key=\"Port\" value=\"8000\" /><add key=\"Timeout\" value=\"30\" /></appSettings></configuration>";

        private static XmlDocument Merge(string user)
        {
            string dir = Path.Combine(Path.GetTempPath(), "xmlmerge-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "base.config"), Base);
                File.WriteAllText(Path.Combine(dir, "new.config"), New);
                File.WriteAllText(Path.Combine(dir, "user.config"), user);
                string output = Path.Combine(dir, "out.config");
                MethodInfo main = Assembly.Load("XmlMerge").GetType("XmlMerge.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
                // Each switch and its path form one argument, joined by a colon.
                main.Invoke(null, new object[] { new[] { "-b:" + Path.Combine(dir, "base.config"), "-u:" + Path.Combine(dir, "user.config"), "-n:" + Path.Combine(dir, "new.config"), "-o:" + output } });
                var result = new XmlDocument();
                result.Load(output);
                return result;
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void UserEditIsCarriedOntoTheNewConfig()
        {
            // Replacing localhost gives a user file that differs from Base only in Server's value.
            // The merge must keep that value while adding Timeout from New.
            XmlDocument merged = Merge(Base.Replace("localhost", "appserver01"));
            Assert.Equal("appserver01", merged.SelectSingleNode("//add[@key='Server']/@value").Value);
            Assert.Equal("30", merged.SelectSingleNode("//add[@key='Timeout']/@value").Value);
        }

        [Fact]
        public void WithoutUserEditsTheNewConfigIsTakenAsItIs()
        {
            // With the user file equal to Base, the output carries New's values unchanged.
            XmlDocument merged = Merge(Base);
            Assert.Equal("localhost", merged.SelectSingleNode("//add[@key='Server']/@value").Value);
            Assert.Equal("30", merged.SelectSingleNode("//add[@key='Timeout']/@value").Value);
        }
    }
}
