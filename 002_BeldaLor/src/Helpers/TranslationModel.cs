/*
 * Serves display strings through one shared indexer and lets bound views refresh all of them at
 * once.
 */
using System.ComponentModel;

namespace BeldaLor.Helpers
{
    public class TranslationModel: INotifyPropertyChanged
    {
        public static TranslationModel instance { get; } = new TranslationModel();

        public string this[string pText]
        {
            get => LocalizationExtension.getDisplayString(pText);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void invalidate()
        {
            // A null property name tells listeners that every property changed, so each indexer
            // value bound to it is looked up again.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }
}
