// The designer's part, and no more: the Visual Studio XAML designer that loads this design assembly
// is not to be had, so this program loads it as the designer does, places a XamDataTree and shows
// what the assembly gives it.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Infragistics.Controls.Menus;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;

namespace DesignerHost
{
    internal static class Program
    {
        private static void Main()
        {
            // Loads the design assembly by its display name from the program's probing path. If
            // the assembly is not found, this throws before anything is printed.
            Assembly design = Assembly.Load("InfragisticsWPF4.Controls.Menus.XamDataTree.v19.1.Design");
            // Single throws unless the assembly carries exactly one ProvideMetadata attribute. The
            // type that attribute names is the provider the designer would create.
            ProvideMetadataAttribute provide = (ProvideMetadataAttribute)design.GetCustomAttributes(typeof(ProvideMetadataAttribute), false).Single();
            // Passing true lets a non-public parameterless constructor be used. Reading
            // AttributeTable builds the whole table, so it is read once here and reused below.
            AttributeTable table = ((IProvideAttributeTable)Activator.CreateInstance(provide.MetadataProviderType, true)).AttributeTable;

            Type control = typeof(XamDataTree);
            // The model item stands for the control as placed on the design surface. Its view
            // wraps a live XamDataTree, which a feature provider can reach through
            // View.PlatformObject.
            ModelItem item = new PlacedItem(control, new PlacedView(new XamDataTree()));
            EditingContext context = new EditingContext();

            // Feature attributes are registered on the type with no member name, so the
            // one-argument lookup finds them. Each provider is checked against the only two kinds
            // this host runs.
            foreach (FeatureAttribute feature in table.GetCustomAttributes(control).OfType<FeatureAttribute>())
            {
                Console.WriteLine("Feature: " + feature.FeatureProviderType.FullName);
                // This needs a public parameterless constructor on the provider type, or it
                // throws.
                object provider = Activator.CreateInstance(feature.FeatureProviderType);
                DefaultInitializer initializer = provider as DefaultInitializer;
                if (initializer != null)
                {
                    initializer.InitializeDefaults(item, context);
                }
                DesignModeValueProvider values = provider as DesignModeValueProvider;
                if (values != null)
                {
                    foreach (PropertyIdentifier property in values.Properties)
                    {
                        // LeftToRight stands for the value at run time, and the printed result is
                        // what the provider would show instead. A provider that does not override
                        // TranslatePropertyValue prints LeftToRight unchanged.
                        Console.WriteLine("  " + property.DeclaringTypeIdentifier.Name + "." + property.Name + " at design time: " + values.TranslatePropertyValue(item, property, "LeftToRight"));
                    }
                }
            }

            Console.WriteLine("Property grid of " + control.Name + ":");
            // GetProperties also returns inherited properties. Table lookups match the exact owner
            // type and name, so a property whose attributes were registered only on a base type
            // prints (none).
            foreach (PropertyInfo property in control.GetProperties())
            {
                CategoryAttribute category = table.GetCustomAttributes(control, property.Name).OfType<CategoryAttribute>().FirstOrDefault();
                EditorAttribute editor = table.GetCustomAttributes(control, property.Name).OfType<EditorAttribute>().FirstOrDefault();
                // FirstOrDefault gives null when no attribute of that kind is registered, which
                // prints as (none).
                Console.WriteLine("  " + property.Name + ", category " + (category != null ? category.Category : "(none)") + ", editor " + (editor != null ? editor.EditorTypeName : "(none)"));
            }

            Console.WriteLine("Press Enter to close the designer.");
            // Keeps the console open until Enter is pressed.
            Console.ReadLine();
        }

        // The designer's own items: ModelItem and ViewItem are abstract, and the designer makes them.
        private sealed class PlacedItem : ModelItem
        {
            public PlacedItem(Type itemType, ViewItem view)
            {
                ItemType = itemType;
                View = view;
            }

            public override Type ItemType { get; }
            public override ViewItem View { get; }
        }

        private sealed class PlacedView : ViewItem
        {
            public PlacedView(object platformObject)
            {
                PlatformObject = platformObject;
            }

            public override object PlatformObject { get; }
        }
    }
}
