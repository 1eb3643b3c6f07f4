/*
 * Holds an image widget's picture, rotation angle and X/Y scale for the designer, alongside the
 * blend mode and opacity kept in the base data. Each property setter raises a before-change
 * notification, stores the field, then raises the change notification. ConstructPropertyData packs
 * these values into a PropertyImageData with the file path made relative to the project path, and
 * LoadPropertyData reverses that, reloading the bitmap from the absolute path. UpdateImage clears
 * the picture once its file is gone.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Windows.Media;
using SolriTor.GUIProject.Manager;
using SolriTor.PropertyView.Attributes;
using SolriTor.Utils;

namespace SolriTor.PRIVEVIOWidget.Model
{
    public class DImageData : DImageBaseData, IUpdateImage
    {
        [CustomizedCategory("Appearance")]
        [DisplayName("Image")]
        public ImageSource file
        {
            get => image;
            set
            {
                // Only a BitmapImage carries a file path. For null or any other image source the
                // lookup yields null and File.Exists returns false, so the flag passed below is
                // true only for an existing file while isBackgroundTrigger is set.
                var fileExists = File.Exists((value as System.Windows.Media.Imaging.BitmapImage)?.UriSource.LocalPath);
                RaiseBeforePropertyChanged("file", fileExists && isBackgroundTrigger);
                image = value;
                RaisePropertyChanged("file");
            }
        }
        /// <summary>
        /// The Range attributes describe allowed values to the property view; the setters here
        /// store any value without checking it.
        /// </summary>
        [CustomizedCategory("Appearance")]
        [DisplayName("Image Rotation Angle")]
        [Range(0.0, 360.0, ErrorMessage = "The property \"Image Rotation Angle\" must be between 0 and 360.")]
        public double rotationAngle
        {
            get => dRotationAngle;
            set
            {
                RaiseBeforePropertyChanged("rotationAngle", isBackgroundTrigger);
                dRotationAngle = value;
                RaisePropertyChanged("rotationAngle");
            }
        }
        [CustomizedCategory("Appearance")]
        [DisplayName("Image Scale X")]
        [Range(0.1, 5.0, ErrorMessage = "The property \"Image Scale X\" must be between 0.1 and 5.")]
        public double scaleX
        {
            get => dScaleX;
            set
            {
                RaiseBeforePropertyChanged("scaleX", isBackgroundTrigger);
                dScaleX = value;
                RaisePropertyChanged("scaleX");
            }
        }
        [CustomizedCategory("Appearance")]
        [DisplayName("Image Scale Y")]
        [Range(0.0, 5.0, ErrorMessage = "The property \"Image Scale Y\" must be between 0 and 5.")]
        public double scaleY
        {
            get => dScaleY;
            set
            {
                RaiseBeforePropertyChanged("scaleY", isBackgroundTrigger);
                dScaleY = value;
                RaisePropertyChanged("scaleY");
            }
        }

        private ImageSource image;
        private double dScaleX = 1.0;
        private double dScaleY = 1.0;
        private double dRotationAngle = 0.0;

        public DImageData()
        {
            InitDesignerName();
        }

        public DImageData(string name)
        {
            AssignDesignerName(name);
        }

        public override PropertyData ConstructPropertyData()
        {
            var pd = base.ConstructPropertyData();

            // The image is saved as its file path rather than its pixels. The path is made
            // relative to the project path, and LoadPropertyData turns it back into an absolute
            // path against the same project path.
            PropertyImageData pit = new PropertyImageData();
            var bmp = image as System.Windows.Media.Imaging.BitmapImage;
            pit.image = bmp?.UriSource.LocalPath;
            pit.image = PathUtil.PathConvertToRelative(pit.image, PathManager.QueryPRIVEVIOPrjPath());
            pit.rotationAngle = dRotationAngle;
            pit.scaleX = dScaleX;
            pit.scaleY = dScaleY;
            // Blend mode is cast between ImageBlendModeShown and ImageBlendMode here and back in
            // LoadPropertyData, so the two enums must keep matching underlying values.
            pit.blendMode = (ImageBlendMode)dBlendMode;
            pit.opacity = dOpacity;
            pd.customData = pit;

            return pd;
        }

        public override void LoadPropertyData(PropertyData propertyData)
        {
            if (propertyData == null)
                return;

            base.LoadPropertyData(propertyData);

            var pit = propertyData.customData as PropertyImageData;
            if (pit != null)
            {
                var sFilePath = PathUtil.PathConvertToAbsolute(pit.image, PathManager.QueryPRIVEVIOPrjPath());
                // When the saved path is empty or its file no longer exists, the current image is
                // kept rather than cleared, while the values below are still loaded.
                if (pit.image.Length > 0 && File.Exists(sFilePath))
                    image = BitmapImageUtil.FreeLoadBitmapImage(sFilePath);
                // These fields are written directly, so loading raises no change notifications.
                dRotationAngle = pit.rotationAngle;
                dScaleX = pit.scaleX;
                dScaleY = pit.scaleY;
                dBlendMode = (ImageBlendModeShown)pit.blendMode;
                dOpacity = pit.opacity;
            }
        }
        /// <summary>
        /// Clears the image when its backing file has been deleted from disk. No image, or an
        /// image that is not a bitmap and so has no file, is left as it is.
        /// </summary>
        public void UpdateImage()
        {
            if (!(file is System.Windows.Media.Imaging.BitmapImage))
                return;

            var sFilePath = ((System.Windows.Media.Imaging.BitmapImage)image).UriSource.LocalPath;
            if (!File.Exists(sFilePath))
            {
                // The flag is cleared only for this assignment, so the setter raises its
                // before-change notification with false. It is then restored so later edits see
                // the earlier value.
                var wasBackgroundTrigger = isBackgroundTrigger;
                isBackgroundTrigger = false;
                file = null;
                isBackgroundTrigger = wasBackgroundTrigger;
            }
        }
    }
}
