/*
 * Keeps the recent-projects list in prj.history under the app info folder. The constructor loads
 * the file, tags each entry by age as Today, ThisWeek, ThisMonth or More, and drops entries 180 or
 * more days old. HistoryDataCollection exposes the live ObservableCollection for binding. Add and
 * Remove edit that collection and rewrite the whole file, so pruning done on load reaches disk
 * only with the next save.
 */
using SolriTor.General;
using SolriTor.Utils.Xml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace SolriTor.GUIProject.Manager
{
    public class HistoryData
    {
        public DateTime ModifyTime { get; set; }
        public string ProjectName { get; set; }
        public string ProjectDir { get; set; } //绝对路径
        public HistoryCategory Category { get; set; }
    }

    public class HistoryXmlData
    {
        public ObservableCollection<HistoryData> HistoryItem { get; set; } = new ObservableCollection<HistoryData>();
    }

    public class ProjectHistoryManager
    {
        public ProjectHistoryManager()
        {
            if (!Directory.Exists(CommonUtil.AppInfoDir))
            {
                Directory.CreateDirectory(CommonUtil.AppInfoDir);
            }
            LoadHistoryXmlData();
        }
        private HistoryXmlData historyXmlData;

        /// <summary>
        /// Computed once, when the class is first used, from AppInfoDir at that moment.
        /// </summary>
        private static string historyRecordFile = Path.Combine(CommonUtil.AppInfoDir, "prj.history");
        public ObservableCollection<HistoryData> HistoryDataCollection
        {
            get { return historyXmlData.HistoryItem; }
        }

        public void AddHistoryItemAndSave(string prjDir, string projectName)
        {
            // Matching uses the name with .rtkprj appended and the directory, both compared
            // exactly, so differently cased paths count as separate projects.
            string prjName = projectName + ".rtkprj";
            HistoryData historyItem = new HistoryData { ProjectDir = prjDir, ProjectName = prjName, ModifyTime = DateTime.Now };
            //将改变项加入配置数据
            HistoryData delItem = historyXmlData.HistoryItem.Where(s =>
              (s.ProjectName == prjName) && (s.ProjectDir == prjDir)).FirstOrDefault();
            // An existing match is removed and the new item appended, so each project appears once
            // and the most recently opened sits last; the new item's Category stays unset until
            // the next load.
            if (delItem != null)
            {
                historyXmlData.HistoryItem.Remove(delItem);
            }
            historyXmlData.HistoryItem.Add(historyItem);
            //更新Solution XML项目历史记录
            SimpleXmlUtil.SaveXml(historyRecordFile, historyXmlData);
        }

        public void RemoveHistoryItemAndSave(string prjDir, string projectName)
        {
            string prjName = projectName + ".rtkprj";
            HistoryData delItem = historyXmlData.HistoryItem.Where(s =>
              (s.ProjectName == prjName) && (s.ProjectDir == prjDir)).FirstOrDefault();
            if (delItem != null)
            {
                historyXmlData.HistoryItem.Remove(delItem);
            }
            SimpleXmlUtil.SaveXml(historyRecordFile, historyXmlData);
        }


        public List<string> HistoryProjectPaths()
        {
            return new List<string>();
        }

        /// <summary>
        /// Same result as File.Exists(path).
        /// </summary>
        public bool CheckIfProjectExist(string path)
        {
            if (File.Exists(path))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void LoadHistoryXmlData()
        {
            if (File.Exists(historyRecordFile))
            {
                historyXmlData = SimpleXmlUtil.LoadXml<HistoryXmlData>(historyRecordFile);
            }
            else
            {
                historyXmlData = new HistoryXmlData();
            }

            // Removal waits until after the loop, since removing from the collection while
            // enumerating it throws.
            List<HistoryData> delList = new List<HistoryData>();

            foreach (var item in historyXmlData.HistoryItem)
            {
                // Midnight today, so entries from earlier today give a negative span: modified
                // today at 09:00 gives -0.375 days and counts as Today.
                DateTime today = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                TimeSpan timeSpan = today.Subtract(item.ModifyTime);
                if (timeSpan.TotalDays < 0)
                {
                    item.Category = HistoryCategory.Today;
                }
                else if (timeSpan.TotalDays > 0 && timeSpan.TotalDays < 7)
                {
                    item.Category = HistoryCategory.ThisWeek;
                }
                else if (timeSpan.TotalDays >= 180)
                {
                    delList.Add(item);
                }
                else
                {
                    // Between 7 and 180 days old, the same month number means ThisMonth.
                    if (item.ModifyTime.Month == today.Month)
                    {
                        item.Category = HistoryCategory.ThisMonth;
                    }
                    else
                    {
                        item.Category = HistoryCategory.More;
                    }
                }
            }
            foreach (var delItem in delList)
            {
                historyXmlData.HistoryItem.Remove(delItem);
            }
        }
    }
}
