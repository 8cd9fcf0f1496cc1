// Stand-in for Plugin.Permissions: no permission is granted at first; a request shows the
// system's question as an alert on Application.Current.MainPage, which the host's user answers
// "Allow" or "Deny". A granted permission stays granted on that phone (its data folder): a new phone has none.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Calendar, Camera, Contacts, Location, LocationAlways, LocationWhenInUse, MediaLibrary, Microphone, Phone, Photos, Reminders, Sensors, Sms, Speech, Storage }
    public enum PermissionStatus { Denied, Granted, Unknown }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
        protected BasePermission(Permission permission) => Permission = permission;
        public Permission Permission { get; }
    }

    public class CalendarPermission : BasePermission { public CalendarPermission() : base(Permission.Calendar) { } }
    public class CameraPermission : BasePermission { public CameraPermission() : base(Permission.Camera) { } }
    public class ContactsPermission : BasePermission { public ContactsPermission() : base(Permission.Contacts) { } }
    public class LocationPermission : BasePermission { public LocationPermission() : base(Permission.Location) { } }
    public class LocationAlwaysPermission : BasePermission { public LocationAlwaysPermission() : base(Permission.LocationAlways) { } }
    public class LocationWhenInUsePermission : BasePermission { public LocationWhenInUsePermission() : base(Permission.LocationWhenInUse) { } }
    public class MediaLibraryPermission : BasePermission { public MediaLibraryPermission() : base(Permission.MediaLibrary) { } }
    public class MicrophonePermission : BasePermission { public MicrophonePermission() : base(Permission.Microphone) { } }
    public class PhonePermission : BasePermission { public PhonePermission() : base(Permission.Phone) { } }
    public class PhotosPermission : BasePermission { public PhotosPermission() : base(Permission.Photos) { } }
    public class RemindersPermission : BasePermission { public RemindersPermission() : base(Permission.Reminders) { } }
    public class SensorsPermission : BasePermission { public SensorsPermission() : base(Permission.Sensors) { } }
    public class SmsPermission : BasePermission { public SmsPermission() : base(Permission.Sms) { } }
    public class SpeechPermission : BasePermission { public SpeechPermission() : base(Permission.Speech) { } }
    public class StoragePermission : BasePermission { public StoragePermission() : base(Permission.Storage) { } }

    public sealed class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        readonly Dictionary<string, HashSet<Permission>> _phones = new Dictionary<string, HashSet<Permission>>();
        HashSet<Permission> _granted => _phones.TryGetValue(DeviceStandIn.DataFolder, out var s) ? s : _phones[DeviceStandIn.DataFolder] = new HashSet<Permission>();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() =>
            Task.FromResult(_granted.Contains(new T().Permission) ? PermissionStatus.Granted : PermissionStatus.Denied);

        public async Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
        {
            Permission lPermission = new T().Permission;
            if (!_granted.Contains(lPermission) && await Application.Current.MainPage.DisplayAlert("Permission", $"Allow the app to use {lPermission}?", "Allow", "Deny"))
                _granted.Add(lPermission);
            return _granted.Contains(lPermission) ? PermissionStatus.Granted : PermissionStatus.Denied;
        }
    }
}
