namespace TalbeVia.Tests.GarroTor
{
    using System.Drawing;
    using System.Linq;
    using global::GarroTor.Logic.Net;
    using GdPicture10;
    using log4net;
    using Xunit;

    public class NetImageProcessorTests
    {
        [Fact]
        public void PageInsertedFromABitmapLeavesNoImageBehind()
        {
            // GarroTor logs to the repository its start-up makes.
            if (!LogManager.GetAllRepositories().Any(r => r.Name == "FenreMexLogRepository"))
                LogManager.CreateRepository("FenreMexLogRepository");
            var processor = new NetImageProcessor();
            processor.NewImage(new Size(20, 10));
            using (var bitmap = new Bitmap(20, 10))
                Assert.True(processor.InsertPage(1, bitmap));
            Assert.Equal(2, processor.PageCount);

            // Image ids are given in turn, so the one made from the bitmap is the one before this.
            var imaging = new GdPictureImaging();
            int next = imaging.CreateNewGdPictureImage(1, 1, 24, Color.White);
            Assert.Equal(0, imaging.GetWidth(next - 1));
        }
    }
}
