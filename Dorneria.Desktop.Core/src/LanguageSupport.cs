/*
 * Returns localized interface text from the English or Spanish resource pack chosen by the
 * LibraryLanguage setting.
 */
using System;
using System.Resources;

using Dorneria.Desktop.Core.Resources.LanguagePacks;

namespace Dorneria.Desktop.Core
{
    public static class LanguageSupport
    {
        public static String GetStaticText(String targetText)
        {            
            // The setting is read again and a new ResourceManager is created on every call, so a
            // language change applies to the next lookup.
            ResourceManager resourceManager = SelectResourceManagerFromUserProfile();
            // ResourceManager.GetString returns null for a key that does not exist in the pack.
            return resourceManager.GetString(targetText);
        }

        private static ResourceManager SelectResourceManagerFromUserProfile()
        {
            switch (Properties.Settings.Default.LibraryLanguage)
            {
                case "English":
                    return new System.Resources.ResourceManager("Dorneria.Desktop.Core.Resources.LanguagePacks.English", typeof(English).Assembly);
                case "Spanish":
                    return new System.Resources.ResourceManager("Dorneria.Desktop.Core.Resources.LanguagePacks.Spanish", typeof(Spanish).Assembly);
                // Any language other than Spanish, including an empty value, uses English.
                default:
                    return new System.Resources.ResourceManager("Dorneria.Desktop.Core.Resources.LanguagePacks.English", typeof(English).Assembly);
            }
        }
    }
}
