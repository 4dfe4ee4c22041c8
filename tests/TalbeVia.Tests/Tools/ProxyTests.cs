// The programs under test write to the process's console and current directory: no test runs beside another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TalbeVia.Tests.Tools
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using Xunit;

    public class ProxyTests
    {
        /// <summary>
        /// Runs the Proxy program's non-public static Main in-process, with the file name as its
        /// only argument, inside a fresh current directory that holds the file. It returns what
        /// Main wrote to the console. Console.Out and the current directory are process-wide, so
        /// the finally block restores both before deleting the folder.
        /// </summary>
        private static string Run(string fileName, byte[] content)
        {
            string dir = Path.Combine(Path.GetTempPath(), "proxy-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string oldDirectory = Environment.CurrentDirectory;
            TextWriter oldOut = Console.Out;
            var output = new StringWriter();
            try
            {
                Environment.CurrentDirectory = dir;
                // The relative name puts the file in the new current directory, and Main gets the
                // same relative name.
                File.WriteAllBytes(fileName, content);
                Console.SetOut(output);
                MethodInfo main = Assembly.Load("Proxy").GetType("Proxy.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
                main.Invoke(null, new object[] { new[] { fileName } });
                return output.ToString();
            }
            finally
            {
                Console.SetOut(oldOut);
                Environment.CurrentDirectory = oldDirectory;
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TextFileIsReadInCodePage1251()
        {
            // The Cyrillic text is written as bytes in code page 1251, and the test passes only if
            // the printed text decodes back to it.
            Assert.Equal("Текст документа", Run("doc.txt", Encoding.GetEncoding(1251).GetBytes("Текст документа")));
        }

        [Fact]
        public void UnknownExtensionWritesNoText()
        {
            // A .bin file must produce empty console output.
            Assert.Equal(string.Empty, Run("doc.bin", Encoding.ASCII.GetBytes("data")));
        }
    }
}
