/*
 * Asks the device for its proxy type with a two-byte request and stores the answer in the
 * ProxyModel given to the constructor.
 */
using System.Collections.Generic;
using GalriRo.Model;

namespace GalriRo.Commands
{
    /// <summary>
    /// GetProxyType command
    /// </summary>
    internal class GetProxyTypeCommand : CommandBase
    {
        #region Constants
        private const int TCP_STATE_GET_PROXY_TYPE = 0x91B9;
        #endregion

        #region Properties
        public ProxyModel Model { get; private set; }
        #endregion

        #region Public Methods
        public GetProxyTypeCommand(ProxyModel model)
        {
            Model = model;
        }

        public override bool HasByteCommand { get { return true; } }

        public override List<byte> GetByteCommand()
        {
            List<byte> bytes = new List<byte>();
            this.ConvertShort(TCP_STATE_GET_PROXY_TYPE, bytes);

            return bytes;
        }

        public override bool ProcessCommand(List<ushort> command)
        {
            // The type is the high byte of the first word, so 0x0A05 stores 10; no checksum or
            // length is checked, and an empty list throws.
            Model.ProxyType = (ushort)(command[0] >> 8);
            return true;
        }        
        #endregion
    }
}
