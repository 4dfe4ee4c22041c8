/*
 * Checks a DiskCleaner cleaning pass and its configuration check. Cleaner calls CleanTaskCallback
 * directly with a TaskContext, so one pass runs at once over a temporary folder. That folder is
 * deleted in finally, whether the test passes or fails.
 */
namespace TalbeVia.Tests.DiskTools
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using TalbeVia.DiskTools;
    using DiskCleaner = TalbeVia.DiskTools.DiskCleaner.DiskCleaner;
    using Xunit;

    public class DiskCleanerTests
    {
        private class Cleaner : DiskCleaner
        {
            public void Clean(DiskCleanerParameters parameters)
            {
                CleanTaskCallback(new TaskContext { Parameters = parameters });
            }
        }

        [Fact]
        public void CleaningRemovesOnlyFilesOlderThanKeepDaysAndEmptySubfolders()
        {
            string root = Path.Combine(Path.GetTempPath(), "disk-cleaner-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(root, "empty"));
            string oldFile = Path.Combine(root, "old.log");
            string newFile = Path.Combine(root, "new.log");
            // This file is as old as old.log but falls outside the *.log mask, so it must survive.
            string otherMask = Path.Combine(root, "old.txt");
            foreach (string file in new[] { oldFile, newFile, otherMask })
                File.WriteAllText(file, "x");
            File.SetLastWriteTime(oldFile, DateTime.Now.AddDays(-10));
            File.SetLastWriteTime(otherMask, DateTime.Now.AddDays(-10));
            // The old file is made read-only, and the test still expects it to be deleted.
            File.SetAttributes(oldFile, FileAttributes.ReadOnly);
            try
            {
                new Cleaner().Clean(new DiskCleanerParameters
                {
                    ScanPeriod = TimeSpan.FromHours(1),
                    Folders = new List<DiskCleanerParameters.Path>
                    {
                        new DiskCleanerParameters.Path { Folder = root, Mask = "*.log", KeepDays = 7, Recursive = true }
                    }
                });

                Assert.False(File.Exists(oldFile));
                Assert.True(File.Exists(newFile));
                Assert.True(File.Exists(otherMask));
                // Empty subfolders under a recursive path are removed, but the root folder itself
                // stays.
                Assert.False(Directory.Exists(Path.Combine(root, "empty")));
                Assert.True(Directory.Exists(root));
            }
            finally
            {
                // The recursive delete also clears the files the cleaner left behind.
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ConfigureRefusesAGroupWithoutPositiveKeepDays()
        {
            var cleaner = new DiskCleaner();
            var parameters = new DiskCleanerParameters
            {
                ScanPeriod = TimeSpan.FromHours(1),
                Folders = new List<DiskCleanerParameters.Path> { new DiskCleanerParameters.Path { Folder = ".", Mask = "*", KeepDays = 0 } }
            };
            // KeepDays of 0 makes Configure throw ArgumentException, so a group needs KeepDays of
            // at least 1.
            Assert.Throws<ArgumentException>(() => cleaner.Configure(parameters));
        }
    }
}
