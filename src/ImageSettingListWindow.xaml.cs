/*
 * Shows one editor control per image conversion setting and keeps several stores in step with
 * them: the shared ImageConvertManager.ImageConvertSettingMap, a name manager, the images' setting
 * keys in localImgMgr, a list of selectable setting keys and the saved XML data. The stack of
 * controls is what counts: UpdateImageSettingMap rebuilds the shared map from it on every rename
 * and when the window closes, so creating or deleting a control reaches the map only at that
 * rebuild. A failed rebuild, from an empty or duplicate name, restores that control's name and
 * stops the rename or the close.
 */
using System;
using System.Collections.Generic;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using SolriTor.General;
using SolriTor.GUIProject.Manager;
using SolriTor.GUIProject.Manager.Resources;
using SolriTor.UserControls;

namespace SolriTor
{
    public partial class ImageSettingListWindow : Window
    {
        /// <summary>
        /// Collects every setting name in use: names are added on load, create and rename, and
        /// removed on delete and rename.
        /// </summary>
        private SettingNameMgr imgSetNameMgr = new SettingNameMgr("imageSetting");
        private LocalImageResManager localImgMgr;
        private UISelectableImageConfigManager selectableImageConfigManager = new UISelectableImageConfigManager();
        public ImageSettingListWindow(LocalImageResManager localImgMgr)
        {
            InitializeComponent();
            this.localImgMgr = localImgMgr;
            InitImageSettings();
        }

        //按当前的图片转换设置初始化
        public void InitImageSettings()
        {
            //获取名称管理器
            foreach (string imgSetName in ImageConvertManager.ImageConvertSettingMap.Keys)
            {
                // All existing names are registered before any control is made, so the name
                // manager knows them before a new name is generated.
                imgSetNameMgr.AddSetName(imgSetName);
            }

            int index = 0;
            foreach (KeyValuePair<string, ImageConvertSetting> pair in ImageConvertManager.ImageConvertSettingMap)
            {
                ImageSetting newImgSetting = new ImageSetting(pair.Key, pair.Value);
                newImgSetting.Margin = new Thickness(0, 0, 0, 10);
                // The first pair enumerated from the map gets a control that cannot be removed,
                // and every later one can.
                if(index == 0)
                {
                    newImgSetting.IsRemovableSetting = false;
                }
                newImgSetting.DeleteClick += new RoutedEventHandler(ImgSettingControl_DeleteClick);
                newImgSetting.ImageSettingNameChanged += new RoutedEventHandler(ImgSetting_ImageSettingNameChanged);
                Stack_ImageSettings.Children.Add(newImgSetting);
                index++;
            }
            
        }

        //新建图片转换设置
        private void BtnCreateImageSetting_Click(object sender, RoutedEventArgs e)
        {
            // The new setting gets a generated name and fixed defaults: RGB565, horizontal scan,
            // colour head and compression on, big endian off, and RLE level 1 with one-byte run
            // lengths.
            string autoImageSettingName = imgSetNameMgr.AutoGenerateSetName();
            //初始化图像模板属性
            ImageConvertSetting imageConvertSetting = new ImageConvertSetting
            {
                colorHeadFlag = true,
                bigEndianFlag = false,
                compressFlag = true,
                scanMode = ScanMode.Horizontal,
                colorMode = ColorSpace.RGB565,
                compressSetting = new CompressSetting
                {
                    compressMode = CompressMode.RLE,
                    rleLevel = RLELevel.Level1,
                    rleRunLength1 = RLERunLength1.Byte_1,
                    rleRunLength2 = RLERunLength2.Byte_1
                }
            };
            ImageSetting newImgSetting = new ImageSetting(autoImageSettingName, imageConvertSetting);
            newImgSetting.Margin = new Thickness(0, 0, 0, 10);
            newImgSetting.DeleteClick += new RoutedEventHandler(ImgSettingControl_DeleteClick);
            newImgSetting.ImageSettingNameChanged += new RoutedEventHandler(ImgSetting_ImageSettingNameChanged);

            // The setting is only added to the stack here and enters ImageConvertSettingMap when
            // UpdateImageSettingMap next rebuilds the map from the stack.
            Stack_ImageSettings.Children.Add(newImgSetting);

            //图像转换设置名称管理器中添加新名称
            imgSetNameMgr.AddSetName(autoImageSettingName);
            selectableImageConfigManager.AddSelectableSettingKey(autoImageSettingName);
        }

        //删除图像转换设置
        private void ImgSettingControl_DeleteClick(object sender,RoutedEventArgs e)
        {
            ImageSetting curImgSetControl = sender as ImageSetting;
            string curImgSetName = curImgSetControl.ImageSettingName;

            // Confirmation is asked only when some image uses the setting. Cancel keeps the
            // control and all stores unchanged, while an unused setting is removed without asking.
            if(localImgMgr.IsImageSettingKeyUsed(curImgSetName))
            {
                if(MessageBox.Show("The setting is in used, and you still want to delete it? If so, the image(s) will use \"GlobalSetting\"", "Information",MessageBoxButton.OKCancel, MessageBoxImage.Information) == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            if (curImgSetControl != null)
            {
                // Removing the control from the stack is what drops the setting from
                // ImageConvertSettingMap at the next rebuild. The handlers are unhooked so the
                // removed control raises nothing into this window.
                Stack_ImageSettings.Children.Remove(curImgSetControl);
                curImgSetControl.DeleteClick -= ImgSettingControl_DeleteClick;
                curImgSetControl.ImageSettingNameChanged -= ImgSetting_ImageSettingNameChanged;
                imgSetNameMgr.RemoveSetName(curImgSetName);

                //删除图片中使用的该设置名称
                localImgMgr.RemoveImageSettingKey(curImgSetName);

                //图片配置表中删除该设置
                selectableImageConfigManager.RemoveSelectableSettingKey(curImgSetName);

                //图片转换配置表数据
                ImageConvertXmlDataManager.UpdateImageConvertSettingInfo(LocalImageResManager.ImageResCollection);
            }
        }

        //设置名称更新
        private void ImgSetting_ImageSettingNameChanged(object sender, RoutedEventArgs e)
        {
            ImageSetting curImgSetControl = sender as ImageSetting;
            string curImgSetName = curImgSetControl.ImageSettingName;

            //更新图像转换设置字典
            int result = UpdateImageSettingMap();
            // A nonzero result means an empty or duplicate name was found and restored, so the
            // name manager, images and lists keep the old name.
            if (result != 0) return;

            //删除旧名称
            imgSetNameMgr.RemoveSetName(curImgSetControl.OldImageSettingName);

            //添加新名称
            imgSetNameMgr.AddSetName(curImgSetName);

            //更新图片列表
            localImgMgr.ModifyImageSettingKey(curImgSetControl.OldImageSettingName, curImgSetName);

            //更新图像转换配置xml数据
            ImageConvertXmlDataManager.UpdateImageConvertSettingInfo(LocalImageResManager.ImageResCollection);

            selectableImageConfigManager.ModifyImageSettingName(curImgSetControl.OldImageSettingName, curImgSetName);
        }

        //窗口关闭时
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //清空
            ImageConvertManager.ImageConvertSettingMap.Clear();

            //更新图像转换设置字典
            int result = UpdateImageSettingMap();

            //设置名称重复或为空时！
            if (result != 0)
            {
                // Cancelling keeps the window open after an empty or duplicate name, with the
                // offending control's name restored, so the user can fix it before closing.
                e.Cancel = true;
                return;
            }
        }

        //更新图像转换设置字典
        private int UpdateImageSettingMap()
        {
            //清空
            ImageConvertManager.ImageConvertSettingMap.Clear();

            // Controls are read in stack order. For two controls both named A, the first enters
            // the map and the second returns 2, so the map then holds only the settings before
            // that point and nothing is saved.
            foreach (object obj in Stack_ImageSettings.Children)
            {
                ImageSetting curImgSetControl = obj as ImageSetting;
                //当图像转换设置名称为空
                if(curImgSetControl.ImageSettingName.Trim().Length == 0)
                {
                    MessageBox.Show("Image settting name can't be empty!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    curImgSetControl.RecoverImageSettingName();
                    // Return codes: 0 when every name is valid and the map is saved, 1 for an
                    // empty or blank name, 2 for a repeated name.
                    return 1;
                }

                //图像设置名称为重复项时
                if (ImageConvertManager.ImageConvertSettingMap.ContainsKey(curImgSetControl.ImageSettingName))
                {
                    MessageBox.Show("Image setting name \"" + curImgSetControl.ImageSettingName + "\" is duplicated!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    curImgSetControl.RecoverImageSettingName();
                    return 2;
                }

                ImageConvertManager.ImageConvertSettingMap[curImgSetControl.ImageSettingName] = curImgSetControl.GetImageSetting();
            }

            // Saved once the whole map is built, so a refused name leaves the saved data as it was.
            ImageConvertXmlDataManager.UpdateImageConfigDatas(ImageConvertManager.ImageConvertSettingMap);
            return 0;
        }


    }
}
