/*
 * Checks that LocalStorage picks its database folder under a root from the server address. The
 * same address gives the same DbFilePath and a different address gives another folder, so two
 * addresses leave exactly two folders. The root is a fresh temp path that is removed afterwards.
 */
namespace TalbeVia.Tests.Client
{
    using System;
    using System.IO;
    using TalbeVia.Client.Offline.Data;
    using Xunit;

    public class LocalStorageFolderTests
    {
        [Fact]
        public void EachServerAddressKeepsItsOwnStoreFolder()
        {
            var root = Path.Combine(Path.GetTempPath(), "tv-local-" + Guid.NewGuid().ToString("N"));
            try
            {
                using (var first = new LocalStorage(root, "srv-a:8000"))
                using (var again = new LocalStorage(root, "srv-a:8000"))
                using (var other = new LocalStorage(root, "srv-b:8000"))
                {
                    Assert.Equal(first.DbFilePath, again.DbFilePath);
                    Assert.NotEqual(first.DbFilePath, other.DbFilePath);
                    // The folder name starts with the address upper-cased, with ':' and '-' turned
                    // into '_'. So srv-a:8000 gives a name starting with SRV_A_8000_.
                    Assert.Contains("SRV_A_8000_", first.DbFilePath);
                    Assert.Equal(2, Directory.GetDirectories(root).Length);
                }
            }
            finally
            {
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }
    }
}
