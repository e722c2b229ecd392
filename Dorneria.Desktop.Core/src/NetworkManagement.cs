/*
 * Reports on network adapters, lists the wireless networks in range, and joins one by building a
 * Windows WLAN profile XML and applying it through the NativeWifi wrapper.
 * GetAvailableWirelessNetworks scans each wireless interface and merges the results by SSID, so
 * each name appears once. PerformNetworkConnection builds a profile with a VM- prefix on each
 * interface. It hands the authEncryption and security elements to SetEncryptionType, which writes
 * the cipher and key into them. ConnectionFailure folds two HealthChecks results into one flag.
 * The class keeps no state of its own, and both wireless methods open and dispose their own
 * WlanClient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using Dorneria.Desktop.Core.Declarations;
using static Dorneria.Desktop.Core.Declarations.NetworkEntities;
using NativeWifi;
using Newtonsoft.Json;
using static NativeWifi.Wlan;
using static NativeWifi.WlanClient;

namespace Dorneria.Desktop.Core
{
    public static class NetworkManagement
    {
        /// <summary>
        /// Returns one entry for every adapter the operating system reports, including adapters
        /// that are down, because no filter on status or type is applied. The status is stored as
        /// the enum's name text, such as Up or Down.
        /// </summary>
        public static List<NetworkInterfaceDevice> GetInterfacesInformation()
        {
            List<NetworkInterfaceDevice> networkDevices = new List<NetworkInterfaceDevice>();

            // Get all devices capable of connecting to networks and report on their capabilities
            foreach (NetworkInterface availableNetworkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // The IP properties are read once per adapter and feed the four fields below. The
                // unicast addresses are kept as the returned collection rather than turned into
                // strings.
                IPInterfaceProperties deviceProperties = availableNetworkInterface.GetIPProperties();
                networkDevices.Add(new NetworkInterfaceDevice
                {
                    deviceDescription = availableNetworkInterface.Description,
                    deviceStatus = availableNetworkInterface.OperationalStatus.ToString(),
                    deviceUnicastAddresses = deviceProperties.UnicastAddresses,
                    dnsSuffix = deviceProperties.DnsSuffix,
                    isDnsEnabled = deviceProperties.IsDnsEnabled,
                    isDynamicDnsEnabled = deviceProperties.IsDynamicDnsEnabled
                });
            }

            return networkDevices;
        }


        /// <summary>
        /// Returns each named network seen by any wireless interface, once per SSID. Any exception,
        /// including one from opening the WLAN client, is logged and answered with an empty list,
        /// so callers get the same result for a failure as for an area with no networks.
        /// </summary>
        public static List<WirelessNetwork> GetAvailableWirelessNetworks()
        {
            try
            {
                using (WlanClient client = new WlanClient())
                {
                    List<WirelessNetwork> allNetworks = new List<WirelessNetwork>();
                    // When there are no wireless interfaces, the network card is enabled and the
                    // loop below runs zero times, so this call returns an empty list.
                    if (client == null || client.Interfaces.Count() == 0)
                    {   //If there are no wireless interfaces
                        HardwareManagement.NetworkCardEnable();
                        allNetworks = new List<WirelessNetwork>();
                    }

                    //Loop through each wireless network interface
                    foreach (WlanInterface wlanIface in client.Interfaces)
                    {
                        // Scan only asks the driver for a fresh scan, so the list read right after
                        // it may still hold the previous results.
                        wlanIface.Scan();
                        //Loop through each network that the current interface can see
                        foreach (WlanAvailableNetwork network in wlanIface.GetAvailableNetworkList(0))
                        {
                            // SSIDLength bounds the decode, so trailing bytes in the fixed SSID
                            // buffer are never read. The bytes are read as UTF-8.
                            string networkName = Encoding.UTF8.GetString(network.dot11Ssid.SSID, 0, (int)network.dot11Ssid.SSIDLength);
                            // Ignore networks that don't have a name
                            if (networkName.Length > 0 && !networkName.StartsWith("\0", StringComparison.Ordinal))
                            {
                                // If the network is not yet in our list, add it
                                if (!allNetworks.Any(networkPointer => networkPointer.networkName == networkName))
                                {
                                    // The first interface to report an SSID sets its security flag
                                    // and signal strength. Later sightings of that SSID never
                                    // change those two values.
                                    allNetworks.Add(new WirelessNetwork
                                    {
                                        networkName = networkName,
                                        isSecurityEnabled = network.securityEnabled,
                                        isCurrentlyConnected = network.flags.HasFlag(WlanAvailableNetworkFlags.Connected),
                                        hasExistingProfile = network.flags.HasFlag(WlanAvailableNetworkFlags.HasProfile),
                                        signalStrength = network.wlanSignalQuality
                                    });
                                }
                                else // If the network is already in the list, update its status attributes to store the best available
                                {
                                    // First cannot throw here, because the Any check just above
                                    // found a match.
                                    WirelessNetwork networkPointer = allNetworks.First(listedNetwork => listedNetwork.networkName == networkName);
                                    // An entry with a profile is frozen, and until then each
                                    // sighting overwrites both flags. For example, take three
                                    // sightings in order: no profile; then profile and connected;
                                    // then profile and not connected. The entry ends with both
                                    // flags true, because the third sighting is skipped.
                                    if (!networkPointer.hasExistingProfile)
                                    {
                                        networkPointer.hasExistingProfile = network.flags.HasFlag(WlanAvailableNetworkFlags.HasProfile);
                                        networkPointer.isCurrentlyConnected = network.flags.HasFlag(WlanAvailableNetworkFlags.Connected);
                                    }
                                }
                            }
                        }
                    }

                    return allNetworks;
                }
            }
            catch (Exception error)
            {
                ErrorHandling.LogInformation(ErrorHandling.Severity.Error, "NetworkManagement.GetAvailableWirelessNetworks", error, null, null);

                return new List<WirelessNetwork>();
            }
        }

        /// <summary>
        /// Joins networkName on every wireless interface. Each interface gets its own all-user
        /// profile, built from the authentication and cipher that interface reports for the SSID,
        /// and is then told to connect with it. No exception is caught here. Nothing waits for or
        /// checks the result of the connection.
        /// </summary>
        public static void PerformNetworkConnection(string networkName, string password)
        {
            using (WlanClient client = new WlanClient())
            {
                foreach (WlanInterface wlanIface in client.Interfaces)
                {
                    foreach (WlanProfileInfo profile in wlanIface.GetProfiles())
                    {   //Delete any existing VM profile, so it doesn't conflict with the new one being created
                        // Only the VM- profile for this SSID is removed. Profiles saved under
                        // other names, including one named after the plain SSID, stay in place.
                        if (profile.profileName == "VM-" + networkName)
                        {
                            wlanIface.DeleteProfile("VM-" + networkName);
                        }
                    }

                    // The profile is rebuilt for each interface because its security part depends
                    // on what that interface reports for the network.
                    XmlDocument connectionProfile = new XmlDocument();
                    //XML Prolog for connection profile on client machine
                    XmlDeclaration xmlPrologue = connectionProfile.CreateXmlDeclaration("1.0", null, null);
                    connectionProfile.AppendChild(xmlPrologue);
                    XmlElement profileElement = connectionProfile.CreateElement("WLANProfile");
                    connectionProfile.AppendChild(profileElement);
                    XmlAttribute schemaAttribute = connectionProfile.CreateAttribute("xmlns");
                    schemaAttribute.InnerText = @"http://www.microsoft.com/networking/WLAN/profile/v1";
                    profileElement.Attributes.Append(schemaAttribute);

                    //Generate name for temp network profile
                    string tempNetworkName = "VM-" + networkName;
                    XmlElement nametag = connectionProfile.CreateElement("name");
                    // The profile name is the SSID with the VM- prefix. The delete loop above and
                    // the Connect call at the end both match on this name.
                    nametag.InnerText = tempNetworkName;
                    profileElement.AppendChild(nametag);

                    //SSID configuration block
                    XmlElement SSIDConfigurationBlock = connectionProfile.CreateElement("SSIDConfig");
                    profileElement.AppendChild(SSIDConfigurationBlock);
                    //SSID block
                    XmlElement SSIDConfigurationElement = connectionProfile.CreateElement("SSID");
                    SSIDConfigurationBlock.AppendChild(SSIDConfigurationElement);
                    //Generate the hex encoded ssid name. It must be presented in all capitals as well.
                    //  For example - a network named "Example Network" should be encoded as 4578616D706C65204E6574776F726B
                    XmlElement hexElement = connectionProfile.CreateElement("hex");
                    foreach (byte b in Encoding.UTF8.GetBytes(networkName))
                    {
                        hexElement.InnerText += b.ToString("X");
                    }
                    SSIDConfigurationElement.AppendChild(hexElement);
                    //Network name
                    XmlElement nameElement = connectionProfile.CreateElement("name");
                    nameElement.InnerText = networkName;
                    SSIDConfigurationElement.AppendChild(nameElement);

                    //Network type
                    XmlElement connectionType = connectionProfile.CreateElement("connectionType");
                    // ESS selects infrastructure mode through an access point rather than ad hoc
                    // mode.
                    connectionType.InnerText = "ESS";
                    profileElement.AppendChild(connectionType);

                    //Network connection type
                    XmlElement connectionMode = connectionProfile.CreateElement("connectionMode");
                    // With auto, Windows reconnects to this network on its own when it is in
                    // range.
                    connectionMode.InnerText = "auto";
                    profileElement.AppendChild(connectionMode);

                    //MSM configuration - mostly static except for authentication and encryption type
                    XmlElement connectionMSM = connectionProfile.CreateElement("MSM");
                    profileElement.AppendChild(connectionMSM);
                    XmlElement security = connectionProfile.CreateElement("security");
                    connectionMSM.AppendChild(security);
                    // authEncryption collects the authentication, encryption and useOneX elements.
                    // The sharedKey and keyIndex elements go beside it, directly inside security.
                    XmlElement authEncryption = connectionProfile.CreateElement("authEncryption");
                    security.AppendChild(authEncryption);

                    //Determine authentication and encryption types used by target network
                    foreach (WlanAvailableNetwork network in wlanIface.GetAvailableNetworkList(0))
                    {
                        // Only the first listed entry whose SSID matches is used. If no entry
                        // matches, or its authentication is not open, shared key or RSNA-PSK,
                        // authEncryption stays empty and the profile is still applied.
                        if(Encoding.ASCII.GetString(network.dot11Ssid.SSID, 0, (int)network.dot11Ssid.SSIDLength) == networkName)
                        {
                            switch (network.dot11DefaultAuthAlgorithm)
                            {
                                case Dot11AuthAlgorithm.IEEE80211_Open:
                                    XmlElement authTypeElement = connectionProfile.CreateElement("authentication");
                                    authTypeElement.InnerText = "open";
                                    authEncryption.AppendChild(authTypeElement);
                                    // The encryption element is appended before useOneX. This
                                    // keeps the child order inside authEncryption as
                                    // authentication, encryption, useOneX.
                                    SetEncryptionType(network.dot11DefaultCipherAlgorithm, ref connectionProfile, ref authEncryption, ref security, password);
                                    XmlElement useOneXElement = connectionProfile.CreateElement("useOneX");
                                    useOneXElement.InnerText = "false";
                                    authEncryption.AppendChild(useOneXElement);
                                    break;
                                case Dot11AuthAlgorithm.IEEE80211_SharedKey:
                                    authTypeElement = connectionProfile.CreateElement("authentication");
                                    authTypeElement.InnerText = "sharedkey";
                                    authEncryption.AppendChild(authTypeElement);
                                    SetEncryptionType(network.dot11DefaultCipherAlgorithm, ref connectionProfile, ref authEncryption, ref security, password);
                                    useOneXElement = connectionProfile.CreateElement("useOneX");
                                    useOneXElement.InnerText = "false";
                                    authEncryption.AppendChild(useOneXElement);
                                    // Shared-key authentication also writes keyIndex 0 into
                                    // security, after any sharedKey block that SetEncryptionType
                                    // added.
                                    XmlElement keyIndexElement = connectionProfile.CreateElement("keyIndex");
                                    keyIndexElement.InnerText = "0";
                                    security.AppendChild(keyIndexElement);
                                    break;
                                case Dot11AuthAlgorithm.RSNA_PSK:
                                    authTypeElement = connectionProfile.CreateElement("authentication");
                                    // RSNA_PSK is written as WPA2PSK. With a CCMP cipher it pairs
                                    // with AES and a passPhrase key.
                                    authTypeElement.InnerText = "WPA2PSK";
                                    authEncryption.AppendChild(authTypeElement);
                                    SetEncryptionType(network.dot11DefaultCipherAlgorithm, ref connectionProfile, ref authEncryption, ref security, password);
                                    useOneXElement = connectionProfile.CreateElement("useOneX");
                                    useOneXElement.InnerText = "false";
                                    authEncryption.AppendChild(useOneXElement);
                                    break;
                                default:
                                    break;
                            }
                            // The search stops at the first matching SSID, even when its
                            // authentication type fell to the default case.
                            break;
                        }

                    }

                    //MAC randomization block
                    XmlElement randomizationElement = connectionProfile.CreateElement("MacRandomization");
                    // MacRandomization comes after MSM and declares its own v3 namespace. It turns
                    // address randomization off for this profile.
                    profileElement.AppendChild(randomizationElement);
                    XmlAttribute randomizationAttribute = connectionProfile.CreateAttribute("xmlns");
                    randomizationAttribute.InnerText = @"http://www.microsoft.com/networking/WLAN/profile/v3";
                    randomizationElement.Attributes.Append(randomizationAttribute);
                    XmlElement macRandomizationEnabledElement = connectionProfile.CreateElement("enableRandomization");
                    macRandomizationEnabledElement.InnerText = "false";
                    randomizationElement.AppendChild(macRandomizationEnabledElement);

                    //Set the connection profile for all users, overwriting any existing one
                    string xml = connectionProfile.InnerXml;
                    wlanIface.SetProfile(Wlan.WlanProfileFlags.AllUser, xml, true);
                    //Perform the connection to target network with the new profile
                    wlanIface.Connect(WlanConnectionMode.Profile, Wlan.Dot11BssType.Any, tempNetworkName);
                }
            }

        }

        /// <summary>
        /// Appends an encryption element under authEncryption. For TKIP, WEP and CCMP it also adds
        /// a sharedKey block under security, holding password as plain-text key material with
        /// protected set to false. An unlisted cipher adds nothing, which leaves authEncryption
        /// without an encryption element. The callers in this class always pass the user's
        /// password, so the empty default is not used by them.
        /// </summary>
        private static void SetEncryptionType(Dot11CipherAlgorithm networkEncryption, ref XmlDocument connectionProfile, ref XmlElement authEncryption, ref XmlElement security, string password = "")
        {
            switch (networkEncryption)
            {
                // None writes no sharedKey block, so a supplied password is dropped for
                // unencrypted networks.
                case Dot11CipherAlgorithm.None:
                    XmlElement encryptionTypeElement = connectionProfile.CreateElement("encryption");
                    encryptionTypeElement.InnerText = "none";
                    authEncryption.AppendChild(encryptionTypeElement);
                    break;
                case Dot11CipherAlgorithm.TKIP:
                    encryptionTypeElement = connectionProfile.CreateElement("encryption");
                    encryptionTypeElement.InnerText = "TKIP";
                    authEncryption.AppendChild(encryptionTypeElement);
                    //Must add the shared key tag next to the MSM/Security/authEncryption tag, which is external to the authEncryption
                    XmlElement sharedKeyElement = connectionProfile.CreateElement("sharedKey");
                    security.AppendChild(sharedKeyElement);
                    XmlElement keyTypeElement = connectionProfile.CreateElement("keyType");
                    // TKIP and WEP use the networkKey key type, while CCMP uses passPhrase. For
                    // CCMP the same password text is therefore read as a passphrase.
                    keyTypeElement.InnerText = "networkKey";
                    sharedKeyElement.AppendChild(keyTypeElement);
                    XmlElement protectedElement = connectionProfile.CreateElement("protected");
                    protectedElement.InnerText = "false";
                    sharedKeyElement.AppendChild(protectedElement);
                    XmlElement keyMaterialElement = connectionProfile.CreateElement("keyMaterial");
                    keyMaterialElement.InnerText = password;
                    sharedKeyElement.AppendChild(keyMaterialElement);
                    break;
                case Dot11CipherAlgorithm.WEP:
                    encryptionTypeElement = connectionProfile.CreateElement("encryption");
                    encryptionTypeElement.InnerText = "WEP";
                    authEncryption.AppendChild(encryptionTypeElement);
                    sharedKeyElement = connectionProfile.CreateElement("sharedKey");
                    security.AppendChild(sharedKeyElement);
                    keyTypeElement = connectionProfile.CreateElement("keyType");
                    keyTypeElement.InnerText = "networkKey";
                    sharedKeyElement.AppendChild(keyTypeElement);
                    protectedElement = connectionProfile.CreateElement("protected");
                    protectedElement.InnerText = "false";
                    sharedKeyElement.AppendChild(protectedElement);
                    keyMaterialElement = connectionProfile.CreateElement("keyMaterial");
                    keyMaterialElement.InnerText = password;
                    sharedKeyElement.AppendChild(keyMaterialElement);
                    break;
                case Dot11CipherAlgorithm.CCMP:
                    encryptionTypeElement = connectionProfile.CreateElement("encryption");
                    // CCMP is written under its profile name, AES.
                    encryptionTypeElement.InnerText = "AES";
                    authEncryption.AppendChild(encryptionTypeElement);
                    sharedKeyElement = connectionProfile.CreateElement("sharedKey");
                    security.AppendChild(sharedKeyElement);
                    keyTypeElement = connectionProfile.CreateElement("keyType");
                    keyTypeElement.InnerText = "passPhrase";
                    sharedKeyElement.AppendChild(keyTypeElement);
                    protectedElement = connectionProfile.CreateElement("protected");
                    protectedElement.InnerText = "false";
                    sharedKeyElement.AppendChild(protectedElement);
                    keyMaterialElement = connectionProfile.CreateElement("keyMaterial");
                    keyMaterialElement.InnerText = password;
                    sharedKeyElement.AppendChild(keyMaterialElement);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Encrypts sharedKey with a freshly generated key and IV, both of which are gone when the
        /// using block ends. It then joins the decimal text of each byte with no separator, so
        /// bytes 7, 200 and 15 become 720015.
        /// </summary>
        private static string AESStringEncryption(string sharedKey)
        {
            String returnString = "";
            using (RijndaelManaged aes = new RijndaelManaged())
            {                
                aes.GenerateKey();
                aes.GenerateIV();
                byte[] encryptedPassword = EncryptStringToBytes(sharedKey, aes.Key, aes.IV);
                foreach (byte encryptedByte in encryptedPassword)
                {
                    returnString += encryptedByte.ToString();
                }
            }
            return returnString;
        }

        /// <summary>
        /// Writes plainText through a StreamWriter, which uses UTF-8 by default, into a
        /// CryptoStream over a memory buffer. Disposing the writer closes the CryptoStream, which
        /// flushes the final padded block, so ToArray must come after the inner using ends. With
        /// the default 128-bit block and PKCS7 padding, a 5-byte text yields one 16-byte block.
        /// </summary>
        private static byte[] EncryptStringToBytes(string plainText, byte[] Key, byte[] IV)
        {
            byte[] encrypted;
            // Create an RijndaelManaged object  
            // with the specified key and IV.  
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                // The key and IV come from the caller and must have lengths Rijndael accepts,
                // otherwise the setter throws. At the default block size the key must be 16, 24 or
                // 32 bytes and the IV 16 bytes.
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create an encryptor to perform the stream transform.  
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);
                // Create the streams used for encryption.  
                using (System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (System.IO.StreamWriter swEncrypt = new System.IO.StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.  
                            swEncrypt.Write(plainText);
                        }
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }


            // Return the encrypted bytes from the memory stream.  
            return encrypted;
        }

        /// <summary>
        /// Perform tests that confirm whether or not connectivity can be established
        /// </summary>
        /// <returns>True if either test fails, false if both tests succeed</returns>
        public static bool ConnectionFailure()
        {
            // The LAN test runs first. Because || short-circuits, the internet test runs only when
            // the LAN result is not exactly "failed test", and any other result text counts as a
            // pass.
            if (HealthChecks.TestLANConnection().result == "failed test" || HealthChecks.TestInternetConnection().result == "failed test")
            {
                return true;
            }
            else
            {   //If both tests succeeded
                return false;
            }
        }
    }


}
