using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace SolriTor.PropertyView.Editors
{
    /// <summary>
    /// Edits a property by a choice from a list: an enum's values or one of the shared resource
    /// lists.
    /// </summary>
    public class ChoiceEditor : ITypeEditor
    {
        private readonly IEnumerable choices;
        private readonly string displayMemberPath;
        private readonly Func<object, object> choiceOf;
        private readonly Func<object, object> valueOf;

        /// <summary>
        /// choiceOf gives the list entry that shows a value (null when none does), valueOf the
        /// value an entry stands for; both default to the entry itself.
        /// </summary>
        public ChoiceEditor(IEnumerable choices, string displayMemberPath,
            Func<object, object> choiceOf = null, Func<object, object> valueOf = null)
        {
            this.choices = choices;
            this.displayMemberPath = displayMemberPath;
            this.choiceOf = choiceOf ?? (value => value);
            this.valueOf = valueOf ?? (choice => choice);
        }

        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            var comboBox = new ComboBox
            {
                ItemsSource = choices,
                DisplayMemberPath = displayMemberPath,
                IsEnabled = !propertyItem.IsReadOnly
            };

            // Showing the value selects its entry; that selection is not set back on the data.
            bool showing = false;
            Action showValue = () =>
            {
                showing = true;
                comboBox.SelectedItem = choiceOf(propertyItem.Value);
                showing = false;
            };
            showValue();
            propertyItem.ValueChanged += (sender, e) => showValue();
            comboBox.SelectionChanged += (sender, e) =>
            {
                if (!showing && comboBox.SelectedItem != null)
                    propertyItem.SetValue(valueOf(comboBox.SelectedItem));
            };

            return comboBox;
        }
    }
}
