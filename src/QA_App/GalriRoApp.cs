using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using GalriRo.Commands;

namespace QA_App
{
    /// <summary>
    /// Finds inverters and flashes their firmware through the controller transport. FindInverter
    /// and UpdateFlash run as thread pool callbacks and always set their DoneEvent.
    /// </summary>
    public class GalriRoApp
    {
        public delegate void delInverterFoundData(InverterInfo objInverterInfo);
        public delegate void delUpdateFlashStatus(string strIpAddress, string strVersion, int nProgress, string strStatus);

        #region Constants
        // As in GalriRo.Commands, a code's high byte counts the words that follow it.
        private const ushort GET_INVERTER_INFO_CMD = 0x10A;
        private const ushort INVERTER_INFO_RESPONSE_CMD = 0x13F8;
        private const ushort FLASH_BLOCK_CMD = 0x1251;
        private const ushort FLASH_BLOCK_RESPONSE_CMD = 0x2F9;
        // The flash response's status: the block was taken, or the last block completed the image.
        private const ushort FLASH_BLOCK_TAKEN = 0;
        private const ushort FLASH_IMAGE_TAKEN = 1;
        private const int FLASH_BLOCK_BYTES = 32;
        #endregion

        private readonly IControllerProtocolCommProvider m_objComm;
        private readonly CommandBase m_objFraming = new CommandBase();
        private readonly string m_strFirstAddress;
        private readonly string m_strLastAddress;
        private int m_nTransmitCounter;

        public event delInverterFoundData RaiseInverterFound;
        public event delUpdateFlashStatus RaiseUpdateFlashStatus;

        public GalriRoApp()
        {
            m_strFirstAddress = ConfigurationManager.AppSettings["InverterFirstAddress"];
            m_strLastAddress = ConfigurationManager.AppSettings["InverterLastAddress"];
            m_objComm = new ControllerProtocolCommProvider(int.Parse(ConfigurationManager.AppSettings["InverterPort"]));
        }

        /// <summary>
        /// Probes every address of the inverter range and returns those that answered, keyed by IP
        /// address.
        /// </summary>
        public Hashtable ScanEntireNetwork()
        {
            Hashtable tblInverters = new Hashtable();
            List<ManualResetEvent> doneEvents = new List<ManualResetEvent>();
            int nLast = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(IPAddress.Parse(m_strLastAddress).GetAddressBytes(), 0));

            for (int nAddress = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(IPAddress.Parse(m_strFirstAddress).GetAddressBytes(), 0));
                nAddress <= nLast; nAddress++)
            {
                FindInverterParams findParams = new FindInverterParams();
                findParams.IPAddress = new IPAddress(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(nAddress))).ToString();
                findParams.InverterTable = tblInverters;
                findParams.DoneEvent = new ManualResetEvent(false);
                doneEvents.Add(findParams.DoneEvent);
                ThreadPool.QueueUserWorkItem(new WaitCallback(FindInverter), findParams);
            }

            // Scan waits for this on the UI thread, so wait on one handle at a time, and let the
            // found events posted there run before Scan rebuilds its list from the table.
            foreach (ManualResetEvent doneEvent in doneEvents)
            {
                while (!doneEvent.WaitOne(100))
                {
                    Application.DoEvents();
                }
            }
            Application.DoEvents();
            return tblInverters;
        }

        /// <summary>
        /// Asks the inverter at the address who it is, and adds the answer to the table.
        /// </summary>
        public void FindInverter(object objParams)
        {
            FindInverterParams findParams = (FindInverterParams)objParams;
            try
            {
                InverterInfoReply reply = new InverterInfoReply();
                ushort[] response;
                if (!m_objComm.ControllerOpenSSLSocket(findParams.IPAddress))
                {
                    return;
                }
                bool bAnswered = SendCommand(findParams.IPAddress, new List<ushort> { GET_INVERTER_INFO_CMD }, out response)
                    && reply.ProcessCommand(new List<ushort>(response));
                m_objComm.ControllerCloseSSLSocket(findParams.IPAddress);
                if (bAnswered)
                {
                    reply.Info.IpAddress = findParams.IPAddress;
                    lock (findParams.InverterTable.SyncRoot)
                    {
                        findParams.InverterTable[findParams.IPAddress] = reply.Info;
                    }
                    RaiseInverterFound?.Invoke(reply.Info);
                }
            }
            finally
            {
                findParams.DoneEvent.Set();
            }
        }

        /// <summary>
        /// Sends the firmware image to the inverter in blocks, reporting the progress.
        /// </summary>
        public void UpdateFlash(object objParams)
        {
            FlashFirmwareParams flashParams = (FlashFirmwareParams)objParams;
            string strIpAddress = flashParams.IPAddress;
            try
            {
                if (flashParams.FWStream == null)
                {
                    RaiseFlashStatus(strIpAddress, "", 0, "No firmware image for this version");
                    return;
                }
                MemoryStream stream = new MemoryStream();
                flashParams.FWStream.CopyTo(stream);
                byte[] image = stream.ToArray();
                FirmwareHeader header = image.Length < FirmwareHeader.HEADER_LENGTH ? null : new FirmwareHeader(image);
                if (header == null || !header.Valid_Image || FirmwareHeader.HEADER_LENGTH + header.Length > image.Length)
                {
                    RaiseFlashStatus(strIpAddress, "", 0, "Invalid firmware image");
                    return;
                }

                string strVersion = String.Format("{0}.{1}", header.Major_Version, header.Minor_Version);
                RaiseFlashStatus(strIpAddress, strVersion, 0, "Connecting");
                if (!m_objComm.ControllerOpenSSLSocket(strIpAddress))
                {
                    RaiseFlashStatus(strIpAddress, strVersion, 0, "Inverter not responding");
                    return;
                }
                // The header and the program, padded with zeros to whole blocks.
                int nBlocks = (FirmwareHeader.HEADER_LENGTH + header.Length + FLASH_BLOCK_BYTES - 1) / FLASH_BLOCK_BYTES;
                byte[] blocks = new byte[nBlocks * FLASH_BLOCK_BYTES];
                Array.Copy(image, blocks, FirmwareHeader.HEADER_LENGTH + header.Length);
                for (int nBlock = 0; nBlock < nBlocks; nBlock++)
                {
                    List<ushort> command = new List<ushort> { FLASH_BLOCK_CMD, (ushort)nBlock };
                    for (int n = nBlock * FLASH_BLOCK_BYTES; n < (nBlock + 1) * FLASH_BLOCK_BYTES; n += 2)
                    {
                        command.Add((ushort)((blocks[n] << 8) | blocks[n + 1]));
                    }
                    ushort[] response;
                    ushort nExpected = nBlock == nBlocks - 1 ? FLASH_IMAGE_TAKEN : FLASH_BLOCK_TAKEN;
                    if (!SendCommand(strIpAddress, command, out response) || response.Length != 4
                        || response[1] != FLASH_BLOCK_RESPONSE_CMD || response[2] != nExpected)
                    {
                        RaiseFlashStatus(strIpAddress, strVersion, nBlock * 100 / nBlocks, "Inverter refused the image");
                        break;
                    }
                    RaiseFlashStatus(strIpAddress, strVersion, (nBlock + 1) * 100 / nBlocks,
                        nBlock == nBlocks - 1 ? "Flash Successful" : "Flashing");
                }
                m_objComm.ControllerCloseSSLSocket(strIpAddress);
            }
            finally
            {
                flashParams.DoneEvent.Set();
            }
        }

        private void RaiseFlashStatus(string strIpAddress, string strVersion, int nProgress, string strStatus)
        {
            RaiseUpdateFlashStatus?.Invoke(strIpAddress, strVersion, nProgress, strStatus);
        }

        /// <summary>
        /// Puts the transmit counter before the command and the checksum after it, sends it and
        /// checks the response's checksum.
        /// </summary>
        private bool SendCommand(string strIpAddress, List<ushort> command, out ushort[] response)
        {
            command.Insert(0, (ushort)Interlocked.Increment(ref m_nTransmitCounter));
            m_objFraming.AppendChecksum(command);
            return m_objComm.ControllerCmdWrite(strIpAddress, command.ToArray(), out response)
                && m_objComm.VerifyChecksum(response);
        }

        /// <summary>
        /// The "who are you" response: transmit counter, response code, firmware major and minor
        /// version, the model and the serial number as text in eight words each, and the checksum.
        /// </summary>
        private class InverterInfoReply : CommandBase
        {
            private const int RESPONSE_LENGTH = 21;
            private const int TEXT_WORDS = 8;

            public InverterInfo Info { get; private set; }

            public override bool ProcessCommand(List<ushort> command)
            {
                if (command.Count != RESPONSE_LENGTH || command[1] != INVERTER_INFO_RESPONSE_CMD)
                {
                    return false;
                }
                Info = new InverterInfo();
                Info.FwVersion = String.Format("{0}.{1}", command[2], command[3]);
                Info.Model = ProcessStringCommand(command.GetRange(4, TEXT_WORDS));
                Info.SerialNumber = ProcessStringCommand(command.GetRange(4 + TEXT_WORDS, TEXT_WORDS));
                return true;
            }
        }
    }
}
