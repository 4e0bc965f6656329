/*
 * Checks three parts on their own: the firmware header parsed from an embedded image,
 * XmlInverter.Copy, and the DHCP pool's fixed range and lease length.
 */
using System;
using System.IO;
using QA_App;
using Xunit;

namespace QA.Tests
{
    public class PartsTests
    {
        [Fact]
        public void FirmwareHeaderReadsTheShippedImage()
        {
            MemoryStream image = new MemoryStream();
            typeof(UpgradeWizard).Assembly.GetManifestResourceStream("GalriRo.FirmwareImages.PVMV4x.bin").CopyTo(image);
            FirmwareHeader header = new FirmwareHeader(image.ToArray());
            Assert.True(header.Valid_Image);
            Assert.Equal("PVMV4x", header.Name);
            Assert.Equal(new[] { 4, 2, 0 }, new[] { header.Major_Version, header.Minor_Version, header.Settings_Count });
            // Length counts the image bytes after the header, so it equals the whole image size
            // less HEADER_LENGTH.
            Assert.Equal(image.Length - FirmwareHeader.HEADER_LENGTH, header.Length);

            byte[] bytes = image.ToArray();
            // Zeroing byte 3 of the shipped image is enough to make the header report the image as
            // invalid.
            bytes[3] = 0;
            Assert.False(new FirmwareHeader(bytes).Valid_Image);
        }

        [Fact]
        public void CopyHalvesTheAcVoltageForInverterIds200To299()
        {
            XmlInverter source = new XmlInverter { ACVoltage = 0.2, DCVoltage = 0.5, SF_From_Inv = true };
            XmlInverter low = new XmlInverter { Id = 199 };
            XmlInverter high = new XmlInverter { Id = 200 };
            XmlInverter beyond = new XmlInverter { Id = 300 };
            low.Copy(source);
            high.Copy(source);
            beyond.Copy(source);
            // Only ids 200 through 299 get half the source's AC voltage, so 0.2 becomes 0.1; ids
            // 199 and 300 take it unchanged.
            Assert.Equal(new[] { 0.2, 0.1, 0.2 }, new[] { low.ACVoltage, high.ACVoltage, beyond.ACVoltage });
            Assert.Equal(0.5, high.DCVoltage);
            Assert.True(high.SF_From_Inv);
            // The other fields are copied as they are, while the target keeps its own Id.
            Assert.Equal(200, high.Id);
        }

        [Fact]
        public void DhcpPoolServesTheInverterRangeWithOneMinuteLeases()
        {
            PVMDHCPServer server = new PVMDHCPServer();
            Assert.Equal("192.168.1.2", server.StartAddress.ToString());
            Assert.Equal("192.168.1.20", server.EndAddress.ToString());
            Assert.Equal(TimeSpan.FromMinutes(1), server.LeaseDuration);
        }
    }
}
