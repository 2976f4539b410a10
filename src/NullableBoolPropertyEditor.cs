/*
 * Supplies a designer inline editor for a bool? property built from a three-state check box, so
 * checked, unchecked and indeterminate map to true, false and null. The template is built in code;
 * when a box loads it is filled from the bound PropertyValue, and only then wired so that later
 * clicks write back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Windows.Design.PropertyEditing;

namespace Infragistics.Controls.Menus.XamDataTreeDesign
{
    /// <summary>
    /// Simple editor for a nullable bool property.
    /// </summary>
    public class NullableBoolPropertyEditor : PropertyValueEditor
    {
        public NullableBoolPropertyEditor(DataTemplate inlineEditorTemplate) : base(inlineEditorTemplate) { }

        public NullableBoolPropertyEditor() 
        {
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(CheckBox));
            factory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(CheckBox_Loaded));
            factory.SetValue(ToggleButton.IsThreeStateProperty, true);
            DataTemplate dt = new DataTemplate();
            dt.VisualTree = factory;
            this.InlineEditorTemplate = dt;
        }

        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            _owner = (CheckBox)sender;
            PropertyValue PV = _owner.DataContext as PropertyValue;
            if (PV != null)
            {
                if (PV.ParentProperty != null)
                {                                  
                    // Set before the handlers below are attached, so showing the current value
                    // does not write it back.
                    _owner.IsChecked = (bool?)PV.Value;
                }
                
                _owner.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(CheckBox_Checked));
                _owner.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(CheckBox_Checked));
                _owner.AddHandler(ToggleButton.IndeterminateEvent, new RoutedEventHandler(CheckBox_Checked));
            } 
        }

        /// <summary>
        /// Writes null for the indeterminate state and otherwise the text of the bool, for example
        /// "True" when checked and "False" when cleared, not a bool value.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox owner = (CheckBox)sender;
            PropertyValue PV = owner.DataContext as PropertyValue;
            if (PV != null)
            {
                bool? isChecked = owner.IsChecked;
                if (isChecked == null)
                {
                    PV.Value = null;
                }
                else
                {
                    PV.Value = isChecked.ToString();
                }
            }
        }

        /// <summary>
        /// Reassigned on each Loaded event, so it refers to the box loaded most recently; the
        /// change handler works from its sender instead.
        /// </summary>
        private CheckBox _owner;
    }
}
