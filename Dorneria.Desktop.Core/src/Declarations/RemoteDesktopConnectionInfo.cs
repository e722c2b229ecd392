namespace Dorneria.Desktop.Core.Declarations
{
    /// <summary>
    /// This is the RemoteDesktopConnection info model which will
    /// be used in the RDPLauncher method SetConnectionProperties
    /// which will properly parse the returned URL and ResourceName
    /// from the selected item from the drop-down list to allow
    /// the user to select which stack to connect to
    /// </summary>
    public class RemoteDesktopConnectionInfo
    {
        /// <summary>
        /// This is the FQDN assigned to a stack and is specific to
        /// that stack over any other within the ValneVex instance
        /// </summary>
        public string stackUrl { get; set; }
        /// <summary>
        /// This is the users name and the unique identicator for RDP
        /// functionality
        /// </summary>
        public string resourceName { get; set; }
    }
}
