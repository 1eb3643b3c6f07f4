/*
 * Edits one image conversion setting through combo boxes filled from enum types and through check
 * boxes. Each handler writes its control's choice straight into the imageConvertSetting field. The
 * colour-space choice also narrows which compression modes are offered, and the compression and
 * RLE level choices show or hide the option panels for RLE, YUV sampling and blur. The choices
 * chain: colour space limits compression mode, compression mode picks the option panels, and RLE
 * level decides whether the second run length shows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SolriTor.GUIProject.Manager;

namespace SolriTor
{
    /// <summary>
    /// ImageSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageSettingWindow : Window
    {
        /// <summary>
        /// Never assigned, so it starts as the default setting and the handlers write the chosen
        /// options into that; the constructor's ItemsSource assignments can already raise
        /// SelectionChanged.
        /// </summary>
        private ImageConvertSetting imageConvertSetting;

        public ImageSettingWindow()
        {
            InitializeComponent();

            // Every combo lists all values of its enum. Only the compression list is later
            // replaced, by the colour-space handler.
            Cbx_ScanMode.ItemsSource = Enum.GetValues(typeof(ScanMode));

            Cbx_ColorSpace.ItemsSource = Enum.GetValues(typeof(ColorSpace));

            Cbx_CompressMode.ItemsSource = Enum.GetValues(typeof(CompressMode));

            Cbx_RleLevel.ItemsSource = Enum.GetValues(typeof(RLELevel));

            Cbx_RleRunLength1.ItemsSource = Enum.GetValues(typeof(RLERunLength1));

            Cbx_RleRunLength2.ItemsSource = Enum.GetValues(typeof(RLERunLength2));

            Cbx_YUVSampleMode.ItemsSource = Enum.GetValues(typeof(YUVSampleMode));

            Cbx_BlurMode.ItemsSource = Enum.GetValues(typeof(BlurMode));
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        //扫描方式选择
        private void Cbx_ScanMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            imageConvertSetting.scanMode = (ScanMode)box.SelectedItem;
        }

        //颜色编码选择
        private void Cbx_ColorSpace_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            // An empty selection is ignored here, leaving colorMode and the compression list as
            // they were.
            if (box.SelectedItem == null) return;
            ColorSpace colorSpace = (ColorSpace)box.SelectedItem;
            imageConvertSetting.colorMode = colorSpace;

            // For BINARY, RTKARGB and RTKRGAB only RLE and FastLz are offered, so the YUV
            // compression modes cannot be picked. Any other colour space gets every compression
            // mode back.
            if (colorSpace == ColorSpace.BINARY
                 || colorSpace == ColorSpace.RTKARGB
                 || colorSpace == ColorSpace.RTKRGAB)
            {
                Cbx_CompressMode.ItemsSource = new List<CompressMode> { CompressMode.RLE, CompressMode.FastLz };
                return;
            }
            Cbx_CompressMode.ItemsSource = Enum.GetValues(typeof(CompressMode));
        }

        //压缩方式选择
        private void Cbx_CompressMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            ComboBox box = sender as ComboBox;
            // With no selection the first compression mode is selected, which raises this handler
            // again for that item, and the outer call then reads that first item too.
            if ((sender as ComboBox).SelectedItem == null)
            {
                Cbx_CompressMode.SelectedIndex = 0;
            }

            CompressMode compressMode = (CompressMode)box.SelectedItem;
            imageConvertSetting.compressSetting.compressMode = compressMode;

            //压缩方式为YUV时，选择显示的选项
            if (compressMode == CompressMode.Yuv_Sample_Blur
                || compressMode == CompressMode.Yuv_Sample_Blur_FastLz)
            {
                //RLE选项隐藏
                Stack_RleLevel.Visibility = Visibility.Collapsed;
                Stack_YuvSampleMode.Visibility = Visibility.Visible;
                Stack_BlurMode.Visibility = Visibility.Visible;
                Stack_RleRunLength1.Visibility = Visibility.Collapsed;
                Stack_RleRunLength2.Visibility = Visibility.Collapsed;
            }
            else if (compressMode == CompressMode.RLE)
            {
                //RLE选项显示
                Stack_RleLevel.Visibility = Visibility.Visible;
                Stack_YuvSampleMode.Visibility = Visibility.Collapsed;
                Stack_BlurMode.Visibility = Visibility.Collapsed;
                Stack_RleRunLength1.Visibility = Visibility.Visible;
                // The second run length is shown only when the level combo already holds Level2.
                // Otherwise its panel keeps its current visibility here, and
                // Cbx_RleLevel_SelectionChanged controls it.
                if (Cbx_RleLevel.SelectedItem != null)
                {
                    if ((RLELevel)Cbx_RleLevel.SelectedItem == RLELevel.Level2)
                    {
                        Stack_RleRunLength2.Visibility = Visibility.Visible;
                    }
                }
            }
            else if (compressMode == CompressMode.FastLz)
            {
                //RLE选项隐藏
                Stack_RleLevel.Visibility = Visibility.Collapsed;
                Stack_YuvSampleMode.Visibility = Visibility.Collapsed;
                Stack_BlurMode.Visibility = Visibility.Collapsed;
                Stack_RleRunLength1.Visibility = Visibility.Collapsed;
                Stack_RleRunLength2.Visibility = Visibility.Collapsed;
            }

        }

        //RLE等级选择
        private void Cbx_RleLevel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RLELevel rleLevel = (RLELevel)(sender as ComboBox).SelectedItem;
            imageConvertSetting.compressSetting.rleLevel = rleLevel;
            // Level1 hides the second run-length panel and every other level shows it, the same
            // test the RLE branch of the compression handler makes.
            if (rleLevel == RLELevel.Level1)
            {
                Stack_RleRunLength2.Visibility = Visibility.Collapsed;
            }
            else
            {
                Stack_RleRunLength2.Visibility = Visibility.Visible;
            }
        }

        private void Cbx_RleRunLength1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            imageConvertSetting.compressSetting.rleRunLength1 = (RLERunLength1)box.SelectedItem;
        }

        private void Cbx_RleRunLength2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            imageConvertSetting.compressSetting.rleRunLength2 = (RLERunLength2)box.SelectedItem;
        }


        //压缩模式
        private void Check_Compress_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked set and clear compressFlag independently of the compression
            // mode chosen above.
            imageConvertSetting.compressFlag = true;
        }

        private void Check_Compress_Unchecked(object sender, RoutedEventArgs e)
        {
            imageConvertSetting.compressFlag = false;
        }

        //颜色头

        private void Check_ColorHead_Checked(object sender, RoutedEventArgs e)
        {
            imageConvertSetting.colorHeadFlag = true;
        }

        private void Check_ColorHead_Unchecked(object sender, RoutedEventArgs e)
        {
            imageConvertSetting.colorHeadFlag = false;
        }

        //大小端
        private void CheckBoxBigEndian_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is read after the click, so the flag matches the box's new state.
            imageConvertSetting.bigEndianFlag = (sender as CheckBox).IsChecked.Value;
        }
    }
}
