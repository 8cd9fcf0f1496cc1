/*
 * Holds the employee and manager dashboard lists for the dashboard list page and derives from them
 * what the page shows. The type selector appears only when both lists are non-empty. When it is
 * hidden, its opacity is 0 and its margin is negative. currentDashboardList picks the active list
 * from an explicit choice, the teamMenusByDefault preference, or whichever list has entries, and
 * records the matching view in App.client.currentView. currentServerContext depends on that
 * choice.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using BeldaLor.Helpers;
using Xamarin.Essentials;
using PelneRix.Models;
using PelneRix.Utils;
using PelneRix;
using System.Linq;

namespace BeldaLor.Pages.Dashboard
{
    public class DashboardListViewModel : BaseViewModel
    {

        private List<PelneRix.Models.Dashboard> _employeeDashs;

        public List<PelneRix.Models.Dashboard> employeeDashs
        {
            get { return _employeeDashs; }
            set
            {
                // Every derived property reads these lists and has no backing field, so each one
                // is re-announced here and in the managerDashs setter.
                setProperty(ref _employeeDashs, value, nameof(employeeDashs));
                notifyPropertyChanged(nameof(objectsTypeSelectorVisible));
                notifyPropertyChanged(nameof(objectsTypeSelectorOpacity));
                notifyPropertyChanged(nameof(objectsTypeSelectorMargin));
                notifyPropertyChanged(nameof(groupTitle));
            }
        }

        private List<PelneRix.Models.Dashboard> _managerDashs;

        public List<PelneRix.Models.Dashboard> managerDashs
        {
            get { return _managerDashs; }
            set
            {
                setProperty(ref _managerDashs, value, nameof(managerDashs));
                notifyPropertyChanged(nameof(objectsTypeSelectorVisible));
                notifyPropertyChanged(nameof(objectsTypeSelectorOpacity));
                notifyPropertyChanged(nameof(objectsTypeSelectorMargin));
                notifyPropertyChanged(nameof(groupTitle));
            }
        }

        public String[] objectsTypes
        {
            get { return buildObjectTypes(); }
        }

        public bool objectsTypeSelectorVisible
        {
            // Null counts as empty, so this is true only when both lists hold at least one
            // dashboard.
            get { return employeeDashs != null && employeeDashs.Count > 0 && managerDashs != null && managerDashs.Count > 0; }
        }

        public double objectsTypeSelectorOpacity
        {
            get { return employeeDashs != null && employeeDashs.Count > 0 && managerDashs != null && managerDashs.Count > 0 ? 1 : 0; }
        }

        public Thickness objectsTypeSelectorMargin
        {
            get
            {
                if (employeeDashs == null || employeeDashs.Count <= 0 || managerDashs == null || managerDashs.Count <= 0)
                {
                    // With two arguments, Thickness means 15 horizontally and -20 vertically,
                    // giving a negative margin while the selector is hidden.
                    return new Thickness(15, -20);
                }
                else
                {
                    return new Thickness(15, 20);
                }
            }
        }

        public string groupTitle
        {
            get
            {
                // The employee list wins, so with 2 employee and 3 manager dashboards the title is
                // the Personal string.
                if (employeeDashs != null && employeeDashs.Count > 0)
                    return LocalizationExtension.getDisplayString("Personal");
                if (managerDashs != null && managerDashs.Count > 0)
                    return LocalizationExtension.getDisplayString("YourTeam");
                return "";
            }
        }

        private List<PelneRix.Models.Dashboard> _currentDashboardList;

        public List<PelneRix.Models.Dashboard> currentDashboardList
        {
            get
            {
                // A stored choice or the preference only counts when both lists have entries. With
                // a single non-empty list, the fallthrough below picks that list.
                if (objectsTypeSelectorVisible)
                {
                    if (_currentDashboardList != null)
                        return _currentDashboardList;
                    else if (Preferences.Get("teamMenusByDefault", false) && hasManagerDash())
                    {
                        // Reading this getter can change App.client state, because choosing by
                        // preference also sets the client's current view.
                        App.client.currentView = EnumUtils.UserViews.Manager;
                        return managerDashs;
                    }
                    else if (!Preferences.Get("teamMenusByDefault", false) && hasEmployeeDash())
                    {
                        App.client.currentView = EnumUtils.UserViews.Employee;
                        return employeeDashs;
                    }
                }
                // For example, 0 employee and 4 manager dashboards return managerDashs. If neither
                // list has entries, employeeDashs is returned as it is, possibly null or empty.
                if (hasManagerDash()) return managerDashs;
                return employeeDashs;
            }
            set
            {
                // Only a list equal to managerDashs maps to Manager, and any other list maps to
                // Employee.
                App.client.currentView = (managerDashs != null && value.Equals(managerDashs)) ? EnumUtils.UserViews.Manager : EnumUtils.UserViews.Employee;
                _currentDashboardList = value;
                notifyPropertyChanged(nameof(currentDashboardList));
            }
        }
        public string currentServerContext
        {
            get
            {
                // This is a reference comparison, so the context string is returned only when the
                // active list is the same object as managerDashs.
                if (currentDashboardList == managerDashs) return "BeldaLorContext"; else return "";
            }
        }

        private bool hasManagerDash() { return managerDashs != null && managerDashs.Count > 0; }
        private bool hasEmployeeDash() { return employeeDashs != null && employeeDashs.Count > 0; }


    }
}
