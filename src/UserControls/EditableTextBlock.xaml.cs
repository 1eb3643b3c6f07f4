using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SolriTor.UserControls
{
    /// <summary>
    /// A text that turns into a text box for editing: on a double click when IsEditable, or when
    /// IsInEditMode is set. Enter or leaving the box keeps the new text, Escape drops it.
    /// </summary>
    public partial class EditableTextBlock : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
                "Text", typeof(string), typeof(EditableTextBlock),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
                "IsEditable", typeof(bool), typeof(EditableTextBlock), new FrameworkPropertyMetadata(true));

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register(
                "IsInEditMode", typeof(bool), typeof(EditableTextBlock),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    (d, e) => {
                        var tb = d as EditableTextBlock;
                        bool isInEditMode = (bool)e.NewValue;
                        tb.Tbx_Text.Visibility = isInEditMode ? Visibility.Visible : Visibility.Collapsed;
                        tb.Tb_Text.Visibility = isInEditMode ? Visibility.Collapsed : Visibility.Visible;
                    }
                )
            );

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        /// <summary>
        /// Raised when an edit ends with another text, after Text (and what it is bound to) holds it.
        /// </summary>
        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent(
                "TextChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<string>), typeof(EditableTextBlock));

        public event RoutedPropertyChangedEventHandler<string> TextChanged
        {
            add { AddHandler(TextChangedEvent, value); }
            remove { RemoveHandler(TextChangedEvent, value); }
        }

        public EditableTextBlock()
        {
            InitializeComponent();
        }

        private void Tb_Text_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2 && IsEditable)
            {
                IsInEditMode = true;
                // Handled, so that the item around does not take the focus back from the box.
                e.Handled = true;
            }
        }

        private void Tbx_Text_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The box starts from the text it is shown with, once the bindings hold it.
            if (Tbx_Text.IsVisible)
            {
                Tbx_Text.Text = Text;
                Tbx_Text.Focus();
                Tbx_Text.SelectAll();
            }
        }

        private void Tbx_Text_LostFocus(object sender, RoutedEventArgs e)
        {
            EndEdit(true);
        }

        private void Tbx_Text_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                EndEdit(e.Key == Key.Enter);
                e.Handled = true;
            }
        }

        private void EndEdit(bool isKeep)
        {
            // Leaving edit mode hides the box, which loses the focus and comes here again.
            if (!IsInEditMode)
            {
                return;
            }
            IsInEditMode = false;
            string oldText = Text;
            if (isKeep && Tbx_Text.Text != oldText)
            {
                Text = Tbx_Text.Text;
                RaiseEvent(new RoutedPropertyChangedEventArgs<string>(oldText, Text, TextChangedEvent));
            }
        }
    }
}
