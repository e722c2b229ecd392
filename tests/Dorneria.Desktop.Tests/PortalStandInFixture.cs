using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using Dorneria.Desktop.Core;
using PortalService;
using Xunit;

namespace Dorneria.Desktop.Tests
{
    /// <summary>
    /// Starts the portal stand-in where the tests' configuration points the Core. Under the test
    /// runner Mono's settings provider does not read that configuration (it looks beside the entry
    /// assembly, and there is none), so its Core settings are copied in here, before any request.
    /// </summary>
    public class PortalStandInFixture : IDisposable
    {
        private readonly HttpListener listener = PortalStandIn.Start(5780, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "portal-users.txt"));

        public PortalStandInFixture()
        {
            ApplicationSettingsBase settings = (ApplicationSettingsBase)typeof(EndpointEngineGate).Assembly
                .GetType("Dorneria.Desktop.Core.Properties.Settings").GetProperty("Default").GetValue(null);
            ClientSettingsSection section = (ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/Dorneria.Desktop.Core.Properties.Settings");
            foreach (SettingElement setting in section.Settings)
            {
                Type type = settings.Properties[setting.Name].PropertyType;
                settings[setting.Name] = setting.SerializeAs == SettingsSerializeAs.Xml
                    ? new XmlSerializer(type).Deserialize(new StringReader(setting.Value.ValueXml.InnerXml))
                    : setting.Value.ValueXml.InnerText;
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    [CollectionDefinition("Portal stand-in")]
    public class PortalStandInCollection : ICollectionFixture<PortalStandInFixture>
    {
    }
}
