/*
 * Checks how TemporaryFilesManager.CreateTempFileName builds a path in a given folder from a name
 * callback. It works in a fresh folder under the system temp path, and that folder is deleted with
 * its contents afterwards.
 */
namespace TalbeVia.Tests.BusinessObjects
{
    using System;
    using System.IO;
    using TalbeVia.BusinessObjects.Utils;
    using Xunit;

    public class TemporaryFilesManagerTests
    {
        [Fact]
        public void TempNameKeepsOneExtensionAndPutsTheNumberBeforeIt()
        {
            // As a file version opened for viewing: the name comes from the version's file name.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            try
            {
                Func<int, string> getName = cut => "report.pdf";
                // With true as the third argument, the name from the callback is used unchanged.
                Assert.Equal(Path.Combine(folder, "report.pdf"), TemporaryFilesManager.CreateTempFileName(getName, folder, true));

                // Without that argument a ~counter goes before the extension, starting at 0. Once
                // report~0.pdf exists on disk the next call gives report~1.pdf, so the number
                // depends on the files already present.
                string first = TemporaryFilesManager.CreateTempFileName(getName, folder);
                Assert.Equal(Path.Combine(folder, "report~0.pdf"), first);
                File.WriteAllText(first, "");
                Assert.Equal(Path.Combine(folder, "report~1.pdf"), TemporaryFilesManager.CreateTempFileName(getName, folder));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
