/*
 * Edits one named font convert setting. The constructor fills the fields from a
 * FontConvertSetting, and GetFontSetting starts from that same setting, overwrites it with the
 * fields and reports whether the typed ranges parse. The text type decides whether unicode ranges
 * or a list of code pages is used, and only that one is written back. Leaving the name box with a
 * new name raises FontSettingNameChanged and remembers the previous name, so the owner can undo
 * the rename through RecoverFontSettingName. The delete button only raises DeleteClick for a
 * handler further up.
 */
using SolriTor.General;
using SolriTor.GUIProject.Manager;
using SolriTor.GUIProject.Manager.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SolriTor.UserControls
{
    /// <summary>
    /// One font convert setting in FontSettingWindow: its name and the fields of
    /// FontConvertSetting. The font file is a bare .ttf name, offered from the fonts of
    /// FontResourceManager; the export finds it in its font folders.
    /// </summary>
    public partial class FontSetting : UserControl
    {
        /// <summary>
        /// GetFontSetting starts from this, so any field of the setting not edited here keeps the
        /// value it held.
        /// </summary>
        private FontConvertSetting fontConvertSetting;
        /// <summary>
        /// The name last taken from the name box; it is compared with the box when the box loses
        /// focus to detect a rename.
        /// </summary>
        private string fontSettingName;

        public static readonly RoutedEvent DeleteClickEvent = EventManager.RegisterRoutedEvent(
                "DeleteClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FontSetting));

        public event RoutedEventHandler DeleteClick
        {
            add { AddHandler(DeleteClickEvent, value); }
            remove { RemoveHandler(DeleteClickEvent, value); }
        }

        public static readonly RoutedEvent FontSettingNameChangedEvent = EventManager.RegisterRoutedEvent(
                "FontSettingNameChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FontSetting));

        /// <summary>
        /// Raised when the name box is left with another name; its OriginalSource is the name box.
        /// </summary>
        public event RoutedEventHandler FontSettingNameChanged
        {
            add { AddHandler(FontSettingNameChangedEvent, value); }
            remove { RemoveHandler(FontSettingNameChangedEvent, value); }
        }

        public string FontSettingName
        {
            get { return fontSettingName; }
        }

        /// <summary>
        /// The name before the latest rename, or the constructor's name when there has been none;
        /// RecoverFontSettingName restores it.
        /// </summary>
        public string OldFontSettingName
        {
            get;
            private set;
        }

        /// <summary>
        /// The vector type is offered only where the chip supports vector fonts. Nothing in the
        /// setting depends on isRTS28.
        /// </summary>
        public FontSetting(string name, FontConvertSetting setting, bool isRTS28)
        {
            InitializeComponent();
            fontConvertSetting = setting;
            fontSettingName = name;
            OldFontSettingName = name;
            Tbx_FontSettingName.Text = name;

            // Each font path is cut to its file name with Path.GetFileName, so two fonts with the
            // same file name in different folders appear twice under one name.
            Cbx_FontFile.ItemsSource = new FontResourceManager().FontTTFCollection.Select(path => Path.GetFileName(path)).ToList();
            Cbx_FontFile.Text = setting.fontName;
            List<FontType> fontTypes = new List<FontType> { FontType.Rasterized };
            // Rasterized is always offered, and the current part number decides whether Vector is
            // too. A stored Vector setting on a part without it falls back through SelectOption to
            // the first option, Rasterized.
            if (ICFeature.IsSupportVectorFont(CommonUtil.CurrentPartNum))
            {
                fontTypes.Add(FontType.Vector);
            }
            ImageSetting.SelectOption(Cbx_FontType, fontTypes, setting.fontType);
            ImageSetting.SelectOption(Cbx_TextType, Enum.GetValues(typeof(TextType)), setting.textType);
            if (setting.customerVals != null)
            {
                // Each range is written as two four-digit uppercase hex values: firstVal 32 and
                // endVal 126 give "0x0020-0x007E". GetFontSetting parses the same form back.
                Tbx_Range.Text = string.Join(",", setting.customerVals.Select(val => string.Format("0x{0:X4}-0x{1:X4}", val.firstVal, val.endVal)));
            }
            if (setting.codePage != null)
            {
                foreach (string codePage in setting.codePage)
                {
                    ListBox_CodePage.Items.Add(codePage);
                }
            }
            Cbx_Bold.IsChecked = setting.fontSet.isBold;
            Cbx_Italic.IsChecked = setting.fontSet.isItalic;
            ImageSetting.SelectOption(Cbx_ScanMode, Enum.GetValues(typeof(ScanMode)), setting.fontSet.scanMode);
            Tbx_FontSize.Text = setting.fontSet.fontSize.ToString();
            ImageSetting.SelectOption(Cbx_RenderMode, Enum.GetValues(typeof(RenderMode)), setting.fontSet.renderMode);
            ImageSetting.SelectOption(Cbx_IndexMethod, Enum.GetValues(typeof(IndexMethod)), setting.fontSet.indexMethod);
        }

        public void RecoverFontSettingName()
        {
            fontSettingName = OldFontSettingName;
            Tbx_FontSettingName.Text = OldFontSettingName;
        }

        /// <summary>
        /// Fills setting from the fields: the ranges ("0x20-0x7E,0x4E00-0x9FA5") for the Range text
        /// type, the code pages for Random. Answers 1 when a range is malformed or ends before it
        /// starts, 2 when the ranges hold no value, else 0. A font size that is not a number
        /// keeps the size before.
        /// </summary>
        public int GetFontSetting(ref FontConvertSetting setting)
        {
            // setting is replaced before any check, so on a return of 1 or 2 the caller's variable
            // already holds the stored setting with the new name and types and with both lists
            // cleared.
            setting = fontConvertSetting;
            setting.fontName = Cbx_FontFile.Text.Trim();
            setting.fontType = (FontType)Cbx_FontType.SelectedItem;
            setting.textType = (TextType)Cbx_TextType.SelectedItem;
            // Both lists are cleared so that only the one matching the text type is filled.
            setting.codePage = null;
            setting.customerVals = null;
            // Every text type other than Random is read as ranges.
            if (setting.textType == TextType.Random)
            {
                setting.codePage = ListBox_CodePage.Items.Cast<string>().ToArray();
            }
            else
            {
                List<CustomerVals> customerVals = new List<CustomerVals>();
                // Empty pieces are skipped and whitespace is trimmed, so "0x20-0x7E,,0x30-0x39,"
                // gives two ranges.
                foreach (string range in Tbx_Range.Text.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
                {
                    string[] vals = range.Split('-');
                    ushort firstVal = 0;
                    ushort endVal = 0;
                    // Each piece must split into exactly two parts on '-'. For example,
                    // "0x7E-0x20" parses but fails firstVal > endVal and returns 1; "0x41" fails
                    // the length test; a value above 0xFFFF fails the parse.
                    if (vals.Length != 2 || !TryParseHex(vals[0], out firstVal) || !TryParseHex(vals[1], out endVal) || firstVal > endVal)
                    {
                        return 1;
                    }
                    customerVals.Add(new CustomerVals { firstVal = firstVal, endVal = endVal });
                }
                // This is reached only when every piece was empty, as with a blank box, because
                // any non-empty piece either adds a range or has already returned 1.
                if (customerVals.Count == 0)
                {
                    return 2;
                }
                setting.customerVals = customerVals.ToArray();
            }
            // A check box with no state (null) counts as unchecked.
            setting.fontSet.isBold = Cbx_Bold.IsChecked == true;
            setting.fontSet.isItalic = Cbx_Italic.IsChecked == true;
            setting.fontSet.scanMode = (ScanMode)Cbx_ScanMode.SelectedItem;
            byte fontSize;
            // The size must fit a byte, 0 to 255; "300" or "abc" keeps the stored size and the
            // method still returns 0.
            if (byte.TryParse(Tbx_FontSize.Text.Trim(), out fontSize))
            {
                setting.fontSet.fontSize = fontSize;
            }
            setting.fontSet.renderMode = (RenderMode)Cbx_RenderMode.SelectedItem;
            setting.fontSet.indexMethod = (IndexMethod)Cbx_IndexMethod.SelectedItem;
            return 0;
        }

        private static bool TryParseHex(string text, out ushort value)
        {
            text = text.Trim();
            // AllowHexSpecifier accepts no prefix and no surrounding spaces, hence the trim and
            // the optional, case-insensitive cut of "0x". For example, " 0X4e00" becomes "4e00",
            // which reads as 19968.
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(2);
            }
            return ushort.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value);
        }

        private void Tbx_FontSettingName_LostFocus(object sender, RoutedEventArgs e)
        {
            // The comparison is with the last accepted name, so each further rename raises the
            // event once, and leaving the box unchanged raises nothing.
            if (Tbx_FontSettingName.Text != fontSettingName)
            {
                // The previous name is stored before the event, so a handler can call
                // RecoverFontSettingName to undo exactly this rename.
                OldFontSettingName = fontSettingName;
                fontSettingName = Tbx_FontSettingName.Text;
                RaiseEvent(new RoutedEventArgs(FontSettingNameChangedEvent, Tbx_FontSettingName));
            }
        }

        private void Btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is removed here; the event only bubbles up to whatever handles it.
            RaiseEvent(new RoutedEventArgs(DeleteClickEvent));
        }

        /// <summary>
        /// The Range type takes unicode ranges, the Random type code pages.
        /// </summary>
        private void Cbx_TextType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem can be null, for example while ItemsSource is being replaced before
            // SelectOption picks a value.
            if (Cbx_TextType.SelectedItem == null) return;
            bool isRange = (TextType)Cbx_TextType.SelectedItem == TextType.Range;
            Stack_Range.Visibility = isRange ? Visibility.Visible : Visibility.Collapsed;
            Stack_CodePage.Visibility = isRange ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Btn_AddCodePage_Click(object sender, RoutedEventArgs e)
        {
            string codePage = Tbx_CodePage.Text.Trim();
            // Blank and duplicate code pages are ignored, and the input box is emptied either way.
            if (codePage.Length > 0 && !ListBox_CodePage.Items.Contains(codePage))
            {
                ListBox_CodePage.Items.Add(codePage);
            }
            Tbx_CodePage.Text = string.Empty;
        }

        private void Btn_RemoveCodePage_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, the click does nothing.
            if (ListBox_CodePage.SelectedItem != null)
            {
                ListBox_CodePage.Items.Remove(ListBox_CodePage.SelectedItem);
            }
        }
    }
}
