/*
 * Checks the API frame layer against fixed bytes. The command helpers must give exact frames, and
 * GetValidData must take whole frames out of a growing byte list. APIDataParser must print decoded
 * detail for known frame types and a diagnosis for broken input, and an AT command response must
 * decode into its fields.
 */
using System;
using System.Collections;
using Xunit;
using ZigBeeOp.Data;
using ZigBeeOp.ZigBee;

namespace ZigBeeOp.Tests
{
    /// <summary>
    /// Building, finding and decoding XBee API frames.
    /// </summary>
    public class ApiFrameTests
    {
        static byte[] Bytes(string hex)
        {
            return CommonData.GetBytesFromHexString(hex);
        }

        /// <summary>
        /// Wraps frame data in a full frame through ApiFrame, so each test can state only the
        /// frame-type byte and what follows it.
        /// </summary>
        static byte[] Frame(string apiData)
        {
            ApiFrame frame = new ApiFrame();
            frame.ApiData = Bytes(apiData);
            return frame.CommonData.Content;
        }

        [Fact]
        public void CommandFramesHaveTheirLayouts()
        {
            // A full frame is 7E, a two-byte length, the data, and then 0xFF minus the low byte of
            // the data's sum: 08+01+4E+49 = 0xA0, so the checksum is 0xFF-0xA0 = 0x5F. With the
            // parameters 41 42 the sum is 0x123, and 0xFF-0x23 = 0xDC.
            Assert.Equal("7E 00 04 08 01 4E 49 5F", ZigBeeHelpFunc.GetATCommandData("NI").GetHexString());
            Assert.Equal("7E 00 06 08 01 4E 49 41 42 DC", ZigBeeHelpFunc.GetATCommandData("NI", "41 42").GetHexString());
            // Frame type 09, frame ID 5, the command "ID" as ASCII 49 44, then the parameter
            // bytes.
            Assert.Equal(Bytes("09 05 49 44 12 34"), new ATCommandQueueParameterValueData("ID", "12 34", 5).ApiData);
            RemoteATCommand remote = new RemoteATCommand("D0", 1, new ZigBeeAddress("13A200", "40A1B2C3"), 2, "05");
            // After 17 and frame ID 01, the address parts "13A200" and "40A1B2C3" fill eight bytes
            // as 00 13 A2 00 40 A1 B2 C3. FF FE follows, then the options byte 02 from the fourth
            // argument, the command "D0" as 44 30, and the parameter 05.
            Assert.Equal(Bytes("17 01 00 13 A2 00 40 A1 B2 C3 FF FE 02 44 30 05"), remote.ApiData);
        }

        [Fact]
        public void ValidFramesAreTakenOutOfAByteStream()
        {
            // The stream has two stray bytes, then a frame whose checksum 00 should be 5F, then a
            // valid frame, then the start of a frame that is cut off.
            ArrayList stream = new ArrayList(Bytes("01 02 7E 00 04 08 01 4E 49 00"));
            stream.AddRange(Frame("08 01 4E 49"));
            stream.AddRange(Bytes("7E 00 04 08"));
            Assert.Equal(Frame("08 01 4E 49"), ZigBeeHelpFunc.GetValidData(stream));
            Assert.Null(ZigBeeHelpFunc.GetValidData(stream));
            // The stray bytes and the bad frame are thrown away, but the cut-off tail stays in the
            // list to be finished by later data.
            Assert.Equal(Bytes("7E 00 04 08"), stream.ToArray(typeof(byte)));
        }

        [Fact]
        public void DetailInfoDecodesFrameTypes()
        {
            // Frame type 08 with frame ID 0x52: the parameters are shown in hex and also as text,
            // 41 42 being "AB".
            string at = new APIDataParser(Frame("08 52 4E 49 41 42")).GetDetailInfo(emViewFormat.Text);
            Assert.Contains("Frame ID: 0x52", at);
            Assert.Contains("Command: NI", at);
            Assert.Contains("Para(Hex):41 42", at);
            Assert.Contains("Para(Text):AB", at);
            Assert.Contains("Status: Coordinator started", new APIDataParser(Frame("8A 06")).GetDetailInfo(emViewFormat.Hex));
            Assert.Contains("Status: Unknown", new APIDataParser(Frame("8A 07")).GetDetailInfo(emViewFormat.Hex));
            // Type 89 is read as frame ID 07 and delivery status 0x21.
            Assert.Contains("Delivery Status: 0x21 = Network ACK Failure", new APIDataParser(Frame("89 07 21")).GetDetailInfo(emViewFormat.Hex));
            // Type 90 is read as an eight-byte address, the 16-bit address 12 34, and options 02,
            // which marks a broadcast. The data bytes 0A 0B are printed in the requested Dec
            // format as 10 11.
            string rx = new APIDataParser(Frame("90 00 13 A2 00 40 A1 B2 C3 12 34 02 0A 0B")).GetDetailInfo(emViewFormat.Dec);
            Assert.Contains("64 Bits Address: 0013:A200-40A1:B2C3", rx);
            Assert.Contains("Packet was a broadcast packet", rx);
            Assert.Contains("Data(Dec):10 11", rx);
            Assert.EndsWith("Unknow Zigbee data frame", new APIDataParser(Frame("55 01")).GetDetailInfo(emViewFormat.Hex));
        }

        [Fact]
        public void DetailInfoReportsBrokenFrames()
        {
            // A start byte of 7F instead of 7E: the output echoes the bytes in the given format,
            // then \r, then the verdict.
            Assert.Equal("Data Parsed: 7F 00 02 8A 06 6F\rWrong Data", new APIDataParser(Bytes("7F 00 02 8A 06 6F")).GetDetailInfo(emViewFormat.Hex));
            // The checksum 75 = FF-8A matches, but the frame data holds only the modem-status type
            // byte and no status.
            Assert.EndsWith("Incomplete Data Package", new APIDataParser(Bytes("7E 00 01 8A 75")).GetDetailInfo(emViewFormat.Hex));
            // The length field says 3, but only two data bytes come before the checksum.
            Assert.EndsWith("Data Length is not correct", new APIDataParser(Bytes("7E 00 03 8A 06 6F")).GetDetailInfo(emViewFormat.Hex));
            // 0xFF-(8A+06) = 0x6F, so 70 fails the check.
            Assert.EndsWith("Check Summary Error", new APIDataParser(Bytes("7E 00 02 8A 06 70")).GetDetailInfo(emViewFormat.Hex));
        }

        [Fact]
        public void ResponseInfoComesFromAnAtCommandResponse()
        {
            // Type 88: frame ID 03, command NI, status 00, then the parameters 5A 42.
            ATCommandResponseInfo info = new APIDataParser(Frame("88 03 4E 49 00 5A 42")).GetAtCommandResponseInfo();
            Assert.Equal("NI", info.Command);
            Assert.Equal(3, info.FrameID);
            Assert.Equal(Bytes("5A 42"), info.Parameters);
            Assert.Contains("Status: 0 = OK", info.ToString());
            Assert.Contains("Para: 5A 42", info.ToString());
            // Init refuses data whose type byte is not an AT command response, here 8A.
            Assert.False(new ATCommandResponseInfo().Init(Bytes("8A 06 00 00 00")));
            // The length holds only 88 03, and 00 is not FF-8B = 74, so no response info comes
            // back.
            Assert.Null(new APIDataParser(Bytes("7E 00 02 88 03 00")).GetAtCommandResponseInfo());
        }
    }
}
