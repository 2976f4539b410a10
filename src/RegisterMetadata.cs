/*
 * Builds the attribute table that the designer reads for XamDataTree. The table holds the
 * telemetry features that Utility adds to the control type, one shared localized category on each
 * property the control declares itself, and a nullable editor on every bool? or nullable-enum
 * property of every public type in the control's assembly. The assembly-level ProvideMetadata
 * attribute names this class, so the designer creates it and reads AttributeTable. Each read
 * starts a new builder and returns a new table.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using Infragistics;
using Infragistics.Controls.Menus.XamDataTreeDesign;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;

[assembly: ProvideMetadata(typeof(RegisterMetadata))]
[assembly: StringResourceLocation("Infragistics.Controls.Menus.XamDataTreeDesign.strings")]
[assembly: AssemblyTitle(AssemblyRef.AssemblyDescriptionBase)]
[assembly: AssemblyDescription(AssemblyRef.AssemblyDescriptionBase)]
[assembly: AssemblyProduct(AssemblyRef.AssemblyProduct)]

namespace Infragistics.Controls.Menus.XamDataTreeDesign
{
    /// <summary>
    /// The metadata provider that the designer creates: gives the control its usage features, categories and editors.
    /// </summary>
    internal class RegisterMetadata : IProvideAttributeTable
    {
        public AttributeTable AttributeTable
        {
            get
            {
                AttributeTableBuilder builder = new AttributeTableBuilder();
                Type control = typeof(XamDataTree);

                Utility.AddTelemetryAttributes(builder, control);

                string category = SR.GetString("XamDataTree_Category");
                // DeclaredOnly leaves out inherited properties, so only XamDataTree's own public
                // instance properties get the category.
                foreach (PropertyInfo property in control.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    builder.AddCustomAttributes(control, property.Name, new CategoryAttributeAnalytics(category, control.Assembly, control.Name));
                }

                // The scan covers every exported type of the control's assembly, not only
                // XamDataTree, so properties on those other types get editors too.
                foreach (Type type in control.Assembly.GetExportedTypes())
                {
                    foreach (PropertyInfo property in type.GetProperties())
                    {
                        // GetUnderlyingType gives null for anything that is not Nullable<T>. For
                        // example, bool? yields bool and gets the bool editor, a nullable enum
                        // gets the enum editor, int? yields int and is skipped, and plain bool is
                        // skipped.
                        Type valueType = Nullable.GetUnderlyingType(property.PropertyType);
                        if (valueType != null && (valueType == typeof(bool) || valueType.IsEnum))
                        {
                            AddNullableEditor(builder, type, property.Name, valueType == typeof(bool));
                        }
                    }
                }

                return builder.CreateTable();
            }
        }

        // Apart from AttributeTable: the editors are WPF controls, loaded only when a property needs one.
        private static void AddNullableEditor(AttributeTableBuilder builder, Type type, string propertyName, bool isBool)
        {
            // The second argument marks the editor as a PropertyValueEditor, the base type the
            // property grid looks for.
            Type editor = isBool ? typeof(NullableBoolPropertyEditor) : typeof(NullableEnumPropertyEditor);
            builder.AddCustomAttributes(type, propertyName, new EditorAttribute(editor, typeof(PropertyValueEditor)));
        }
    }
}
