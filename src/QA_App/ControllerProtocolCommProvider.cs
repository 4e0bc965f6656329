/*
 * Keeps one TLS stream per inverter address and exchanges framed word commands over it.
 * ControllerOpenSSLSocket must succeed for an address before ControllerCmdWrite can use it; until
 * then, and after ControllerCloseSSLSocket, writes for that address return false. The table of
 * streams is the only shared state, and it is read and changed under its own lock, while the I/O
 * runs outside that lock. All socket and TLS work runs on the calling thread: the connect is
 * polled, and the SslStream's asynchronous calls are awaited synchronously over InlineStream,
 * which completes them inline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using GalriRo.Commands;

namespace QA_App
{
    /// <summary>
    /// Talks to inverters over TLS, one connection per IP address. On the wire a request or a
    /// response is its word count followed by its words, each word high byte first.
    /// </summary>
    public class ControllerProtocolCommProvider : IControllerProtocolCommProvider
    {
        /// <summary>
        /// Poll below takes microseconds, hence the factor of 1000: 3000 ms becomes 3,000,000 µs.
        /// </summary>
        private const int CONNECT_TIMEOUT_MS = 3000;
        /// <summary>
        /// Applied to both receive and send; a read or write that runs past it fails with an
        /// IOException, which ControllerCmdWrite turns into false.
        /// </summary>
        private const int READ_TIMEOUT_MS = 10000;

        private readonly int m_nPort;
        /// <summary>
        /// Keyed by the address string exactly as callers pass it, so two spellings of one address
        /// make two entries.
        /// </summary>
        private readonly Dictionary<string, SslStream> m_tblConnections = new Dictionary<string, SslStream>();

        public ControllerProtocolCommProvider(int nPort)
        {
            m_nPort = nPort;
        }

        public bool ControllerOpenSSLSocket(string strIpAddress)
        {
            // Reopening replaces any connection already held for the address rather than leaving
            // it open.
            ControllerCloseSSLSocket(strIpAddress);
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                // Connects without the thread pool, which the callers may have filled: a
                // non-blocking connect, then a wait for it on this thread.
                socket.Blocking = false;
                try
                {
                    // On a non-blocking socket, a connect still under way reports WouldBlock or
                    // InProgress; those two are expected, and any other error goes to the outer
                    // catch.
                    socket.Connect(IPAddress.Parse(strIpAddress), m_nPort);
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.WouldBlock || e.SocketErrorCode == SocketError.InProgress)
                {
                }
                // A socket that becomes writable within the timeout has finished connecting, but a
                // refused connect also ends this way, so SO_ERROR must read zero as well.
                if (!socket.Poll(CONNECT_TIMEOUT_MS * 1000, SelectMode.SelectWrite)
                    || (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Error) != 0)
                {
                    socket.Close();
                    return false;
                }
                // Blocking mode is restored so that the timeouts set below govern the stream's
                // reads and writes.
                socket.Blocking = true;
                socket.ReceiveTimeout = READ_TIMEOUT_MS;
                socket.SendTimeout = READ_TIMEOUT_MS;
                // Inverters present self-signed certificates.
                SslStream stream = new SslStream(new InlineStream(new NetworkStream(socket, true)), false, (sender, certificate, chain, errors) => true);
                // The address serves as the target host name, and the stream is stored only after
                // the handshake succeeds, so a failed handshake leaves no entry.
                stream.AuthenticateAsClientAsync(strIpAddress).GetAwaiter().GetResult();
                lock (m_tblConnections)
                {
                    m_tblConnections[strIpAddress] = stream;
                }
                return true;
            }
            catch (Exception)
            {
                // Refused or a failed handshake: no inverter to talk to.
                socket.Close();
                return false;
            }
        }

        /// <summary>
        /// Removes the entry under the lock and closes it outside the lock, so a slow close does
        /// not hold up other addresses; returns false when nothing was open.
        /// </summary>
        public bool ControllerCloseSSLSocket(string strIpAddress)
        {
            SslStream stream;
            lock (m_tblConnections)
            {
                if (!m_tblConnections.TryGetValue(strIpAddress, out stream))
                {
                    return false;
                }
                m_tblConnections.Remove(strIpAddress);
            }
            // Closing the SslStream disposes InlineStream and then the NetworkStream that owns the
            // socket, so the socket closes too.
            stream.Close();
            return true;
        }

        /// <summary>
        /// Delegates to CommandBase.ValidateChecksum on a list copy of the words; the command tests
        /// show that an empty list reads as invalid.
        /// </summary>
        public bool VerifyChecksum(ushort[] resp)
        {
            return new CommandBase().ValidateChecksum(resp.ToList());
        }

        /// <summary>
        /// Sends one framed request and reads one framed reply, returning true only when the reply
        /// has at least one word and its first word matches the request's first word.
        /// </summary>
        public bool ControllerCmdWrite(string strIpAddress, ushort[] anCmdBuffer, out ushort[] anCmdResponse)
        {
            SslStream stream;
            anCmdResponse = null;
            lock (m_tblConnections)
            {
                if (!m_tblConnections.TryGetValue(strIpAddress, out stream))
                {
                    return false;
                }
            }
            try
            {
                List<byte> bytes = new List<byte>();
                // For example, the request {0x0109, 22195} goes out as its count 2 and then its
                // words, giving the bytes 00 02 01 09 56 B3 (22195 is 0x56B3).
                foreach (ushort word in new ushort[] { (ushort)anCmdBuffer.Length }.Concat(anCmdBuffer))
                {
                    bytes.Add((byte)(word >> 8));
                    bytes.Add((byte)word);
                }
                stream.WriteAsync(bytes.ToArray(), 0, bytes.Count).GetAwaiter().GetResult();

                // The reply's first two bytes give its word count, so a count of 3 means six more
                // bytes are read.
                byte[] count = ReadBytes(stream, 2);
                byte[] response = ReadBytes(stream, 2 * ((count[0] << 8) | count[1]));
                anCmdResponse = new ushort[response.Length / 2];
                for (int i = 0; i < anCmdResponse.Length; i++)
                {
                    anCmdResponse[i] = (ushort)((response[2 * i] << 8) | response[2 * i + 1]);
                }
                // The response echoes the request's transmit counter.
                return anCmdResponse.Length > 0 && anCmdResponse[0] == anCmdBuffer[0];
            }
            catch (IOException)
            {
                // EndOfStreamException from ReadBytes is an IOException, so a peer that closes
                // mid-reply also ends here, with anCmdResponse still null.
                return false;
            }
        }

        /// <summary>
        /// cmdType is not read; len trims the buffer, and a len past the buffer's end sends the
        /// whole buffer, because Take stops at the end.
        /// </summary>
        public bool ControllerCmdWrite(string strIpAddress, ushort[] anCmdBuffer, out ushort[] anCmdResponse, int cmdType, int len)
        {
            // Every command type goes on the wire the same way: its first len words.
            return ControllerCmdWrite(strIpAddress, anCmdBuffer.Take(len).ToArray(), out anCmdResponse);
        }

        private static byte[] ReadBytes(Stream stream, int nCount)
        {
            // Loops because one read may return fewer bytes than asked; a read of zero means the
            // peer closed, and it throws rather than return a short buffer. A count of zero
            // returns an empty array without reading.
            byte[] buffer = new byte[nCount];
            for (int nRead = 0; nRead < nCount; )
            {
                int n = stream.ReadAsync(buffer, nRead, nCount - nRead).GetAwaiter().GetResult();
                if (n == 0)
                {
                    throw new EndOfStreamException();
                }
                nRead += n;
            }
            return buffer;
        }
    
        /// <summary>
        /// Mono's SslStream runs every socket read of its blocking calls on the thread pool,
        /// which the callers of this class may have filled. This stream does its I/O on the
        /// calling thread, so that SslStream's asynchronous calls, awaited, need no pool thread.
        /// </summary>
        private class InlineStream : Stream
        {
            /// <summary>
            /// The NetworkStream this stream wraps; it is disposed along with this stream.
            /// </summary>
            private readonly Stream m_objInner;

            public InlineStream(Stream objInner)
            {
                m_objInner = objInner;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanWrite { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position
            {
                get { throw new NotSupportedException(); }
                set { throw new NotSupportedException(); }
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return m_objInner.Read(buffer, offset, count);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                m_objInner.Write(buffer, offset, count);
            }

            /// <summary>
            /// Runs the read now and hands back a task that has already finished, so awaiting it
            /// never waits on another thread; the cancellation token is not consulted.
            /// </summary>
            public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                return Task.FromResult(m_objInner.Read(buffer, offset, count));
            }

            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
            {
                m_objInner.Write(buffer, offset, count);
                return Task.FromResult(0);
            }

            /// <summary>
            /// Writes go straight through to the inner stream, so nothing is buffered here to
            /// flush.
            /// </summary>
            public override Task FlushAsync(CancellationToken cancellationToken)
            {
                return Task.FromResult(0);
            }

            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                throw new NotSupportedException();
            }

            public override void SetLength(long value)
            {
                throw new NotSupportedException();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    m_objInner.Dispose();
                }
                base.Dispose(disposing);
            }
        }
    }
}
