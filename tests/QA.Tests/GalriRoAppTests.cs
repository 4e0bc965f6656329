/*
 * Drives firmware flashing and inverter discovery against inverters listed to Inverters as
 * address, model, serial and version strings. Each Flash run records every status event as its
 * version, progress and text. Both helpers require the done event to be set already when the call
 * returns, so UpdateFlash and FindInverter must finish their work before returning.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using QA_App;
using Xunit;

namespace QA.Tests
{
    public class GalriRoAppTests
    {
        private static List<string> Flash(string address, Stream image)
        {
            GalriRoApp app = new GalriRoApp();
            List<string> statuses = new List<string>();
            app.RaiseUpdateFlashStatus += (ip, version, progress, status) => statuses.Add(version + " " + progress + " " + status);
            FlashFirmwareParams flashParams = new FlashFirmwareParams { IPAddress = address, FWStream = image, DoneEvent = new ManualResetEvent(false) };
            app.UpdateFlash(flashParams);
            Assert.True(flashParams.DoneEvent.WaitOne(0));
            return statuses;
        }

        private static InverterInfo Find(string address)
        {
            FindInverterParams findParams = new FindInverterParams { IPAddress = address, InverterTable = new Hashtable(), DoneEvent = new ManualResetEvent(false) };
            new GalriRoApp().FindInverter(findParams);
            Assert.True(findParams.DoneEvent.WaitOne(0));
            // The table is keyed by address; an address that never answered has no entry, and the
            // as cast then gives null.
            return findParams.InverterTable[address] as InverterInfo;
        }

        [Fact]
        public void FlashReachesSuccessAndTheInverterReportsTheNewVersion()
        {
            using (new Inverters("127.0.0.10 PVM-3000 SN10010 1.0"))
            {
                Stream image = typeof(GalriRoApp).Assembly.GetManifestResourceStream("GalriRo.FirmwareImages.PVMV1x.bin");
                List<string> statuses = Flash("127.0.0.10", image);
                // The last status shows the image's version, 1.9, at progress 100, and a later
                // find reads that version back from the inverter.
                Assert.Equal("1.9 100 Flash Successful", statuses[statuses.Count - 1]);
                InverterInfo inverter = Find("127.0.0.10");
                Assert.Equal(new[] { "PVM-3000", "SN10010", "127.0.0.10", "1.9" },
                    new[] { inverter.Model, inverter.SerialNumber, inverter.IpAddress, inverter.FwVersion });
            }
        }

        [Fact]
        public void FlashFailsWithoutAnImageOrWithABadOne()
        {
            using (new Inverters("127.0.0.11 PVM-3000 SN10011 5.0"))
            {
                // A missing image and a 64-byte blank image each yield a single status with an
                // empty version and zero progress, and the inverter keeps 5.0.
                Assert.Equal(new[] { " 0 No firmware image for this version" }, Flash("127.0.0.11", null));
                Assert.Equal(new[] { " 0 Invalid firmware image" }, Flash("127.0.0.11", new MemoryStream(new byte[64])));
                Assert.Equal("5.0", Find("127.0.0.11").FwVersion);
            }
        }

        [Fact]
        public void FlashAndFindFailWhereNoInverterAnswers()
        {
            Stream image = typeof(GalriRoApp).Assembly.GetManifestResourceStream("GalriRo.FirmwareImages.PVMV4x.bin");
            // Nothing answers at this address, so the second status reports the inverter as not
            // responding, with the image's version 4.2.
            Assert.Equal("4.2 0 Inverter not responding", Flash("127.0.0.12", image)[1]);
            Assert.Null(Find("127.0.0.12"));
        }
    }
}
