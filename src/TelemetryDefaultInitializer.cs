/*
 * Reports the creation of a control in the designer once per control type and underlying instance,
 * then lets the base initializer apply its defaults.
 */
using System.Collections.Generic;
using Microsoft.Windows.Design;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Model;

namespace Infragistics.Controls.Menus.XamDataTreeDesign
{
    internal class TelemetryDefaultInitializer : DefaultInitializer
    {
        private static HashSet<System.Tuple<System.Type, int>> _loggedControls = new HashSet<System.Tuple<System.Type, int>>();

        public override void InitializeDefaults(ModelItem item, EditingContext context)
        {
            ViewItem viewItem = item.View;

            // The key pairs the item type with the hash code of the platform object, falling back
            // to the view and then to the model item; HashSet.Add returns false for a key already
            // present, so a repeat sends nothing.
            if (_loggedControls.Add(System.Tuple.Create(item.ItemType, (viewItem != null ? (viewItem.PlatformObject ?? viewItem) : item).GetHashCode())))
            {
                Utility.SendWebRequest(new RequestData(item.ItemType.Assembly, "Creating Control " + item.ItemType.Name));
            }

            base.InitializeDefaults(item, context);
        }
    }
}
