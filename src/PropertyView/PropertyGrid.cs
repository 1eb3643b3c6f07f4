/*
 * Shows SelectedObject's browsable, non-hidden properties as label and editor rows under category
 * headers, and keeps those rows in step with the object. Setting SelectedObject moves the
 * PropertyChanged subscription from the old object to the new one, then rebuilds every row. Each
 * row owns a PropertyItem whose editor is chosen by the property's type. Change notifications from
 * the object reach the editors through PropertyItem.RaiseValueChanged. Editors that validate typed
 * input report refused text back here, and it is shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolriTor.GUIProject.Manager;
using SolriTor.GUIProject.Manager.Resources;
using SolriTor.PRIVEVIOWidget.Model;
using SolriTor.PropertyView.Attributes;
using SolriTor.PropertyView.Editors;
using SolriTor.Utils;

namespace SolriTor.PropertyView
{
    /// <summary>
    /// Lists the public properties of SelectedObject, grouped by category and labelled by display
    /// name, and edits them through their setters. Properties hidden by PropertyDataHide or
    /// WidgetPropertyUtil.AddHideAttriute are left out.
    /// </summary>
    public class PropertyGrid : ContentControl
    {
        /// <summary>
        /// WPF runs the callback only when the new value differs from the old one, so setting the
        /// same object again does not rebuild the rows.
        /// </summary>
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(PropertyGrid),
                            new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSelectedObjectChanged)));
        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        /// <summary>
        /// categoryPanel holds, for each category, a header TextBlock followed by a two-column Grid
        /// of rows. propertyItems holds one PropertyItem per shown property and is the only list
        /// that change notifications are matched against.
        /// </summary>
        private readonly StackPanel categoryPanel = new StackPanel();
        private readonly List<PropertyItem> propertyItems = new List<PropertyItem>();

        public PropertyGrid()
        {
            Content = new ScrollViewer
            {
                Content = categoryPanel,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
        }

        private static void OnSelectedObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (PropertyGrid)d;
            // The old object is unsubscribed first, so a previously selected object no longer
            // pushes updates into rows that have been rebuilt for another object.
            if (e.OldValue is INotifyPropertyChanged oldObject)
                oldObject.PropertyChanged -= grid.SelectedObject_PropertyChanged;
            if (e.NewValue is INotifyPropertyChanged newObject)
                newObject.PropertyChanged += grid.SelectedObject_PropertyChanged;

            grid.ShowProperties(e.NewValue);
        }

        /// <summary>
        /// The editors of the changed property (of all, for an empty name) show the new value.
        /// </summary>
        private void SelectedObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var item in propertyItems)
            {
                // By the INotifyPropertyChanged convention, a null or empty name means every
                // property may have changed, so then every item refreshes.
                if (string.IsNullOrEmpty(e.PropertyName) || item.Descriptor.Name == e.PropertyName)
                    item.RaiseValueChanged();
            }
        }

        private void ShowProperties(object selected)
        {
            // Text still being typed goes to the object it was typed for.
            foreach (var input in propertyItems.Select(i => i.Editor).OfType<IValidateInput>())
                input.CommitInput();

            // Once the list is cleared, notifications no longer reach the old items, because only
            // propertyItems is searched.
            propertyItems.Clear();
            categoryPanel.Children.Clear();
            // A null selection leaves the grid empty after the clear.
            if (selected == null)
                return;

            // IsBrowsable honours [Browsable(false)]; WidgetPropertyUtil.IsHidden is asked per
            // instance as well, because it receives the selected object.
            var descriptors = TypeDescriptor.GetProperties(selected).Cast<PropertyDescriptor>()
                .Where(p => p.IsBrowsable && !WidgetPropertyUtil.IsHidden(selected, p.Name));

            // GroupBy keeps categories in the order their first property appears, and keeps
            // properties within a category in descriptor order.
            foreach (var category in descriptors.GroupBy(p => p.Category))
            {
                categoryPanel.Children.Add(new TextBlock
                {
                    Text = category.Key,
                    FontWeight = FontWeights.Bold,
                    Background = SystemColors.ControlBrush,
                    Padding = new Thickness(4, 2, 4, 2)
                });

                var rows = new Grid();
                // Labels get 2/5 of the width and editors 3/5; at 500 pixels, for example, that is
                // 200 for the label and 300 for the editor.
                rows.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                rows.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                foreach (var descriptor in category)
                {
                    // The item exists before its editor because ResolveEditor reads the item's
                    // value and subscribes to its ValueChanged.
                    var item = new PropertyItem(selected, descriptor);
                    item.Editor = ResolveTypeEditor(descriptor.PropertyType).ResolveEditor(item);
                    item.Editor.Margin = new Thickness(2);
                    // Only IValidateInput editors report refused text; ShowProperties uses the
                    // same interface to commit pending input before the next rebuild.
                    if (item.Editor is IValidateInput input)
                        input.InputValidationError += Editor_InputValidationError;
                    propertyItems.Add(item);

                    var label = new TextBlock
                    {
                        Text = descriptor.DisplayName,
                        ToolTip = descriptor.DisplayName,
                        Margin = new Thickness(4, 2, 2, 2),
                        VerticalAlignment = VerticalAlignment.Center,
                        TextTrimming = TextTrimming.CharacterEllipsis
                    };
                    // Each property adds one auto-height row. The label and the editor go into the
                    // row just added (index Count - 1); the label stays in column 0 by default.
                    rows.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    Grid.SetRow(label, rows.RowDefinitions.Count - 1);
                    Grid.SetRow(item.Editor, rows.RowDefinitions.Count - 1);
                    Grid.SetColumn(item.Editor, 1);
                    rows.Children.Add(label);
                    rows.Children.Add(item.Editor);
                }
                categoryPanel.Children.Add(rows);
            }
        }

        /// <summary>
        /// A check box for bool, a choice of the values for an enum, a choice from the shared
        /// resource lists for images, fonts and image sets, text for the rest.
        /// </summary>
        private static ITypeEditor ResolveTypeEditor(Type type)
        {
            // Types are compared exactly, so bool?, a nullable enum or a subclass of ImageSource
            // falls through to the text editor.
            if (type == typeof(bool))
                return new CheckBoxEditor();
            if (type.IsEnum)
                return new ChoiceEditor(Enum.GetValues(type), null);
            // Images are chosen by file entry: ImageFileOf maps the current image to its entry for
            // display, and LoadImageFile maps a chosen entry back to an image.
            if (type == typeof(ImageSource))
                return new ChoiceEditor(UISelectableImageFileManager.ImageFileCollection, null, ImageFileOf, LoadImageFile);
            if (type == typeof(DFont))
                return new ChoiceEditor(UISelectableFontManager.FontCollection, "UserDefinedFont");
            // Image sets are matched by ImageFolder rather than by reference, so a set held by the
            // object still selects the equal entry of the shared list.
            if (type == typeof(DImageSet))
                return new ChoiceEditor(UISelectableImageSetManager.ImageSetCollection, "ImageFolder",
                    value => UISelectableImageSetManager.ImageSetCollection.FirstOrDefault(s => s.ImageFolder == (value as DImageSet)?.ImageFolder));

            return new TextBoxEditor();
        }

        /// <summary>
        /// The entry of ImageFileCollection (relative to the image resource folder) that the
        /// image was loaded from, or null.
        /// </summary>
        private static object ImageFileOf(object image)
        {
            // Only a BitmapImage with a UriSource can be traced back to a file; any other image,
            // or null, gives no entry and so no selection.
            var filePath = (image as BitmapImage)?.UriSource?.LocalPath;
            if (filePath == null)
                return null;

            string rootPath = PathManager.QueryPRIVEVIOImgResFilePath();
            // Both paths go through GetFullPath and are compared ignoring case, so an entry
            // "icons/a.png" matches a loaded path ending in ICONS\A.PNG under the same root.
            return UISelectableImageFileManager.ImageFileCollection.FirstOrDefault(
                file => string.Equals(Path.GetFullPath(Path.Combine(rootPath, file)), Path.GetFullPath(filePath), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Loads an entry of ImageFileCollection as DImageData loads its file; a file gone from
        /// disk gives no image, as DImageData.UpdateImage does.
        /// </summary>
        private static object LoadImageFile(object file)
        {
            // file is cast to string, so every entry of ImageFileCollection must be a string path
            // relative to the image resource folder.
            string filePath = Path.Combine(PathManager.QueryPRIVEVIOImgResFilePath(), (string)file);
            return File.Exists(filePath) ? BitmapImageUtil.FreeLoadBitmapImage(filePath) : null;
        }

        private void Editor_InputValidationError(object sender, InputValidationErrorEventArgs e)
        {
            // The box is modal, and the exception's Message is the only detail the user sees.
            MessageBox.Show(e.Exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
