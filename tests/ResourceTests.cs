/*
 * Exercises the image and font resource managers against a temporary solution, in the order the
 * editor windows call them. Each test changes setting keys, setting names or folder names, saves
 * them to image.rtkres or font.rtkres, and reloads to see what was kept.
 * LocalImageResManager.ImageResCollection groups the images by folder, and each image holds an
 * ImgConvertSettingKey that names an entry in the image-setting map. The selectable image and font
 * lists are built from these collections and must follow renames, removals and refreshes. The
 * fixture rebuilds the files and clears the static lists before every test, because that state
 * outlives each instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SolriTor.GUIProject.Manager;
using SolriTor.GUIProject.Manager.Resources;
using SolriTor.GUIProject.Model.FontSetting;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.Utils.Xml;
using Xunit;

// PathManager and the resource lists are static, shared by every test class.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolriTor.Tests
{
    /// <summary>
    /// The image and font resource jobs, through the managers the windows call.
    /// </summary>
    public class ResourceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own solution folder,
        /// which Dispose deletes.
        /// </summary>
        private readonly string slnDir = Path.Combine(Path.GetTempPath(), "resources-" + Path.GetRandomFileName());
        private readonly string imgRoot;

        public ResourceTests()
        {
            // The static PathManager is pointed at the temporary solution before any path query,
            // so every Query call below resolves inside it.
            PathManager.SolutionDir = slnDir;
            PathManager.ProjectFolder = "prj";
            imgRoot = PathManager.QueryPRIVEVIOImgResFilePath();
            // Four files are made: two in icons, one in digits and loose.png directly under the
            // image root. Only the two folders become folder entries, as the counts 1 and 2
            // checked in the first test show.
            foreach (string file in new[] { "icons\\a.png", "icons\\b.png", "digits\\0.png", "loose.png" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(imgRoot, file)));
                // The files hold the text "png", not real image data; these tests need only their
                // names and folders on disk.
                File.WriteAllText(Path.Combine(imgRoot, file), "png");
            }
            // Reloads the image setting file, which does not exist yet in a fresh folder, and
            // resets the convert managers and selectable lists, so nothing carries over from an
            // earlier test.
            ImageConvertXmlDataManager.LoadImageConvertXmlData();
            ImageConvertManager.InitImageConvertManager();
            FontConvertManager.InitFontConvertManager();
            UISelectableImageFileManager.ClearCollection();
            UISelectableImageSetManager.ClearCollection();
            UISelectableFontManager.FontCollection.Clear();
        }

        public void Dispose()
        {
            Directory.Delete(slnDir, true);
        }

        /// <summary>
        /// As the main window starts: image.rtkres, then the folders.
        /// </summary>
        private static ObservableCollection<ImageResInfo> Reload()
        {
            // image.rtkres is loaded before the folders are scanned, so the scan can attach each
            // image's saved setting key.
            ImageConvertXmlDataManager.LoadImageConvertXmlData();
            new LocalImageResManager().LoadLocalImageRes(ImageConvertXmlDataManager.ImageConvertXmlDataInstance);
            return LocalImageResManager.ImageResCollection;
        }

        /// <summary>
        /// By the ends of the names: under Mono a folder's name keeps "image/" before it.
        /// </summary>
        private static ImageResInfo Image(ObservableCollection<ImageResInfo> folders, string folder, string file)
        {
            // Single throws unless exactly one folder and one image in it end with the given
            // names.
            return folders.Single(f => f.FolderOrImage.EndsWith(folder)).ImageFile.Single(i => i.FolderOrImage.EndsWith(file));
        }

        private static Dictionary<string, ImageConvertSetting> SettingMap(params string[] names)
        {
            // All names share one setting object with non-default compression values, so a setting
            // read back can be recognised; the later check of rleRunLength2 relies on Byte_2.
            var setting = new ImageConvertSetting { compressSetting = new CompressSetting { rleLevel = RLELevel.Level2, rleRunLength1 = RLERunLength1.Byte_2, rleRunLength2 = RLERunLength2.Byte_2 } };
            return names.ToDictionary(name => name, name => setting);
        }

        [Fact]
        public void ImagesAreFoundAndSavedWithTheirSettings()
        {
            ObservableCollection<ImageResInfo> folders = Reload();
            // Only the icons and digits folders appear, holding 1 and 2 images.
            Assert.Equal(new[] { 1, 2 }, folders.Select(f => f.ImageFile.Count).OrderBy(n => n));

            // Only GlobalSetting and rle2 are known setting names from here on.
            ImageConvertXmlDataManager.UpdateImageConfigDatas(SettingMap("GlobalSetting", "rle2"));
            Image(folders, "icons", "a.png").ImgConvertSettingKey = "rle2";
            // "unknown" names no setting in the map.
            Image(folders, "icons", "b.png").ImgConvertSettingKey = "unknown";
            // Writes every image's current key into image.rtkres, so the reload below reads the
            // saved state.
            ImageConvertXmlDataManager.UpdateImageConvertSettingInfo(folders);

            folders = Reload();
            Assert.Equal("rle2", Image(folders, "icons", "a.png").ImgConvertSettingKey);
            // The unknown key falls back to GlobalSetting after a reload.
            Assert.Equal("GlobalSetting", Image(folders, "icons", "b.png").ImgConvertSettingKey);
            // 0.png never had a key set, and it also loads with GlobalSetting.
            Assert.Equal("GlobalSetting", Image(folders, "digits", "0.png").ImgConvertSettingKey);
        }

        /// <summary>
        /// ImageSettingListWindow's rename and delete of a setting an image uses.
        /// </summary>
        [Fact]
        public void RenamingOrRemovingASettingUpdatesItsImages()
        {
            LocalImageResManager localImgMgr = new LocalImageResManager();
            ObservableCollection<ImageResInfo> folders = Reload();
            // "old" is set only in memory and is not in the map registered next.
            Image(folders, "icons", "a.png").ImgConvertSettingKey = "old";

            ImageConvertXmlDataManager.UpdateImageConfigDatas(SettingMap("GlobalSetting", "new"));
            // Images that used "old" are switched to "new"; the save below writes that to the
            // file.
            localImgMgr.ModifyImageSettingKey("old", "new");
            ImageConvertXmlDataManager.UpdateImageConvertSettingInfo(folders);
            Assert.Equal("new", Image(Reload(), "icons", "a.png").ImgConvertSettingKey);
            Assert.True(localImgMgr.IsImageSettingKeyUsed("new"));

            // Removing a setting that an image uses leaves that image on GlobalSetting after a
            // save and reload.
            localImgMgr.RemoveImageSettingKey("new");
            ImageConvertXmlDataManager.UpdateImageConvertSettingInfo(LocalImageResManager.ImageResCollection);
            Assert.Equal("GlobalSetting", Image(Reload(), "icons", "a.png").ImgConvertSettingKey);
        }

        [Fact]
        public void LoadingImageResBlanksUnknownSettingsOfExistingImages()
        {
            ImageConvertXmlData data = new ImageConvertXmlData();
            // One entry points at an image that exists and one at a path with no file, both with
            // an unknown setting name.
            data.ImageConvertSettingInfos.Add(new ImageConvertSettingInfo { ImagePath = "icons\\a.png", ImageSettingName = "unknown" });
            data.ImageConvertSettingInfos.Add(new ImageConvertSettingInfo { ImagePath = "gone\\x.png", ImageSettingName = "unknown" });
            SimpleXmlUtil.SaveXml(PathManager.QueryPRIVEVIOImageSettingResFilePath(), data);

            // 1 is expected back, and only the existing image's unknown name is blanked to an
            // empty string; the entry for the missing file keeps "unknown".
            Assert.Equal(1, ImageConvertXmlDataManager.LoadImageConvertXmlData());
            Assert.Equal(new[] { "", "unknown" }, ImageConvertXmlDataManager.ImageConvertXmlDataInstance.ImageConvertSettingInfos.Select(i => i.ImageSettingName));
        }

        /// <summary>
        /// The default, used when there are none, must be one image.rtkres can hold.
        /// </summary>
        [Fact]
        public void ImageSettingsLoadIntoTheMapWithTheDefaultWhenNone()
        {
            // With no image settings saved yet, the map is expected to be filled with the default.
            // Writing that map back and reloading must keep exactly one entry, named
            // GlobalSetting.
            ImageConvertXmlDataManager.UpdateImageConvertSettingInfo(Reload());
            ImageConvertManager.LoadImageConvertSettings(ImageConvertXmlDataManager.ImageConvertXmlDataInstance);
            ImageConvertXmlDataManager.UpdateImageConfigDatas(ImageConvertManager.ImageConvertSettingMap);
            ImageConvertXmlDataManager.LoadImageConvertXmlData();
            Assert.Equal("GlobalSetting", ImageConvertXmlDataManager.ImageConvertXmlDataInstance.ImageConfigDatas.Single().ImageSettingName);

            // Once a real setting has been saved, a reinitialised manager loads only that one,
            // with its compression values intact, and adds no default.
            ImageConvertXmlDataManager.UpdateImageConfigDatas(SettingMap("rle2"));
            ImageConvertManager.InitImageConvertManager();
            ImageConvertManager.LoadImageConvertSettings(ImageConvertXmlDataManager.ImageConvertXmlDataInstance);
            Assert.Equal(RLERunLength2.Byte_2, ImageConvertManager.ImageConvertSettingMap.Single().Value.compressSetting.rleRunLength2);
        }

        /// <summary>
        /// As FontSettingWindow saves font.rtkres, also with no setting left.
        /// </summary>
        [Fact]
        public void FontSettingsLoadFromFontRes()
        {
            string fontRes = PathManager.QueryPRIVEVIOFontResFilePath();
            // A font.rtkres with an empty list must load as an empty settings map.
            SimpleXmlUtil.SaveXml(fontRes, new FontConfigXmlData { FontConfigDatas = new List<FontConfigData>() });
            FontConvertManager.LoadFontConvertSettings();
            Assert.Empty(FontConvertManager.FontConvertSettings);

            FontConvertSetting setting = new FontConvertSetting
            {
                fontName = "demo.ttf",
                customerVals = new[] { new CustomerVals { firstVal = 0x20, endVal = 0x7E } },
                fontSet = new FontSet { fontSize = 24, renderMode = RenderMode.Bit_4 }
            };
            FontConfigData configData = new FontConfigData { FontSettingName = "title", FontConvertSetting = setting };
            SimpleXmlUtil.SaveXml(fontRes, new FontConfigXmlData { FontConfigDatas = new List<FontConfigData> { configData } });
            FontConvertManager.LoadFontConvertSettings();
            Assert.Equal(0x7E, FontConvertManager.FontConvertSettings["title"].customerVals.Single().endVal);

            // A selectable font takes its name from the setting key, its FontTTF from fontName and
            // its size from fontSet.
            UISelectableFontManager.LoadFontCollection(FontConvertManager.FontConvertSettings);
            AssertFont(UISelectableFontManager.FontCollection.Single(), "title", "demo.ttf", 24);
        }

        /// <summary>
        /// Compares the three fields that the font list shows for a widget's font.
        /// </summary>
        private static void AssertFont(DFont font, string name, string ttf, byte size)
        {
            Assert.Equal(name, font.UserDefinedFont);
            Assert.Equal(ttf, font.FontTTF);
            Assert.Equal(size, font.FontSize);
        }

        /// <summary>
        /// FontSettingWindow's new, rename, close and delete: a widget's font changes in place.
        /// </summary>
        [Fact]
        public void SelectableFontsFollowTheFontSettingWindow()
        {
            UISelectableFontManager fontMgr = new UISelectableFontManager();
            fontMgr.AddSelectableFont("fontSetting0", new FontConvertSetting());
            // This reference is held as a widget would hold its font; the asserts below check this
            // same object after each change.
            DFont widgetFont = UISelectableFontManager.FontCollection.Single();

            // A rename followed by an update changes the existing DFont in place, so a widget
            // holding it sees the new name, file, size and vector type.
            fontMgr.ModifyFontSettingName("fontSetting0", "title");
            fontMgr.UpdateFontCollection("title", new FontConvertSetting { fontName = "demo.ttf", fontType = FontType.Vector, fontSet = new FontSet { fontSize = 32 } });
            AssertFont(widgetFont, "title", "demo.ttf", 32);
            Assert.True(widgetFont.IsVector);

            // Removing the setting removes its selectable font from the shared list.
            fontMgr.RemoveSelectableFont("title");
            Assert.Empty(UISelectableFontManager.FontCollection);
        }

        /// <summary>
        /// AddImageWindow's rename (the entry already holds the new name, the folder is moved),
        /// then the main window's refresh. Entries named as LoadLocalImageRes names them on Windows.
        /// </summary>
        [Fact]
        public void SelectableImagesFollowFolderRenameAndRefresh()
        {
            LocalImageResManager localImgMgr = new LocalImageResManager();
            foreach (string folder in new[] { "icons", "digits" })
            {
                // Entries are built by hand with backslash names, folder\file, for both folders;
                // loose.png is left out.
                var files = Directory.GetFiles(Path.Combine(imgRoot, folder)).Select(f => new ImageResInfo { FolderOrImage = folder + "\\" + Path.GetFileName(f) });
                localImgMgr.AddImageResInfo(new ImageResInfo { FolderOrImage = folder, ImageFile = new ObservableCollection<ImageResInfo>(files) });
            }
            UISelectableImageFileManager.LoadImages(LocalImageResManager.ImageResCollection);
            UISelectableImageSetManager.LoadImages(LocalImageResManager.ImageResCollection);

            // As the rename flow does, the entry already holds the new name before the folder is
            // moved on disk and each manager is told.
            LocalImageResManager.ImageResCollection[0].FolderOrImage = "pics";
            Directory.Move(Path.Combine(imgRoot, "icons"), Path.Combine(imgRoot, "pics"));
            localImgMgr.ModifyImageFolderName("icons", "pics");
            new UISelectableImageSetManager().ModifyImageFolderName("icons", "pics");
            new UISelectableImageFileManager().ModifyImageFolderName("icons", "pics");
            string[] pics = { "pics\\a.png", "pics\\b.png" };
            // Image entries under the renamed folder now carry the new folder prefix.
            Assert.Equal(pics, LocalImageResManager.ImageResCollection[0].ImageFile.Select(i => i.FolderOrImage).OrderBy(p => p));
            Assert.Equal(new[] { "digits\\0.png" }.Concat(pics), UISelectableImageFileManager.ImageFileCollection.OrderBy(p => p));
            // The renamed set keeps its place, first in the list, ahead of digits.
            Assert.Equal(new[] { "pics", "digits" }, UISelectableImageSetManager.ImageSetCollection.Select(s => s.ImageFolder));

            File.Delete(Path.Combine(imgRoot, "pics\\b.png"));
            Directory.Delete(Path.Combine(imgRoot, "digits"), true);
            // After a file and a whole folder are deleted on disk, a refresh drops every entry
            // whose file or folder is gone.
            UISelectableImageFileManager.RefreshCollection();
            UISelectableImageSetManager.RefreshCollection();
            Assert.Equal(new[] { "pics\\a.png" }, UISelectableImageFileManager.ImageFileCollection);
            Assert.Equal(new[] { "pics" }, UISelectableImageSetManager.ImageSetCollection.Select(s => s.ImageFolder));
        }
    }
}
