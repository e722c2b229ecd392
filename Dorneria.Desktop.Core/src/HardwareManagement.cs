/*
 * Reaches Windows through WMI for two hardware actions. One invokes Win32Shutdown on the operating
 * system with a power flag. The other finds disconnected network adapters and enables each one.
 */
using System;
using System.Management;

namespace Dorneria.Desktop.Core
{
    public static class HardwareManagement
    {
        #region Device Power Options (Shutdown & Reboot)
        /// <summary>
        /// Values are Win32Shutdown flags. Forced variants add 4 to the base action, so Shutdown 1
        /// becomes ForcedShutdown 5 and PowerOff 8 becomes ForcedPowerOff 12.
        /// </summary>
        public enum PowerOption
        {
            LogOff          = 0,
            Shutdown        = 1,
            Reboot          = 2,
            ForcedLogOff    = 4,
            ForcedShutdown  = 5,
            ForcedReboot    = 6,
            PowerOff        = 8,
            ForcedPowerOff  = 12
        }

        public static void DevicePowerOptions(PowerOption powerOption)
        {
            // Obtain in-parameters for the method
            ManagementClass operatingSystem = new ManagementClass("Win32_OperatingSystem");
            operatingSystem.Get();

            // Obtain new switch privileges to force shutdown execution
            operatingSystem.Scope.Options.EnablePrivileges = true;
            ManagementBaseObject methodParameters = operatingSystem.GetMethodParameters("Win32Shutdown");

            // Add parameters to the method
            methodParameters["Flags"] = powerOption;
            methodParameters["Reserved"] = "0";
            // Invokes the action on every operating system instance WMI returns, normally the
            // running one.
            foreach (ManagementObject manageObject in operatingSystem.GetInstances())
            {
                manageObject.InvokeMethod("Win32Shutdown", methodParameters, null);
            }
        }
        #endregion
        
        public static void NetworkCardEnable()
        {
            // NetConnectionStatus 0 means disconnected in Win32_NetworkAdapter, so only those
            // adapters are enabled.
            ManagementObjectSearcher query = new ManagementObjectSearcher(new SelectQuery("Win32_NetworkAdapter", "NetConnectionStatus=0"));
            foreach (ManagementObject adapter in query.Get())
            {
                NetworkAdapter ntwAdapter = new NetworkAdapter(adapter);
                ntwAdapter.Enable();
            }
        }
    }
}
