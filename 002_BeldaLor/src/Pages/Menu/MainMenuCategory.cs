/*
 * Groups menu items into employee and manager lists and works out its own enabled state from them.
 * A category is enabled when any item in either list is enabled; its setter throws, and visible
 * only mirrors enabled.
 */
using BeldaLor.Helpers;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaLor.Pages.Menu
{
    public class MainMenuCategory : MainMenuItemBase
    {
        public List<MainMenuItemBase> employeeObjects { get; set; }
        public List<MainMenuItemBase> managerObjects { get; set; }
        public override bool enabled
        {
            get
            {
                // Null or empty lists are skipped, and each item is cast to MainMenuObject before
                // its flag is read. For example, two disabled employee items and one enabled
                // manager item give true.
                if (employeeObjects != null && employeeObjects.Count > 0)
                {
                    foreach (MainMenuItemBase obj in employeeObjects)
                        if (((MainMenuObject)obj).enabled)
                            return true;
                }
                if (managerObjects != null && managerObjects.Count > 0)
                {
                    foreach (MainMenuItemBase obj in managerObjects)
                        if (((MainMenuObject)obj).enabled)
                            return true;
                }
                return false;
            }
            set => throw new NotImplementedException("enabled property is read only in " + this.ToString() + " class.");
        }
        public override bool visible
        {
            get => enabled;
            set => enabled = value;
        }
    }
}
