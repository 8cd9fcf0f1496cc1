/*
 * Two view models each hold an observable list, one of information groups and one of single
 * information items, which can be replaced whole through a setter that calls the base setProperty,
 * or grown one item at a time through addInfoListItem.
 */
using System.Collections.ObjectModel;

using Xamarin.Forms;

using PelneRix.RemoteComponents;
using PelneRix.RemoteComponents.OnBoarding;


using BeldaLor.Pages;
using Xamarin.Essentials;
namespace BeldaLor.Pages.OnBoarding
{
    public class InformationsGroupsViewModel : BaseViewModel
    {
        private ObservableCollection<InformationGroup> _infosList;
        public ObservableCollection<InformationGroup> infosList
        {
            get { return _infosList; }
            set
            {
                setProperty(ref _infosList, value, "infosList");
            }
        }

        public void addInfoListItem(InformationGroup pItems)
        {
            // The list must be assigned first, because the field starts null and Add would throw.
            infosList.Add(pItems);
        }
    }

    public class InformationsViewModel : BaseViewModel
    {
        private ObservableCollection<Information> _infosList;
        public ObservableCollection<Information> infosList
        {
            get { return _infosList; }
            set
            {
                setProperty(ref _infosList, value, "infosList");
            }
        }

        public void addInfoListItem(Information pItems)
        {
            // Add raises CollectionChanged on the existing collection without replacing the
            // property.
            infosList.Add(pItems);
        }

    }
}
