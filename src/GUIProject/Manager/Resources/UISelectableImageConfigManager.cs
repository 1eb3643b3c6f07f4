/*
 * Maintains one static, bindable list of image setting names that every instance shares.
 * LoadImageConvertCollection rebuilds it from a settings map's keys, and the instance methods add,
 * remove or rename entries in place so bound controls update.
 */
using SolriTor.General;
using SolriTor.Utils;
using SolriTor.Utils.Xml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SolriTor.GUIProject.Manager.Resources
{
    public class UISelectableImageConfigManager
    {
        public static ObservableCollection<string> ImageConvertSettingKeys = new ObservableCollection<string>();
        /// <summary>
        /// Clears first, so names no longer in the map disappear; the order follows the
        /// dictionary's key enumeration.
        /// </summary>
        public static void LoadImageConvertCollection(Dictionary<string, ImageConvertSetting> imgSettingMap)
        {
            ImageConvertSettingKeys.Clear();
            foreach (var key in imgSettingMap.Keys)
            {
                ImageConvertSettingKeys.Add(key);
            }
        }

        /// <summary>
        /// Ignores a name already listed, so additions through this method add no duplicates.
        /// </summary>
        public void AddSelectableSettingKey(string imgSettingName)
        {
            if (ImageConvertSettingKeys.IndexOf(imgSettingName) < 0)
            {
                ImageConvertSettingKeys.Add(imgSettingName);
            }
        }

        public void RemoveSelectableSettingKey(string imgSettingName)
        {
            if (ImageConvertSettingKeys.IndexOf(imgSettingName) >= 0)
            {
                ImageConvertSettingKeys.Remove(imgSettingName);
            }
        }

        /// <summary>
        /// Renames in place and keeps the entry's position; an unknown oldName changes nothing.
        /// </summary>
        public void ModifyImageSettingName(string oldName, string newName)
        {
            int index = ImageConvertSettingKeys.IndexOf(oldName);
            if (index >= 0 && index < ImageConvertSettingKeys.Count)
            {
                ImageConvertSettingKeys[index] = newName;
            }
        }
    }
}
