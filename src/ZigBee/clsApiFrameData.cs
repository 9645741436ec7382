/*
 * Builds the payload bytes that ApiFrame wraps for three request kinds. Each subclass supplies its
 * frame type through ApiId and lays out ApiData from a frame ID, a two-character AT command and
 * hex parameter bytes; the queued variant reuses the local AT command layout with another type,
 * and the remote command adds destination addresses and an options byte. ZigBeeAddress holds the
 * 64-bit and 16-bit addresses, defaulting to 00000000 0000FFFF and FFFE, and formats them for
 * display.
 */
using System;

namespace ZigBeeOp.ZigBee
{
    abstract class ApiFrameData
    {
        abstract public byte ApiId
        {
            get;
        }
        /// <summary>
        /// Defaults to 1; the constructors shown overwrite it with their frameId argument.
        /// </summary>
        public byte FrameID = 0x01;

        abstract public byte[] ApiData
        {
            get;
        }
    }

    class ATCommandData : ApiFrameData
    {
        override public byte ApiId
        {
            get
            {
                return (byte)ZigBeeDataPacketFrameType.AT_Command;
            }
        }
        /// <summary>
        /// Stays 00 00 unless the converted command is exactly two bytes, so a one-letter or
        /// three-letter command is sent as zeros.
        /// </summary>
        protected byte[] ATCommand = new byte[] { 0x00, 0x00 };
        protected byte[] Para = new byte[] { };

        public ATCommandData(string cmd, string para, byte frameId)
        {
            byte[] b = ZigBeeOp.Data.CommonData.GetBytesFromTextString(cmd, "\r");
            if (b.Length == 2)
            {
                ATCommand[0] = b[0];
                ATCommand[1] = b[1];
            }
            this.FrameID = frameId;
            this.Para = ZigBeeOp.Data.CommonData.GetBytesFromHexString(para);
        }

        override public byte[] ApiData
        {
            get
            {
                // Layout is type, frame ID, two command bytes, then parameters from index 4; NI
                // with no parameter gives 4 bytes. Because ApiId is read through the override,
                // subclasses get their own type byte here.
                int len = ATCommand.Length + Para.Length + 2;
                byte[] apiData = new byte[len];
                apiData[0] = ApiId;
                apiData[1] = FrameID;
                Array.Copy(ATCommand, 0, apiData, 2, (ATCommand.Length));
                if (Para.Length > 0)
                {
                    Array.Copy(Para, 0, apiData, 4, (Para.Length));
                }
                return apiData;
            }
        }
    }

    /// <summary>
    /// Same bytes as ATCommandData except the type byte, which the base ApiData picks up from this
    /// override.
    /// </summary>
    class ATCommandQueueParameterValueData : ATCommandData
    {
        override public byte ApiId
        {
            get { return (byte)ZigBeeDataPacketFrameType.AT_Command_Queue_Parameter_Value; }
        }

        public ATCommandQueueParameterValueData(string cmd, string para, byte frameId)
            : base(cmd, para, frameId)
        {
        }
    }
    public class ZigBeeAddress
    {
        /// <summary>
        /// Public arrays handed out by reference; Clone gives a copy so a command keeps its address
        /// even if the caller later edits its own.
        /// </summary>
        public byte[] Addr64Bits = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xFF, 0xFF };
        public byte[] Addr16Bits = new byte[] { 0xFF, 0xFE };

        public ZigBeeAddress Clone()
        {
            ZigBeeAddress addrNew = new ZigBeeAddress();
            Array.Copy(Addr64Bits, addrNew.Addr64Bits, 8);
            Array.Copy(Addr16Bits, addrNew.Addr16Bits, 2);
            
            return addrNew;
        }

        public ZigBeeAddress(string high, string low)
        {
            if (high == string.Empty)
            {
                high = "0";
            }
            if (low == string.Empty)
            {
                low = "0";
            }

            // Empty halves became 0 above; each half is parsed as a 32-bit hex number, so more
            // than eight digits overflows and throws. X8 then pads it to eight digits, read two at
            // a time most significant first: high 13A200 fills bytes 00 13 A2 00.
            int nHigh = Convert.ToInt32(high, 16);
            int nLow = Convert.ToInt32(low, 16);

            string strHigh = string.Format("{0:X8}", nHigh);
            string strLow = string.Format("{0:X8}", nLow);

            Addr64Bits[0] = Convert.ToByte(strHigh.Substring(0, 2), 16);
            Addr64Bits[1] = Convert.ToByte(strHigh.Substring(2, 2), 16);
            Addr64Bits[2] = Convert.ToByte(strHigh.Substring(4, 2), 16);
            Addr64Bits[3] = Convert.ToByte(strHigh.Substring(6, 2), 16);

            Addr64Bits[4] = Convert.ToByte(strLow.Substring(0, 2), 16);
            Addr64Bits[5] = Convert.ToByte(strLow.Substring(2, 2), 16);
            Addr64Bits[6] = Convert.ToByte(strLow.Substring(4, 2), 16);
            Addr64Bits[7] = Convert.ToByte(strLow.Substring(6, 2), 16);
        }

        public ZigBeeAddress()
        {
        }

        public string GetShowString()
        {
            // Shows 64-bit 0013A200 400A0127 with 16-bit FFFE as 0013:A200-400A:0127 (FFFE).
            string strAddr = string.Format("{0:X2}{1:X2}:{2:X2}{3:X2}-{4:X2}{5:X2}:{6:X2}{7:X2} ({8:X2}{9:X2})",
                                Addr64Bits[0], Addr64Bits[1], Addr64Bits[2], Addr64Bits[3],
                                Addr64Bits[4], Addr64Bits[5], Addr64Bits[6], Addr64Bits[7],
                                Addr16Bits[0], Addr16Bits[1]);
            return strAddr;
        }

        public string Get64BitsAddressShowString()
        {
            string strAddr = string.Format("{0:X2}{1:X2}:{2:X2}{3:X2}-{4:X2}{5:X2}:{6:X2}{7:X2}",
                                Addr64Bits[0], Addr64Bits[1], Addr64Bits[2], Addr64Bits[3],
                                Addr64Bits[4], Addr64Bits[5], Addr64Bits[6], Addr64Bits[7]);
            return strAddr;
        }

        public string Get16BitsAddressShowString()
        {
            string strAddr = string.Format("{0:X2}{1:X2}", Addr16Bits[0], Addr16Bits[1]);

            return strAddr;
        }

        public string Get64BitAddrHigh()
        {
            // Eight hex digits without separators, the form the string constructor accepts back.
            string strAddr = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", Addr64Bits[0], Addr64Bits[1], Addr64Bits[2], Addr64Bits[3]);
            return strAddr;
        }

        public string Get64BitAddrLow()
        {
            string strAddr = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", Addr64Bits[4], Addr64Bits[5], Addr64Bits[6], Addr64Bits[7]);
            return strAddr;
        }
    }

    class RemoteATCommand : ApiFrameData
    {
        override public byte ApiId
        {
            get
            {
                return (byte)ZigBeeDataPacketFrameType.Remote_AT_Command;
            }
        }
        public byte Options;
        public ZigBeeAddress Address = new ZigBeeAddress();
        public byte[] ATCommand = new byte[] { 0x00, 0x00 };
        public byte[] Para = new byte[] { };

        public RemoteATCommand(string cmd, byte frameId, ZigBeeAddress addr, byte options, string para)
        {
            byte[] b = ZigBeeOp.Data.CommonData.GetBytesFromTextString(cmd, "\r");
            if (b.Length == 2)
            {
                ATCommand[0] = b[0];
                ATCommand[1] = b[1];
            }
            this.Para = ZigBeeOp.Data.CommonData.GetBytesFromHexString(para);

            // Copied so later edits to addr do not change this command; a null addr throws here.
            Address = addr.Clone();

            this.FrameID = frameId;
            this.Options = options;
        }

        override public byte[] ApiData
        {
            get
            {
                // Fifteen fixed bytes: type, frame ID, eight 64-bit address bytes, two 16-bit
                // address bytes, options, two command bytes; parameters follow from index 15.
                int len = Para.Length + 15;
                byte[] apiData = new byte[len];
                apiData[0] = ApiId;
                apiData[1] = FrameID;
                Array.Copy(Address.Addr64Bits, 0, apiData, 2, (8));
                Array.Copy(Address.Addr16Bits, 0, apiData, 10, (2));
                apiData[12] = Options;
                apiData[13] = ATCommand[0];
                apiData[14] = ATCommand[1];
                Array.Copy(Para, 0, apiData, 15, (Para.Length));
                return apiData;
            }
        }
    }
}
