/*
 * Shares a local file through the Android chooser and opens an HTML email draft. show runs on the
 * thread pool and does nothing when the file is missing. openEmail builds its body from
 * ShareConsts and leaves sending to the user's mail app.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Java.IO;
using AndroidX.Core.Content;
using Uri = Android.Net.Uri;
using File = Java.IO.File;
using Xamarin.Essentials;
using BeldaLor.PlatformServices;

namespace BeldaLor.Droid.PlatformServices
{

    [Preserve(AllMembers = true)]
    public class ShareDroid : IShareService
    {
        public Task show(string pTitle, string pMessage, string pFilePath)
        {
            return Task.Run(() =>
            {
                var context = global::Android.App.Application.Context;
                var temp = new File(pFilePath);

                if (temp.Exists())
                {
                    // From Android 7 (N) on, a file: URI cannot be handed to another app, so a
                    // content URI from FileProvider is used. Its authority, the package name plus
                    // ".fileprovider", must match the provider declared for the app.
                    var fileUri = Build.VERSION.SdkInt >= BuildVersionCodes.N ?
                        FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", temp) :
                        Uri.FromFile(temp);

                    var fileExtension = MimeTypeMap.GetFileExtensionFromUrl(fileUri.ToString());
                    // The MIME type comes from the extension, so "report.pdf" gives
                    // "application/pdf".
                    var mimeType = MimeTypeMap.Singleton.GetMimeTypeFromExtension(fileExtension);

                    var sharingIntent = new Intent(Intent.ActionSend);

                    sharingIntent.PutExtra(Intent.ExtraStream, fileUri);
                    sharingIntent.PutExtra(Intent.ExtraText, string.Empty);
                    sharingIntent.PutExtra(Intent.ExtraSubject, pMessage ?? string.Empty);

                    sharingIntent.SetType(mimeType);

                    var chooser = Intent.CreateChooser(sharingIntent, pTitle ?? string.Empty);

                    chooser.AddFlags(ActivityFlags.ClearTop);
                    // NewTask is needed because the chooser is started from the application
                    // context rather than an activity; the grant flags let the chosen app open the
                    // content URI.
                    chooser.AddFlags(ActivityFlags.NewTask);
                    chooser.AddFlags(ActivityFlags.GrantReadUriPermission);
                    chooser.AddFlags(ActivityFlags.GrantWriteUriPermission);

                    context.StartActivity(chooser);
                }

            });
        }

        public Task openEmail(string pAddress, string pSenderName, string pRecipientName)
        {
            var message = new EmailMessage
            {
                BodyFormat = EmailBodyFormat.Html,
                Body = ShareConsts.getEmailBodyHtml(pSenderName, pRecipientName)
            };

            // Exactly one recipient, the given address.
            message.To = new List<string> { pAddress };


            return Email.ComposeAsync(message);
        }
    }

}
