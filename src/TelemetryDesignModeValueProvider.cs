/*
 * Registers a designer value provider that reports, once per control type name, that the designer
 * translated a design-time property value, and passes the value through unchanged. Which property
 * it watches depends on the designer framework assembly version, read once in the static
 * constructor: for 4.0 it watches Tag on the type found by Initialize, otherwise FlowDirection on
 * FrameworkElement named by XAML type identifier.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Model;
using Microsoft.Windows.Design.Services;

namespace Infragistics.Controls.Menus.XamDataTreeDesign
{
    internal class TelemetryDesignModeValueProvider : DesignModeValueProvider
    {
        private static HashSet<String> _loggedControls = new HashSet<string>();

        internal static Type FrameworkElementType;

        private static readonly bool IsVS2010;
        static TelemetryDesignModeValueProvider()
        {
            try
            {
                Version version = typeof(Microsoft.Windows.Design.Features.FeatureAttribute).Assembly.GetName().Version;
                IsVS2010 = version.Major == 4 && version.Minor == 0;
            }
            catch
            {
                // Any failure reading the version is treated as version 4.0.
                IsVS2010 = true;
            }
        }

        public TelemetryDesignModeValueProvider()
        {
            if (IsVS2010)
            {
                // Stays null unless Initialize found a match first, and in that case nothing is
                // registered.
                if (FrameworkElementType != null)
                {
                    this.Properties.Add(FrameworkElementType, "Tag");
                }
            }
            else
            {
                TypeIdentifier frameworkElement = new TypeIdentifier("http://schemas.microsoft.com/winfx/2006/xaml/presentation", "FrameworkElement");
                this.Properties.Add(frameworkElement, "FlowDirection");
            }
        }

        public override object TranslatePropertyValue(ModelItem item, PropertyIdentifier identifier, object value)
        {
            string control = item.ItemType.Name;

            if (_loggedControls.Add(control))
            {
                Utility.SendWebRequest(new RequestData(item.ItemType.Assembly, "DesignModeValue " + control));
            }
            return base.TranslatePropertyValue(item, identifier, value);
        }

        /// <summary>
        /// Walks from the given type up through its base types until one is named FrameworkElement
        /// and caches it; once found, later calls do nothing, and if nothing matches the field
        /// stays null so the next call searches again.
        /// </summary>
        internal static void Initialize(Type type)
        {
            if (FrameworkElementType == null)
            {
                do
                {
                    if (type.Name == "FrameworkElement")
                    {
                        FrameworkElementType = type;
                    }
                    type = type.BaseType;
                } while (type != null && FrameworkElementType == null);
            }
        }
    }
}
