/*
 * Edits one named image convert setting. The constructor fills each option box from an
 * ImageConvertSetting, and GetImageSetting reads every box back over that setting. The options
 * offered follow the current chip through ICFeature.QueryOptions. Two selection handlers tie the
 * boxes together: the colour space limits the compress modes, and the compress mode decides which
 * compress sub-options are visible. SelectOption, which FontSetting uses too, leaves a selection
 * in any box that has options, and GetImageSetting's casts rely on that.
 */
using SolriTor.GUIProject.Manager;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SolriTor.UserControls
{
    /// <summary>
    /// One image convert setting in ImageSettingListWindow: its name and the fields of
    /// ImageSettingWindow, offered as ICFeature.QueryOptions allows for the current chip.
    /// </summary>
    public partial class ImageSetting : UserControl
    {
        /// <summary>
        /// GetImageSetting starts from this, so any field not edited here keeps its value.
        /// </summary>
        private ImageConvertSetting imageConvertSetting;
        private string imageSettingName;

        public static readonly RoutedEvent DeleteClickEvent = EventManager.RegisterRoutedEvent(
                "DeleteClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageSetting));

        public event RoutedEventHandler DeleteClick
        {
            add { AddHandler(DeleteClickEvent, value); }
            remove { RemoveHandler(DeleteClickEvent, value); }
        }

        public static readonly RoutedEvent ImageSettingNameChangedEvent = EventManager.RegisterRoutedEvent(
                "ImageSettingNameChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageSetting));

        /// <summary>
        /// Raised when the name box is left with another name; ImageSettingName holds the new
        /// name, OldImageSettingName the one before.
        /// </summary>
        public event RoutedEventHandler ImageSettingNameChanged
        {
            add { AddHandler(ImageSettingNameChangedEvent, value); }
            remove { RemoveHandler(ImageSettingNameChangedEvent, value); }
        }

        public string ImageSettingName
        {
            get { return imageSettingName; }
        }

        public string OldImageSettingName
        {
            get;
            private set;
        }

        /// <summary>
        /// Whether a setting can be removed is held only as the delete button's enabled state.
        /// </summary>
        public bool IsRemovableSetting
        {
            get { return Btn_Delete.IsEnabled; }
            set { Btn_Delete.IsEnabled = value; }
        }

        public ImageSetting(string name, ImageConvertSetting setting)
        {
            InitializeComponent();
            imageConvertSetting = setting;
            imageSettingName = name;
            OldImageSettingName = name;
            Tbx_ImageSettingName.Text = name;

            Cbx_ColorHead.IsChecked = setting.colorHeadFlag;
            Cbx_BigEndian.IsChecked = setting.bigEndianFlag;
            Cbx_Compress.IsChecked = setting.compressFlag;
            SelectOption(Cbx_ScanMode, Enum.GetValues(typeof(ScanMode)), setting.scanMode);
            // Selecting the colour space fills the compress modes it allows.
            SelectOption(Cbx_ColorSpace, ICFeature.QueryOptions(typeof(ColorSpace)), setting.colorMode);
            // This reads back the list that the colour space selection has just set, so a stored
            // compress mode that the colour space does not allow falls back to the first allowed
            // mode.
            SelectOption(Cbx_CompressMode, Cbx_CompressMode.ItemsSource, setting.compressSetting.compressMode);
            // The RLE level and the first run length are limited by the chip; the second run
            // length, YUV sample mode and blur mode offer every enum value.
            SelectOption(Cbx_RleLevel, ICFeature.QueryOptions(typeof(RLELevel)), setting.compressSetting.rleLevel);
            SelectOption(Cbx_RleRunLength1, ICFeature.QueryOptions(typeof(RLERunLength1)), setting.compressSetting.rleRunLength1);
            SelectOption(Cbx_RleRunLength2, Enum.GetValues(typeof(RLERunLength2)), setting.compressSetting.rleRunLength2);
            SelectOption(Cbx_YUVSampleMode, Enum.GetValues(typeof(YUVSampleMode)), setting.compressSetting.yuvSampleMode);
            SelectOption(Cbx_BlurMode, Enum.GetValues(typeof(BlurMode)), setting.compressSetting.blurMode);
        }

        public void RecoverImageSettingName()
        {
            imageSettingName = OldImageSettingName;
            Tbx_ImageSettingName.Text = OldImageSettingName;
        }

        /// <summary>
        /// The setting given at construction with every field shown here as now chosen.
        /// </summary>
        public ImageConvertSetting GetImageSetting()
        {
            // Each box is cast without a null check, so every box must hold a selection, as
            // SelectOption ensures whenever the box has options.
            ImageConvertSetting setting = imageConvertSetting;
            setting.colorHeadFlag = Cbx_ColorHead.IsChecked == true;
            setting.bigEndianFlag = Cbx_BigEndian.IsChecked == true;
            setting.compressFlag = Cbx_Compress.IsChecked == true;
            setting.scanMode = (ScanMode)Cbx_ScanMode.SelectedItem;
            setting.colorMode = (ColorSpace)Cbx_ColorSpace.SelectedItem;
            setting.compressSetting.compressMode = (CompressMode)Cbx_CompressMode.SelectedItem;
            setting.compressSetting.rleLevel = (RLELevel)Cbx_RleLevel.SelectedItem;
            setting.compressSetting.rleRunLength1 = (RLERunLength1)Cbx_RleRunLength1.SelectedItem;
            setting.compressSetting.rleRunLength2 = (RLERunLength2)Cbx_RleRunLength2.SelectedItem;
            setting.compressSetting.yuvSampleMode = (YUVSampleMode)Cbx_YUVSampleMode.SelectedItem;
            setting.compressSetting.blurMode = (BlurMode)Cbx_BlurMode.SelectedItem;
            return setting;
        }

        /// <summary>
        /// Offers the options and selects value, or the first option when value is not offered.
        /// </summary>
        internal static void SelectOption(ComboBox box, System.Collections.IEnumerable options, object value)
        {
            // The options are replaced before selecting, and value selects an item equal to it: a
            // stored FastLz among [RLE, FastLz] selects index 1.
            box.ItemsSource = options;
            box.SelectedItem = value;
            // The index stays -1 when value is null or not offered, so the first option is taken
            // instead.
            if (box.SelectedIndex < 0)
            {
                box.SelectedIndex = 0;
            }
        }

        private void Tbx_ImageSettingName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Comparing with the last accepted name raises the event once per rename and not at
            // all when the box is left unchanged.
            if (Tbx_ImageSettingName.Text != imageSettingName)
            {
                // Both names are set before raising, so handlers can read them and call
                // RecoverImageSettingName to undo the rename.
                OldImageSettingName = imageSettingName;
                imageSettingName = Tbx_ImageSettingName.Text;
                RaiseEvent(new RoutedEventArgs(ImageSettingNameChangedEvent, Tbx_ImageSettingName));
            }
        }

        private void Btn_Delete_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(DeleteClickEvent));
        }

        /// <summary>
        /// BINARY, RTKARGB and RTKRGAB are compressed with RLE or FastLz only.
        /// </summary>
        private void Cbx_ColorSpace_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem can be null, for example while ItemsSource is being replaced.
            if (Cbx_ColorSpace.SelectedItem == null) return;
            ColorSpace colorSpace = (ColorSpace)Cbx_ColorSpace.SelectedItem;
            bool isRleOrFastLzOnly = colorSpace == ColorSpace.BINARY
                 || colorSpace == ColorSpace.RTKARGB
                 || colorSpace == ColorSpace.RTKRGAB;
            // The chip's compress modes are filtered and then reselected with the current mode,
            // which is kept if it is still allowed. Switching to BINARY while a YUV mode is
            // chosen, for example, falls back to the first remaining RLE or FastLz mode.
            var compressModes = ICFeature.QueryOptions(typeof(CompressMode)).Cast<CompressMode>()
                .Where(mode => !isRleOrFastLzOnly || mode == CompressMode.RLE || mode == CompressMode.FastLz)
                .ToList();
            SelectOption(Cbx_CompressMode, compressModes, Cbx_CompressMode.SelectedItem);
        }

        /// <summary>
        /// RLE shows its level and run lengths (the second one at level 2 only), the YUV modes
        /// show the sample and blur modes, FastLz shows neither.
        /// </summary>
        private void Cbx_CompressOption_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Cbx_CompressMode.SelectedItem == null) return;
            CompressMode compressMode = (CompressMode)Cbx_CompressMode.SelectedItem;
            bool isRle = compressMode == CompressMode.RLE;
            bool isYuv = compressMode == CompressMode.Yuv_Sample_Blur
                || compressMode == CompressMode.Yuv_Sample_Blur_FastLz;
            // The level box may have no selection yet, hence the null check before the cast; the
            // second run length shows only for RLE at level 2.
            bool isRleLevel2 = isRle && Cbx_RleLevel.SelectedItem != null && (RLELevel)Cbx_RleLevel.SelectedItem == RLELevel.Level2;

            // A mode that is neither RLE nor a YUV mode, such as FastLz, collapses all five
            // panels.
            Stack_RleLevel.Visibility = isRle ? Visibility.Visible : Visibility.Collapsed;
            Stack_RleRunLength1.Visibility = isRle ? Visibility.Visible : Visibility.Collapsed;
            Stack_RleRunLength2.Visibility = isRleLevel2 ? Visibility.Visible : Visibility.Collapsed;
            Stack_YuvSampleMode.Visibility = isYuv ? Visibility.Visible : Visibility.Collapsed;
            Stack_BlurMode.Visibility = isYuv ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
