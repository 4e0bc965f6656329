using System.Net;

namespace QA_App
{
	/// <summary>
	/// This helper class is used to contain the IP address information
	/// that is associated with a particular inverter.
	/// </summary>
	internal class IPAddrInfo
	{
		/// <summary>
		/// All five addresses stay null until a caller assigns them.
		/// </summary>
		public IPAddress ipAddr;
		public IPAddress netmask;
		public IPAddress gwAddr;
		public IPAddress dns1Addr;
		public IPAddress dns2Addr;
	}
}
