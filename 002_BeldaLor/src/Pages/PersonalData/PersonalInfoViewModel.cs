/*
 * `StatusPeriodConverter` ignores the bound value and returns a fixed default chosen by the target
 * type, and it works one way only. `PersonalInfoViewModel` exposes a balance-item collection and a
 * photo-update model, raising change notifications through `setProperty`. `setCertificateImage`
 * and `setCertificateKey` write into whichever `PersonalUpdatePhotoModel` is currently assigned,
 * so that model must be set first.
 */
using System.Collections.ObjectModel;
using PelneRix.RemoteComponents.PersonalData;
using System.IO;
using Xamarin.Forms;
using System.Globalization;
using System;

namespace BeldaLor.Pages.PersonalData
{
    public class StatusPeriodConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matches on the type's short name only: a Color target gets Black, a Boolean target
            // gets false, and any other target, such as string, gets "".
            if (targetType.Name == "Color")
            {
                return Color.Black;
            }
            else if (targetType.Name == "Boolean")
            {
                return false;
            }
            else
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding from the view back to the source is rejected.
            throw new NotSupportedException();
        }
    }

    public class PersonalInfoViewModel : BaseViewModel
    {
        private PersonalUpdatePhotoModel _PersonalDataModels;
        private ObservableCollection<BalanceItemDetail> _lstBalanceDaysInfo = new ObservableCollection<BalanceItemDetail>();

        public ObservableCollection<BalanceItemDetail> lstBalanceDaysInfo
        {
            get => _lstBalanceDaysInfo;
            set
            {
                // The name string must match the binding path, or views won't refresh.
                setProperty(ref _lstBalanceDaysInfo, value, "lstBalanceDaysInfo");
            }
        }

        public PersonalUpdatePhotoModel PersonalUpdatePhotoModel
        {
            get => _PersonalDataModels;
            set
            {
                setProperty(ref _PersonalDataModels, value, "PersonalUpdatePhotoModel");
            }
        }

        public void setCertificateImage(Stream pImageStream)
        {
            // Copies only the bytes from the current position onward: a source of length 1000 at
            // position 200 gives an 800-byte stream. The source must support `Length` and
            // `Position`.
            MemoryStream stream = new MemoryStream();
            stream.SetLength(pImageStream.Length - pImageStream.Position);
            pImageStream.CopyTo(stream);
            // Rewound so that readers of `streamImage` start at the first byte.
            stream.Position = 0;
            _PersonalDataModels.streamImage = stream;
        }

        public void setCertificateKey(int pKey)
        {
            // Like the image setter, this throws if `PersonalUpdatePhotoModel` is still null.
            _PersonalDataModels.keyPersonalUpdate = pKey;
        }

        public PersonalInfoViewModel()
        {

        }
    }
}
