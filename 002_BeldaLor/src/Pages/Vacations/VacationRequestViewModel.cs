/*
 * Exposes a view model with one bindable collection of balance item details, which is replaced
 * through the base class's setProperty helper.
 */
using PelneRix.RemoteComponents.VacationRequest;
using System.Collections.ObjectModel;

namespace BeldaLor.Pages.Vacations
{
    public class VacationRequestViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts as an empty collection, so readers get a non-null value before anything is
        /// assigned.
        /// </summary>
        ObservableCollection<BalanceItemDetail> _lstBalanceDaysInfo = new ObservableCollection<BalanceItemDetail>();
        public ObservableCollection<BalanceItemDetail> lstBalanceDaysInfo { get => _lstBalanceDaysInfo; set => setProperty(ref _lstBalanceDaysInfo, value); }
        public VacationRequestViewModel()
        {
        }
    }
}
