/*
 * Checks that the project history survives from one ProjectHistoryManager to the next: each new
 * instance reads what an earlier one saved, which models the next program start. Entries are
 * grouped by how old their ModifyTime is, and both tests remove their own entries at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SolriTor.General;
using SolriTor.GUIProject.Manager;
using SolriTor.Utils.Xml;
using Xunit;

namespace SolriTor.Tests
{
    public class ProjectHistoryTests
    {
        [Fact]
        public void AddedProjectIsReadBackByTheNextStart()
        {
            // A random folder name keeps these entries apart from any other history entries; the
            // folder is never created, and only its path is used as a key.
            string dir = Path.Combine(Path.GetTempPath(), "history-" + Path.GetRandomFileName());
            ProjectHistoryManager history = new ProjectHistoryManager();
            history.AddHistoryItemAndSave(dir, "demo");
            // The same project is added twice, and Single below expects one entry, so a repeated
            // add does not make a duplicate.
            history.AddHistoryItemAndSave(dir, "demo");

            ProjectHistoryManager nextStart = new ProjectHistoryManager();
            HistoryData item = nextStart.HistoryDataCollection.Single(h => h.ProjectDir == dir);
            // The name is stored with the .rtkprj extension, although only "demo" was passed in.
            Assert.Equal("demo.rtkprj", item.ProjectName);
            Assert.Equal(HistoryCategory.Today, item.Category);

            // A fresh manager checks that the removal was saved, not only dropped from memory.
            nextStart.RemoveHistoryItemAndSave(dir, "demo");
            Assert.DoesNotContain(new ProjectHistoryManager().HistoryDataCollection, h => h.ProjectDir == dir);
        }

        [Fact]
        public void EntriesAreGroupedByAgeAndOldOnesDropped()
        {
            string dir = Path.Combine(Path.GetTempPath(), "history-" + Path.GetRandomFileName());
            string file = Path.Combine(CommonUtil.AppInfoDir, "prj.history");
            // A manager is built and discarded before the raw file is read; if LoadXml then gives
            // null, an empty HistoryXmlData is used instead.
            new ProjectHistoryManager();
            HistoryXmlData data = SimpleXmlUtil.LoadXml<HistoryXmlData>(file) ?? new HistoryXmlData();
            foreach (int days in new[] { 0, 3, 100, 200 })
            {
                // The entries are written straight to the file rather than through
                // AddHistoryItemAndSave, so their ModifyTime can be set 0, 3, 100 and 200 days
                // back.
                data.HistoryItem.Add(new HistoryData { ProjectDir = dir, ProjectName = days + ".rtkprj", ModifyTime = DateTime.Now.AddDays(-days) });
            }
            SimpleXmlUtil.SaveXml(file, data);

            ProjectHistoryManager history = new ProjectHistoryManager();
            // ToDictionary throws on a repeated name, so each back-dated entry must load at most
            // once.
            Dictionary<string, HistoryCategory> ours = history.HistoryDataCollection.Where(h => h.ProjectDir == dir).ToDictionary(h => h.ProjectName, h => h.Category);
            Assert.Equal(HistoryCategory.Today, ours["0.rtkprj"]);
            Assert.Equal(HistoryCategory.ThisWeek, ours["3.rtkprj"]);
            Assert.Equal(HistoryCategory.More, ours["100.rtkprj"]);
            // The 100-day entry is kept under More and the 200-day one is dropped on load, so the
            // cut-off lies between those two ages.
            Assert.False(ours.ContainsKey("200.rtkprj"));

            foreach (string name in ours.Keys)
            {
                // The extension is stripped because RemoveHistoryItemAndSave takes the bare name,
                // as AddHistoryItemAndSave does.
                history.RemoveHistoryItemAndSave(dir, Path.GetFileNameWithoutExtension(name));
            }
        }
    }
}
