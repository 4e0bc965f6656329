/*
 * Sends NtpModel.UseNtp under the NTP-source state code, reading it when GetByteCommand runs
 * rather than at construction.
 */
using System.Collections.Generic;
using GalriRo.Model;

namespace GalriRo.Commands.NTP
{
  internal class SetNTPSourceCommand : CommandBase
  {   
    private const int TCP_STATE_NTP_SOURCE = 37280;
    public NtpModel Model { get; private set; }
    
    public SetNTPSourceCommand(NtpModel model)
    {
      Model = model;
    }

    public override bool HasByteCommand { get { return true; } }

    public override List<byte> GetByteCommand()
    {
      return EncodeCommand(TCP_STATE_NTP_SOURCE, Model.UseNtp);
    }

    public override bool ProcessCommand(List<ushort> command)
    {
      // The reply is not read; any reply counts as success.
      return true;
    }
  }
}
