/*
 * Holds a reference to the IVirtualPunchInOut page without a map, so other code can reach it. The
 * property is a plain get and set, accepts null and raises nothing on change.
 */
using Android.OS;
using Android.Runtime;
using Xamarin.Forms;
using BeldaLor.PlatformServices;

namespace BeldaLor.Droid.PlatformServices
{
    [Preserve(AllMembers = true)]
    public class VirtualPunchNotificationCenterDroid : IVirtualPunchNotificationCenter
    {
        private IVirtualPunchInOut _virtualPunchInPunchOutPageWithoutMap;
        public IVirtualPunchInOut VirtualPunchInPunchOutPageWithoutMap
        {
            get
            {
                return _virtualPunchInPunchOutPageWithoutMap;
            }
            set
            {
                _virtualPunchInPunchOutPageWithoutMap = value;              
            }
        }
    }
}
