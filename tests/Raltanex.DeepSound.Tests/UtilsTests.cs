/*
 * Unit tests for the Raltanex.Utils helpers: AES round trips, signing and verifying XML tickets,
 * picking unused file names, nibble and hex conversions, substring search, and splitting or
 * joining interleaved stereo samples. Only the ticket test reads files, a key pair from the Data
 * folder beside the test assembly.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Raltanex.Utils;
using Raltanex.Utils.Security;
using Xunit;

namespace Raltanex.DeepSound.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void AesDecryptsWithTheKeyAndFailsWithAnother()
        {
            byte[] key = Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef");
            // Longer than 16 bytes, so the data spans more than one AES block.
            byte[] data = Encoding.UTF8.GetBytes("secret data that spans more than one block");

            byte[] encrypted = AESUtils.EncryptData(data, key);

            Assert.NotEqual(data, encrypted);
            Assert.Equal(data, AESUtils.DecryptData(encrypted, key));
            byte[] wrongKey = Encoding.ASCII.GetBytes("fedcba9876543210fedcba9876543210");
            // ThrowsAny passes for CryptographicException or any type derived from it.
            Assert.ThrowsAny<CryptographicException>(() => AESUtils.DecryptData(encrypted, wrongKey));
        }

        [Fact]
        public void ReliableTicketVerifiesItsSignatureAndRefusesChangedData()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            // The .pfx holds the private key used for signing, opened with the password "test";
            // the .cer holds the certificate used for verifying.
            byte[] pfx = File.ReadAllBytes(Path.Combine(folder, "ticket.pfx"));
            byte[] cer = File.ReadAllBytes(Path.Combine(folder, "ticket.cer"));
            XDocument ticket = XDocument.Parse("<Ticket><ReliableData><User>Ann</User><Days>30</Days></ReliableData><Signature /></Ticket>");
            ReliableTicket reliableTicket = new ReliableTicket();

            reliableTicket.SignTicket(ticket, pfx, "test");

            // When the signature matches, VerifyTicket returns the signed data, whose User child
            // is read here.
            Assert.Equal("Ann", reliableTicket.VerifyTicket(ticket, cer).Element("User").Value);
            ticket.Root.Element("ReliableData").Element("Days").Value = "3000";
            // A changed signed value makes verification give null rather than throw.
            Assert.Null(reliableTicket.VerifyTicket(ticket, cer));
            ticket.Root.Add(new XElement("Signature"));
            // A second Signature element makes it throw; Assert.Throws requires exactly Exception,
            // not a subclass.
            Assert.Throws<Exception>(() => reliableTicket.VerifyTicket(ticket, cer));

            // Attributes and CDATA sections are signed too.
            ticket = XDocument.Parse("<Ticket><ReliableData><User Level=\"1\"><![CDATA[Ann]]></User></ReliableData><Signature /></Ticket>");
            reliableTicket.SignTicket(ticket, pfx, "test");
            Assert.NotNull(reliableTicket.VerifyTicket(ticket, cer));
            // A changed attribute fails verification; after restoring it, a changed CDATA text
            // fails too.
            ticket.Root.Element("ReliableData").Element("User").SetAttributeValue("Level", "9");
            Assert.Null(reliableTicket.VerifyTicket(ticket, cer));
            ticket.Root.Element("ReliableData").Element("User").SetAttributeValue("Level", "1");
            ((XCData)ticket.Root.Element("ReliableData").Element("User").FirstNode).Value = "Bob";
            Assert.Null(reliableTicket.VerifyTicket(ticket, cer));
        }

        [Fact]
        public void UniqueFileNamesSkipTakenNames()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string file = Path.Combine(folder, "song.wav");
                // A free name comes back unchanged.
                Assert.Equal(file, FileUtils.GetUniqueFileName(file));
                File.WriteAllText(file, "");
                File.WriteAllText(Path.Combine(folder, "song(1).wav"), "");
                // song.wav and song(1).wav are taken, so the counter moves on to (2).
                Assert.Equal(Path.Combine(folder, "song(2).wav"), FileUtils.GetUniqueFileName(file));

                // Any extension takes the name.
                File.WriteAllText(Path.Combine(folder, "secret.flac"), "");
                // secret.flac blocks secret.wav because only the name without its extension is
                // compared.
                Assert.Equal(Path.Combine(folder, "secret(1).wav"), FileUtils.GetUniqueFileNameWithoutExtension(Path.Combine(folder, "secret.wav")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void NibblesAndHexRoundTrip()
        {
            byte[] data = { 0xAB, 0x01, 0xF0 };

            byte[] nibbles = ArrayTools.GetHalfByteDataFromBytes(data);

            // High nibble first: 0xAB becomes 0x0A, 0x0B.
            Assert.Equal(new byte[] { 0x0A, 0x0B, 0x00, 0x01, 0x0F, 0x00 }, nibbles);
            Assert.Equal(data, ArrayTools.GetBytesFromHalfBytes(nibbles));
            // Upper-case hex with no separator; HexaStringToByteArray is given the separator,
            // StringValuesToByteArray reads pairs without one.
            Assert.Equal("AB01F0", ArrayTools.ByteArrayToHexaString(data));
            Assert.Equal(data, ArrayTools.HexaStringToByteArray("AB-01-F0", '-'));
            Assert.Equal(data, ArrayTools.StringValuesToByteArray("AB01F0"));
        }

        [Fact]
        public void NthIndexOfListsEveryMatch()
        {
            // Matches start at 0 and 3; an empty pattern gives no matches.
            Assert.Equal(new[] { 0, 3 }, ArrayTools.NthIndexOf("abcabc", "abc"));
            Assert.Empty(ArrayTools.NthIndexOf("abcabc", ""));
        }

        [Fact]
        public void StereoSplitAndJoin()
        {
            short[] stereo = { 1, -1, 2, -2, short.MaxValue, short.MinValue };

            Tuple<short[], short[]> channels = WaveTools.SplitShortBufferStereo(stereo);

            // Even indices are the first channel, odd ones the second.
            Assert.Equal(new short[] { 1, 2, short.MaxValue }, channels.Item1);
            Assert.Equal(new short[] { -1, -2, short.MinValue }, channels.Item2);
            Assert.Equal(stereo, WaveTools.JoinShortBufferStereo(channels.Item1, channels.Item2));
            // The extremes short.MaxValue and short.MinValue survive conversion to bytes and back.
            Assert.Equal(stereo, WaveTools.WaveBufferToShortBuffer(WaveTools.ShortBufferToWaveBuffer(stereo)));
            // Channels of unequal length throw ArgumentException.
            Assert.Throws<ArgumentException>(() => WaveTools.JoinShortBufferStereo(new short[1], new short[2]));
        }
    }
}
