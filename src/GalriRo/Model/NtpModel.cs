/*
 * Holds NTP settings. GetNTPSourceCommand fills UseNtp from a reply's high byte.
 */
namespace GalriRo.Model {
    class NtpModel {
        public ushort UseNtp { get; set; }
        public string NtpServer1 { get; set; }
        public string NtpServer2 { get; set; }
    }
}
