/*
 * Asks for the proxy host: the request holds only the state code, and the reply is decoded as a
 * string and written to the proxy model passed in.
 */
using System.Collections.Generic;
using GalriRo.Model;

namespace GalriRo.Commands {
    internal class GetProxyHostCommand : CommandBase {
        private const int TCP_STATE_PROXY_HOST = 37274; //0x919a
        public ProxyModel Model { get; private set; }
        public GetProxyHostCommand(ProxyModel model) {
            this.Model = model;
        }
        public override bool HasByteCommand { get { return true; } }
        public override List<byte> GetByteCommand() {
            List<byte> result = new List<byte>();
            ConvertShort(TCP_STATE_PROXY_HOST, result);
            return result;
        }
        public override bool ProcessCommand(List<ushort> command) {
            // Overwrites any earlier host value, and the reply is always reported as handled.
            this.Model.ProxyHost = ProcessStringCommand(command);
            return true;
        }
    }
}
