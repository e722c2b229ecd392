/*
 * Checks both text tables. The Core's table follows the LibraryLanguage setting at each call. The
 * App's table gives a JSON object of non-empty texts for each screen group.
 */
using System.Configuration;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using AppTexts = Dorneria.Desktop.App.LanguageSupport;
using CoreTexts = Dorneria.Desktop.Core.LanguageSupport;

namespace Dorneria.Desktop.Tests
{
    public class TextTests
    {
        [Fact]
        public void CoreTextsFollowTheLibraryLanguage()
        {
            // The Core's settings object is fetched by reflection, reading its static Default
            // property, so the test can change LibraryLanguage.
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(CoreTexts).Assembly
                .GetType("Dorneria.Desktop.Core.Properties.Settings").GetProperty("Default").GetValue(null);

            Assert.Equal("The multi-factor code is not valid.", CoreTexts.GetStaticText("MFA_failed"));
            settings["LibraryLanguage"] = "Spanish";
            try
            {
                Assert.Equal("El código multifactor no es válido.", CoreTexts.GetStaticText("MFA_failed"));
            }
            finally
            {
                // Set back to English, which the first assertion shows was in effect, so that
                // later tests get English texts.
                settings["LibraryLanguage"] = "English";
            }
        }

        [Fact]
        public void AppTextsGiveJsonWithATextForEachKeyOfAScreenGroup()
        {
            foreach (string group in new[] { "Login", "HealthChecks", "RemoteResources", "LogOff", "Support", "Network", "Base" })
            {
                JObject texts = JObject.Parse(AppTexts.GetStaticTexts(group));
                Assert.NotEmpty(texts.Properties());
                Assert.All(texts.Properties(), text => Assert.False(string.IsNullOrEmpty((string)text.Value), group + "." + text.Name));
            }
            Assert.Equal("Sign in", (string)JObject.Parse(AppTexts.GetStaticTexts("Login"))["signin"]);
            // An unknown group gives an empty string, not an empty JSON object.
            Assert.Equal("", AppTexts.GetStaticTexts("NoSuchScreen"));
        }
    }
}
