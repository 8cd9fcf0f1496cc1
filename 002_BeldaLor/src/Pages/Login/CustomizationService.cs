/*
 * Fetches a tenant's visual customization (colors, logo sizes, images, chatbot flag) from a web
 * dispatcher, caches it through an SQLite-backed storage object, and writes it into the app-wide
 * resource dictionary. getCustomerCustomizationFromDispatcher first reads the cached model and, if
 * it has a hash, applies it at once, then sends that hash to the server. A "config" reply is
 * turned into a new model by saveCustomization, which persists it before it is applied; a
 * "fileNotFound" reply clears the cache. The get* helpers fall back to the current resource values
 * when the server omits a color or size. The HTTP client and the storage are created on first use
 * and then reused.
 */
using PelneRix.Database.Models;
using PelneRix.Database.Services;
using PelneRix.Database.SqLite;
using PelneRix.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using XamarinUtils.Color;
using Xamarin.Forms;
namespace BeldaLor.Pages.Login
{
    public class CustomizationService
    {
        /// <summary>
        /// Parsed body of the last successful dispatcher reply; saveCustomization reads its
        /// "config" section, so this must be set before that call.
        /// </summary>
        public JObject customizationsDictionary { get; private set; }
        /// <summary>
        /// Emptied on a completed exchange, set to a translated text on WebException, and left
        /// unchanged when any other exception is swallowed.
        /// </summary>
        public string lastMessage { get; private set; } = "";

        private HttpClient _httpClient = null;
        private ICustomizationStorage _customizationStorage = null;

        private HttpClient httpClient
        {
            get
            {
                if (_httpClient == null)
                {
                    _httpClient = new HttpClient();
                }
                return _httpClient;
            }
        }

        /// <summary>
        /// Built from App.database on first access, so that database must be ready before any
        /// method here runs.
        /// </summary>
        private ICustomizationStorage customizationStorage
        {
            get
            {
                if (_customizationStorage == null)
                {
                    _customizationStorage = new CustomizationSqLite(App.database);
                }
                return _customizationStorage;
            }
        }

        /// <summary>
        /// A null model (nothing cached) changes nothing; with pForceUi false the resources are
        /// written on the calling thread.
        /// </summary>
        public async Task getCustomerCustomizationFromCache(bool pForceUi = true)
        {
            var customization = await customizationStorage.get();
            applyCustomization(customization, pForceUi);
        }

        /// <summary>
        /// Returns true only when a dispatcher URL is set and the whole exchange finishes without
        /// an exception; a non-success HTTP status still yields true.
        /// </summary>
        public async Task<(bool success, string resultMessage)> getCustomerCustomizationFromDispatcher(string pTenantName)
        {
            bool result = false;
            // Tracks whether the model still needs applying after the request; cleared when the
            // cached model was already applied up front.
            bool applyConfigs = true;
            if (!string.IsNullOrEmpty(App.webDispatcherBaseUrl))
            {
                HttpResponseMessage response = null;
                try
                {
                    CustomizationModel currentCustomization = await customizationStorage.get();
                    string fileHash = currentCustomization?.fileHash;
                    if (string.IsNullOrEmpty(fileHash))
                    {
                        // A placeholder is sent when nothing is cached so the query always carries
                        // a fileHash parameter.
                        fileHash = "empty_hash";
                    }
                    else
                    {
                        //Send to Default config first, without wait for server response
                        applyCustomization(currentCustomization);
                        applyConfigs = false;
                    }

                    string tenantParam = App.client.isMultiTenancy ? "&tenantName=" + pTenantName : "";

                    // A base URL ending in "/" is trimmed first so the joined path has a single
                    // slash.
                    string baseUrl = App.webDispatcherBaseUrl.TrimEnd('/') + "/.net/index.ashx/getCustomerConfigurations?fileHash=" + fileHash + tenantParam;
                    // Because of ConfigureAwait(false) the rest may run off the UI thread, which
                    // is why applyCustomization marshals to the main thread by default.
                    response = await httpClient.GetAsync(baseUrl).ConfigureAwait(false);
                    
                    if (response.IsSuccessStatusCode)
                    {
                        // A body that is not valid JSON throws here and ends in the generic catch,
                        // so the call returns false.
                        customizationsDictionary = JObject.Parse(await response.Content.ReadAsStringAsync());
                        if (customizationsDictionary.ContainsKey("config"))
                        {
                            // The server's new hash is saved with the model so the next request
                            // sends it; the returned model replaces the cached one for applying.
                            currentCustomization = await saveCustomization(customizationsDictionary["fileHash"].ToObject<string>());
                            applyConfigs = true;
                        }
                        else if (customizationsDictionary.ContainsKey("fileNotFound"))
                        {
                            // The cache is emptied, but resources already applied from the old
                            // cached model stay in place.
                            applyConfigs = false;
                            await customizationStorage.set(null);
                        }
                    }

                    // If the reply has neither key, or the status was not successful, applyConfigs
                    // keeps its earlier value.
                    if (applyConfigs)
                    {
                        applyCustomization(currentCustomization);
                    }
                    result = true;
                    lastMessage = "";
                }
                catch (WebException)
                {
                    lastMessage = Translation.getValueFromResource("NotPossibleGetCostumerCustomization");
                }
                catch (Exception)
                {
                }
            }
            // Without a dispatcher URL nothing is fetched or applied, and (false, previous
            // lastMessage) is returned.
            return (result, lastMessage);
        }

        /// <summary>
        /// Returns the server string as is when present and not blank; otherwise the current
        /// resource, which must exist and be a Color, is converted to hex so the model always
        /// stores a color string.
        /// </summary>
        private string getColor(string pName, Dictionary<string, string> pSource)
        {
            string colorString;
            if ((pSource == null) || 
                (!pSource.TryGetValue(pName, out colorString)) ||
                (string.IsNullOrWhiteSpace(colorString)))
            {
                return ColorUtils.toHex((Color)Application.Current.Resources[pName], false);
            }
            return colorString;
        }
        /// <summary>
        /// The fallback resource must be a boxed double or the cast throws.
        /// </summary>
        private double getDouble(string pName, Dictionary<string, string> pSource)
        {
            string stringValue;
            if ((pSource == null) || 
                (!pSource.TryGetValue(pName, out stringValue)) ||
                (string.IsNullOrWhiteSpace(stringValue)))
            {
                return (double)Application.Current.Resources[pName];
            }
            // Parsing uses the invariant culture, so a value like "1.5" is read the same on every
            // device culture.
            return double.Parse(stringValue, CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// bool.Parse accepts "true" or "false" in any letter case; any other text throws
        /// FormatException.
        /// </summary>
        private bool getBool(string pName, Dictionary<string, string> pSource)
        {
            string stringValue;
            if ((pSource == null) || 
                (!pSource.TryGetValue(pName, out stringValue)) ||
                (string.IsNullOrWhiteSpace(stringValue)))
            {
                return (bool)Application.Current.Resources[pName];
            }
            return bool.Parse(stringValue);
        }

        /// <summary>
        /// Images have no resource fallback: a missing or blank value gives null, which
        /// applyCustomization treats as keeping the current image.
        /// </summary>
        private byte[] getBlob(string pName, Dictionary<string, string> pSource)
        {
            string stringValue;
            if ((pSource == null) ||
                (!pSource.TryGetValue(pName, out stringValue)) ||
                (string.IsNullOrWhiteSpace(stringValue)))
            {
                return null;
            }
            return Convert.FromBase64String(stringValue);
        }

        /// <summary>
        /// A missing "config" section or sub-section yields a null dictionary, so every value falls
        /// back to defaults; chatbotEnabled is false when the chatbot section is absent rather than
        /// falling back to a resource.
        /// </summary>
        private async Task<CustomizationModel> saveCustomization(string pHash)
        {
            Dictionary<string, string> colors = customizationsDictionary["config"]?["colors"]?.ToObject<Dictionary<string, string>>();
            Dictionary<string, string> logos = customizationsDictionary["config"]?["logos"]?.ToObject<Dictionary<string, string>>();
            Dictionary<string, string> images = customizationsDictionary["config"]?["images"]?.ToObject<Dictionary<string, string>>();
            Dictionary<string, string> chatbotSettings = customizationsDictionary["config"]?["chatbot_config"]?.ToObject<Dictionary<string, string>>();
            var customizaion = new CustomizationModel()
            {
                fileHash = pHash,
                primaryColor = getColor("PrimaryColor", colors),
                primaryColorAccent = getColor("PrimaryColorAccent", colors),
                primaryColorDarker = getColor("PrimaryColorDarker", colors),
                screenBackgroundColor = getColor("ScreenBackgroundColor", colors),
                secondaryAccentColor = getColor("SecondaryAccentColor", colors),
                secondaryAccentDarker = getColor("SecondaryAccentDarker", colors),
                secondaryColor = getColor("SecondaryColor", colors),
                textColorToPrimary = getColor("TextColorToPrimary", colors),
                textColorToSecondary = getColor("TextColorToSecondary", colors),
                dashboardLogoHeight = getDouble("dashboardLogoHeight", logos),
                dashboardLogoWidth = getDouble("dashboardLogoWidth", logos),
                mainMenuLogoHeight = getDouble("mainMenuLogoHeight", logos),
                mainMenuLogoWidth = getDouble("mainMenuLogoWidth", logos),
                logoBig = getBlob("big", logos),
                loginBackground = getBlob("loginBackground", images),
                chatbotIcon = getBlob("icon_chatbot", images),
                chatbotEnabled = chatbotSettings != null && getBool("enabled_chatbot", chatbotSettings),
            };
            await customizationStorage.set(customizaion);

            return customizaion;
        }

        /// <summary>
        /// Colors are parsed with Color.FromHex; image resources are replaced only when bytes are
        /// present, while logo sizes and the chatbot flag are always overwritten.
        /// </summary>
        private void applyCustomization(CustomizationModel pCustomization, bool pForceUi = true)
        {
            CustomizationModel config = pCustomization;
            if (config != null)
            {
                Action changeColor = () => 
                {
                    ResourceDictionary resources = Application.Current.Resources;
                    resources["PrimaryColor"] = Color.FromHex(config.primaryColor);
                    resources["PrimaryColorAccent"] = Color.FromHex(config.primaryColorAccent);
                    resources["PrimaryColorDarker"] = Color.FromHex(config.primaryColorDarker);
                    resources["ScreenBackgroundColor"] = Color.FromHex(config.screenBackgroundColor);
                    resources["SecondaryAccentColor"] = Color.FromHex(config.secondaryAccentColor);
                    resources["SecondaryAccentDarker"] = Color.FromHex(config.secondaryAccentDarker);
                    resources["SecondaryColor"] = Color.FromHex(config.secondaryColor);
                    resources["TextColorToPrimary"] = Color.FromHex(config.textColorToPrimary);
                    resources["TextColorToSecondary"] = Color.FromHex(config.textColorToSecondary);

                    if (config.logoBig != null)
                    {
                        // The factory opens a new MemoryStream over the stored bytes on each read,
                        // so the image source can be loaded more than once.
                        resources["MainCompanyLogo"] = ImageSource.FromStream(() => new MemoryStream(config.logoBig));
                    }
                    if (config.loginBackground != null)
                    {
                        resources["loginBackground"] = ImageSource.FromStream(() => new MemoryStream(config.loginBackground));
                    }
                    resources["dashboardLogoHeight"] = config.dashboardLogoHeight;
                    resources["dashboardLogoWidth"] = config.dashboardLogoWidth;
                    resources["mainMenuLogoWidth"] = config.mainMenuLogoWidth;
                    resources["mainMenuLogoHeight"] = config.mainMenuLogoHeight;

                    if (config.chatbotIcon != null)
                    {
                        resources["iconChatbot"] = ImageSource.FromStream(() => new MemoryStream(config.chatbotIcon));
                    }
                    resources["chatbotEnabled"] = config.chatbotEnabled;
                };

                if (pForceUi)
                {
                    // The update is queued on the main thread and this method returns before it
                    // runs; otherwise it runs synchronously on the current thread.
                    Device.BeginInvokeOnMainThread(changeColor);
                }
                else
                {
                    changeColor();
                }
            }
        }
    }
}
