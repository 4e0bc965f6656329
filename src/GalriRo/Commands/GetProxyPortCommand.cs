/*
 * Requests the proxy port and stores the first reply word, with its two bytes swapped, into the
 * shared ProxyModel.
 */
using System.Collections.Generic;
using GalriRo.Model;

namespace GalriRo.Commands
{
  internal class GetProxyPortCommand : CommandBase
  {
    private const int TCP_STATE_GET_PROXY_PORT = 37275;
    public ProxyModel Model { get; private set; }

    public GetProxyPortCommand(ProxyModel model)
    {
      Model = model;
    }
    
    public override bool HasByteCommand { get { return true; } }

    public override List<byte> GetByteCommand()
    {
      var bytes = new List<byte>();

      ConvertShort(TCP_STATE_GET_PROXY_PORT, bytes);

      return bytes;
    }

    public override bool ProcessCommand(List<ushort> command)
    {
      var bytes = System.BitConverter.GetBytes(command[0]);
      // On a little-endian host GetBytes puts the low byte first, so 0x1F90 becomes 0x901F; an
      // empty reply list throws at command[0].
      Model.ProxyPort = (ushort)((bytes[0] <<8) + bytes[1]);

      return true;
    }
  }
}
