/*
 * Supplies a designer inline editor for a nullable enum property as a non-editable combo box
 * listing "(Null)" followed by the enum's member names. On load the list is derived from the
 * property's generic type argument and the current value is selected. Only after that is the
 * selection handler attached, and it writes either null or the parsed enum value back through the
 * bound PropertyValue.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Windows.Design.PropertyEditing;

namespace Infragistics.Controls.Menus.XamDataTreeDesign
{
    public class NullableEnumPropertyEditor : PropertyValueEditor
    {
        public NullableEnumPropertyEditor(DataTemplate inlineEditorTemplate) : base(inlineEditorTemplate) { }

        public NullableEnumPropertyEditor()
        {
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(ComboBox));
            factory.AddHandler(FrameworkElement.LoadedEvent, new RoutedEventHandler(ComboBoxLoaded));
            factory.SetValue(ComboBox.IsEditableProperty, false);

            DataTemplate dt = new DataTemplate();
            dt.VisualTree = factory;
            this.InlineEditorTemplate = dt;
        }

        private void ComboBoxLoaded(object sender, RoutedEventArgs e)
        {
            _owner = (ComboBox)sender;
            PropertyValue PV = _owner.DataContext as PropertyValue;
            if (PV != null)
            {
                PropertyEntry PE = PV.ParentProperty;
                if (PE != null)
                {
                    // For a property declared as Nullable<TEnum> the single generic argument is
                    // the enum; a non-generic type gives an empty array, so no list is built and
                    // the box stays empty.
                    Type[] types = PE.PropertyType.GetGenericArguments();
                    if (types != null)
                    {
                        if (types.Length > 0)
                        {
                            if (types[0].IsEnum)
                            {
                                _enumType = types[0];
                                // Example: for an enum with members A and B the list becomes
                                // "(Null)", "A", "B".
                                String[] names = System.Enum.GetNames(_enumType);
                                List<string> items = new List<string>();
                                items.Add("(Null)");
                                items.AddRange(names);

                                _owner.ItemsSource = items;

                                if (PV.Value != null)
                                {
                                    _owner.SelectedItem = PV.Value.ToString();
                                }
                                else
                                {
                                    _owner.SelectedItem = "(Null)";
                                }

                                // Subscribed after the initial selection so that showing the
                                // current value does not write it back.
                                _owner.SelectionChanged += EditorSelectionChanged;
                            }
                        }

                    }

                }
            }
        }

        private void EditorSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox owner = (ComboBox)sender;
            PropertyValue PV = owner.DataContext as PropertyValue;
            if (PV != null)
            {
                // Picking "B" from the example list parses it against the property's generic
                // argument and stores that enum member, while "(Null)" clears the value to null.
                String str = (String)owner.SelectedItem;
                if (str == "(Null)")
                    PV.Value = null;
                else
                    PV.Value = System.Enum.Parse(PV.ParentProperty.PropertyType.GetGenericArguments()[0], str);
            }
        }

        private ComboBox _owner;
        private Type _enumType;
    }
}
