/*
 * Decodes one XBee API frame held as raw bytes into readable text or into a response object. The
 * constructor copies the bytes; Valid, GetAtCommandResponseInfo and GetDetailInfo then run the
 * same checks: 0x7E delimiter, minimum size, a big-endian length field and a trailing checksum.
 * After those checks the inner frame (type byte first) goes to GetFrameDetail, which switches on
 * the type byte and calls one formatter per frame type. Each formatter reads fields at fixed
 * offsets from the frame-type byte and builds multi-line text with StringBuilder, appending the
 * payload as hex and, for some types, as text or decimal.
 */
using ZigBeeOp.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZigBeeOp.ZigBee
{
    /// <summary>
    /// API Data的解析类
    /// 可以针对单个API Data 进行细节的解析
    /// 包括具体内容的标识
    /// 字段的解析
    /// </summary>
    public class APIDataParser
    {
        //待解析的完整的API Data格式的数据
        private byte[] mData;

        /// <summary>
        /// Takes a complete API frame, including the 0x7E delimiter, the two length bytes and the
        /// checksum. Every other member reads this copy and never changes it.
        /// </summary>
        public APIDataParser(byte[] apiData)
        {
            // The copy means later changes the caller makes to its own array do not alter what
            // this parser decodes.
            mData = new byte[apiData.Length];
            Array.Copy(apiData, mData, apiData.Length);
        }
        /// <summary>
        /// 是否是有效的API Data
        /// </summary>
        public bool Valid {
            // Applies four checks in order and stops at the first that fails, so a bad delimiter
            // is caught before any length arithmetic. Only a frame that passes all four returns
            // true. GetAtCommandResponseInfo and GetDetailInfo repeat the same sequence, so any
            // change to the rules here must be made in all three places.
            get {
                bool ret = false;

                // An empty buffer is rejected before mData[0] is read, which keeps the next check
                // from indexing past the end.
                if (mData == null || mData.Length == 0) {
                    return ret;
                }

                //如果不是API Data格式中的定义，分隔符不是0x7E，则返回false
                if (mData[0] != 0x7E) {
                    return ret;
                }

                //最少包含0x7E 长度(2bytes) Frame类型 Check summary 共6个字节
                if (mData.Length < 6) {
                    return ret;
                }

                //获得长度
                int dataLen = (mData[1] * 256) + mData[2];

                //检查包的长度是否匹配，也就是包括分隔符、长度字节及Check summary字节，有dataLen+4个字节
                if (mData.Length != dataLen + 4) {
                    // Six bytes is the smallest possible frame: delimiter, two length bytes, a
                    // one-byte frame body and the checksum. The length field is big-endian, and
                    // the total size must be exactly dataLen + 4. Example: 7E 00 04 08 01 4E 49 CS
                    // gives dataLen 4, so the array must hold 8 bytes. A shorter or longer array
                    // fails.
                    return ret;
                }

                //从计算Check Summary 到Check Summary字节，有dataLen+1个字节。除掉当前最后一个字节，有dataLen个字节
                byte[] calData = new byte[dataLen];
                // The bytes from index 3 up to, but not including, the last byte are the frame
                // body. That is the only range passed to the checksum routine, so the delimiter
                // and length bytes are never part of the sum.
                Array.Copy(mData, 3, calData, 0, dataLen);

                // Only the first byte returned by ByteLib.CheckSum_FF_A_B is compared with the
                // final byte of the frame. Any mismatch makes the frame invalid.
                byte[] tmpCheckSummary = ByteLib.CheckSum_FF_A_B(calData);
                if (tmpCheckSummary[0] != mData[mData.Length - 1]) {
                    return ret;
                }

                //以上都不满足，则是正确的API Data格式的数据，则返回true
                ret = true;
                // Reached only after the delimiter, minimum length, length-field and checksum
                // checks have all passed.
                return ret;
            }
        }

        /// <summary>
        /// Returns the frame body between the length bytes and the checksum, that is, mData[3 ..
        /// 3+dataLen-1]. Unlike Valid, it checks only that the length field agrees with the array
        /// size. It does not check the delimiter or the checksum, so call Valid first if those
        /// matter.
        /// </summary>
        public byte[] GetFrameData() {
            //获得长度
            int dataLen = (mData[1] * 256) + mData[2];

            //检查包的长度是否匹配，也就是包括分隔符、长度字节及Check summary字节，有dataLen+4个字节
            if (mData.Length != dataLen + 4) {
                // A length field that disagrees with the buffer size gives null, not an empty
                // array, so callers must test for null.
                return null;
            }
            //从计算Check Summary 到Check Summary字节，有dataLen+1个字节。除掉当前最后一个字节，有dataLen个字节
            byte[] ret = new byte[dataLen];
            // The returned array is a new copy. Changing it does not affect mData.
            Array.Copy(mData, 3, ret, 0, dataLen);

            return ret;
        }

        /// <summary>
        /// Runs the same validation as Valid, then builds an ATCommandResponseInfo from the frame
        /// body. It returns null as soon as any check fails. The frame type byte is not checked
        /// here, so any valid frame, whatever its type, is passed to ATCommandResponseInfo.Init.
        /// </summary>
        public ATCommandResponseInfo GetAtCommandResponseInfo() {
            ATCommandResponseInfo ret = null;

            if (mData == null || mData.Length == 0) {
                return ret;
            }

            //如果不是API Data格式中的定义，分隔符不是0x7E，则返回null
            if (mData[0] != 0x7E) {
                return ret;
            }

            //最少包含0x7E 长度(2bytes) Frame类型 Check summary 共6个字节
            if (mData.Length < 6) {
                return ret;
            }

            //获得长度
            int dataLen = (mData[1] * 256) + mData[2];

            //检查包的长度是否匹配，也就是包括分隔符、长度字节及Check summary字节，有dataLen+4个字节
            if (mData.Length != dataLen + 4) {
                return ret;
            }

            //从计算Check Summary 到Check Summary字节，有dataLen+1个字节。除掉当前最后一个字节，有dataLen个字节
            byte[] calData = new byte[dataLen];
            Array.Copy(mData, 3, calData, 0, dataLen);

            byte[] tmpCheckSummary = ByteLib.CheckSum_FF_A_B(calData);
            if (tmpCheckSummary[0] != mData[mData.Length - 1]) {
                return ret;
            }

            // calData starts with the frame-type byte, which is the layout
            // GetATCommandResponseInfo hands to ATCommandResponseInfo.Init.
            ret = GetATCommandResponseInfo(calData);
            return ret;
        }

        /// <summary>
        /// 根据是否符合XBee API Data格式来生成API Data详细信息呈现
        /// </summary>
        /// <returns></returns>
        public string GetDetailInfo(emViewFormat fmt) {
            // Returns an empty string when there are no bytes. Otherwise the result always starts
            // with the hex dump of the whole frame and then either one error phrase or the decoded
            // frame detail.
            string ret = string.Empty;

            try {
                if (mData == null) {
                    return ret;
                }

                if (mData.Length == 0) {
                    return ret;
                }

                // The raw frame is shown in hex first, so even a rejected frame displays its bytes
                // above the reason it failed.
                string tmpStr = "Data Parsed: "
                                + CommonData.GetViewString(mData, emViewFormat.Hex) + "\r";

                ret = tmpStr;

                //如果不是API Data格式中的定义，分隔符不是0x7E，则返回错误信息
                if (mData[0] != 0x7E) {
                    // Each failed check appends its own message and returns at once, so at most
                    // one error phrase follows the hex dump. The checks run in the same order as
                    // in Valid.
                    ret += "Wrong Data";
                    return ret;
                }

                //最少包含0x7E 长度(2bytes) Frame类型 Check summary 共6个字节
                if (mData.Length < 6) {
                    ret += "Incomplete Data Package";
                    return ret;
                }

                //获得长度
                int dataLen = (mData[1] * 256) + mData[2];

                //检查包的长度是否匹配，也就是包括分隔符、长度字节及Check summary字节，有dataLen+4个字节
                if (mData.Length != dataLen + 4) {
                    // Example: a 10-byte buffer whose length field says 0x0005 expects 9 bytes, so
                    // it stops here.
                    ret += "Data Length is not correct";
                    return ret;
                }

                //从计算Check Summary 到Check Summary字节，有dataLen+1个字节。除掉当前最后一个字节，有dataLen个字节
                byte[] calData = new byte[dataLen];
                Array.Copy(mData, 3, calData, 0, dataLen);

                byte[] tmpCheckSummary = ByteLib.CheckSum_FF_A_B(calData);
                if (tmpCheckSummary[0] != mData[mData.Length - 1]) {
                    // The checksum check runs only after the length check has passed, so calData
                    // always fits inside mData here.
                    ret += "Check Summary Error";
                    return ret;
                }

                // The validated frame body, starting with its type byte, is passed on together
                // with the view format requested by the caller.
                ret += GetFrameDetail(calData, fmt);
            }
            catch (Exception) {
                // Any exception thrown during formatting, for example an index past the end of a
                // short frame inside a formatter, replaces the whole text, including the hex dump,
                // with this fixed message.
                ret = "Get Detail Info Error";
            }

            return ret;
        }

        /// <summary>
        /// Expects data to start with the frame-type byte, as produced by the body copy in
        /// GetDetailInfo. The byte is cast to ZigBeeDataPacketFrameType and picks exactly one
        /// formatter. Every formatter checks that type byte again and returns an empty string on a
        /// mismatch, so calling one directly with the wrong frame type yields "" and not an
        /// exception.
        /// </summary>
        public string GetFrameDetail(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            ZigBeeDataPacketFrameType ft = (ZigBeeDataPacketFrameType)(data[0]);

            switch (ft) {
                case ZigBeeDataPacketFrameType.Transmit_Request_64_Bits_Address:
                    ret = GetTXRequest64BitsAddrInfo(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.Transmit_Request_16_Bits_Address:
                    ret = GetTXRequest16BitsAddrInfo(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.AT_Command:
                    ret = GetATCommandInfo(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.AT_Command_Queue_Parameter_Value:
                    ret = GetATCommandQueueParameterValueInfo(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.ZigBee_Transmit_Request:
                    ret = GetTXRequestInfo(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.Explicit_Addressing_ZigBee_Command:
                    ret = GetExplicitAddressZigBeeCommand(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.Remote_AT_Command:
                    ret = GetRemoteATCommandInfo(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.Receive_Packet_64_Bits_Address:
                    ret = GetRXPacket64BitsAddrInfo(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.Receive_Packet_16_Bits_Address:
                    ret = GetRXPacket16BitsAddrInfo(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.RX_Packet_IO_data_64bitsAddr:
                    ret = GetRXIOPacket64BitsAddrInfo(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.RX_Packet_IO_data_16bitsAddr:
                    ret = GetRXIOPacket16BitsAddrInfo(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.AT_Command_Response:
                    ret = GetATCommandResponseInfoString(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.Transmit_Status:
                    ret = GetTransmitStatusInfo(data);
                    break;
                case ZigBeeDataPacketFrameType.Modem_Status:
                    ret = GetModemStatusInfo(data);
                    break;
                case ZigBeeDataPacketFrameType.Transmit_StatusOf_0x8B:
                    ret = GetTransmitStatusInfoOf_0x8B(data);
                    break;
                case ZigBeeDataPacketFrameType.ZigBee_Receive_packet:
                    ret = GetRXPacket(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.ZigBee_Explicit_Rx_Indicator:
                    ret = GetExplicitAddressZigBeeRxIndicator(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.ZigBee_IO_Data_Sample_Rx_Indicator:
                    ret = GetZigBeeIODataSampleRxIndicator(data, fmt);
                    break;
                case ZigBeeDataPacketFrameType.XBee_Sensor_Read_Indicator:
                    ret = GetXBeeSensorReadIndicator(data);
                    break;
                case ZigBeeDataPacketFrameType.Node_Identification_Indicator:
                    ret = GetNodeIdentificationIndicator(data);
                    break;
                case ZigBeeDataPacketFrameType.Remote_AT_Command_Response:
                    ret = GetRemoteATCommandResponseInfo(data);
                    break;
                default:
                    // A type byte with no matching case still gives non-empty text, so
                    // GetDetailInfo always shows something after the hex dump.
                    ret = "Unknow Zigbee data frame";
                    break;
            }

            return ret;
        }

        /// <summary>
        /// The status byte at 1 indexes the table directly, so values 0–6 map to the listed texts
        /// in order; any other value is shown as "Unknown".
        /// </summary>
        public string GetModemStatusInfo(byte[] data) {
            string ret = string.Empty;

            // Same guard as in the other formatters: the wrong frame type gives an empty string,
            // not an error.
            if (data[0] != (byte)ZigBeeDataPacketFrameType.Modem_Status) {
                return ret;
            }

            string[] tmpStrs = new string[] { "Hardware reset", "Watchdog timer reset", "Associated", "Disassociated", 
                                            "Synchronization Lost(Beacon-enabled only)","Coordinator realignment",
                                            "Coordinator started"};

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Modem Status");

            sb.AppendLine("Status: " + (data[1] < tmpStrs.Length ? tmpStrs[data[1]] : "Unknown"));

            return sb.ToString();
        }

        /// <summary>
        /// Layout used here: [0] type, [1] frame ID, [2..3] the two ASCII command letters, [4..]
        /// parameter bytes. The parameter is always shown in hex. A second line in text or decimal
        /// is added only when fmt is Text or Dec.
        /// </summary>
        public string GetATCommandInfo(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.AT_Command) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("AT Command");
            sb.AppendLine(string.Format("Frame ID: 0x{0:X2}", data[1]));
            // Each command byte is converted to one char, so bytes 0x4E 0x49 appear as "NI".
            sb.AppendLine(string.Format("Command: {0}{1}", Convert.ToChar(data[2]), Convert.ToChar(data[3])));

            //ATNI ATMY ATDL ATDH ATID ATCE ATCH
            CommonData tmpCData = new CommonData();
            // With no parameter bytes the copied array is empty, and the hex line carries no value
            // after its label.
            tmpCData.Content = new byte[data.Length - 4];
            Array.Copy(data, 4, tmpCData.Content, 0, data.Length - 4);
            sb.AppendLine(string.Format("Para(Hex):{0}", tmpCData.GetHexString()));

            // The Text and Dec branches do not exclude each other in code, but fmt holds one
            // value, so at most one extra line is added.
            if (fmt == emViewFormat.Text) {
                sb.AppendLine(string.Format("Para(Text):{0}", tmpCData.GetTextString()));
            }

            if (fmt == emViewFormat.Dec) {
                sb.AppendLine(string.Format("Para(Dec):{0}", tmpCData.GetDecString()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Uses the same byte layout as GetATCommandInfo: frame ID at 1, command letters at 2..3,
        /// parameter bytes from 4 on.
        /// </summary>
        public string GetATCommandQueueParameterValueInfo(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.AT_Command_Queue_Parameter_Value) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("AT Command Queue Parameter Value");
            sb.AppendLine(string.Format("Frame ID: 0x{0:X2}", data[1]));
            sb.AppendLine(string.Format("Command: {0}{1}", Convert.ToChar(data[2]), Convert.ToChar(data[3])));

            //ATNI ATMY ATDL ATDH ATID ATCE ATCH
            CommonData tmpCData = new CommonData();
            // The parameter is everything after the two command letters. A frame of exactly 4
            // bytes gives an empty parameter.
            tmpCData.Content = new byte[data.Length - 4];
            Array.Copy(data, 4, tmpCData.Content, 0, data.Length - 4);
            sb.AppendLine(string.Format("Para: {0} ", tmpCData.GetHexString()));
            sb.AppendLine(string.Format("Para(Hex):{0}", tmpCData.GetHexString()));

            if (fmt == emViewFormat.Text) {
                sb.AppendLine(string.Format("Para(Text):{0}", tmpCData.GetTextString()));
            }

            if (fmt == emViewFormat.Dec) {
                sb.AppendLine(string.Format("Para(Dec):{0}", tmpCData.GetDecString()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Does no type or length checks of its own. It passes data unchanged to
        /// ATCommandResponseInfo.Init and returns the new object, so validation is left to the
        /// callers (GetAtCommandResponseInfo and GetATCommandResponseInfoString).
        /// </summary>
        public ATCommandResponseInfo GetATCommandResponseInfo(byte[] data) {
            ATCommandResponseInfo ret = new ATCommandResponseInfo();
            ret.Init(data);

            return ret;
        }

        public string GetATCommandResponseInfoString(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            // The type check is done here and not in GetATCommandResponseInfo, so only AT command
            // response frames reach the object's ToString.
            if (data[0] != (byte)ZigBeeDataPacketFrameType.AT_Command_Response) {
                return ret;
            }

            // The text shown for this frame type comes entirely from
            // ATCommandResponseInfo.ToString. fmt is not passed on and does not change the output.
            ATCommandResponseInfo xRet = GetATCommandResponseInfo(data);
            return xRet.ToString();
        }

        /// <summary>
        /// Layout: [1] frame ID, [2..9] 64-bit destination address, [10] options, [11..] payload. A
        /// frame of exactly 11 bytes has an empty payload.
        /// </summary>
        public string GetTXRequest64BitsAddrInfo(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.Transmit_Request_64_Bits_Address) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Transmit Request 64 Bits Address");
            sb.AppendLine(string.Format("Frame ID: 0x{0:X2}", data[1]));

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            // Eight bytes are copied straight into the ZigBeeAddress buffer in frame order. The
            // display string comes from Get64BitsAddressShowString.
            Array.Copy(data, 2, tmpZAddr.Addr64Bits, 0, 8);
            sb.AppendLine(string.Format("Address: {0}", tmpZAddr.Get64BitsAddressShowString()));

            sb.AppendLine(string.Format("Options: 0x{0:X2}", data[10]));

            //acutal data
            CommonData tmpCData = new CommonData();
            // The payload length is the frame length minus the 11 header bytes, so it grows and
            // shrinks with the frame.
            tmpCData.Content = new byte[data.Length - 11];
            Array.Copy(data, 11, tmpCData.Content, 0, data.Length - 11);
            sb.AppendLine(string.Format("Data(Hex):{0}", tmpCData.GetHexString()));

            if (fmt == emViewFormat.Text) {
                sb.AppendLine(string.Format("Data(Text):{0}", tmpCData.GetTextString()));
            }

            if (fmt == emViewFormat.Dec) {
                sb.AppendLine(string.Format("Data(Dec):{0}", tmpCData.GetDecString()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1] frame ID, [2..3] 16-bit destination address, [4] options, [5..] payload.
        /// </summary>
        public string GetTXRequest16BitsAddrInfo(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.Transmit_Request_16_Bits_Address) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Transmit Request 16 Bits Address");
            sb.AppendLine(string.Format("Frame ID: 0x{0:X2}", data[1]));

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            // Only Addr16Bits is filled. The 64-bit part of this ZigBeeAddress is neither set nor
            // shown.
            Array.Copy(data, 2, tmpZAddr.Addr16Bits, 0, 2);
            sb.AppendLine(string.Format("Address: {0}", tmpZAddr.Get16BitsAddressShowString()));

            sb.AppendLine(string.Format("Options: 0x{0:X2}", data[4]));

            //acutal data
            CommonData tmpCData = new CommonData();
            // Five header bytes come before the payload. Example: a 9-byte frame carries 4 payload
            // bytes.
            tmpCData.Content = new byte[data.Length - 5];
            Array.Copy(data, 5, tmpCData.Content, 0, data.Length - 5);
            sb.AppendLine(string.Format("Data(Hex):{0}", tmpCData.GetHexString()));

            if (fmt == emViewFormat.Text) {
                sb.AppendLine(string.Format("Data(Text):{0}", tmpCData.GetTextString()));
            }

            if (fmt == emViewFormat.Dec) {
                sb.AppendLine(string.Format("Data(Dec):{0}", tmpCData.GetDecString()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1] frame ID, [2..9] 64-bit destination, [10..11] 16-bit network address, [12]
        /// broadcast radius, [13] options, [14..] payload.
        /// </summary>
        public string GetTXRequestInfo(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.ZigBee_Transmit_Request) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ZigBee Transmit Request");
            sb.AppendLine(string.Format("Frame ID: 0x{0:X2}", data[1]));

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            Array.Copy(data, 2, tmpZAddr.Addr64Bits, 0, 8);
            // Both address forms are read from one frame into a single ZigBeeAddress, then shown
            // on separate lines.
            Array.Copy(data, 10, tmpZAddr.Addr16Bits, 0, 2);

            sb.AppendLine(string.Format("64Bits Destination Address: {0}", tmpZAddr.Get64BitsAddressShowString()));
            sb.AppendLine(string.Format("16Bits Destination Network Address: {0}", tmpZAddr.Get16BitsAddressShowString()));

            // Radius and options are single bytes, printed as two-digit hex with no further
            // decoding.
            sb.AppendLine(string.Format("Broadcast Radius: 0x{0:X2}", data[12]));

            sb.AppendLine(string.Format("Options: 0x{0:X2}", data[13]));

            //acutal data
            CommonData tmpCData = new CommonData();
            // A 14-byte header comes before the payload. Example: a 20-byte frame has 6 payload
            // bytes.
            tmpCData.Content = new byte[data.Length - 14];
            Array.Copy(data, 14, tmpCData.Content, 0, data.Length - 14);
            sb.AppendLine(string.Format("Data(Hex):{0}", tmpCData.GetHexString()));

            if (fmt == emViewFormat.Text) {
                sb.AppendLine(string.Format("Data(Text):{0}", tmpCData.GetTextString()));
            }

            if (fmt == emViewFormat.Dec) {
                sb.AppendLine(string.Format("Data(Dec):{0}", tmpCData.GetDecString()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1] frame ID, [2] delivery status. The status line shows both the raw byte and
        /// its meaning.
        /// </summary>
        public string GetTransmitStatusInfo(byte[] data) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.Transmit_Status) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Transmit Status");

            sb.AppendLine(string.Format("Frame ID: {0}", data[1]));

            string tmpStatus = "Unknown";
            // Only the listed codes get a name. Any other value keeps the default "Unknown" while
            // the raw byte is still shown in hex.
            switch (data[2]) {
                case 0x00:
                    tmpStatus = "Success";
                    break;
                case 0x01:
                    tmpStatus = "No ACK(Ackknowledgement) received";
                    break;
                case 0x02:
                    tmpStatus = "CCA Failure";
                    break;
                case 0x03:
                    tmpStatus = "Purged";
                    break;
                case 0x15:
                    tmpStatus = "Invalid destination endpoint";
                    break;
                case 0x21:
                    tmpStatus = "Network ACK Failure";
                    break;
                case 0x22:
                    tmpStatus = "Not Joined to Network";
                    break;
                case 0x23:
                    tmpStatus = "Self-addressed";
                    break;
                case 0x24:
                    tmpStatus = "Address Not Found";
                    break;
                case 0x25:
                    tmpStatus = "Route Not Found";
                    break;
                default:
                    break;
            }
            // Example: status byte 0x21 is shown as "Delivery Status: 0x21 = Network ACK Failure".
            sb.AppendLine(string.Format("Delivery Status: 0x{0:X2} = {1}", data[2], tmpStatus));

            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1] frame ID, [2..9] 64-bit address, [10..11] 16-bit address, [12] source
        /// endpoint, [13] destination endpoint, [14..15] cluster ID, [16..17] profile ID, [18]
        /// broadcast radius, [19] options, [20..] payload.
        /// </summary>
        public string GetExplicitAddressZigBeeCommand(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.Explicit_Addressing_ZigBee_Command) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Explicit Addressing ZigBee Command");
            sb.AppendFormat("Frame ID: 0x{0:X2}", data[1]).AppendLine();

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            // The address fields start at index 2 because this outgoing frame carries a frame ID
            // at index 1.
            Array.Copy(data, 2, tmpZAddr.Addr64Bits, 0, 8);
            Array.Copy(data, 10, tmpZAddr.Addr16Bits, 0, 2);

            sb.AppendFormat("64 Bits Address: {0}", tmpZAddr.Get64BitsAddressShowString()).AppendLine();
            sb.AppendFormat("16 Bits Network Address: {0}", tmpZAddr.Get16BitsAddressShowString()).AppendLine();
            sb.AppendFormat("Source Endpoint: 0x{0:X2}", data[12]).AppendLine();
            sb.AppendFormat("Destination Endpoint: 0x{0:X2}", data[13]).AppendLine();
            // Two-byte IDs are printed high byte first as one hex number. Example: bytes 0x00 0x11
            // give "0x0011".
            sb.AppendFormat("Cluster ID: 0x{0:X2}{1:X2}", data[14], data[15]).AppendLine();
            sb.AppendFormat("Profile ID: 0x{0:X2}{1:X2}", data[16], data[17]).AppendLine();
            sb.AppendFormat("Broadcast Radius: 0x{0:X2}", data[18]).AppendLine();
            sb.AppendFormat("Options: 0x{0:X2}", data[19]).AppendLine();

            CommonData tmpCData = new CommonData();
            // Twenty header bytes come before the payload. A 20-byte frame yields an empty
            // payload.
            tmpCData.Content = new byte[data.Length - 20];
            Array.Copy(data, 20, tmpCData.Content, 0, data.Length - 20);
            sb.AppendLine(string.Format("Data(Hex):{0}", tmpCData.GetHexString()));

            if (fmt == emViewFormat.Text) {
                sb.AppendLine(string.Format("Data(Text):{0}", tmpCData.GetTextString()));
            }

            if (fmt == emViewFormat.Dec) {
                sb.AppendLine(string.Format("Data(Dec):{0}", tmpCData.GetDecString()));
            }


            return sb.ToString();
        }

        /// <summary>
        /// Received frame with no frame ID, so every field sits one byte earlier than in the
        /// explicit command: [1..8] 64-bit source, [9..10] 16-bit source, [11] and [12] endpoints,
        /// [13..14] cluster, [15..16] profile, [17] options, [18..] payload.
        /// </summary>
        public string GetExplicitAddressZigBeeRxIndicator(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.ZigBee_Explicit_Rx_Indicator) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ZigBee Explicit Rx Indicator");

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            // The source addresses start right after the type byte because this frame has no
            // frame-ID byte.
            Array.Copy(data, 1, tmpZAddr.Addr64Bits, 0, 8);
            Array.Copy(data, 9, tmpZAddr.Addr16Bits, 0, 2);

            sb.AppendFormat("64 Bits Address: {0}", tmpZAddr.Get64BitsAddressShowString()).AppendLine();
            sb.AppendFormat("16 Bits Network Address: {0}", tmpZAddr.Get16BitsAddressShowString()).AppendLine();
            sb.AppendFormat("Source Endpoint: 0x{0:X2}", data[11]).AppendLine();
            sb.AppendFormat("Destination Endpoint: 0x{0:X2}", data[12]).AppendLine();
            sb.AppendFormat("Cluster ID: 0x{0:X2}{1:X2}", data[13], data[14]).AppendLine();
            sb.AppendFormat("Profile ID: 0x{0:X2}{1:X2}", data[15], data[16]).AppendLine();
            sb.AppendFormat("Options: 0x{0:X2}", data[17]).AppendLine();

            CommonData tmpCData = new CommonData();
            // The payload starts at index 18, after the options byte.
            tmpCData.Content = new byte[data.Length - 18];
            Array.Copy(data, 18, tmpCData.Content, 0, data.Length - 18);
            sb.AppendLine(string.Format("Data(Hex):{0}", tmpCData.GetHexString()));

            if (fmt == emViewFormat.Text) {
                sb.AppendLine(string.Format("Data(Text):{0}", tmpCData.GetTextString()));
            }

            if (fmt == emViewFormat.Dec) {
                sb.AppendLine(string.Format("Data(Dec):{0}", tmpCData.GetDecString()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1..8] 64-bit source, [9..10] 16-bit source, [11] receive options, [12..]
        /// payload. The options byte is shown raw and then decoded bit by bit.
        /// </summary>
        public string GetRXPacket(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.ZigBee_Receive_packet) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ZigBee Receive Packet");

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            Array.Copy(data, 1, tmpZAddr.Addr64Bits, 0, 8);
            Array.Copy(data, 9, tmpZAddr.Addr16Bits, 0, 2);

            sb.AppendLine(string.Format("64 Bits Address: {0}", tmpZAddr.Get64BitsAddressShowString()));
            sb.AppendLine(string.Format("16 Bits Network Address: {0}", tmpZAddr.Get16BitsAddressShowString()));

            sb.AppendLine(string.Format("Options: 0x{0:X2}", data[11]));

            //Bit 0: Packet Acknowledged(if set to 1)
            //Bit 1 : Packet was a broadcast packet(if set to 1)
            if ((data[11] & 0x01) > 0) {
                sb.AppendLine("Packet Acknowledged");
            }
            if ((data[11] & 0x02) > 0) {
                sb.AppendLine("Packet was a broadcast packet");
            }

            //acutal data
            CommonData tmpCData = new CommonData();
            // Everything after the options byte is treated as payload.
            tmpCData.Content = new byte[data.Length - 12];
            Array.Copy(data, 12, tmpCData.Content, 0, data.Length - 12);
            sb.AppendLine(string.Format("Data(Hex):{0}", tmpCData.GetHexString()));

            if (fmt == emViewFormat.Text) {
                sb.AppendLine(string.Format("Data(Text):{0}", tmpCData.GetTextString()));
            }

            if (fmt == emViewFormat.Dec) {
                sb.AppendLine(string.Format("Data(Dec):{0}", tmpCData.GetDecString()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1..8] 64-bit source address, [9] RSSI, [10] options, [11..] payload.
        /// </summary>
        public string GetRXPacket64BitsAddrInfo(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.Receive_Packet_64_Bits_Address) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("RX(Receive) Packet 64 Bits Address");

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            // Only the 64-bit address is filled, starting right after the type byte.
            Array.Copy(data, 1, tmpZAddr.Addr64Bits, 0, 8);
            sb.AppendLine(string.Format("Address: {0}", tmpZAddr.Get64BitsAddressShowString()));

            // RSSI is printed as the raw hex byte. No conversion to a dBm figure is done.
            sb.AppendLine(string.Format("RSSI(0dBm) 0x{0:X2}", data[9]));

            sb.AppendLine(string.Format("Options: 0x{0:X2}", data[10]));

            //acutal data
            CommonData tmpCData = new CommonData();
            // Eleven header bytes come before the payload.
            tmpCData.Content = new byte[data.Length - 11];
            Array.Copy(data, 11, tmpCData.Content, 0, data.Length - 11);
            sb.AppendLine(string.Format("Data(Hex):{0}", tmpCData.GetHexString()));

            if (fmt == emViewFormat.Text) {
                sb.AppendLine(string.Format("Data(Text):{0}", tmpCData.GetTextString()));
            }

            if (fmt == emViewFormat.Dec) {
                sb.AppendLine(string.Format("Data(Dec):{0}", tmpCData.GetDecString()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1..2] 16-bit source address, [3] RSSI, [4] options, [5..] payload. This is the
        /// 16-bit counterpart of GetRXPacket64BitsAddrInfo.
        /// </summary>
        public string GetRXPacket16BitsAddrInfo(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.Receive_Packet_16_Bits_Address) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("RX(Receive) Packet 16 Bits Address");

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            // Two address bytes, copied in frame order.
            Array.Copy(data, 1, tmpZAddr.Addr16Bits, 0, 2);
            sb.AppendLine(string.Format("Address: {0}", tmpZAddr.Get16BitsAddressShowString()));

            sb.AppendLine(string.Format("RSSI(0dBm) 0x{0:X2}", data[3]));

            sb.AppendLine(string.Format("Options: 0x{0:X2}", data[4]));

            //acutal data
            CommonData tmpCData = new CommonData();
            // Five header bytes come before the payload.
            tmpCData.Content = new byte[data.Length - 5];
            Array.Copy(data, 5, tmpCData.Content, 0, data.Length - 5);
            sb.AppendLine(string.Format("Data(Hex):{0}", tmpCData.GetHexString()));

            if (fmt == emViewFormat.Text) {
                sb.AppendLine(string.Format("Data(Text):{0}", tmpCData.GetTextString()));
            }

            if (fmt == emViewFormat.Dec) {
                sb.AppendLine(string.Format("Data(Dec):{0}", tmpCData.GetDecString()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1..2] source, [3] RSSI, [4] options, [5] sample count, [6..7] channel
        /// indicator, [8..] sample data. Only one set of samples is decoded, starting at index 8.
        /// fmt does not change the output. There is no try/catch here, so a frame too short for its
        /// flagged channels throws to the caller. Through GetDetailInfo, that exception becomes its
        /// error text.
        /// </summary>
        public string GetRXIOPacket16BitsAddrInfo(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.RX_Packet_IO_data_16bitsAddr) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("RX(Receive) IO Packet 16 Bits Address");

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            Array.Copy(data, 1, tmpZAddr.Addr16Bits, 0, 2);
            sb.AppendLine(string.Format("Address: {0}", tmpZAddr.Get16BitsAddressShowString()));

            sb.AppendLine(string.Format("RSSI(0dBm) 0x{0:X2}", data[3]));

            sb.AppendLine(string.Format("Options: 0x{0:X2}", data[4]));

            // The sample count is printed as a hex byte.
            sb.AppendLine(string.Format("Total Number of Samples: 0x{0:X2}", data[5]));

            sb.AppendLine("Channel Indicator: ");

            bool hasDIO = false;

            // Digital samples are present when bit 0 of byte 6 (D8) is set or byte 7 (D0–D7) is
            // non-zero. Whenever that is true, all nine lines D0–D8 are printed from the two value
            // bytes, whether or not each one was enabled.
            if (((data[6] & 0x01) > 0) || (data[7] > 0)) {
                //数字采样值指示的第一个字节是掩码高字节
                //数字采样值指示的第二个字节是掩码低字节
                sb.Append(string.Format("   D0:({0}) ", (data[9] & 0x01) > 0 ? "1" : "0"));
                // Byte 9 holds D0..D7 at bits 0..7. Example: 0x05 shows D0 and D2 as 1.
                sb.Append(string.Format("D1:({0}) ", (data[9] & 0x02) > 0 ? "1" : "0"));
                sb.Append(string.Format("D2:({0}) ", (data[9] & 0x04) > 0 ? "1" : "0"));
                sb.Append(string.Format("D3:({0}) ", (data[9] & 0x08) > 0 ? "1" : "0"));
                sb.Append(string.Format("D4:({0}) ", (data[9] & 0x10) > 0 ? "1" : "0"));
                sb.Append(string.Format("D5:({0}) ", (data[9] & 0x20) > 0 ? "1" : "0"));
                sb.Append(string.Format("D6:({0}) ", (data[9] & 0x40) > 0 ? "1" : "0"));
                sb.Append(string.Format("D7:({0}) ", (data[9] & 0x80) > 0 ? "1" : "0"));
                // D8 comes from bit 0 of byte 8, the high byte of the digital value pair.
                sb.Append(string.Format("D8:({0}) ", (data[8] & 0x01) > 0 ? "1" : "0"));
                sb.AppendLine();
                hasDIO = true;
            }

            // The analog values follow the two digital value bytes when those are present.
            // Otherwise they start at index 8. idx is the offset from that start and grows by 2
            // for each analog channel read.
            int idx = hasDIO ? 2 : 0;
            //数字采样值的后面是模拟采样值指示，这里需要把数字采样值指示和数字采样值的字节数跳过
            //只有模拟采样值指示域被设定了的话，模拟采样值才会出现，采样是多路的

            //第一个模拟采样值，A0
            if ((data[6] & 0x02) > 0) {
                // Bits 1..6 of byte 6 enable A0..A5 in that order. Each enabled channel takes the
                // next two bytes, big-endian, so skipping a disabled channel does not leave a gap.
                // Example: with no digital data and only A1 and A3 set, A1 is read at [8..9] and
                // A3 at [10..11].
                int xVal = data[8 + idx] * 256 + data[8 + idx + 1];
                // The factor equals 3.3/1023, which scales the raw reading to volts against the
                // 3.3 V reference named in the output. Example: 0x0200 = 512 gives 1.652 V, and
                // 0x03FF = 1023 gives 3.300 V.
                double v = xVal * 0.003225806451612903;

                // The raw bytes are shown in hex, the combined value in decimal padded to width 4,
                // and the voltage to three decimals.
                sb.AppendLine(string.Format("   A0:(0x{0:X2}{1:X2})({2,4:d}) [{3}v/ref:3.3v] ", data[8 + idx], data[8 + idx + 1], xVal, v.ToString("0.000")));
                // Moving idx past this channel's two bytes puts the next enabled channel on its
                // own pair.
                idx += 2;
            }

            //第二个模拟采样值，A1
            if ((data[6] & 0x04) > 0) {
                int xVal = data[8 + idx] * 256 + data[8 + idx + 1];
                double v = xVal * 0.003225806451612903;

                sb.AppendLine(string.Format("   A1:(0x{0:X2}{1:X2})({2,4:d}) [{3}v/ref:3.3v] ", data[8 + idx], data[8 + idx + 1], xVal, v.ToString("0.000")));
                idx += 2;
            }

            //第三个模拟采样值，A2
            if ((data[6] & 0x08) > 0) {
                int xVal = data[8 + idx] * 256 + data[8 + idx + 1];
                double v = xVal * 0.003225806451612903;

                sb.AppendLine(string.Format("   A2:(0x{0:X2}{1:X2})({2,4:d}) [{3}v/ref:3.3v] ", data[8 + idx], data[8 + idx + 1], xVal, v.ToString("0.000")));
                idx += 2;
            }

            //第四个模拟采样值，A3
            if ((data[6] & 0x10) > 0) {
                int xVal = data[8 + idx] * 256 + data[8 + idx + 1];
                double v = xVal * 0.003225806451612903;

                sb.AppendLine(string.Format("   A3:(0x{0:X2}{1:X2})({2,4:d}) [{3}v/ref:3.3v] ", data[8 + idx], data[8 + idx + 1], xVal, v.ToString("0.000")));
                idx += 2;
            }

            //第五个模拟采样值，A4
            if ((data[6] & 0x20) > 0) {
                int xVal = data[8 + idx] * 256 + data[8 + idx + 1];
                double v = xVal * 0.003225806451612903;

                sb.AppendLine(string.Format("   A4:(0x{0:X2}{1:X2})({2,4:d}) [{3}v/ref:3.3v] ", data[8 + idx], data[8 + idx + 1], xVal, v.ToString("0.000")));
                idx += 2;
            }

            //第六个模拟采样值，A5
            if ((data[6] & 0x40) > 0) {
                int xVal = data[8 + idx] * 256 + data[8 + idx + 1];
                double v = xVal * 0.003225806451612903;

                sb.AppendLine(string.Format("   A5:(0x{0:X2}{1:X2})({2,4:d}) [{3}v/ref:3.3v] ", data[8 + idx], data[8 + idx + 1], xVal, v.ToString("0.000")));
                idx += 2;
            }

            // The text ends after the last enabled analog channel. Bytes beyond it are not shown.
            return sb.ToString();
        }

        /// <summary>
        /// Same decoding as GetRXIOPacket16BitsAddrInfo, with every field shifted 6 bytes later by
        /// the 8-byte address. Layout: [1..8] source, [9] RSSI, [10] options, [11] sample count,
        /// [12..13] channel indicator, [14..] samples.
        /// </summary>
        public string GetRXIOPacket64BitsAddrInfo(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            // Unlike the 16-bit variant, index errors from a frame too short for its flagged
            // channels are caught here and turned into a fixed message.
            try {
                if (data[0] != (byte)ZigBeeDataPacketFrameType.RX_Packet_IO_data_64bitsAddr) {
                    return ret;
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("RX(Receive) IO Packet 64 Bits Address");

                ZigBeeAddress tmpZAddr = new ZigBeeAddress();
                Array.Copy(data, 1, tmpZAddr.Addr64Bits, 0, 8);
                sb.AppendLine(string.Format("Address: {0}", tmpZAddr.Get64BitsAddressShowString()));

                sb.AppendLine(string.Format("RSSI(0dBm) 0x{0:X2}", data[9]));

                sb.AppendLine(string.Format("Options: 0x{0:X2}", data[10]));

                sb.AppendLine(string.Format("Total Number of Samples: 0x{0:X2}", data[11]));

                sb.AppendLine("Channel Indicator: ");

                bool hasDIO = false;

                // Byte 12 bit 0 enables D8 and byte 13 enables D0–D7. Either one makes all nine
                // digital lines print from bytes 14 and 15.
                if (((data[12] & 0x01) > 0) || (data[13] > 0)) {
                    //数字采样值指示的第一个字节是掩码高字节
                    //数字采样值指示的第二个字节是掩码低字节
                    sb.Append(string.Format("   D0:({0}) ", (data[15] & 0x01) > 0 ? "1" : "0"));
                    sb.Append(string.Format("D1:({0}) ", (data[15] & 0x02) > 0 ? "1" : "0"));
                    sb.Append(string.Format("D2:({0}) ", (data[15] & 0x04) > 0 ? "1" : "0"));
                    sb.Append(string.Format("D3:({0}) ", (data[15] & 0x08) > 0 ? "1" : "0"));
                    sb.Append(string.Format("D4:({0}) ", (data[15] & 0x10) > 0 ? "1" : "0"));
                    sb.Append(string.Format("D5:({0}) ", (data[15] & 0x20) > 0 ? "1" : "0"));
                    sb.Append(string.Format("D6:({0}) ", (data[15] & 0x40) > 0 ? "1" : "0"));
                    sb.Append(string.Format("D7:({0}) ", (data[15] & 0x80) > 0 ? "1" : "0"));
                    // D8 is bit 0 of byte 14, the high byte of the digital value pair. D0..D7 come
                    // from byte 15.
                    sb.Append(string.Format("D8:({0}) ", (data[14] & 0x01) > 0 ? "1" : "0"));
                    sb.AppendLine();
                    hasDIO = true;
                }

                // Analog data starts at index 14, plus 2 when the digital value bytes come first.
                int idx = hasDIO ? 2 : 0;
                //数字采样值的后面是模拟采样值指示，这里需要把数字采样值指示和数字采样值的字节数跳过
                //只有模拟采样值指示域被设定了的话，模拟采样值才会出现，采样是多路的

                //第一个模拟采样值，A0
                if ((data[12] & 0x02) > 0) {
                    // A0..A5 are read in bit order from bits 1..6 of byte 12, each from the next
                    // two bytes, high byte first. The voltage uses the same 3.3/1023 scale.
                    int xVal = data[14 + idx] * 256 + data[14 + idx + 1];
                    double v = xVal * 0.003225806451612903;

                    sb.AppendLine(string.Format("   A0:(0x{0:X2}{1:X2})({2,4:d}) [{3}v/ref:3.3v] ", data[14 + idx], data[14 + idx + 1], xVal, v.ToString("0.000")));
                    idx += 2;
                }

                //第二个模拟采样值，A1
                if ((data[12] & 0x04) > 0) {
                    int xVal = data[14 + idx] * 256 + data[14 + idx + 1];
                    double v = xVal * 0.003225806451612903;

                    sb.AppendLine(string.Format("   A1:(0x{0:X2}{1:X2})({2,4:d}) [{3}v/ref:3.3v] ", data[14 + idx], data[14 + idx + 1], xVal, v.ToString("0.000")));
                    idx += 2;
                }

                //第三个模拟采样值，A2
                if ((data[12] & 0x08) > 0) {
                    int xVal = data[14 + idx] * 256 + data[14 + idx + 1];
                    double v = xVal * 0.003225806451612903;

                    sb.AppendLine(string.Format("   A2:(0x{0:X2}{1:X2})({2,4:d}) [{3}v/ref:3.3v] ", data[14 + idx], data[14 + idx + 1], xVal, v.ToString("0.000")));
                    idx += 2;
                }

                //第四个模拟采样值，A3
                if ((data[12] & 0x10) > 0) {
                    int xVal = data[14 + idx] * 256 + data[14 + idx + 1];
                    double v = xVal * 0.003225806451612903;

                    sb.AppendLine(string.Format("   A3:(0x{0:X2}{1:X2})({2,4:d}) [{3}v/ref:3.3v] ", data[14 + idx], data[14 + idx + 1], xVal, v.ToString("0.000")));
                    idx += 2;
                }

                //第五个模拟采样值，A4
                if ((data[12] & 0x20) > 0) {
                    int xVal = data[14 + idx] * 256 + data[14 + idx + 1];
                    double v = xVal * 0.003225806451612903;

                    sb.AppendLine(string.Format("   A4:(0x{0:X2}{1:X2})({2,4:d}) [{3}v/ref:3.3v] ", data[14 + idx], data[14 + idx + 1], xVal, v.ToString("0.000")));
                    idx += 2;
                }

                //第六个模拟采样值，A5
                if ((data[12] & 0x40) > 0) {
                    // A5 is the last channel decoded. Bit 7 of byte 12 is not examined.
                    int xVal = data[14 + idx] * 256 + data[14 + idx + 1];
                    double v = xVal * 0.003225806451612903;

                    sb.AppendLine(string.Format("   A5:(0x{0:X2}{1:X2})({2,4:d}) [{3}v/ref:3.3v] ", data[14 + idx], data[14 + idx + 1], xVal, v.ToString("0.000")));
                    idx += 2;
                }

                ret = sb.ToString();
            }
            catch (Exception) {
                // The whole text built so far is dropped, so a partly decoded frame shows only
                // this message.
                ret = "Parse Error";
            }
            return ret;
        }

        /// <summary>
        /// Layout: [1] frame ID, [2..9] 64-bit destination, [10..11] 16-bit destination, [12]
        /// command options, [13..14] command letters, [15..] parameter.
        /// </summary>
        public string GetRemoteATCommandInfo(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.Remote_AT_Command) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Remote AT Command");
            sb.AppendLine(string.Format("Frame ID: 0x{0:X2}", data[1]));

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            Array.Copy(data, 2, tmpZAddr.Addr64Bits, 0, 8);
            // Both destination address forms go into one ZigBeeAddress and are shown on two lines.
            Array.Copy(data, 10, tmpZAddr.Addr16Bits, 0, 2);
            sb.AppendLine(string.Format("64Bits Destination Address: {0}", tmpZAddr.Get64BitsAddressShowString()));
            sb.AppendLine(string.Format("16Bits Destination Network Address: {0}", tmpZAddr.Get16BitsAddressShowString()));
            sb.AppendLine(string.Format(" Command Options: 0x{0:X2}", data[12]));
            // The two command letters sit at 13 and 14, after the options byte, and are each shown
            // as one character.
            sb.AppendLine(string.Format("Command: {0}{1}", Convert.ToChar(data[13]), Convert.ToChar(data[14])));

            //ATNI ATMY ATDL ATDH ATID ATCE ATCH
            CommonData tmpCData = new CommonData();
            // Fifteen header bytes come before the parameter. A 15-byte frame has an empty
            // parameter.
            tmpCData.Content = new byte[data.Length - 15];
            Array.Copy(data, 15, tmpCData.Content, 0, data.Length - 15);
            sb.AppendLine(string.Format("Para(Hex):{0}", tmpCData.GetHexString()));
            if (fmt == emViewFormat.Text) {
                sb.AppendLine(string.Format("Para(Text):{0}", tmpCData.GetTextString()));
            }

            if (fmt == emViewFormat.Dec) {
                sb.AppendLine(string.Format("Para(Dec):{0}", tmpCData.GetDecString()));
            }


            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1] frame ID, [2..9] remote 64-bit address, [10..11] remote 16-bit address,
        /// [12..13] command letters, [14] status, [15..] returned value. The returned value is
        /// shown only in hex because this method takes no view format.
        /// </summary>
        public string GetRemoteATCommandResponseInfo(byte[] data) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.Remote_AT_Command_Response) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Remote AT Command Response");
            sb.AppendLine(string.Format("Frame ID: 0x{0:X2}", data[1]));

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            Array.Copy(data, 2, tmpZAddr.Addr64Bits, 0, 8);
            Array.Copy(data, 10, tmpZAddr.Addr16Bits, 0, 2);
            sb.AppendLine(string.Format("64Bits Remote Module Address: {0}", tmpZAddr.Get64BitsAddressShowString()));
            sb.AppendLine(string.Format("16Bits Remote Module Network Address: {0}", tmpZAddr.Get16BitsAddressShowString()));
            // The command letters come right after the addresses. A response has no options byte
            // before them.
            sb.AppendLine(string.Format("Command: {0}{1}", Convert.ToChar(data[12]), Convert.ToChar(data[13])));

            string tmpStatus = "Unknown";
            // Status codes 0 to 3 get names. Any other value shows as "Unknown" next to its raw
            // hex.
            switch (data[14]) {
                case 0:
                    tmpStatus = "OK";
                    break;
                case 1:
                    tmpStatus = "Error";
                    break;
                case 2:
                    tmpStatus = "Invalid Command";
                    break;
                case 3:
                    tmpStatus = "Invalid Parameter";
                    break;
                default:
                    break;
            }
            sb.AppendLine(string.Format(" Status: 0x{0:X2} = {1}", data[14], tmpStatus));

            CommonData tmpCData = new CommonData();
            // Everything after the status byte is the returned value. It is empty when the frame
            // ends at the status byte.
            tmpCData.Content = new byte[data.Length - 15];
            Array.Copy(data, 15, tmpCData.Content, 0, data.Length - 15);
            sb.AppendLine(string.Format("Para: {0} ", tmpCData.GetHexString()));

            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1] frame ID, [2..3] 16-bit network address, [4] retry count, [5] delivery
        /// status, [6] discovery status. The frame has no payload, so nothing is read past index 6.
        /// </summary>
        public string GetTransmitStatusInfoOf_0x8B(byte[] data) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.Transmit_StatusOf_0x8B) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Transmit Status");

            sb.AppendLine(string.Format("Frame ID: {0}", data[1]));
            // Two bytes printed high first as one hex number, without building a ZigBeeAddress.
            sb.AppendLine(string.Format("Network Address :0x{0:X2}{1:X2}", data[2], data[3]));
            sb.AppendLine(string.Format("Retries: 0x{0:X2}", data[4]));

            string tmpStatus = "Unknown";
            byte tmpStatusByte = data[5];
            // This table has no entries for 0x01 or 0x03. Those values, like any other unlisted
            // value, show as "Unknown".
            switch (tmpStatusByte) {
                case 0x00:
                    tmpStatus = "Success";
                    break;
                case 0x02:
                    tmpStatus = "CCA Failure";
                    break;
                case 0x15:
                    tmpStatus = "Invalid destination endpoint";
                    break;
                case 0x21:
                    tmpStatus = "Network ACK Failure";
                    break;
                case 0x22:
                    tmpStatus = "Not Joined to Network";
                    break;
                case 0x23:
                    tmpStatus = "Self-addressed";
                    break;
                case 0x24:
                    tmpStatus = "Address Not Found";
                    break;
                case 0x25:
                    tmpStatus = "Route Not Found";
                    break;
                default:
                    break;
            }
            sb.AppendLine(string.Format("Delivery Status: 0x{0:X2} = {1}", data[5], tmpStatus));

            tmpStatus = "Unknown";
            // tmpStatus was reset to "Unknown" just before, so a discovery byte outside 0..3 does
            // not reuse the delivery text.
            switch (data[6]) {
                case 0x00:
                    tmpStatus = "No Discovery Overhead";
                    break;
                case 0x01:
                    tmpStatus = "Address Discovery";
                    break;
                case 0x02:
                    tmpStatus = "Route Discovery";
                    break;
                case 0x03:
                    tmpStatus = "Address and Route Discovery";
                    break;
                default:
                    break;
            }
            sb.AppendLine(string.Format("Discovery Status: 0x{0:X2} = {1}", data[6], tmpStatus));


            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1..8] and [9..10] source addresses, [11] receive options, [12] sample count,
        /// [13..14] digital mask, [15] analog mask, then optional digital values, then the
        /// remaining bytes. The masks are shown in binary. Analog readings are not decoded:
        /// everything after the digital values is dumped as payload bytes.
        /// </summary>
        public string GetZigBeeIODataSampleRxIndicator(byte[] data, emViewFormat fmt) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.ZigBee_IO_Data_Sample_Rx_Indicator) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ZigBee IO Data Sample Rx Indicator");

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            Array.Copy(data, 1, tmpZAddr.Addr64Bits, 0, 8);
            Array.Copy(data, 9, tmpZAddr.Addr16Bits, 0, 2);

            sb.AppendFormat("64 Bits Address: {0}", tmpZAddr.Get64BitsAddressShowString()).AppendLine();
            sb.AppendFormat("16 Bits Network Address: {0}", tmpZAddr.Get16BitsAddressShowString()).AppendLine();

            string tmpStatus = string.Empty;
            // The options byte is matched as a whole value: only exactly 1 or exactly 2 gets a
            // name.
            switch (data[11]) {
                case 1:
                    tmpStatus = "Packet Acknowledged";
                    break;
                case 2:
                    tmpStatus = "Packet was a broadcast packet";
                    break;
                default:
                    tmpStatus = "Unknown";
                    break;
            }

            sb.AppendFormat("Receive Options: 0x{0:X2} = {1}", data[11], tmpStatus).AppendLine();

            sb.AppendFormat("Number of Samples: 0x{0:X2}", data[12]).AppendLine();

            // Convert.ToString with base 2 drops leading zeros, so each mask byte is padded to 8
            // digits. Example: 0x04 becomes "00000100".
            string tmp = System.Convert.ToString(data[13], 2);
            tmp = tmp.PadLeft(8, '0');

            string tmp0 = Convert.ToString(data[14], 2);
            tmp0 = tmp0.PadLeft(8, '0');

            sb.AppendFormat("Digital Channel Mask: {0} {1}", tmp, tmp0).AppendLine();

            tmp = Convert.ToString(data[15], 2);
            // The analog mask is printed without padding. Example: 0x03 shows as "11", not
            // "00000011".
            sb.AppendFormat("Analog Channel Mask: {0}", tmp).AppendLine();

            int idx = 16;
            // The two digital value bytes are present only when a digital mask bit is set. In that
            // case they are printed in binary and the remaining data starts at 18 instead of 16.
            if (data[13] != 0 || data[14] != 0) {
                tmp = Convert.ToString(data[16], 2);
                tmp = tmp.PadLeft(8, '0');

                tmp0 = Convert.ToString(data[17], 2);
                tmp0 = tmp0.PadLeft(8, '0');

                sb.AppendFormat("Digital Channel Value: {0} {1}", tmp, tmp0).AppendLine();
                idx = 18;
            }

            //acutal data
            CommonData tmpCData = new CommonData();
            // The remaining bytes start at idx and run to the end of the frame. With digital data
            // present they begin at 18, which is where analog sample bytes would start.
            tmpCData.Content = new byte[data.Length - idx];
            Array.Copy(data, idx, tmpCData.Content, 0, data.Length - idx);
            sb.AppendLine(string.Format("Data(Hex):{0}", tmpCData.GetHexString()));

            if (fmt == emViewFormat.Text) {
                sb.AppendLine(string.Format("Data(Text):{0}", tmpCData.GetTextString()));
            }

            if (fmt == emViewFormat.Dec) {
                sb.AppendLine(string.Format("Data(Dec):{0}", tmpCData.GetDecString()));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1..8] and [9..10] source addresses, [11] receive options, [12] sensor byte,
        /// then A/D bytes, with the final two bytes read as the temperature value.
        /// </summary>
        public string GetXBeeSensorReadIndicator(byte[] data) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.XBee_Sensor_Read_Indicator) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("XBee Sensor Read Indicator");

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            Array.Copy(data, 1, tmpZAddr.Addr64Bits, 0, 8);
            Array.Copy(data, 9, tmpZAddr.Addr16Bits, 0, 2);

            sb.AppendFormat("64 Bits Address: {0}", tmpZAddr.Get64BitsAddressShowString()).AppendLine();
            sb.AppendFormat("16 Bits Network Address: {0}", tmpZAddr.Get16BitsAddressShowString()).AppendLine();

            string tmpStatus = string.Empty;
            // Same exact-value matching as the other receive-options decoders: only 1 or 2 get a
            // name.
            switch (data[11]) {
                case 0x01:
                    tmpStatus = "Packet Acknowledged";
                    break;
                case 0x02:
                    tmpStatus = "Packet was a broadcast packet";
                    break;
                default:
                    tmpStatus = "Unknown";
                    break;
            }

            sb.AppendFormat("Receive Options: 0x{0:X2} = {1}", data[11], tmpStatus).AppendLine();

            // tmpStatus is overwritten in every branch, including default, so no text from the
            // options decode carries over.
            switch (data[12]) {
                case 0x01:
                    tmpStatus = "A/D Sensor read";
                    break;
                case 0x02:
                    tmpStatus = "Temperature Sensor read";
                    break;
                case 0x03:
                    tmpStatus = "Water present(module CD pin low)";
                    break;
                default:
                    tmpStatus = "Unknown";
                    break;
            }
            sb.AppendFormat("Receive Options: 0x{0:X2} = {1}", data[12], tmpStatus).AppendLine();

            CommonData tmpCData = new CommonData();
            // The copy starts at index 12 and stops two bytes before the end, keeping the last two
            // bytes out for the temperature line. Example: a 24-byte frame copies 10 bytes,
            // [12..21].
            tmpCData.Content = new byte[data.Length - 12 - 2];
            Array.Copy(data, 12, tmpCData.Content, 0, data.Length - 12 - 2);

            sb.AppendFormat("A/D Read Values:0x{0}", tmpCData.GetHexString()).AppendLine();
            // The temperature is the final two bytes, printed high first as one hex number with no
            // scaling.
            sb.AppendFormat("Temperature Value 0x{0:X2}{1:X2}", data[data.Length - 2], data[data.Length - 1]).AppendLine();

            return sb.ToString();
        }

        /// <summary>
        /// Layout: [1..8] and [9..10] sender addresses, [11] options, [12..13] and [14..21] remote
        /// addresses, [22..] node identifier string, then a fixed 8-byte tail read from the end.
        /// The identifier's length is worked out from the total frame length, not from a
        /// terminator.
        /// </summary>
        public string GetNodeIdentificationIndicator(byte[] data) {
            string ret = string.Empty;

            if (data[0] != (byte)ZigBeeDataPacketFrameType.Node_Identification_Indicator) {
                return ret;
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Node Identification Indicator");

            ZigBeeAddress tmpZAddr = new ZigBeeAddress();
            // The sender's address pair is read first. A second pair is read at 12..21 further
            // down.
            Array.Copy(data, 1, tmpZAddr.Addr64Bits, 0, 8);
            Array.Copy(data, 9, tmpZAddr.Addr16Bits, 0, 2);

            sb.AppendFormat("64 Bits Address: {0}", tmpZAddr.Get64BitsAddressShowString()).AppendLine();
            sb.AppendFormat("16 Bits Network Address: {0}", tmpZAddr.Get16BitsAddressShowString()).AppendLine();

            string tmpStatus = string.Empty;
            switch (data[11]) {
                case 0x01:
                    break;
                case 0x02:
                    break;
                default:
                    break;
            }

            // A new ZigBeeAddress is used so the second pair does not mix with the first. In this
            // pair the 16-bit address comes before the 64-bit one.
            tmpZAddr = new ZigBeeAddress();
            Array.Copy(data, 12, tmpZAddr.Addr16Bits, 0, 2);
            Array.Copy(data, 14, tmpZAddr.Addr64Bits, 0, 8);
            sb.AppendFormat("16 Bits Network Address: {0}", tmpZAddr.Get16BitsAddressShowString()).AppendLine();
            sb.AppendFormat("64 Bits Address: {0}", tmpZAddr.Get64BitsAddressShowString()).AppendLine();


            // ISO-8859-1 maps each byte to exactly one character, so every byte of the identifier
            // becomes one character and no byte sequence is rejected.
            Encoding tmpEncoding = Encoding.GetEncoding("iso-8859-1");
            string str = "";
            // The identifier runs from index 22 up to 9 bytes before the end. The last 8 of those
            // 9 are the tail fields, and the byte just before the tail is not included in the
            // string. Example: a 40-byte frame gives a 9-byte identifier at [22..30], skips [31],
            // and the tail is [32..39].
            str = tmpEncoding.GetString(data, 22, data.Length - 22 - 8 - 1);

            sb.AppendFormat("NI : {0}", str).AppendLine();

            // idx points at the start of the last 8 bytes: parent address [idx..idx+1], device
            // type [idx+2], source action [idx+3], profile ID [idx+4..idx+5], manufacturer ID
            // [idx+6..idx+7]. With 40 bytes, idx is 32.
            int idx = data.Length - 2 - 6;   //剩下8个字节，2个字节的PA的短地址 1个字节的DeviceType 1个字节的Source Action 2个字节的ProfileID 2个字节的ManufacturerID
            sb.AppendFormat("Parent Address: {0:X2}{1:X2}", data[idx], data[idx + 1]);

            byte tmpByte = data[idx + 2];
            tmpStatus = "Unknown";
            // Device type 0, 1 and 2 map to the letters C, R and E. Other values show as
            // "Unknown".
            switch (tmpByte) {
                case 0x00:
                    tmpStatus = "C";
                    break;
                case 0x01:
                    tmpStatus = "R";
                    break;
                case 0x02:
                    tmpStatus = "E";
                    break;
                default:
                    break;
            }
            sb.AppendFormat("Device Type {0} = {1}", data[idx + 2], tmpStatus);

            tmpByte = data[idx + 3];
            tmpStatus = "Unknown";
            // Source action 1 or 2 is named. Any other value shows as "Unknown" beside the raw
            // decimal byte.
            switch (tmpByte) {
                case 0x01:
                    tmpStatus = "Frame sent by node identification pushbutton envent";
                    break;
                case 0x02:
                    tmpStatus = "Frame sent after joining event occurred";
                    break;
                default:
                    break;
            }
            sb.AppendFormat("Source Action {0} = {1}", tmpByte, tmpStatus).AppendLine();

            // Profile and manufacturer IDs are each printed as two bytes, high first, as hex.
            sb.AppendFormat("Profile ID = {0:X2}{1:X2}", data[idx + 4], data[idx + 5]);
            sb.AppendFormat("ManufacturerID = {0:X2}{1:X2}", data[idx + 6], data[idx + 7]);

            return sb.ToString();
        }
    }
}
