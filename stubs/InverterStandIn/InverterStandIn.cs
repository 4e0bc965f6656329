// Stand-in for an inverter, the device that the firmware update wizard talks to; no real one is
// on these machines. It listens with TLS on the address and port it is given, answers "who are
// you" from the model, serial number and firmware version it is given, and takes a firmware
// image in blocks, after which it reports the image's version.
// Usage: mono InverterStandIn.exe ADDRESS PORT MODEL SERIAL MAJOR.MINOR
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using GalriRo.Commands;

namespace InverterStandIn
{
    internal class Inverter
    {
        private const ushort GET_INVERTER_INFO_CMD = 0x10A;
        private const ushort INVERTER_INFO_RESPONSE_CMD = 0x13F8;
        private const ushort FLASH_BLOCK_CMD = 0x1251;
        private const ushort FLASH_BLOCK_RESPONSE_CMD = 0x2F9;
        private const ushort BLOCK_TAKEN = 0;
        private const ushort IMAGE_TAKEN = 1;
        private const ushort REFUSED = 2;
        private const int BLOCK_BYTES = 32;
        private const int HEADER_BYTES = 32;
        private const int MAX_PROGRAM_BYTES = 4 * 1024 * 1024;
        private static readonly byte[] MAGIC = { 0xc7, 0x0f, 0xc8, 0x7b };

        private readonly string model;
        private readonly string serial;
        private readonly CommandBase framing = new CommandBase();
        private readonly X509Certificate2 certificate;
        private ushort major;
        private ushort minor;
        // The image being received, and the next block expected.
        private byte[] image;
        private int nextBlock;

        public Inverter(string model, string serial, string version)
        {
            this.model = model;
            this.serial = serial;
            string[] parts = version.Split('.');
            major = ushort.Parse(parts[0]);
            minor = ushort.Parse(parts[1]);
            certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "inverter.pfx"), "inverter");
        }

        public static void Main(string[] args)
        {
            new Inverter(args[2], args[3], args[4]).Listen(IPAddress.Parse(args[0]), int.Parse(args[1]));
        }

        /// <summary>
        /// Listens on the address and port, serving each connection on a thread of its own.
        /// </summary>
        private void Listen(IPAddress address, int port)
        {
            TcpListener listener = new TcpListener(address, port);
            listener.Start();
            Console.WriteLine("Inverter {0} listening on {1}:{2}", serial, address, port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                using (SslStream stream = new SslStream(client.GetStream()))
                {
                    stream.AuthenticateAsServer(certificate);
                    ushort[] request;
                    while ((request = ReadWords(stream)) != null)
                    {
                        List<ushort> response = Answer(new List<ushort>(request));
                        if (response == null)
                        {
                            return;
                        }
                        framing.AppendChecksum(response);
                        WriteWords(stream, response);
                    }
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// The response to a request, without its checksum; null for a request it does not know.
        /// </summary>
        private List<ushort> Answer(List<ushort> request)
        {
            if (request.Count < 3 || !framing.ValidateChecksum(request))
            {
                return null;
            }
            lock (this)
            {
                if (request[1] == GET_INVERTER_INFO_CMD)
                {
                    List<ushort> response = new List<ushort> { request[0], INVERTER_INFO_RESPONSE_CMD, major, minor };
                    response.AddRange(TextWords(model));
                    response.AddRange(TextWords(serial));
                    return response;
                }
                if (request[1] == FLASH_BLOCK_CMD && request.Count == 4 + BLOCK_BYTES / 2)
                {
                    return new List<ushort> { request[0], FLASH_BLOCK_RESPONSE_CMD, TakeBlock(request) };
                }
                return null;
            }
        }

        /// <summary>
        /// Takes one block of a firmware image. The first block holds the header, whose magic and
        /// program length must be right; blocks must come in order. When the image is whole, its
        /// version becomes this inverter's.
        /// </summary>
        private ushort TakeBlock(List<ushort> request)
        {
            int block = request[2];
            byte[] data = new byte[BLOCK_BYTES];
            for (int i = 0; i < BLOCK_BYTES; i += 2)
            {
                data[i] = (byte)(request[3 + i / 2] >> 8);
                data[i + 1] = (byte)request[3 + i / 2];
            }
            if (block == 0)
            {
                int length = BitConverter.ToInt32(data, 22);
                bool magic = data[0] == MAGIC[0] && data[1] == MAGIC[1] && data[2] == MAGIC[2] && data[3] == MAGIC[3];
                image = magic && length > 0 && length <= MAX_PROGRAM_BYTES ? new byte[HEADER_BYTES + length] : null;
                nextBlock = 0;
            }
            if (image == null || block != nextBlock)
            {
                image = null;
                return REFUSED;
            }
            Array.Copy(data, 0, image, block * BLOCK_BYTES, Math.Min(BLOCK_BYTES, image.Length - block * BLOCK_BYTES));
            nextBlock++;
            if (nextBlock * BLOCK_BYTES < image.Length)
            {
                return BLOCK_TAKEN;
            }
            major = image[20];
            minor = image[21];
            image = null;
            return IMAGE_TAKEN;
        }

        /// <summary>
        /// Text as eight words, two characters each, low byte first, padded with NULs.
        /// </summary>
        private static IEnumerable<ushort> TextWords(string text)
        {
            byte[] bytes = new byte[16];
            Encoding.UTF8.GetBytes(text, 0, Math.Min(text.Length, 16), bytes, 0);
            for (int i = 0; i < bytes.Length; i += 2)
            {
                yield return (ushort)(bytes[i] | bytes[i + 1] << 8);
            }
        }

        /// <summary>
        /// A word count and then the words, high byte first; null at the end of the stream.
        /// </summary>
        private static ushort[] ReadWords(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            byte[] count = reader.ReadBytes(2);
            if (count.Length < 2)
            {
                return null;
            }
            byte[] bytes = reader.ReadBytes(2 * (count[0] << 8 | count[1]));
            ushort[] words = new ushort[bytes.Length / 2];
            for (int i = 0; i < words.Length; i++)
            {
                words[i] = (ushort)(bytes[2 * i] << 8 | bytes[2 * i + 1]);
            }
            return words;
        }

        private static void WriteWords(Stream stream, List<ushort> words)
        {
            words.Insert(0, (ushort)words.Count);
            byte[] bytes = new byte[2 * words.Count];
            for (int i = 0; i < words.Count; i++)
            {
                bytes[2 * i] = (byte)(words[i] >> 8);
                bytes[2 * i + 1] = (byte)words[i];
            }
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
