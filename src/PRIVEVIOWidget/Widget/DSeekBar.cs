/*
 * A slider used as a placeable item on a designer screen. It binds its size to a data object and
 * turns each property change reported by that object into an undo entry plus an edit mark. Mouse
 * presses update the selection of the parent screen, and the IsControlSelected setter reports each
 * selection to DControlAction. The child-item and z-order members are empty, so it never holds
 * child items.
 */
namespace SolriTor.PRIVEVIOWidget.Widget
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using SolriTor.Operation;
    using SolriTor.PRIVEVIOWidget.Model;
    /// <summary>
    /// Inherits all slider behaviour from Slider and adds the designer contracts on top, with its
    /// own PropertyChanged alongside WPF dependency properties.
    /// </summary>
    public class DSeekBar : System.Windows.Controls.Slider, IDesignerItem, ITreeNodeProvider, INotifyPropertyChanged
    {
        public WidgetTreeNode LogicTreeNode { get; set; }
        public IDesignerItem LogicParentItem { get; set; }
        public ObservableCollection<IDesignerItem> LogicChildItems { get; set; } = new ObservableCollection<IDesignerItem>();
        private double actualX;
        private double actualY;
        /// <summary>
        /// Stored position values that notify listeners. Nothing in this class computes them from
        /// layout, so they only change when something assigns them.
        /// </summary>
        public double ActualX
        {
            get => actualX;
            set
            {
                actualX = value;
                RaisePropertyChanged("ActualX");
            }
        }

        public double ActualY
        {
            get => actualY;
            set
            {
                actualY = value;
                RaisePropertyChanged("ActualY");
            }
        }
        private bool isSelctable = true;
        public bool IsSelectable
        {
            get => isSelctable;
            set
            {
                isSelctable = value;
                RaisePropertyChanged("IsSelectable");
            }
        }
        /// <summary>
        /// The selection check and notification live in the CLR wrapper below, so they run only
        /// when the property is set through it, not through SetValue, bindings or styles.
        /// </summary>
        public static readonly DependencyProperty IsControlSelectedProperty =
            DependencyProperty.Register("IsControlSelected", typeof(bool), typeof(DSeekBar), new FrameworkPropertyMetadata(false));

        public bool IsControlSelected
        {
            get { return (bool)GetValue(IsControlSelectedProperty); }
            set
            {
                // A true value is refused when IsSelectable is false and stores false instead, so
                // a non-selectable seek bar can only be deselected.
                if (IsSelectable && value)
                {
                    SetValue(IsControlSelectedProperty, true);
                    DControlAction.NotifyDControlSelected(this, null);
                }
                else
                {
                    SetValue(IsControlSelectedProperty, false);
                }
            }
        }
        public bool IsActualContainer { get; set; }

        #region
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            // Raising with no subscribers does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        static DSeekBar()
        {
            // Points the default style lookup at DSeekBar, so a theme style keyed on this type
            // replaces the plain Slider template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DSeekBar), new FrameworkPropertyMetadata(typeof(DSeekBar)));
        }

        /// <summary>
        /// Binds the position and size to the data's x, y, w and h, and records its edits, as
        /// DesignerItem does.
        /// </summary>
        public void AttachDataContext(object data)
        {
            DataContext = data;
            DragThumb.ReBinding(this);
            // TwoWay makes a resize on the canvas write the new size back into the data's w and h.
            SetBinding(WidthProperty, new Binding("w") { Mode = BindingMode.TwoWay });
            SetBinding(HeightProperty, new Binding("h") { Mode = BindingMode.TwoWay });
            if (DataContext is DSeekBarData model)
            {
                model.SetBackgroudTrigger(true);
                model.DPropertyChangedEvent += Model_DPropertyChangedEvent;
            }
        }

        /// <summary>
        /// Records the property's value before the change as one undo entry and marks the document
        /// edited.
        /// </summary>
        private void Model_DPropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            var nameValuePairs = new System.Collections.Generic.Dictionary<string, object>();
            // If DataContext is not a DesignerItemData, the recorded value is null.
            nameValuePairs.Add(e.PropertyName, (DataContext as DesignerItemData)?.GetPropertyValue(e.PropertyName));

            DUndoRedo.Instance.PushToUndoStack(new DPropertyChangedObject() { Control = this, PropertyNameValuePairs = nameValuePairs }, true);
            RecordEditState.Instance.Edit();
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // Only a DScreen that is the direct visual parent takes part, and with any other
            // parent the press changes neither selection nor focus.
            DScreen screen = VisualTreeHelper.GetParent(this) as DScreen;

            if (screen != null)
            {
                // Ctrl or Shift toggles this control in the selection. A plain press adds it only
                // when it is not already selected, so it leaves an existing selection as it is.
                if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != ModifierKeys.None)
                {
                    if (IsControlSelected)
                    {
                        screen.RemoveFromSelection(this);
                    }
                    else
                    {
                        screen.AddToSelection(this);
                    }
                }
                else if (!IsControlSelected)
                {
                    screen.AddToSelection(this);
                }
                Focus();
            }

        }
        /// <summary>
        /// A seek bar holds no child items, so adding and removing children do nothing and the
        /// highest child z-index is reported as 0.
        /// </summary>
        public void AddChildItem(IDesignerItem child)
        {
        }

        public void RemoveChildItem(IDesignerItem child)
        {
        }

        public int GetMaxZIndex()
        {
            return 0;
        }
    }
}
