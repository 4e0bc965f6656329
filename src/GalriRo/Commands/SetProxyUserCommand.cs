/*
 * Sends ProxyModel.User under the proxy-user state code; User is read when GetByteCommand runs, so
 * changes made after construction are still sent.
 */
using System.Collections.Generic;
using GalriRo.Model;


namespace GalriRo.Commands
{
  internal class SetProxyUserCommand : CommandBase
  {
    private const int TCP_STATE_PROXY_USER = 37270;
    public ProxyModel Model { get; private set; }

    public SetProxyUserCommand(ProxyModel model)
    {
      Model = model;
    }

    public override bool HasByteCommand { get { return true; } }

    public override List<byte> GetByteCommand()
    {
      return EncodeCommand(TCP_STATE_PROXY_USER, Model.User);
    }

    public override bool ProcessCommand(List<ushort> command)
    {
      // Always true without inspecting the reply.
      return true;
    }
  }
}
