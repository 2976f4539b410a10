/*
 * Serves as a property category whose display text comes unchanged from the base class, while
 * reporting once per control name for the whole process that the designer asked for that text
 * through Utility.SendWebRequest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Microsoft.Windows.Design.Model;

namespace Infragistics.Controls.Menus.XamDataTreeDesign
{
    internal class CategoryAttributeAnalytics : CategoryAttribute
    {
        /// <summary>
        /// Used as a set shared by every instance: only the keys matter and each value stays null.
        /// </summary>
        private static Dictionary<string, object> sentItems = new Dictionary<string, object>();
        private readonly Assembly _assembly;
        private readonly string _control;

        public CategoryAttributeAnalytics(string description, Assembly assembly, string control)
            : base(description)
        {
            _assembly = assembly;
            _control = control;
        }

        protected override string GetLocalizedString(string value)
        {
            String res = base.GetLocalizedString(value);
            if (!sentItems.ContainsKey(_control))
            {
                sentItems.Add(_control, null);
                Utility.SendWebRequest(new RequestData(_assembly, "Properties " + _control));
            }
            return res;
        }
    }
}
