using Plugin.Permissions.Abstractions;
using System;
using Plugin.Permissions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Permission = Plugin.Permissions.Abstractions.Permission;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace XamarinUtils.Permissions
{
    public class PermissionUtil
    {
		public async static Task<bool> hasStoragePermissionAsync()
		{
			return await PermissionUtil.checkPermission(Plugin.Permissions.Abstractions.Permission.Storage);
		}
		public async static Task<bool> hasCameraPermissionAsync()
		{
			return await PermissionUtil.checkPermission(Plugin.Permissions.Abstractions.Permission.Camera);
		}
		public async static Task<bool> hasLocationPermissionAsync()
		{
			if (Device.RuntimePlatform == Device.iOS && DeviceInfo.Version.Major >= 14) {
				Permission_Location_BugFix();
				return await CheckPermission_Location_BugFix();
            } else {
				return await PermissionUtil.checkPermission(Plugin.Permissions.Abstractions.Permission.Location);
			}
		}

		private async static Task<Plugin.Permissions.Abstractions.PermissionStatus> getPermission(Plugin.Permissions.Abstractions.Permission pPermission)
        {
            switch (pPermission)
            {
                case Plugin.Permissions.Abstractions.Permission.Calendar:
					return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.CalendarPermission>();
                case Plugin.Permissions.Abstractions.Permission.Camera:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.CameraPermission>();
                case Plugin.Permissions.Abstractions.Permission.Contacts:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.ContactsPermission>();
                case Permission.Location:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.LocationPermission>();
                case Plugin.Permissions.Abstractions.Permission.Microphone:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.MicrophonePermission>();
                case Permission.Phone:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.PhonePermission>();
                case Permission.Photos:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.PhotosPermission>();
                case Plugin.Permissions.Abstractions.Permission.Reminders:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.RemindersPermission>();
                case Plugin.Permissions.Abstractions.Permission.Sensors:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.SensorsPermission>();
                case Plugin.Permissions.Abstractions.Permission.Sms:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.SmsPermission>();
                case Permission.Storage:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.StoragePermission>();
                case Permission.Speech:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.SpeechPermission>();
                case Permission.LocationAlways:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.LocationAlwaysPermission>();
                case Permission.LocationWhenInUse:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.LocationWhenInUsePermission>();
                case Permission.MediaLibrary:
                    return await CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.MediaLibraryPermission>();
            }
            return Plugin.Permissions.Abstractions.PermissionStatus.Denied;
        }

        private async static Task<Plugin.Permissions.Abstractions.PermissionStatus> requestPermission(Plugin.Permissions.Abstractions.Permission pPermission)
        {
            switch (pPermission)
            {
                case Plugin.Permissions.Abstractions.Permission.Calendar:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.CalendarPermission>();
                case Plugin.Permissions.Abstractions.Permission.Camera:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.CameraPermission>();
                case Plugin.Permissions.Abstractions.Permission.Contacts:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.ContactsPermission>();
                case Permission.Location:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.LocationPermission>();
                case Plugin.Permissions.Abstractions.Permission.Microphone:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.MicrophonePermission>();
                case Permission.Phone:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.PhonePermission>();
                case Permission.Photos:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.PhotosPermission>();
                case Plugin.Permissions.Abstractions.Permission.Reminders:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.RemindersPermission>();
                case Plugin.Permissions.Abstractions.Permission.Sensors:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.SensorsPermission>();
                case Plugin.Permissions.Abstractions.Permission.Sms:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.SmsPermission>();
                case Permission.Storage:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.StoragePermission>();
                case Permission.Speech:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.SpeechPermission>();
                case Permission.LocationAlways:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.LocationAlwaysPermission>();
                case Permission.LocationWhenInUse:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.LocationWhenInUsePermission>();
                case Permission.MediaLibrary:
                    return await CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.MediaLibraryPermission>();
            }
            return Plugin.Permissions.Abstractions.PermissionStatus.Denied;
        }

        private async static Task<bool> checkPermission(Plugin.Permissions.Abstractions.Permission pPermission)
		{
            bool permission = true;

            PermissionStatus status = await PermissionUtil.getPermission(pPermission);
            if (!status.Equals(PermissionStatus.Granted))
            {
                status = await PermissionUtil.requestPermission(pPermission);
                permission = status.Equals(PermissionStatus.Granted) ? true : false;
            }
#if DEBUG
            if (permission)
                System.Diagnostics.Debug.WriteLine($"PERMISSÃO 			[{ pPermission }]: Permitido");
            else
                System.Diagnostics.Debug.WriteLine($"PERMISSÃO 			[{ pPermission }]: Proibido");
#endif
            return permission;
        }

		private async static Task<bool> CheckPermission_Location_BugFix()
		{
			var Status = PermissionStatus.Unknown;
			while (Status == PermissionStatus.Unknown) {

				Status = await PermissionUtil.getPermission(Plugin.Permissions.Abstractions.Permission.Location);
				await Task.Delay(1000);
			}

			return Status.Equals(PermissionStatus.Granted);
		}

		private async static void Permission_Location_BugFix()
		{
			if (await PermissionUtil.getPermission(Plugin.Permissions.Abstractions.Permission.Location) != PermissionStatus.Granted) {

				await PermissionUtil.requestPermission(Plugin.Permissions.Abstractions.Permission.Location);
			}
		}
    }
}
