/*
 * Provides the shared framing for device commands: lists of 16-bit words ended by a checksum word
 * and sent as big-endian bytes. Subclasses build requests through CreateCommand or GetByteCommand
 * and read replies in ProcessCommand, while the helpers here add and verify checksums and convert
 * between words, bytes and UTF-8 text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace GalriRo.Commands
{
    public class CommandBase : ICommCommand
    {
        #region Constants

        /// <summary>
        /// The checksum starts from this seed and adds every preceding word, wrapping modulo 65536
        /// in the default unchecked context.
        /// </summary>
        protected const ushort CHECKSUM_SEED = 21930;

        #endregion

        #region Interface ICommCommand implementation
        public string IpAddress
        {
            get;
            set;
        }

        public int CommandLength
        {
            get;
            set;
        }

        public bool ValidateChecksum(List<ushort> command)
        {
            ushort checksum = CHECKSUM_SEED;

            // Sums all words except the last, which is the checksum under test; a one-word list
            // passes only if that word equals the seed.
            for (int j = 0; j < (command.Count - 1); j++)
            {
                checksum += command[j];
            }

            // The count test comes first, so an empty list returns false instead of throwing.
            return ((0 < command.Count) && (checksum == command[command.Count - 1]));
        }

        public void AppendChecksum(List<ushort> commandbuffer)
        {
            ushort crc = CHECKSUM_SEED;
            // Same sum as CreateCheckSum; the list is changed in place and grows by one word.
            commandbuffer.ForEach(delegate(ushort x) { crc += x; });
            commandbuffer.Add(crc);
        }

        public virtual List<ushort> CreateCommand()
        {
            // Virtual function - this would get overridden by subclasses
            List<ushort> commandBuffer = new List<ushort>();
            return commandBuffer;
        }

        public virtual bool HasByteCommand
        {
            get { return false; }
        }

        public virtual List<byte> GetByteCommand()
        {
            List<byte> bytecommands = new List<byte>();
            List<ushort> commandbuffer = CreateCommand();

            // A positive CommandLength wins; otherwise the first word's high byte counts the
            // following words, so 0x0305 sends 4 words. Later words are not sent, and a shorter or
            // empty buffer throws ArgumentOutOfRangeException.
            int wordCount = CommandLength > 0 ? 
                CommandLength : ((commandbuffer[0] & 0xff00) >> 8) + 1;

            for (int i = 0; i < wordCount; i++)
            {
                ConvertShort(commandbuffer[i], bytecommands);
            }

            return bytecommands;
        }

        public virtual bool ProcessCommand(List<ushort> command)
        {
            // Virtual function - this would be overridden by subclasses
            return false;
        }

        #endregion
        #region Protected Methods

        protected static void CreateCheckSum(List<ushort> commandBuffer)
        {
            ushort crc = CHECKSUM_SEED;
            commandBuffer.ForEach(delegate(ushort x) { crc += x; });
            commandBuffer.Add(crc);
        }

        protected void ConvertShort(int code, List<byte> buf)
        {
            // High byte first, and only the low 16 bits of code are kept: 0x1234 gives 0x12 then
            // 0x34.
            buf.Add((byte)((code >> 8) & 0xFF));
            buf.Add((byte)((code) & 0xFF));
        }

        protected string ProcessStringCommand(List<ushort> command)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < command.Count; i++)
            {
                // BitConverter gives the low byte first on little-endian machines, the reverse of
                // ConvertShort: 0x4241 yields "AB". The bytes are decoded together, so a character of
                // several bytes may lie in one word or span two.
                bytes.AddRange(BitConverter.GetBytes(command[i]));
            }
            // Trim strips NUL characters from both ends only; NULs inside the text remain.
            return Encoding.UTF8.GetString(bytes.ToArray()).Trim(new char[] { '\0' });
        }

        protected List<byte> EncodeCommand(int command, string commandValue)
        {
            List<byte> bytes = new List<byte>();
            ConvertShort(command, bytes);
            // The appended NUL becomes a single zero byte ending the text; no checksum is added.
            bytes.AddRange(Encoding.UTF8.GetBytes(commandValue + '\0'));
            return bytes;
        }

        protected List<byte> EncodeCommand(int command, ushort commandValue)
        {
            List<byte> bytes = new List<byte>();
            ConvertShort(command, bytes);
            ConvertShort(commandValue, bytes);
            return bytes;
        }

        #endregion
    }
}
