namespace TalbeVia.Tests.GarroTor
{
    using System;
    using global::GarroTor;
    using Xunit;

    public class FileTemplateCalculateTests
    {
        [Fact]
        public void ScanFileNamePartsPadTheDateAndRestartTheCounterPastItsDigits()
        {
            // The date part of a scanned file's name: day and month padded to two digits.
            Assert.Equal("05.03.2024", FileTemplateCalculate.GetDateFormat(new DateTime(2024, 3, 5), 0, "."));
            Assert.Equal("24-03-05", FileTemplateCalculate.GetDateFormat(new DateTime(2024, 3, 5), 4, "-"));

            // The document counter keeps its value while it fits in the given digits, then starts at 1.
            Assert.Equal("999", FileTemplateCalculate.GetCounter(999, 1, 3));
            Assert.Equal("1", FileTemplateCalculate.GetCounter(1000, 1, 3));
        }
    }
}
