/*
 * Keeps a list of setting names and generates new names from a prefix followed by a number.
 */
using System;
using System.Collections.Generic;

namespace SolriTor.GUIProject.Manager
{
    public class SettingNameMgr
    {
        private List<string> setNameList = new List<string>();

        private string settingPrefix = String.Empty;

        public SettingNameMgr(string prefix)
        {
            if (prefix.Trim().Length == 0)
            {
                settingPrefix = prefix;
            }
            else
            {
                settingPrefix = prefix;
            }
        }

        /// <summary>
        /// Returns a name without adding it; the caller must call AddSetName. For example, with
        /// "Set0" taken, the loop yields "Set0" again and then "Set1".
        /// </summary>
        public string AutoGenerateSetName()
        {
            int pos = 0;
            string name = String.Format("{0}{1}", settingPrefix, pos);
            while (setNameList.IndexOf(name) >= 0)
            {
                name = String.Format("{0}{1}", settingPrefix, pos++);
            }
            return name;
        }

        /// <summary>
        /// The match is exact and case-sensitive, using List.IndexOf with default string equality.
        /// </summary>
        public bool IsSetNameExist(string name)
        {
            if (setNameList.IndexOf(name) < 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void AddSetName(string name)
        {
            // Duplicates are not rejected; RemoveSetName removes only the first match.
            setNameList.Add(name);
        }

        public void RemoveSetName(string name)
        {
            setNameList.Remove(name);
        }
    }
}
