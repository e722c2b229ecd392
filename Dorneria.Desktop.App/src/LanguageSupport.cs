/*
 * Builds the text a web screen shows in the user's chosen language. A resource set is picked from
 * the ApplicationLanguage setting and read by key. For a named screen, a fixed list of keys is
 * formatted into a flat JSON object string that maps page-side names to localized text.
 * GetStaticTexts is the entry point, taking a screen name. Every builder asks
 * SelectResourceManagerFromUserProfile afresh, so a language change applies to the next request.
 */
using System.Resources;
using Dorneria.Desktop.App.Properties;
using Dorneria.Desktop.App.Resources.LanguagePacks;

namespace Dorneria.Desktop.App
{
    public static class LanguageSupport
    {

        /// <summary>
        /// Looks up one key in the current language; ResourceManager.GetString returns null for a
        /// key the resource set lacks.
        /// </summary>
        public static string GetSingleStaticText(string stringId)
        {
            return SelectResourceManagerFromUserProfile().GetString(stringId);
        }

        /// <summary>
        /// Screen names must match exactly and are case-sensitive. An unknown or null name yields
        /// the empty string rather than a JSON object, so "login" returns "".
        /// </summary>
        public static string GetStaticTexts(string screenTexts)
        {
            string jsonString = "";
            switch (screenTexts)
            {
                case "Login":
                    jsonString = GetLoginStaticTexts();
                    break;
                case "RemoteResources":
                    jsonString = GetRemoteResourcesStaticTexts();
                    break;
                case "LogOff":
                    jsonString = GetLogOffStaticTexts();
                    break;
                case "Support":
                    jsonString = SupportStaticTexts();
                    break;
                case "HealthChecks":
                    jsonString = HealthChecksStaticTexts();
                    break;
                case "Base":
                    jsonString = BaseStaticTexts();
                    break;
                case "Network":
                    jsonString = NetworkStaticTexts();
                    break;
            }
            return jsonString;
        }

        static string GetLoginStaticTexts()
        {
            ResourceManager rm = SelectResourceManagerFromUserProfile();

            // Values are inserted as-is, without JSON escaping, so resource strings must not
            // contain double quotes or backslashes if the result is to stay valid JSON. A missing
            // key gives an empty value because string.Format renders null as empty. Page-side
            // names often differ from resource keys (wantestok is filled from
            // Internet_test_passed), so placeholders and arguments must stay in matching order.
            string sAssembled = string.Format(
                      "\"username\" : \"{0}\", " +
                      "\"password\" : \"{1}\", " +
                      "\"signin\" : \"{2}\", " +
                      "\"forgotpassword\" : \"{3}\", " +
                      "\"rememberusername\" : \"{4}\", " +
                      "\"nointernetwarning\" : \"{5}\", " +
                      "\"lantestok\" : \"{6}\", " +
                      "\"lantestfailed\" : \"{7}\", " +
                      "\"wantestok\" : \"{8}\", " +
                      "\"wantestfailed\" : \"{9}\", " +
                      "\"nuvetestpassed\" : \"{10}\", " +
                      "\"nuvetestfailed\" : \"{11}\", " +
                      "\"enrollmfa\" : \"{12}\"",
                      rm.GetString("Username"),
                      rm.GetString("Password"),
                      rm.GetString("Sign_in"),
                      rm.GetString("Forgot_Password_Link"),
                      rm.GetString("Remember_username"),
                      rm.GetString("No_internet_warning"),
                      rm.GetString("LAN_test_ok"),
                      rm.GetString("LAN_test_failed"),
                      rm.GetString("Internet_test_passed"),
                      rm.GetString("Internet_test_failed"),
                      rm.GetString("Evraria_test_passed"),
                      rm.GetString("Evraria_test_failed"),
                      rm.GetString("Enroll_MFA"));

            // The braces turn the comma-separated pairs into one object, such as { "username" :
            // "…", … "enrollmfa" : "…"}; the closing brace follows the last value with no space.
            sAssembled = "{ " + sAssembled + "}";
            return sAssembled;
        }

        static string GetRemoteResourcesStaticTexts()
        {
            ResourceManager rm = SelectResourceManagerFromUserProfile();

            // Produces, for example, { "remoteresources" : "X", "supportline" : "Y"}, where X and
            // Y are the localized texts.
            var sAssembled = string.Format(
                           "\"remoteresources\" : \"{0}\", " +
                           "\"supportline\" : \"{1}\"",
                           rm.GetString("Remote_resources"),
                           rm.GetString("Support_line"));

            sAssembled = "{ " + sAssembled + "}";
            return sAssembled;
        }

        static string GetLogOffStaticTexts()
        {
            ResourceManager rm = SelectResourceManagerFromUserProfile();

            // The support entry reuses the Support_line key that the remote-resources screen also
            // reads, so one translation serves both screens.
            string sAssembled = string.Format(
                      "\"loglbl\" : \"{0}\", " +
                      "\"reconnect\" : \"{1}\", " +
                      "\"signout\" : \"{2}\", " +
                      "\"restartpc\" : \"{3}\", " +
                      "\"support\" : \"{4}\"",
                      rm.GetString("Logged_in_as"),
                      rm.GetString("Reconnect"),
                      rm.GetString("Sign_out"),
                      rm.GetString("Restart_Cloud_PC"),
                      rm.GetString("Support_line"));

            sAssembled = "{ " + sAssembled + "}";
            return sAssembled;
        }

        static string SupportStaticTexts()
        {
            ResourceManager rm = SelectResourceManagerFromUserProfile();

            // Adding a step means adding both a name/placeholder pair and a matching argument at
            // the same position.
            var sAssembled = string.Format(
                          "\"supporttitle\" : \"{0}\", " +
                          "\"step1\" : \"{1}\", " +
                          "\"step2\" : \"{2}\"",
                          rm.GetString("Support_title"),
                          rm.GetString("Step1"),
                          rm.GetString("Step2"));

            sAssembled = "{ " + sAssembled + "}";
            return sAssembled;
        }

        static string HealthChecksStaticTexts()
        {
            ResourceManager rm = SelectResourceManagerFromUserProfile();

            // There are ten pairs in all: six labels, the system check and recheck labels, and two
            // result messages. The first six follow the order of the health checks NativeAssets
            // runs; nuvetest is filled from Dorneria_connection and wantest from
            // Internet_connection.
            var sAssembled = string.Format(
                    "\"networktest\" : \"{0}\", " +
                    "\"wantest\" : \"{1}\", " +
                    "\"nuvetest\" : \"{2}\", " +
                    "\"latencytest\" : \"{3}\", " +
                    "\"downloadtest\" : \"{4}\", " +
                    "\"uploadtest\" : \"{5}\", " +
                    "\"systemcheck\" : \"{6}\", " +
                    "\"recheck\" : \"{7}\", " +
                    "\"resultwarning\" : \"{8}\", " +
                    "\"resulterror\" : \"{9}\"",
                    rm.GetString("Network_connection"),
                    rm.GetString("Internet_connection"),
                    rm.GetString("Dorneria_connection"),
                    rm.GetString("Latency"),
                    rm.GetString("Bandwidth_download"),
                    rm.GetString("Bandwidth_upload"),
                    rm.GetString("System_check"),
                    rm.GetString("Recheck"),
                    rm.GetString("Result_warning"),
                    rm.GetString("Result_error"));

            sAssembled = "{ " + sAssembled + "}";
            return sAssembled;
        }

        static string BaseStaticTexts()
        {
            ResourceManager rm = SelectResourceManagerFromUserProfile();

            // Here the format string is held in a constant, but the output has the same flat shape
            // as the other builders.
            const string template =  "\"help\" : \"{0}\", " +
                                     "\"shutdown\" : \"{1}\", " +
                                     "\"restart\" : \"{2}\", " +
                                     "\"reconnect\" : \"{3}\"";
            var sAssembled = string.Format(
                    template,
                    rm.GetString("Help"),
                    rm.GetString("Shutdown"),
                    rm.GetString("Restart"),
                    rm.GetString("Reconnect"));

            sAssembled = "{ " + sAssembled + "}";
            return sAssembled;
        }

        static string NetworkStaticTexts()
        {
            ResourceManager rm = SelectResourceManagerFromUserProfile();

            // The three password entries come from three different keys (Password_label,
            // Password_label2, Password2), and ssid is filled from Network_name.
            string sAssembled = string.Format(
                  "\"network\" : \"{0}\", " +
                  "\"nowanwarning\" : \"{1}\", " +
                  "\"joinnetwork\" : \"{2}\", " +
                  "\"password\" : \"{3}\", " +
                  "\"password2\" : \"{4}\", " +
                  "\"weblogin\" : \"{5}\", " +
                  "\"loginlabel\" : \"{6}\", " +
                  "\"connect\" : \"{7}\", " +
                  "\"selothernetwork\" : \"{8}\", " +
                  "\"finish\" : \"{9}\", " +
                  "\"ssid\" : \"{10}\", " +
                  "\"password3\" : \"{11}\", " +
                  "\"rememberNetwork\" : \"{12}\"",
                  rm.GetString("Network"),
                  rm.GetString("No_wan_warning"),
                  rm.GetString("Join_other_network"),
                  rm.GetString("Password_label"),
                  rm.GetString("Password_label2") ,
                  rm.GetString("Web_login_select") ,
                  rm.GetString("Login_label") ,
                  rm.GetString("Connect") ,
                  rm.GetString("Select_other_network"),
                  rm.GetString("Finish"),
                  rm.GetString("Network_name"),
                  rm.GetString("Password2"), 
                  rm.GetString("Remember_network"));

            sAssembled = "{ " + sAssembled + "}";
            return sAssembled;
        }

        /// <summary>
        /// Creates a new ResourceManager on every call. Any ApplicationLanguage value other than
        /// exactly "English" or "Spanish", including null, falls back to the English pack.
        /// </summary>
        private static ResourceManager SelectResourceManagerFromUserProfile()
        {
            switch (Settings.Default.ApplicationLanguage)
            {
                case "English":
                    return new ResourceManager("Dorneria.Desktop.App.Resources.LanguagePacks.English", typeof(English).Assembly);
                case "Spanish":
                    return new ResourceManager("Dorneria.Desktop.App.Resources.LanguagePacks.Spanish", typeof(Spanish).Assembly);
                default:
                    return new ResourceManager("Dorneria.Desktop.App.Resources.LanguagePacks.English", typeof(English).Assembly);
            }
        }
    }
}
