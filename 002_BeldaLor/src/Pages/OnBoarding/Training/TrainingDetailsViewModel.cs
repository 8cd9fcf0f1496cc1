/*
 * Exposes a single selected training record for a details page, storing it through setProperty so
 * that assigning a new training raises the base view model's change notification.
 */
using PelneRix.RemoteComponents.OnBoarding.Training;

namespace BeldaLor.Pages.OnBoarding.Training
{
    public class TrainingDetailsViewModel : BaseViewModel
    {
        #region Variaveis
        private PelneRix.RemoteComponents.OnBoarding.Training.Training _training;
        #endregion

        #region Propriedades
        public PelneRix.RemoteComponents.OnBoarding.Training.Training training {
            get { return _training; }
            set { setProperty(ref _training, value); }
        }
        #endregion

        public TrainingDetailsViewModel()
        {
        }
    }
}
