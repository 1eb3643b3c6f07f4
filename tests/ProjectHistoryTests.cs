using System.IO;
using System.Linq;
using SolriTor.GUIProject.Manager;
using Xunit;

namespace SolriTor.Tests
{
    public class ProjectHistoryTests
    {
        [Fact]
        public void AddedProjectIsReadBackByTheNextStart()
        {
            string dir = Path.Combine(Path.GetTempPath(), "history-" + Path.GetRandomFileName());
            new ProjectHistoryManager().AddHistoryItemAndSave(dir, "demo");

            ProjectHistoryManager nextStart = new ProjectHistoryManager();
            HistoryData item = nextStart.HistoryDataCollection.Single(h => h.ProjectDir == dir);
            Assert.Equal("demo.rtkprj", item.ProjectName);
            Assert.Equal(HistoryCategory.Today, item.Category);

            nextStart.RemoveHistoryItemAndSave(dir, "demo");
            Assert.DoesNotContain(new ProjectHistoryManager().HistoryDataCollection, h => h.ProjectDir == dir);
        }
    }
}
