/*
 * Tests LogWindowBackingStore, which writes messages to a file in a temp folder, reads back line
 * ranges and saves copies directly or through LoggerFactory.LogControl.SaveLogAs. It also checks
 * the file handling: stale files are removed when a store is created, its own file is removed on
 * Dispose, and after Dispose a save writes nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.iLogic.Core.LogWrapper;
using Autodesk.iLogic.UI.Logger;
using Xunit;

namespace RulesUi.Tests
{
    public class LogWindowBackingStoreTests
    {
        /// <summary>
        /// The folder where, as the second test shows, the store keeps its file.
        /// </summary>
        private static readonly string StoreFolder = Path.Combine(Path.GetTempPath(), "_iLogicLogStore");

        [Fact]
        public void SpoolsMessagesReadsRangesAndSavesThroughTheSaveAsEvent()
        {
            // GetTempFileName creates empty files, so both saves write over existing files.
            string savedByEvent = Path.GetTempFileName();
            string savedDirectly = Path.GetTempFileName();
            using (var store = new LogWindowBackingStore())
            {
                for (int i = 0; i < 5; i++)
                {
                    store.LogMessage("message " + i);
                }
                var lines = new List<string>();
                store.RetrieveLines(1, 3, lines.Add);

                Assert.Equal(5, store.TotalMessageCount);
                Assert.Equal(new[] { "message 1", "message 2", "message 3" }, lines);

                // A message logged after the read still reaches both saved copies, as line index
                // 5.
                store.LogMessage("message 5");
                store.SaveToOtherFile(savedDirectly);
                // The static LogControl reaches the live store, so this copy must equal the direct
                // save.
                LoggerFactory.LogControl.SaveLogAs(savedByEvent);
            }
            Assert.Equal(6, File.ReadAllLines(savedDirectly).Length);
            Assert.Equal(File.ReadAllLines(savedDirectly), File.ReadAllLines(savedByEvent));
            Assert.Equal("message 5", File.ReadAllLines(savedByEvent)[5]);
            File.Delete(savedByEvent);
            File.Delete(savedDirectly);
        }

        [Fact]
        public void RemovesStaleFilesKeepsShortNamesAndCleansUpOnDispose()
        {
            // Plants a GUID-named file, which the store treats as stale, and a short-named file,
            // which it leaves alone.
            Directory.CreateDirectory(StoreFolder);
            string stale = Path.Combine(StoreFolder, Guid.NewGuid() + ".txt");
            string shortNamed = Path.Combine(StoreFolder, "kept.txt");
            File.WriteAllText(stale, "old");
            File.WriteAllText(shortNamed, "mine");
            string notSaved = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");

            var store = new LogWindowBackingStore();
            // Exactly one other .txt file exists after construction, and it is the store's own.
            string ownFile = Assert.Single(Directory.GetFiles(StoreFolder, "*.txt"), f => f != shortNamed);
            Assert.False(File.Exists(stale));

            store.Dispose();
            // After Dispose the save produces no file.
            LoggerFactory.LogControl.SaveLogAs(notSaved);

            Assert.True(File.Exists(shortNamed));
            Assert.False(File.Exists(ownFile));
            Assert.False(File.Exists(notSaved));
            File.Delete(shortNamed);
        }
    }
}
