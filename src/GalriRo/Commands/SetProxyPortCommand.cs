/*
 * Builds a request that sends the proxy port held in the given ProxyModel, paired with its state
 * code through EncodeCommand.
 */
using System.Collections.Generic;
using GalriRo.Model;

namespace GalriRo.Commands
{
    class SetProxyPortCommand : CommandBase
    {
        public ProxyModel ProxyModel { get; private set; }
        const int TCP_STATE_PROXY_PORT = 37269;


        public SetProxyPortCommand(ProxyModel proxyModel)
        {
            this.ProxyModel = proxyModel;
        }


        public override bool HasByteCommand { get { return true; } }

        public override List<byte> GetByteCommand()
        {
            return EncodeCommand(TCP_STATE_PROXY_PORT, ProxyModel.ProxyPort);
        }

        public override bool ProcessCommand(List<ushort> command)
        {
            // Any reply is accepted without being read, so nothing in the model changes.
            return true;
        }
    }
}
