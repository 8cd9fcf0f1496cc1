/*
 * Turns raw training records into display text for the onboarding training page and keeps the list
 * currently shown. Assigning trainingList or trainingListRegistered rewrites each item's
 * customStatus, duration and formatted date fields in place, using localized strings and
 * App.currentCultureInfo. setCurrentList then copies one of the two stored lists into
 * currentTrainingList, so the chosen list setter must run before it.
 */
using PelneRix.RemoteComponents.OnBoarding.Training;
using BeldaLor.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace BeldaLor.Pages.OnBoarding.Training
{
    public class TrainingViewModel : BaseViewModel
    {
        #region Variaveis
        private PelneRix.RemoteComponents.OnBoarding.Training.Training _training;
        private ObservableCollection<PelneRix.RemoteComponents.OnBoarding.Training.Training> _trainingList;
        private ObservableCollection<PelneRix.RemoteComponents.OnBoarding.Training.Training> _trainingListRegistered;
        private bool _isListTrainingVisible = true;
        #endregion

        #region Propriedades
        /// <summary>
        /// Computed from currentTrainingList, so it raises no change of its own; setCurrentList
        /// raises it after refilling the list.
        /// </summary>
        public bool currentTrainingListIsEmpty { get { return currentTrainingList.Count <= 0; } }
        public ObservableCollection<PelneRix.RemoteComponents.OnBoarding.Training.Training> trainingList
        {
            get { return _trainingList; }
            set
            {
                var strHora = LocalizationExtension.getDisplayString("Hora");
                var strHoras = LocalizationExtension.getDisplayString("Hours");
                bool isTrainingAvailable = false;

                for (int i=0; i < value.Count; i++ )
                {
                    // An idTraining above zero marks a training with a scheduled class; zero or
                    // less means no class yet, which decides the status, duration and date text
                    // below.
                    isTrainingAvailable = value[i].idTraining > 0;
                    // Not subscribed with a class gives Available, subscribed with a class gives
                    // Registered, and any item without a class gives NoClass whatever its
                    // subscription.
                    if (!value[i].isSubscribed & isTrainingAvailable)
                    {
                        value[i].customStatus = LocalizationExtension.getDisplayString("Available").ToUpper();
                    }
                    else if (isTrainingAvailable && value[i].isSubscribed)
                    {
                        value[i].customStatus = LocalizationExtension.getDisplayString("Registered").ToUpper();
                    }
                    else
                    {
                        value[i].customStatus = LocalizationExtension.getDisplayString("NoClass").ToUpper();
                    }

                    // duration must arrive as a bare integer string, since int.Parse throws
                    // otherwise, and the item's duration is then overwritten with display text in
                    // place.
                    var durationConverted = int.Parse(value[i].duration);
                    // For example "3" becomes 3 with the Hours label, "1" with a class becomes 1
                    // with the Hora label, and "1" or "0" without a class becomes the ToBeDefined
                    // text.
                    if (durationConverted > 1)
                    {
                        value[i].duration = $"{durationConverted} {strHoras}";
                    }
                    else
                    {
                        if (isTrainingAvailable)
                            value[i].duration = $"{durationConverted} {strHora}";
                        else
                            value[i].duration = LocalizationExtension.getDisplayString("ToBeDefined");
                    }

                    // Items without a class get placeholder place and start-date text and an empty
                    // end date instead of formatted dates.
                    if (!isTrainingAvailable)
                    {
                        value[i].dssLocal = LocalizationExtension.getDisplayString("PlaceToBeDefined");
                        value[i].endDateTrainingFormated = "";
                        value[i].startDateTrainingFormated = LocalizationExtension.getDisplayString("DateToBeDefined");
                    }
                    else
                    {
                        // Dates are shown as day/month/year followed by 24-hour time, formatted
                        // with the app's current culture.
                        value[i].endDateTrainingFormated = value[i].endDateTraining.ToString("dd/MM/yyyy - HH:mm", App.currentCultureInfo);
                        value[i].startDateTrainingFormated = value[i].startDateTraining.ToString("dd/MM/yyyy - HH:mm", App.currentCultureInfo);
                    }
                }

                setProperty(ref _trainingList, value);
            }
        }

        /// <summary>
        /// Index 0 selects trainingList and any other value selects trainingListRegistered,
        /// matching the order of trainingListTypes; the chosen list must already be assigned.
        /// </summary>
        public void setCurrentList(int index)
        {
            ObservableCollection<PelneRix.RemoteComponents.OnBoarding.Training.Training> listToUse;

            if (index == 0)
            {
                listToUse = trainingList;
            }
            else
                listToUse = trainingListRegistered;

            // currentTrainingList is get-only, so it is refilled in place rather than replaced,
            // and each Clear and Add raises its own collection change.
            currentTrainingList.Clear();

            foreach(PelneRix.RemoteComponents.OnBoarding.Training.Training t in listToUse)
            {
                currentTrainingList.Add(t);
            }

            notifyPropertyChanged("currentTrainingListIsEmpty");
        }

        public ObservableCollection<PelneRix.RemoteComponents.OnBoarding.Training.Training> currentTrainingList { get; } = new ObservableCollection<PelneRix.RemoteComponents.OnBoarding.Training.Training>();

        public ObservableCollection<PelneRix.RemoteComponents.OnBoarding.Training.Training> trainingListRegistered
        {
            get { return _trainingListRegistered; }
            set
            {
                var strHora = LocalizationExtension.getDisplayString("Hora");
                var strHoras = LocalizationExtension.getDisplayString("Hours");

                for (int i = 0; i < value.Count; i++)
                {
                    // A positive idStatus uses the item's own descStatus, upper-cased, as its
                    // status; otherwise the item is shown as Registered.
                    if (value[i].idStatus > 0)
                    {
                        value[i].customStatus = value[i].descStatus.ToUpper();
                    }
                    else
                    {
                        value[i].customStatus = LocalizationExtension.getDisplayString("Registered").ToUpper();
                    }
                    // Registered items always get an hour label, even at one hour or less, and
                    // always get formatted dates, because this setter has no to-be-defined branch.
                    var durationConverted = int.Parse(value[i].duration);

                    if (durationConverted > 1)
                    {
                        value[i].duration = $"{durationConverted} {strHoras}";
                    }
                    else
                    {
                        value[i].duration = $"{durationConverted} {strHora}";
                    }
                        
                    value[i].endDateTrainingFormated = value[i].endDateTraining.ToString("dd/MM/yyyy - HH:mm", App.currentCultureInfo);
                    value[i].startDateTrainingFormated = value[i].startDateTraining.ToString("dd/MM/yyyy - HH:mm", App.currentCultureInfo);
                }
                setProperty(ref _trainingListRegistered, value);
            }
        }

        /// <summary>
        /// Labels for the two list choices; positions 0 and 1 correspond to the index passed to
        /// setCurrentList.
        /// </summary>
        public List<String> trainingListTypes { get; } = new List<String>()
        {
            LocalizationExtension.getDisplayString("Availables"),
            LocalizationExtension.getDisplayString("Subscribers")
        };

        public bool isListTrainingVisible
        {
            get { return _isListTrainingVisible; }
            set { setProperty(ref _isListTrainingVisible, value); }
        }

        public PelneRix.RemoteComponents.OnBoarding.Training.Training training
        {
            get { return _training; }
            set
            {
                setProperty(ref _training, value);
                notifyPropertyChanged("training");
            }
        }
        #endregion

        public TrainingViewModel()
        {
        }
    }
}
