/*
 * Holds proxy settings as plain properties. GetProxyUserCommand writes User from a device reply.
 */
namespace GalriRo.Model {
    class ProxyModel {
        public ushort ProxyType { get; set; }
        public string ProxyHost { get; set; }
        public ushort ProxyPort { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
    }
}
