/*
 * Checks the command classes against the exact words and bytes they put on the wire and the
 * replies they accept. Requests are compared word for word or byte for byte. Replies are built
 * with WithChecksum, so they pass the checksum check unless a test alters them afterwards. Trip
 * point commands travel as words, while proxy and NTP commands travel as bytes, and the get
 * replies for those fill the ProxyModel or NtpModel handed to the command.
 */
using System.Collections.Generic;
using System.Linq;
using GalriRo.Commands;
using GalriRo.Commands.NTP;
using GalriRo.Model;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QA.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// A command whose word list the test sets directly, so that GetByteCommand and
        /// CommandLength can be tried on any words.
        /// </summary>
        private class WordsCommand : CommandBase
        {
            public List<ushort> Words;
            public override List<ushort> CreateCommand() { return Words; }
        }

        /// <summary>
        /// Appends the checksum with the same CommandBase code the commands validate with, so the
        /// tests hold whatever the checksum algorithm is.
        /// </summary>
        private static List<ushort> WithChecksum(params ushort[] words)
        {
            List<ushort> list = words.ToList();
            new CommandBase().AppendChecksum(list);
            return list;
        }

        [Fact]
        public void TripPointRequestsCarryTheCodeScaledValuesAndChecksum()
        {
            Assert.Equal(new ushort[] { 0x109, 22195 }, new ACVoltageTripPoints().CreateGetCommand());
            List<ushort> set = new ACVoltageTripPoints(264, 270, 211, 200, "127.0.0.1").CreateSetCommand();
            // Each voltage is sent multiplied by 108, so 264 becomes 28512, and the set request
            // ends with a checksum.
            Assert.Equal(WithChecksum(0x508, 264 * 108, 270 * 108, 211 * 108, 200 * 108), set);
        }

        [Fact]
        public void TripPointReplyFillsTheFourValuesInOrder()
        {
            ACVoltageTripPoints tripPoints = new ACVoltageTripPoints();
            // The reply carries the same scaled words after its code, and the command reads them
            // back as 264, 270, 211 and 200, in reply order.
            Assert.True(tripPoints.ProcessCommand(WithChecksum(0x5F6, 264 * 108, 270 * 108, 211 * 108, 200 * 108)));
            Assert.Equal(new[] { 264, 270, 211, 200 },
                new[] { tripPoints.UnScaledVrmsHigh, tripPoints.UnScaledVrmsHigh2, tripPoints.UnScaledVrmsLow, tripPoints.UnScaledVrmsLow2 });
        }

        [Fact]
        public void TripPointReplyIsRefusedOnBadChecksumCodeOrLength()
        {
            List<ushort> badChecksum = WithChecksum(0x5F6, 1, 2, 3, 4);
            // Index 5 is the checksum, after the code and the four values; raising it by one must
            // fail the check.
            badChecksum[5]++;
            Assert.False(new ACVoltageTripPoints().ProcessCommand(badChecksum));
            // A wrong reply code, three values instead of four, and an empty list are each refused
            // as well.
            Assert.False(new ACVoltageTripPoints().ProcessCommand(WithChecksum(0x5F7, 1, 2, 3, 4)));
            Assert.False(new ACVoltageTripPoints().ProcessCommand(WithChecksum(0x5F6, 1, 2, 3)));
            Assert.False(new ACVoltageTripPoints().ProcessCommand(new List<ushort>()));
        }

        [Fact]
        public void TripPointSetReplyReadsFalseOnlyForAGoodReply()
        {
            ACVoltageTripPoints tripPoints = new ACVoltageTripPoints();
            // ProcessSetCommand returns false only for the well-formed reply, which is code 0x2F7
            // with one data word and a valid checksum. An extra word, another code, or a last word
            // that is not the checksum each give true.
            Assert.False(tripPoints.ProcessSetCommand(WithChecksum(0x2F7, 0)));
            Assert.True(tripPoints.ProcessSetCommand(WithChecksum(0x2F7, 0, 0)));
            Assert.True(tripPoints.ProcessSetCommand(WithChecksum(0x2F8, 0)));
            Assert.True(tripPoints.ProcessSetCommand(new List<ushort> { 0x2F7, 0, 0 }));
        }

        [Fact]
        public void GetRequestsAreTheStateCodeAloneHighByteFirst()
        {
            ProxyModel proxy = new ProxyModel();
            NtpModel ntp = new NtpModel();
            // Each get request is just its two-byte code, with no checksum and no payload.
            Assert.Equal(new byte[] { 0x91, 0x9A }, new GetProxyHostCommand(proxy).GetByteCommand());
            Assert.Equal(new byte[] { 0x91, 0x9B }, new GetProxyPortCommand(proxy).GetByteCommand());
            Assert.Equal(new byte[] { 0x91, 0xB9 }, new GetProxyTypeCommand(proxy).GetByteCommand());
            Assert.Equal(new byte[] { 0x91, 0x9C }, new GetProxyUserCommand(proxy).GetByteCommand());
            Assert.Equal(new byte[] { 0x91, 0xA1 }, new GetNTPServer1Command(ntp).GetByteCommand());
            Assert.Equal(new byte[] { 0x91, 0xA2 }, new GetNTPServer2Command(ntp).GetByteCommand());
            Assert.Equal(new byte[] { 0x91, 0xA3 }, new GetNTPSourceCommand(ntp).GetByteCommand());
        }

        [Fact]
        public void ProxyAndNtpCommandsSayTheyAreSentAsBytes()
        {
            ProxyModel proxy = new ProxyModel();
            NtpModel ntp = new NtpModel();
            ICommCommand[] commands =
            {
                new GetProxyHostCommand(proxy), new GetProxyPortCommand(proxy), new GetProxyTypeCommand(proxy),
                new GetProxyUserCommand(proxy), new SetProxyPortCommand(proxy), new SetProxyUserCommand(proxy),
                new SetProxyPasswordCommand(proxy), new GetNTPServer1Command(ntp), new GetNTPServer2Command(ntp),
                new GetNTPSourceCommand(ntp), new SetNTPServer2Command(ntp), new SetNTPSourceCommand(ntp)
            };
            Assert.All(commands, command => Assert.True(command.HasByteCommand));
            // Trip point commands go out as words, so they report no byte form.
            Assert.False(((ICommCommand)new ACVoltageTripPoints()).HasByteCommand);
        }

        [Fact]
        public void SetRequestsAppendTextWithANulOrTheValue()
        {
            ProxyModel proxy = new ProxyModel { ProxyPort = 8080, User = "ops", Password = "pw" };
            NtpModel ntp = new NtpModel { NtpServer2 = "ntp", UseNtp = 1 };
            // 8080 is 0x1F90, sent high byte first as 0x1F then 0x90. Text goes as its characters
            // followed by one NUL, and the NTP source goes as the word 0x0001.
            Assert.Equal(new byte[] { 0x91, 0x95, 0x1F, 0x90 }, new SetProxyPortCommand(proxy).GetByteCommand());
            Assert.Equal(new byte[] { 0x91, 0x96, (byte)'o', (byte)'p', (byte)'s', 0 }, new SetProxyUserCommand(proxy).GetByteCommand());
            Assert.Equal(new byte[] { 0x91, 0x97, (byte)'p', (byte)'w', 0 }, new SetProxyPasswordCommand(proxy).GetByteCommand());
            Assert.Equal(new byte[] { 0x91, 0x9F, (byte)'n', (byte)'t', (byte)'p', 0 }, new SetNTPServer2Command(ntp).GetByteCommand());
            Assert.Equal(new byte[] { 0x91, 0xA0, 0x00, 0x01 }, new SetNTPSourceCommand(ntp).GetByteCommand());
        }

        [Fact]
        public void GetRepliesFillTheModels()
        {
            ProxyModel proxy = new ProxyModel();
            NtpModel ntp = new NtpModel();
            // "proxy.lan" read low byte first, padded with NULs.
            List<ushort> host = new List<ushort> { 0x7270, 0x786F, 0x2E79, 0x616C, 0x006E, 0x0000 };
            // The text ends at its first NUL, so the zero bytes after it add nothing.
            Assert.True(new GetProxyHostCommand(proxy).ProcessCommand(host));
            Assert.True(new GetProxyUserCommand(proxy).ProcessCommand(new List<ushort> { 0x706F, 0x0073 }));
            // The port word is read byte-swapped: 0x901F yields 0x1F90, which is 8080.
            Assert.True(new GetProxyPortCommand(proxy).ProcessCommand(new List<ushort> { 0x901F }));
            Assert.True(new GetProxyTypeCommand(proxy).ProcessCommand(new List<ushort> { 0x0302 }));
            Assert.Equal("proxy.lan", proxy.ProxyHost);
            Assert.Equal("ops", proxy.User);
            // A two-byte character within one word, then across two.
            Assert.True(new GetProxyUserCommand(proxy).ProcessCommand(new List<ushort> { 0x6F5A, 0xA9C3 }));
            Assert.Equal("Zo\u00e9", proxy.User);
            Assert.True(new GetProxyUserCommand(proxy).ProcessCommand(new List<ushort> { 0xC36E, 0x00A9 }));
            Assert.Equal("n\u00e9", proxy.User);
            Assert.Equal(8080, proxy.ProxyPort);
            Assert.Equal(3, proxy.ProxyType);

            Assert.True(new GetNTPServer1Command(ntp).ProcessCommand(new List<ushort> { 0x6E61, 0x0000 }));
            // A reply with no NUL ends the text at its last byte, which gives two characters from
            // one word.
            Assert.True(new GetNTPServer2Command(ntp).ProcessCommand(new List<ushort> { 0x6262 }));
            Assert.True(new GetNTPSourceCommand(ntp).ProcessCommand(new List<ushort> { 0x0100, 0x0200 }));
            Assert.Equal("an", ntp.NtpServer1);
            Assert.Equal("bb", ntp.NtpServer2);
            Assert.Equal(1, ntp.UseNtp);
        }

        [Fact]
        public void ByteCommandTakesItsLengthFromTheFirstWordUnlessSet()
        {
            WordsCommand command = new WordsCommand { Words = WithChecksum(0x508, 1, 2, 3, 4) };
            command.Words.Add(0xFFFF);
            // The list holds seven words, but only six words, twelve bytes, go out. The count does
            // not follow the list's length, so the appended 0xFFFF is dropped.
            Assert.Equal(12, command.GetByteCommand().Count);
            Assert.Equal(new byte[] { 0x05, 0x08 }, command.GetByteCommand().Take(2));
            // Once CommandLength is set, exactly that many words are sent.
            command.CommandLength = 2;
            Assert.Equal(new byte[] { 0x05, 0x08, 0x00, 0x01 }, command.GetByteCommand());
            // An empty list fails validation.
            Assert.False(command.ValidateChecksum(new List<ushort>()));
        }
    }
}
