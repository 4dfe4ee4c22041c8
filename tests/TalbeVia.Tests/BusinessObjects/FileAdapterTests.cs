namespace TalbeVia.Tests.BusinessObjects
{
    using System.IO;
    using TalbeVia.BusinessObjects.Utils;
    using Xunit;

    public class FileAdapterTests
    {
        [Fact]
        public void FileThatCannotBeReadAfterEditingCountsAsModified()
        {
            // As a file opened in an editor: the snapshot is taken before opening, the check after.
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "draft");
                var adapter = new FileAdapter(path);
                adapter.OnBeforeOpen();
                Assert.False(adapter.IsModified);

                File.Delete(path);
                Assert.True(adapter.IsModified);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
