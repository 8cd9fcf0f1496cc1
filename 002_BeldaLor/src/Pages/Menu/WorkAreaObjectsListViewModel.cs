/*
 * Keeps the list of menu items shown for one menu category and switches it between the category's
 * employee and manager item lists. Assigning menuCategory chooses a list from the items' visible
 * flags and the "teamMenusByDefault" preference, then setCurrentList copies that list's enabled
 * items into the observable collection and records the matching view on App.client.
 * objectsTypeSelectorVisible and groupTitle recompute visibility from the same category on each
 * read, so menuCategory must be set before they are used.
 */
using System;
using PelneRix.Utils;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using PelneRix.Utils;

using Xamarin.Forms;
using Xamarin.Essentials;
using BeldaLor.Helpers;

namespace BeldaLor.Pages.Menu
{
    public class WorkAreaObjectsListViewModel : BaseViewModel
    {
        /// <summary>
        /// Set while setCurrentList refills the collection, so a nested call made during that time
        /// returns at once instead of clearing the list mid-loop.
        /// </summary>
        private bool _settingListMutex = false;
        public ObservableCollection<MainMenuItemBase> currentObjectsList { get; } = new ObservableCollection<MainMenuItemBase>();

        private MainMenuCategory _menuCategory;
        public MainMenuCategory menuCategory
        {
            get => _menuCategory;
            set
            {
                _menuCategory = value;

                bool showManager = isShowManager(_menuCategory);

                bool isEVisible = false;

                // isEVisible ends true if any employee item is visible, because the loop stops at
                // the first visible one.
                if (menuCategory.employeeObjects != null)
                    foreach (MainMenuItemBase item in menuCategory.employeeObjects)
                    {
                        isEVisible = item.visible;
                        if (isEVisible)
                        {
                            break;
                        }
                    }

                bool isMVisible = false;

                if (menuCategory.managerObjects != null)
                    foreach (MainMenuItemBase item in menuCategory.managerObjects)
                    {
                        isMVisible = item.visible;
                        if (isMVisible) break;
                    }

                // With the preference on and a visible manager item, the manager list wins even if
                // employee items are visible.
                if ((Preferences.Get("teamMenusByDefault", false)
                        && isMVisible) && showManager)
                {
                    setCurrentList(_menuCategory.managerObjects);
                }
                else if (!isMVisible ||
                        (isMVisible &&
                        (!Preferences.Get("teamMenusByDefault", false) && isEVisible != false)))
                {
                    // A null employee list becomes an empty one because setCurrentList enumerates
                    // its argument.
                    setCurrentList(_menuCategory.employeeObjects ?? new List<MainMenuItemBase>());
                }
                else
                    setCurrentList(_menuCategory.managerObjects);
            }
        }

        public string[] objectsTypes => buildObjectTypes();
        /// <summary>
        /// The selector appears only when both lists have at least one visible item.
        /// </summary>
        public bool objectsTypeSelectorVisible
        {
            get
            {
                Boolean isEVisible = false;
                if (menuCategory.employeeObjects != null)
                    foreach (MainMenuItemBase item in menuCategory.employeeObjects)
                        isEVisible = isEVisible || item.visible;
                bool showManager = isShowManager(menuCategory);
                return isEVisible && showManager;
            }
        }

        public String groupTitle
        {
            get
            {
                Boolean isEVisible = false;
                if (menuCategory.employeeObjects != null)
                    foreach (MainMenuItemBase item in menuCategory.employeeObjects)
                        isEVisible = isEVisible || item.visible;
                bool showManager = isShowManager(menuCategory);

                // No visible items at all gives an empty title, manager items only gives the team
                // title, and any visible employee item gives the personal title.
                if (!isEVisible)
                {
                    if (!showManager)
                    {
                        return "";
                    }
                    return "YourTeam".getDisplayString();
                }

                return "Personal".getDisplayString();
            }
        }

        public void setCurrentList(List<MainMenuItemBase> pValue)
        {
            if (_settingListMutex)
                return;

            bool isEVisible = false;
            if (menuCategory.employeeObjects != null)
                foreach (MainMenuItemBase item in menuCategory.employeeObjects)
                    isEVisible = isEVisible || item.visible;

            // List Equals compares references, so only the category's own employeeObjects instance
            // with a visible item counts as Employee; a substituted empty list yields Manager.
            App.client.currentView = (pValue.Equals(menuCategory.employeeObjects) && isEVisible) ? EnumUtils.UserViews.Employee : EnumUtils.UserViews.Manager;

            try
            {
                _settingListMutex = true;
                currentObjectsList.Clear();
                foreach (MainMenuItemBase it in pValue)
                {
                    // Only the enabled flag filters here; hidden but enabled items are still
                    // added.
                    if (it.enabled)
                        currentObjectsList.Add(it);
                }
            }
            finally
            {
                _settingListMutex = false;
            }
        }

        /// <summary>
        /// Returns true if any manager item is visible, and false when the manager list is null or
        /// empty.
        /// </summary>
        private bool isShowManager(MainMenuCategory _menuCategory)
        {
            bool showManager = false;
            if (_menuCategory.managerObjects != null)
                foreach (MainMenuItemBase item in _menuCategory.managerObjects)
                    showManager = showManager || item.visible;
            return showManager;
        }
    }
}
