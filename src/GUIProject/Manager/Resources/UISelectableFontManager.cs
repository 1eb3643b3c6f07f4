/*
 * Keeps one static, bindable list of DFont entries mirroring the named font convert settings, so
 * the UI can offer each setting as a selectable font. LoadFontCollection rebuilds the list from a
 * name-to-setting map, and the instance methods add, remove, update or rename single entries in
 * that same shared list by setting name.
 */
using SolriTor.General;
using SolriTor.GUIProject.Manager.UIExport;
using SolriTor.PRIVEVIOWidget.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SolriTor.GUIProject.Manager.Resources
{
    /// <summary>
    /// Font setting collection
    /// </summary>
    public class UISelectableFontManager
    {
        public static ObservableCollection<DFont> FontCollection = new ObservableCollection<DFont>();

        public static void LoadFontCollection(Dictionary<string, FontConvertSetting> fontSettingMap)
        {
            FontCollection.Clear();

            foreach (string settingName in fontSettingMap.Keys)
            {
                // IsVector is true only for FontType.Vector; a rasterized setting maps to false.
                DFont dFont = new DFont();
                dFont.UserDefinedFont = settingName;
                dFont.IsBold = fontSettingMap[settingName].fontSet.isBold;
                dFont.IsItalic = fontSettingMap[settingName].fontSet.isItalic;
                dFont.FontSize = fontSettingMap[settingName].fontSet.fontSize;
                dFont.FontTTF = fontSettingMap[settingName].fontName;
                dFont.IsVector = fontSettingMap[settingName].fontType == FontType.Vector;
                FontCollection.Add(dFont);
            }
        }

        public void AddSelectableFont(string fontSettingName, FontConvertSetting fontSetting)
        {
            // A negative index is treated as no entry with that name; an existing entry is left
            // unchanged, not updated.
            if (FontCollection.FindIndex(fontSettingName) < 0)
            {
                DFont dFont = new DFont();
                dFont.UserDefinedFont = fontSettingName;
                dFont.IsBold = fontSetting.fontSet.isBold;
                dFont.IsItalic = fontSetting.fontSet.isItalic;
                dFont.FontSize = fontSetting.fontSet.fontSize;
                dFont.FontTTF = fontSetting.fontName;
                dFont.IsVector = fontSetting.fontType == FontType.Vector;
                FontCollection.Add(dFont);
            }
        }

        public void RemoveSelectableFont(string fontSettingName)
        {
            var fonts = FontCollection.Where(font => font.UserDefinedFont == fontSettingName);
            // Only the first entry with the name is removed.
            if (fonts.Count() > 0)
            {
                FontCollection.Remove(fonts.First());
            }
        }

        public void UpdateFontCollection(string fontSettingName, FontConvertSetting fontSetting)
        {
            // Copies every displayed field except the name in place, so bindings to the same DFont
            // see the change; unknown names are ignored.
            int index = FontCollection.FindIndex(fontSettingName);
            if (index >= 0)
            {
                FontCollection[index].IsBold = fontSetting.fontSet.isBold;
                FontCollection[index].IsItalic = fontSetting.fontSet.isItalic;
                FontCollection[index].FontSize = fontSetting.fontSet.fontSize;
                FontCollection[index].FontTTF = fontSetting.fontName;
                FontCollection[index].IsVector = fontSetting.fontType == FontType.Vector;
            }
        }

        public void ModifyFontSettingName(string oldName,string newName)
        {
            // The old name must exist, because the index is used without a check.
            int index = FontCollection.FindIndex(oldName);
            FontCollection[index].UserDefinedFont = newName;
        }
    }
}
