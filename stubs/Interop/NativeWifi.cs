// Stand-in for NativeWifi, the Managed Wifi API over Windows' WLAN service: just the members that
// NetworkManagement calls. One wireless interface sees the networks listed in
// wireless-networks.txt beside this assembly (or in the file that NATIVEWIFI_NETWORKS names).
// Like the WLAN service, its profiles and the connected network last for the whole process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace NativeWifi
{
    public static class Wlan
    {
        public enum WlanProfileFlags { AllUser }

        public enum Dot11BssType { Any }

        public enum WlanConnectionMode { Profile }

        [Flags]
        public enum WlanAvailableNetworkFlags { Connected = 1, HasProfile = 2 }

        public enum Dot11AuthAlgorithm { IEEE80211_Open, IEEE80211_SharedKey, RSNA_PSK }

        public enum Dot11CipherAlgorithm { None, WEP, TKIP, CCMP }

        public struct Dot11Ssid
        {
            public uint SSIDLength;
            public byte[] SSID;
        }

        public struct WlanAvailableNetwork
        {
            public Dot11Ssid dot11Ssid;
            public bool securityEnabled;
            public uint wlanSignalQuality;
            public Dot11AuthAlgorithm dot11DefaultAuthAlgorithm;
            public Dot11CipherAlgorithm dot11DefaultCipherAlgorithm;
            public WlanAvailableNetworkFlags flags;
        }

        public struct WlanProfileInfo
        {
            public string profileName;
        }
    }

    public class WlanClient : IDisposable
    {
        private static readonly Dictionary<string, string> profiles = new Dictionary<string, string>();
        private static string connectedSsid;

        public WlanInterface[] Interfaces { get; } = { new WlanInterface() };

        public void Dispose()
        {
        }

        public class WlanInterface
        {
            private class SeenNetwork
            {
                public string Ssid;
                public Wlan.WlanAvailableNetwork Network;
                public string Key;
            }

            private List<SeenNetwork> seen = new List<SeenNetwork>();

            /// <summary>
            /// The networks of the last scan; the first use scans.
            /// </summary>
            private List<SeenNetwork> Seen
            {
                get
                {
                    if (seen.Count == 0)
                    {
                        Scan();
                    }
                    return seen;
                }
            }

            /// <summary>
            /// Reads the data file again, as a scan would see the air again.
            /// </summary>
            public void Scan()
            {
                string dataFile = Environment.GetEnvironmentVariable("NATIVEWIFI_NETWORKS")
                    ?? Path.Combine(Path.GetDirectoryName(typeof(WlanClient).Assembly.Location), "wireless-networks.txt");
                seen = File.ReadAllLines(dataFile)
                    .Where(line => line.Trim().Length > 0 && !line.StartsWith("#"))
                    .Select(line => line.Split('|'))
                    .Select(fields => new SeenNetwork
                    {
                        Ssid = fields[0],
                        Network = new Wlan.WlanAvailableNetwork
                        {
                            dot11Ssid = new Wlan.Dot11Ssid { SSID = Encoding.UTF8.GetBytes(fields[0]), SSIDLength = (uint)Encoding.UTF8.GetByteCount(fields[0]) },
                            securityEnabled = fields[1] == "on",
                            wlanSignalQuality = uint.Parse(fields[2]),
                            dot11DefaultAuthAlgorithm = (Wlan.Dot11AuthAlgorithm)Enum.Parse(typeof(Wlan.Dot11AuthAlgorithm), fields[3]),
                            dot11DefaultCipherAlgorithm = (Wlan.Dot11CipherAlgorithm)Enum.Parse(typeof(Wlan.Dot11CipherAlgorithm), fields[4])
                        },
                        Key = fields[5]
                    })
                    .ToList();
            }

            public Wlan.WlanAvailableNetwork[] GetAvailableNetworkList(int flags)
            {
                return Seen.Select(entry =>
                {
                    Wlan.WlanAvailableNetwork network = entry.Network;
                    if (profiles.Values.Any(profileXml => ReadProfile(profileXml, "hex") == SsidHex(entry.Ssid)))
                    {
                        network.flags |= Wlan.WlanAvailableNetworkFlags.HasProfile;
                    }
                    if (entry.Ssid == connectedSsid)
                    {
                        network.flags |= Wlan.WlanAvailableNetworkFlags.Connected;
                    }
                    return network;
                }).ToArray();
            }

            public Wlan.WlanProfileInfo[] GetProfiles()
            {
                return profiles.Keys.Select(name => new Wlan.WlanProfileInfo { profileName = name }).ToArray();
            }

            public void DeleteProfile(string profileName)
            {
                profiles.Remove(profileName);
            }

            public void SetProfile(Wlan.WlanProfileFlags flags, string profileXml, bool overwrite)
            {
                profiles[ReadProfile(profileXml, "/*/*[local-name()='name']")] = profileXml;
            }

            /// <summary>
            /// Connects only when the profile's network is in range and open, or the profile's key
            /// material matches its key; a failed attempt leaves no network connected.
            /// </summary>
            public void Connect(Wlan.WlanConnectionMode connectionMode, Wlan.Dot11BssType bssType, string profileName)
            {
                string profileXml;
                if (!profiles.TryGetValue(profileName, out profileXml))
                {
                    throw new ArgumentException("No such profile: " + profileName);
                }
                string hex = ReadProfile(profileXml, "hex");
                string keyMaterial = ReadProfile(profileXml, "keyMaterial");
                SeenNetwork opened = Seen.FirstOrDefault(entry => SsidHex(entry.Ssid) == hex
                                  && (!entry.Network.securityEnabled || entry.Key == keyMaterial));
                connectedSsid = opened?.Ssid;
            }

            /// <summary>
            /// The SSID's UTF-8 bytes as two upper-case hex digits each, the form a profile's hex
            /// element must hold; like the WLAN service, profiles are matched by it, not by name.
            /// </summary>
            private static string SsidHex(string ssid)
            {
                return string.Concat(Encoding.UTF8.GetBytes(ssid).Select(b => b.ToString("X2")));
            }

            /// <summary>
            /// An element name reads that element under SSID or sharedKey; an XPath starting with a
            /// slash is read as it is.
            /// </summary>
            private static string ReadProfile(string profileXml, string element)
            {
                XmlDocument profile = new XmlDocument();
                profile.LoadXml(profileXml);
                string path = element.StartsWith("/") ? element : "//*[local-name()='SSID' or local-name()='sharedKey']/*[local-name()='" + element + "']";
                return profile.SelectSingleNode(path)?.InnerText;
            }
        }
    }
}
