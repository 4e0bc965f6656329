using System.Collections.Generic;

namespace GalriRo.Commands
{
    /// <summary>
    /// A command builds its request either as words through CreateCommand or, when HasByteCommand
    /// is set, as bytes through GetByteCommand. The reply is then passed to ProcessCommand.
    /// </summary>
    public interface ICommCommand
    {
        /// <summary>
        /// Confirm the checksum
        /// </summary>
        bool ValidateChecksum(List<ushort> command);

        /// <summary>
        /// Add checksum to the message
        /// </summary>
        void AppendChecksum(List<ushort> commandbuffer);

        /// <summary>
        /// Create the command buffer
        /// </summary>
        List<ushort> CreateCommand();

        /// <summary>
        /// Indicate either to use byte command or not
        /// </summary>
        bool HasByteCommand { get; }

        /// <summary>
        /// CreateCommand by bytes
        /// </summary>
        List<byte> GetByteCommand();

        /// <summary>
        /// Process received command
        /// </summary>
        bool ProcessCommand(List<ushort> command);
    }
}
