/*
 * Edits the font conversion settings, shown as one FontSetting control per entry in
 * Stack_FontSettings. At construction the settings are loaded through FontConvertManager, each
 * name is registered with a SettingNameMgr, and each control's delete and rename events are wired
 * to this window. Creating, renaming and deleting update the name manager and
 * UISelectableFontManager at once, while FontConvertManager.FontConvertSettings is rebuilt from
 * the controls only when the window closes. Closing checks every control and may cancel the close;
 * on success it writes the settings to XML and passes the file path to the project manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using SolriTor.GUIProject.Manager;
using SolriTor.GUIProject.Model.FontSetting;
using SolriTor.Utils.Xml;
using SolriTor.UserControls;
using SolriTor.GUIProject.Manager.Resources;
using SolriTor.General;

namespace SolriTor
{
    /// <summary>
    /// FontSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FontSettingWindow : Window
    {
        /// <summary>
        /// Given the saved file path after each close that passes all checks.
        /// </summary>
        private PRIVEVIOProjectManager projectManager;
        /// <summary>
        /// Tracks the names in use, so that generated names are unique and renames to an existing
        /// name can be rejected.
        /// </summary>
        private SettingNameMgr fntSetNameMgr = new SettingNameMgr("fontSetting");
        /// <summary>
        /// Receives each setting that is added, renamed, deleted or saved.
        /// </summary>
        private UISelectableFontManager selectableFontManager = new UISelectableFontManager();
        public FontSettingWindow(PRIVEVIOProjectManager projectManager)
        {
            InitializeComponent();
            this.projectManager = projectManager;
            InitFontSettings();
        }

        private void InitFontSettings()
        {
            // The shared dictionary is loaded before the name manager and the controls are built
            // from it.
            FontConvertManager.LoadFontConvertSettings();
            foreach (string setName in FontConvertManager.FontConvertSettings.Keys)
            {
                fntSetNameMgr.AddSetName(setName);
            }
            // True only when CurrentPartNum is RTL8772F. The flag is passed to every FontSetting
            // control.
            bool isRTS28 = CommonUtil.CurrentPartNum == PartNumber.RTL8772F ? true : false;
            foreach (var item in FontConvertManager.FontConvertSettings)
            {
                FontSetting fs = new FontSetting(item.Key, item.Value, isRTS28);
                // Tag holds the name the control started with; a rename in this window does not
                // change it.
                fs.Tag = item.Key;
                fs.Margin = new Thickness(0, 0, 0, 10);
                fs.DeleteClick += new RoutedEventHandler(FontSetting_DeleteClick);
                fs.FontSettingNameChanged += new RoutedEventHandler(FontSetting_FontSettingNameChanged);
                Stack_FontSettings.Children.Add(fs);
            }
        }

        private void FontSetting_FontSettingNameChanged(object sender, RoutedEventArgs e)
        {
            FontSetting fs = sender as FontSetting;
            string setName = fs.FontSettingName;
            if (setName.Length == 0)
            {
                MessageBox.Show("Set \"Font Name\" empty is not allowed!", 
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // The control's name is restored; the old name stays in the name manager, as it is
                // still in use.
                fs.RecoverFontSettingName();
            }
            else
            {
                if (fntSetNameMgr.IsSetNameExist(setName))
                {
                    MessageBox.Show("Font Name \"" + setName + "\" is duplicated!", 
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    // The edited text box comes from the event's original source, and its text is
                    // set back to the name the control restores.
                    var textBox = e.OriginalSource as System.Windows.Controls.TextBox;
                    fs.RecoverFontSettingName();
                    textBox.Text = fs.OldFontSettingName;
                }
                else
                {
                    // Removing the old name before adding the new one keeps one entry per control
                    // in the name manager.
                    fntSetNameMgr.RemoveSetName(fs.OldFontSettingName);
                    fntSetNameMgr.AddSetName(setName);
                    selectableFontManager.ModifyFontSettingName(fs.OldFontSettingName, setName);
                }
            }
        }

        private void Btn_CreateFontSetting_Click(object sender, RoutedEventArgs e)
        {
            // Same part-number flag as in InitFontSettings, so a new control is built the same way
            // as the loaded ones.
            bool isRTS28 = CommonUtil.CurrentPartNum == PartNumber.RTL8772F ? true : false;
            string setName = fntSetNameMgr.AutoGenerateSetName();
            // Defaults for a new setting: rasterized font, text given as a range, horizontal scan,
            // size 10, one-bit rendering and address indexing.
            var fontSetting = new FontConvertSetting()
            {
                fontType = FontType.Rasterized,
                textType = TextType.Range,
                fontSet = new FontSet 
                { 
                    scanMode = ScanMode.Horizontal, 
                    fontSize = 10, 
                    renderMode = RenderMode.Bit_1, 
                    indexMethod = IndexMethod.Address 
                }
            };
            FontSetting fs = new FontSetting(setName, fontSetting, isRTS28);
            fs.Tag = setName;
            fs.Margin = new Thickness(0, 0, 0, 10);
            fs.DeleteClick += new RoutedEventHandler(FontSetting_DeleteClick);
            fs.FontSettingNameChanged += new RoutedEventHandler(FontSetting_FontSettingNameChanged);
            Stack_FontSettings.Children.Add(fs);
            // The new setting is registered with both managers now, but it reaches
            // FontConvertSettings and the XML file only when the window closes.
            fntSetNameMgr.AddSetName(setName);
            selectableFontManager.AddSelectableFont(setName, fontSetting);
        }

        private void FontSetting_DeleteClick(object sender, RoutedEventArgs e)
        {
            if(MessageBox.Show("Do you want to delete the font setting?", "Information", MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.Cancel)
            {
                return;
            }
            FontSetting fsetting = sender as FontSetting;
            string setName = fsetting.FontSettingName;
            if (fsetting != null)
            {
                Stack_FontSettings.Children.Remove(fsetting);
                // Both handlers are detached once the control is removed, so the removed control
                // no longer calls back into this window.
                fsetting.DeleteClick -= FontSetting_DeleteClick;
                fsetting.FontSettingNameChanged -= FontSetting_FontSettingNameChanged;

                fntSetNameMgr.RemoveSetName(setName);
                selectableFontManager.RemoveSelectableFont(setName);
            }
        }
 
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The dictionary is cleared and refilled in control order, so deleted settings drop
            // out and renamed ones are stored under their new names. Each control's setting is
            // stored before the next control is checked, so a later control with an already stored
            // name is caught as a repeat.
            FontConvertManager.FontConvertSettings.Clear();
            
            foreach (var item in this.Stack_FontSettings.Children)
            {
                FontSetting fs = item as FontSetting;
                // Text-type checks come first: Random needs at least one code page listed, and
                // Range needs non-blank range text. Any failed check sets e.Cancel and returns,
                // which keeps the window open.
                object textTypeObj = fs.Cbx_TextType.SelectedItem;
                if (textTypeObj != null)
                {
                    TextType textType = (TextType)textTypeObj;
                    if (textType == TextType.Random && fs.ListBox_CodePage.Items.Count == 0)
                    {
                        MessageBox.Show("Please select at least one CodePage!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Cancel = true;
                        return;
                    }
                    if (textType == TextType.Range && fs.Tbx_Range.Text.Trim().Length == 0)
                    {
                        MessageBox.Show("Please enter unicode range!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Cancel = true;
                        return;
                    }
                }

                if (String.IsNullOrEmpty(fs.FontSettingName))
                {
                    MessageBox.Show("Font Name can't be empty!", 
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    fs.RecoverFontSettingName();
                    e.Cancel = true;
                    return;
                }

                if (FontConvertManager.FontConvertSettings.ContainsKey(fs.FontSettingName))
                {
                    MessageBox.Show("Font Name can't be repeated!", 
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    fs.RecoverFontSettingName();
                    e.Cancel = true;
                    return;
                }
                FontConvertSetting setting = new FontConvertSetting();
                // GetFontSetting fills setting and returns a code. Codes 1 and 2 cancel the close
                // with the messages shown, and any other value is treated as success.
                int errCode = fs.GetFontSetting(ref setting);
                if(errCode == 1)
                {
                    MessageBox.Show("Range is incorrect，please check!", 
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    e.Cancel = true;
                    return;
                }
                if(errCode == 2)
                {
                    MessageBox.Show("Please enter unicode value range!", 
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    e.Cancel = true;
                    return;
                }
                FontConvertManager.FontConvertSettings[fs.FontSettingName] = setting;
                selectableFontManager.UpdateFontCollection(fs.FontSettingName, setting);
            }

            // Reached only when every control has passed its checks, so the saved file reflects
            // the whole panel.
            SaveFontConfig(FontConvertManager.FontConvertSettings);
        }

        private void SaveFontConfig(Dictionary<string, FontConvertSetting> fontConvertSettings)
        {
            FontConfigXmlData xmlData = new FontConfigXmlData()
            {
                FontConfigDatas = new List<FontConfigData>()
            };
            // Each dictionary entry becomes one name-and-setting pair in the XML data, in
            // enumeration order.
            foreach (var item in fontConvertSettings)
            {
                xmlData.FontConfigDatas.Add(new FontConfigData
                {
                    FontSettingName = item.Key,
                    FontConvertSetting = item.Value
                });
            }
            string path = PathManager.QueryPRIVEVIOFontResFilePath();
            SimpleXmlUtil.SaveXml(path, xmlData);
            // The file is written before the project manager is given its path.
            projectManager.UpdateFontSetting(path);
        }
    }
}
