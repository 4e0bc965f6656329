/*
 * Reads whether a device uses NTP. GetByteCommand sends only the state code 0x91A3 through
 * ConvertShort, and ProcessCommand stores the decoded reply in the shared NtpModel.
 */
using System.Collections.Generic;

using GalriRo.Model;

namespace GalriRo.Commands.NTP {
    class GetNTPSourceCommand : CommandBase {
        private const int TCP_STATE_GET_NTP_SOURCE = 0x91A3;
        public NtpModel Model { get; private set; }

        public GetNTPSourceCommand(NtpModel model) {
            Model = model;
        }

        public override bool HasByteCommand { get { return true; } }

        public override List<byte> GetByteCommand() {
            List<byte> buffers = new List<byte>();

            ConvertShort(TCP_STATE_GET_NTP_SOURCE, buffers);

            return buffers;
        }

        public override bool ProcessCommand(List<ushort> command) {
            // Keeps only the high byte of the first reply word, so 0x0100 gives 1 and the low byte
            // is dropped. An empty reply throws.
            Model.UseNtp = (ushort)(command[0] >> 8);

            return true;
        }
    }
}
