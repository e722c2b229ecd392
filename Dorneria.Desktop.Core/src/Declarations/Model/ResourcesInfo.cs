namespace Dorneria.Desktop.Core.Declarations.Model
{
    /// <summary>
    /// Everything needed to open one resource: the RDP file text, the stack it belongs to and its
    /// URL.
    /// </summary>
    public class ResourcesInfo
    {
        // Name of the Resource to connect to
        public string ResourceName { get; set; }
        /// <summary>
        /// RDPFile string for the Windows RDP connection string
        /// </summary>
        public string RDPFile { get; set; }
        /// <summary>
        /// Stack Name from the ValneVex for reference
        /// </summary>
        public string StackName { get; set; }
        /// <summary>
        /// Stack Url from the ValneVex for the connection object
        /// </summary>
        public string StackUrl { get; set; }

        /// <summary>
        /// Carried along with the resource so it travels with the connection details.
        /// </summary>
        public string Certificate { get; set; }
    }
}
