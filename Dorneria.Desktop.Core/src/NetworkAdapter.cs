using System.Management;

namespace Dorneria.Desktop.Core
{
    /// <summary>
    /// Wraps one WMI Win32_NetworkAdapter object.
    /// </summary>
    public class NetworkAdapter
    {
        private readonly ManagementObject adapter;

        public NetworkAdapter(ManagementObject adapter)
        {
            this.adapter = adapter;
        }

        /// <summary>
        /// Invokes the adapter's WMI method Enable.
        /// </summary>
        public void Enable()
        {
            adapter.InvokeMethod("Enable", null);
        }
    }
}
