/*
 * Sends ProxyModel.Password under the proxy-password state code; Password is read when
 * GetByteCommand runs, so set it on the model before the request is built.
 */
using System.Collections.Generic;
using GalriRo.Model;

namespace GalriRo.Commands
{
  internal class SetProxyPasswordCommand : CommandBase
  {
    private const int TCP_STATE_PROXY_PASSWD = 37271;
    public ProxyModel Model { get; private set; }

    public SetProxyPasswordCommand(ProxyModel model)
    {
      Model = model;
    }

    public override bool HasByteCommand { get { return true; } }

    public override List<byte> GetByteCommand()
    {
      return EncodeCommand(TCP_STATE_PROXY_PASSWD, Model.Password);
    }

    public override bool ProcessCommand(List<ushort> command)
    {
      // The reply is not read and never updates the model.
      return true;
    }
  }
}
