/*
 * Sends the second NTP server setting from the model, encoded together with its state code through
 * the base class.
 */
using System.Collections.Generic;
using GalriRo.Model;

namespace GalriRo.Commands.NTP {
    internal class SetNTPServer2Command : CommandBase {
        private const int TCP_STATE_NTP_SERVER2 = 37279;
        public NtpModel Model { get; private set; }
        public SetNTPServer2Command(NtpModel model) {
            this.Model = model;
        }
        public override bool HasByteCommand { get { return true; } }
        public override List<byte> GetByteCommand() {
            return EncodeCommand(TCP_STATE_NTP_SERVER2, this.Model.NtpServer2);
        }
        /// <summary>
        /// Any reply is accepted without being read, so the model is left unchanged.
        /// </summary>
        public override bool ProcessCommand(List<ushort> command) {
            return true;
        }
    }
}
