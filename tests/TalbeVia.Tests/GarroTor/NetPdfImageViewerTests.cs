namespace TalbeVia.Tests.GarroTor
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Runtime.Serialization;
    using global::GarroTor.Logic.Interface;
    using GdPicture10;
    using Xunit;

    public class NetPdfImageViewerTests
    {
        [Fact]
        public void PageThatCannotBeSelectedLeavesTheShownPageInPlace()
        {
            var pdf = new GdPicturePDF();
            var imaging = new GdPictureImaging();
            int image = imaging.CreateNewGdPictureImage(20, 10, 24, Color.White);
            pdf.AddImageFromGdPictureImage(image, false, true);
            imaging.ReleaseGdPictureImage(image);
            // The viewer control is never shown, so it is made without its constructor, which needs a display.
            var control = (GdViewer)FormatterServices.GetUninitializedObject(typeof(GdViewer));
            var viewer = (IImageViewer)Activator.CreateInstance(
                typeof(IImageViewer).Assembly.GetType("GarroTor.Logic.Pdf.NetPdfImageViewer", true),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { control, pdf }, null);

            viewer.SetPage(0);
            int shown = viewer.GdImage;
            // The document has one page, so page 2 cannot be selected.
            viewer.SetPage(2);

            Assert.Equal(1, control.PageCount);
            Assert.NotEqual(0, imaging.GetWidth(shown));
        }
    }
}
