/*
 * Requests the second NTP server setting and stores the reply, decoded by the base class's
 * ProcessStringCommand, into the shared NtpModel's NtpServer2.
 */
using System.Collections.Generic;
using GalriRo.Model;

namespace GalriRo.Commands.NTP
{
  internal class GetNTPServer2Command : CommandBase
  {
    private const int TCP_STATE_GET_NTP_SERVER2 = 37282;
    public NtpModel Model { get; private set; }
    
    public GetNTPServer2Command(NtpModel model)  
    {
      Model = model;
    }

    public override bool HasByteCommand { get { return true; } }

    public override List<byte> GetByteCommand()
    {
      var bytes = new List<byte>();

      ConvertShort(TCP_STATE_GET_NTP_SERVER2, bytes);

      return bytes;
    }

    public override bool ProcessCommand(List<ushort> command)
    {
      // Always reports success; whatever string ProcessStringCommand returns overwrites
      // NtpServer2.
      Model.NtpServer2 = ProcessStringCommand(command);
      return true;
    }
  }
}
