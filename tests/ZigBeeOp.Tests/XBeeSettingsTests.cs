/*
 * Feeds an XBee object the replies a module gives to its settings queries. Once they arrive as
 * carriage-return-separated AT mode text, and once as API mode AT command response frame data. The
 * test checks the parsed settings, the AT string built to write settings back, and the inputs the
 * parsers refuse.
 */
using System;
using System.Text;
using Xunit;
using ZigBeeOp.Data;
using ZigBeeOp.ZigBee;

namespace ZigBeeOp.Tests
{
    /// <summary>
    /// A module's settings read in AT mode and in API mode, and the commands that write them.
    /// </summary>
    public class XBeeSettingsTests
    {
        [Fact]
        public void AtRepliesFillTheSettings()
        {
            XBee xbee = new XBee();
            // Each CR-ended reply fills the next queried setting in order. One reply is ERROR,
            // which does not fail the parse, and CH comes out empty.
            byte[] replies = Encoding.ASCII.GetBytes("0\rFFFF\r7\r3332\rNODE\r2170\r13A200\r40A1B2C3\r0\rERROR\r1\r");
            Assert.True(xbee.ParseQueryResultAT(replies));
            // A BD reply of 7 maps to br_115200.
            Assert.Equal(XBee.emBaudrate.br_115200, xbee.Baudrate);
            Assert.Equal("NODE", xbee.NI);
            Assert.Equal("40A1B2C3", xbee.SL);
            Assert.Equal("", xbee.CH);
            // Only DH, DL, BD, ID, NI and AP appear in the write-back string, each as an AT
            // command followed by its value and CR.
            Assert.Equal("ATDH0\rATDLFFFF\rATBD7\rATID3332\rATNINODE\rATAP1\r", xbee.GetATUpdateString());
            // Three replies are too few for the full query, so parsing returns false.
            Assert.False(new XBee().ParseQueryResultAT(Encoding.ASCII.GetBytes("0\rFFFF\r7\r")));
        }

        static bool Response(XBee xbee, string command, string parameter)
        {
            // Builds the frame data with no start byte, length or checksum. It consists of type
            // 88, frame id 01, the two-letter command as hex, status 00, then the parameter bytes.
            byte[] data = CommonData.GetBytesFromHexString("88 01 " + CommonData.GetViewString(Encoding.ASCII.GetBytes(command), emViewFormat.Hex) + " 00 " + parameter);
            return xbee.ParseQueryResultAPI(data);
        }

        [Fact]
        public void ApiResponsesFillTheSettings()
        {
            XBee xbee = new XBee();
            Assert.True(Response(xbee, "BD", "00 00 00 07"));
            // The 8-byte ID parameter is shown without its leading zero bytes as "3332". The MY
            // reply 00 00 likewise becomes "0".
            Assert.True(Response(xbee, "ID", "00 00 00 00 00 00 33 32"));
            Assert.True(Response(xbee, "NI", "4E 4F 44 45"));
            Assert.True(Response(xbee, "VR", "21 70"));
            Assert.True(Response(xbee, "SH", "00 13 A2 00"));
            Assert.True(Response(xbee, "SL", "40 A1 B2 C3"));
            Assert.True(Response(xbee, "MY", "00 00"));
            Assert.True(Response(xbee, "AP", "01"));
            Assert.Equal(XBee.emBaudrate.br_115200, xbee.Baudrate);
            Assert.Equal("3332", xbee.PanID);
            Assert.Equal("NODE", xbee.NI);
            Assert.Equal("2170", xbee.FirmwareID);
            Assert.Equal("13A200", xbee.SH);
            Assert.Equal("40A1B2C3", xbee.SL);
            Assert.Equal("0", xbee.MY);
            Assert.Equal("1", xbee.AP);
            // The parser returns false both for a CH response and for data whose first byte is not
            // 88.
            Assert.False(Response(xbee, "CH", "0C"));
            Assert.False(xbee.ParseQueryResultAPI(CommonData.GetBytesFromHexString("8A 06 00 00 00")));
        }
    }
}
