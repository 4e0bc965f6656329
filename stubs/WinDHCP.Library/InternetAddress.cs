// Stand-in for the WinDHCP DHCP server library, which no package registry serves.
namespace WinDHCP.Library
{
    /// <summary>
    /// An IPv4 address as its four bytes, most significant first.
    /// </summary>
    public class InternetAddress
    {
        private readonly byte[] address;

        public InternetAddress(byte[] address)
        {
            this.address = (byte[])address.Clone();
        }

        public byte[] ToArray()
        {
            return (byte[])address.Clone();
        }

        public override string ToString()
        {
            return string.Join(".", address);
        }
    }
}
