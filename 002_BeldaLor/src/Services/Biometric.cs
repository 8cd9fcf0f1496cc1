/*
 * Manages biometric login. It caches the device's biometric kind and keeps two flags in
 * Preferences. saveLoginInfoForBiometricAuth offers once to enable biometric login, confirms the
 * choice with a biometric check, and stores the user name and password in SecureStorage.
 * resetBiometricsState clears the flags and the stored credentials, so the offer comes back.
 * initialize must run before the kind-based members give meaningful answers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

using BeldaLor.Helpers;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace BeldaLor.Services
{
    public class Biometric
    {

        private bool _initialized = false;


        public AuthenticationType? biometricAuthType { get; private set; }

        public Biometric()
        {
        }

        public bool biometricAuthConfigured
        {
            // The Preferences key is the property name, so renaming the property loses stored
            // values.
            get => Xamarin.Essentials.Preferences.Get(nameof(biometricAuthConfigured), false);
            set => Preferences.Set(nameof(biometricAuthConfigured), value);
        }

        public bool biometricAuthDisabledByUser
        {
            get => Preferences.Get(nameof(biometricAuthDisabledByUser), false);
            set => Preferences.Set(nameof(biometricAuthDisabledByUser), value);
        }

        /// <summary>
        /// Before initialize the kind is null, and null compares unequal to None, so this reads
        /// true.
        /// </summary>
        public bool featureAvailable => this.biometricAuthType != AuthenticationType.None;
        
        public async Task<bool> initialize()
        {
            // Queried once and cached, so later calls do not ask the device again.
            if (this.biometricAuthType == null)
            {
                this.biometricAuthType = await CrossFingerprint.Current.GetAuthenticationTypeAsync();
            }
            return this._initialized = true;
        }

        public async Task saveLoginInfoForBiometricAuth(string pUserName, string pPassword)
        {
            // Nothing is asked or stored when the device has no biometrics available, or when the
            // user turned the feature down.
            if (await CrossFingerprint.Current.IsAvailableAsync().ConfigureAwait(true))
            {
                if (!this.biometricAuthDisabledByUser)
                {
                    if (!this.biometricAuthConfigured)
                    {
                        string lQuestion = this.getBiometricDisplayString("EnableBiometricLogin{0}Reason");
                        bool lBiometricDialogOptionAccepted = await Application.Current.MainPage.DisplayAlert(null, lQuestion, Helpers.LocalizationExtension.getDisplayString("Enable"), Helpers.LocalizationExtension.getDisplayString("Cancel"));

                        if (lBiometricDialogOptionAccepted)
                        {
                            lQuestion = this.getBiometricDisplayString("Enable{0}ConfirmLoginReason");
                            var biometricsAuthenticationRequestConfiguration = new AuthenticationRequestConfiguration(Helpers.LocalizationExtension.getDisplayString("Identification"), lQuestion);
                            biometricsAuthenticationRequestConfiguration.CancelTitle = Helpers.LocalizationExtension.getDisplayString("Cancel");
                            // No fallback to the device passcode: only a biometric match enables
                            // login.
                            biometricsAuthenticationRequestConfiguration.AllowAlternativeAuthentication = false;
                            FingerprintAuthenticationResult result = await CrossFingerprint.Current.AuthenticateAsync(biometricsAuthenticationRequestConfiguration);
                                
                            if (result.Status == FingerprintAuthenticationResultStatus.Succeeded)
                            {
                                this.biometricAuthConfigured = true;
                                this.biometricAuthDisabledByUser = false;
                            }
                            else
                            {
                                // A failed check leaves both flags false, so the offer is made
                                // again on the next login.
                                Helpers.ScreenUtils.showException(this.getBiometricDisplayString("Invalid{0}Reason"));
                            }
                        }
                        else
                        {
                            // Declining is remembered, and later logins skip this whole block.
                            this.biometricAuthDisabledByUser = true;
                        }
                    }
                    // Reached whichever way the prompt above went. A blank password leaves any
                    // stored credentials as they were.
                    if (pPassword.Trim() != string.Empty)
                    {
                        await Task.WhenAll(Xamarin.Essentials.SecureStorage.SetAsync("lastLogin", pUserName),Xamarin.Essentials.SecureStorage.SetAsync("lastPassword", pPassword));
                    }
                    await Application.Current.SavePropertiesAsync();
                }
            }
        }

        public string getBiometricDisplayString(string pPartialKey)
        {
            // Builds the resource key by filling {0}. "Invalid{0}Reason" becomes
            // InvalidFaceIdReason for face recognition, InvalidFingerprintReason on Android
            // otherwise, and InvalidTouchIdReason on other platforms.
            string lKey = this.biometricAuthType == AuthenticationType.Face ? "FaceId" : Device.RuntimePlatform == "Android" ? "Fingerprint" : "TouchId";
            return LocalizationExtension.getDisplayString(string.Format(pPartialKey, lKey));
        }

        public void resetBiometricsState()
        {
            // Clearing both flags makes the enable offer appear on the next login.
            this.biometricAuthConfigured = false;
            this.biometricAuthDisabledByUser = false;
            SecureStorage.Remove("lastLogin");
            SecureStorage.Remove("lastPassword");
        }

    }
}
