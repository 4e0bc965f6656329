/*
 * Configures a WinDHCP server with a fixed address pool, gateway, subnet and short lease times as
 * soon as it is constructed. SetStaticIP then gives the adapter named by DhcpInterface a static
 * address derived from the pool start, using WMI to call EnableStatic and SetGateways on the
 * matching adapter configuration.
 */
using WinDHCP.Library;
using System;
using System.Management;

namespace QA_App
{
    public class PVMDHCPServer : DhcpServer
    {
        #region Constructor(s)

        public PVMDHCPServer()
        {
            // Settings are in place before any caller can run SetStaticIP, which reads
            // StartAddress, Subnet and Gateway.
            InitDHCPServer();
        }

        #endregion Constructor(s)

        #region Internal Methods
        private void InitDHCPServer()
        {
            byte[] startAddr = new byte[] {192, 168, 1, 2};
            byte[] endAddr = new byte[] {192, 168, 1, 20};
            byte[] gateway = new byte[] {192, 168, 1, 1};
            byte[] subnet = new byte[] {255, 255, 255, 0};
            TimeSpan leaseTime = TimeSpan.FromSeconds(60);
            TimeSpan offerTimeout = TimeSpan.FromSeconds(30);

            StartAddress = new InternetAddress(startAddr);
            EndAddress = new InternetAddress(endAddr);
            Gateway = new InternetAddress(gateway);
            Subnet = new InternetAddress(subnet);
            LeaseDuration = leaseTime;
            OfferTimeout = offerTimeout;
            AllowAny = true;
            ClearAcls();
        }

        public void SetStaticIP()
        {
            byte[] ipToAssign = StartAddress.ToArray();
            // Byte arithmetic wraps, so a last byte of 0 would give 255; with the pool set above,
            // 2 becomes 1, the same address as Gateway.
            ipToAssign[3] -= 1;
            SetStaticIP(DhcpInterface.Description, new InternetAddress(ipToAssign).ToString(),
                Subnet.ToString(), Gateway.ToString());
        }

        private void SetStaticIP(string nicName, string ipAddresses, string subnetMask, string gateway)
        {
            var wmi = new ManagementClass("Win32_NetworkAdapterConfiguration");
            var instances = wmi.GetInstances();
            foreach (ManagementObject instance in instances)
            {
                if ((bool)instance["IPEnabled"])
                {
                    // Only the first IP-enabled adapter whose description equals nicName is
                    // changed, because of the break below; if none match, nothing happens.
                    if (instance["Description"].Equals(nicName))
                    {
                        ManagementBaseObject setIP = instance.GetMethodParameters("EnableStatic");
                        ManagementBaseObject newGateway = instance.GetMethodParameters("SetGateways");
                        // Set Gateway
                        newGateway["DefaultIPGateway"] = new string[] { gateway };
                        newGateway["GatewayCostMetric"] = new int[] { 1 };
                
                        // ipAddresses may hold several comma-separated addresses.
                        setIP["IPAddress"] = ipAddresses.Split(',');
                        setIP["SubnetMask"] = new string[] { subnetMask };
                
                        instance.InvokeMethod("EnableStatic", setIP, null);
                        instance.InvokeMethod("SetGateways", newGateway, null);
                        break;
                    }
                }
            }
        }
        #endregion Internal Methods
    }
}
