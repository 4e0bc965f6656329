/*
 * Sends a request for the first NTP server setting and stores what ProcessStringCommand makes of
 * the reply in the NtpModel given to the constructor.
 */
using System.Collections.Generic;
using GalriRo.Model;

namespace GalriRo.Commands.NTP
{
    class GetNTPServer1Command : CommandBase
    {
        private const int TCP_STATE_GET_NTP_SERVER1 = 0x91A1;
        public NtpModel Model { get; private set; }

        public GetNTPServer1Command(NtpModel model)
        {
            this.Model = model;
        }

        public override bool HasByteCommand { get { return true; } }

        public override List<byte> GetByteCommand()
        {
            List<byte> bytes = new List<byte>();
            // The request carries only the state code, with no payload.
            this.ConvertShort(TCP_STATE_GET_NTP_SERVER1, bytes);
            return bytes;
        }

        public override bool ProcessCommand(List<ushort> command)
        {
            this.Model.NtpServer1 = this.ProcessStringCommand(command);
            return true;
        }
    }
}
