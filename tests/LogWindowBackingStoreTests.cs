using System.Collections.Generic;
using System.IO;
using Autodesk.iLogic.Core.LogWrapper;
using Autodesk.iLogic.UI.Logger;
using Xunit;

namespace RulesUi.Tests
{
    public class LogWindowBackingStoreTests
    {
        [Fact]
        public void SpoolsMessagesReadsRangesAndSavesThroughTheSaveAsEvent()
        {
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

                store.LogMessage("message 5");
                store.SaveToOtherFile(savedDirectly);
                LoggerFactory.LogControl.SaveLogAs(savedByEvent);
            }
            Assert.Equal(6, File.ReadAllLines(savedDirectly).Length);
            Assert.Equal(File.ReadAllLines(savedDirectly), File.ReadAllLines(savedByEvent));
            Assert.Equal("message 5", File.ReadAllLines(savedByEvent)[5]);
            File.Delete(savedByEvent);
            File.Delete(savedDirectly);
        }
    }
}
