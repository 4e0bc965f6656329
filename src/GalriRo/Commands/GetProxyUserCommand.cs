/*
 * Requests the proxy user name from a device. GetByteCommand hands only the state code 0x919C to
 * ConvertShort to build the byte request, and ProcessCommand turns the reply words into a string
 * stored as User on the shared ProxyModel.
 */
using System.Collections.Generic;

using GalriRo.Model;

namespace GalriRo.Commands {
    class GetProxyUserCommand : CommandBase {
        private const int TCP_STATE_PROXY_USER = 0x919C;
        public ProxyModel Model { get; private set; }

        public GetProxyUserCommand(ProxyModel model) {
            Model = model;
        }

        public override bool HasByteCommand { get { return true; } }

        public override List<byte> GetByteCommand() {
            List<byte> buffers = new List<byte>();

            ConvertShort(TCP_STATE_PROXY_USER, buffers);

            return buffers;
        }

        public override bool ProcessCommand(List<ushort> command) {
            Model.User = ProcessStringCommand(command);

            // Reports success whatever the reply contains.
            return true;
        }
    }
}
