/*
 * Holds one radio module's settings as strings for a property grid and moves them to and from the
 * module. ParseQueryResultAT reads a CR-separated text reply to a fixed batch of queries,
 * ParseQueryResultAPI reads one API-mode command response at a time, and GetATUpdateString writes
 * the editable parameters back as AT commands. Both parsers set the same properties, with numbers
 * as hex digit strings and the baud rate as an enum index.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace ZigBeeOp.ZigBee
{
    [DefaultProperty("DL")]
    class XBee
    {
        /// <summary>
        /// Members are the indexes 0 to 7 that the BD command uses, not the rates; a member's
        /// numeric value is what is sent and received.
        /// </summary>
        public enum emBaudrate
        { 
            br_1200, 
            br_2400,
            br_4800,
            br_9600,
            br_19200,
            br_38400,
            br_57600,
            br_115200,
        }

        private string mDh = "0";
        private string mDl = "FFFF";
        /// <summary>
        /// Stores the baud rate as the decimal string of its index, so the default is 3.
        /// </summary>
        private string mBaudrate = ((int)emBaudrate.br_9600).ToString();
        private string mPanID = "234";
        private string mNI = string.Empty;
        private string mFirmwareID = "";
        private string mSH = string.Empty;
        private string mSL = string.Empty;
        private string mMY = string.Empty;
        private string mCH = string.Empty;
        private string mAPI = string.Empty;

        /// <summary>
        /// Stores the parameter of a known command's response in its property, as
        /// ParseQueryResultAT does: numbers as their hex digits, NI as its text and BD as the baud
        /// rate's index. Other commands and frames return false.
        /// </summary>
        public bool ParseQueryResultAPI(byte[] data)
        {
            ATCommandResponseInfo tResponseInfo = new ATCommandResponseInfo();
            if (tResponseInfo.Init(data) == false)
            {
                return false;
            }

            switch (tResponseInfo.Command)
            {
                case "BD":
                    // The enum cast is not range-checked, so a reported index above 7 is kept as
                    // an unnamed value.
                    Baudrate = (emBaudrate)GetNumber(tResponseInfo.Parameters);
                    break;

                case "ID":
                    // Parameters {0x02, 0x34} become 0x234 and so the string 234.
                    PanID = GetNumber(tResponseInfo.Parameters).ToString("X");
                    break;

                case "NI":
                    NI = HelpFunction.ConvertBytesToString(tResponseInfo.Parameters);
                    break;

                case "VR":
                    FirmwareID = GetNumber(tResponseInfo.Parameters).ToString("X");
                    break;

                case "SH":
                    SH = GetNumber(tResponseInfo.Parameters).ToString("X");
                    break;

                case "SL":
                    SL = GetNumber(tResponseInfo.Parameters).ToString("X");
                    break;

                case "MY":
                    MY = GetNumber(tResponseInfo.Parameters).ToString("X");
                    break;

                case "AP":
                    AP = GetNumber(tResponseInfo.Parameters).ToString("X");
                    break;

                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The parameter bytes as one big-endian number.
        /// </summary>
        private static ulong GetNumber(byte[] para)
        {
            ulong value = 0;
            for (int i = 0; i < para.Length; i++)
            {
                // Each byte shifts the earlier ones up, so {0x12, 0x34} gives 0x1234; empty input
                // gives 0, and bytes beyond the eighth push the first ones out of the 64 bits.
                value = (value << 8) | para[i];
            }
            return value;
        }

        public bool ParseQueryResultAT(byte[] data)
        {
            bool result = false;
            string szData = HelpFunction.ConvertBytesToString(data);

            // Expects at least 11 CR-separated fields in the order DH, DL, BD, ID, NI, VR, SH, SL,
            // MY, CH, AP; with fewer, no property changes and false is returned, and extra fields
            // are ignored.
            string[] szBlock = szData.Split('\r');
            if (szBlock.Length < 11)
            {
                return result;
            }

            DH = szBlock[0];
            DL = szBlock[1];
            // The BD field must be a decimal index; int.Parse throws on anything else.
            Baudrate = (emBaudrate)int.Parse(szBlock[2]);
            PanID = szBlock[3];
            NI = szBlock[4];
            FirmwareID = szBlock[5];
            SH = szBlock[6];
            SL = szBlock[7];
            MY = szBlock[8];
            CH = szBlock[9];
            // A CH reply containing ERROR is stored as empty rather than shown as a channel.
            if (CH.ToUpper().Contains("ERROR"))
            {
                CH = "";
            }
            AP = szBlock[10];
            result = true;

            return result;
        }

        public string GetATUpdateString()
        {
            // Builds one CR-terminated command per editable parameter; the properties marked
            // read-only and MY are not written. With defaults this starts ATDH0, ATDLFFFF, ATBD3,
            // and an empty NI still sends ATNI.
            System.Text.StringBuilder sbCmdList = new System.Text.StringBuilder();
            sbCmdList.Append("ATDH" + DH + "\r");
            sbCmdList.Append("ATDL" + DL + "\r");

            int nBaudrate = (int)Baudrate;
            sbCmdList.Append("ATBD" + nBaudrate.ToString() + "\r");
            sbCmdList.Append("ATID" + PanID+ "\r");
            sbCmdList.Append("ATNI" + NI + "\r");
            sbCmdList.Append("ATAP" + AP + "\r");
        
            return (sbCmdList.ToString());
        }

        #region 可讀寫屬性
        /// <summary>
        /// Values are kept as typed hex digits without a 0x prefix and sent as they are after ATDH.
        /// </summary>
        [CategoryAttribute("Parameters"), DefaultValue("0"), DescriptionAttribute("The upper 32 bits of the 64 bit destination extended address. 0x000000000000FFFF is the broadcast address for the PAN. 0x0000000000000000 can be used to address the Pan Coordinator.")]
        public string DH
        {
            get { return mDh; }
            set { mDh = value; }
        }

        [CategoryAttribute("Parameters"), DefaultValue("FFFF"), DescriptionAttribute("The lower 32 bits of the 64 bit destination extended address. 0x000000000000FFFF is the broadcast address for the PAN. 0x0000000000000000 can be used to address the Pan Coordinator.")]
        public string DL
        {
            get { return mDl; }
            set { mDl = value; }
        }

        [CategoryAttribute("Parameters"), DefaultValue(emBaudrate.br_9600), DescriptionAttribute("The serial interface baud rate for communication between modem serial port and host.")]
        public emBaudrate Baudrate
        {
            // The stored string is parsed on every read, so it must hold a decimal integer; the
            // setter keeps it so.
            get 
            {
                int i = int.Parse(mBaudrate);
                return ((emBaudrate)i); 
            }
            set { mBaudrate = ((int)value).ToString(); }
        }

        /// <summary>
        /// Stored as hex digits; ParseQueryResultAPI formats the reported ID with X.
        /// </summary>
        [CategoryAttribute("Parameters"), DefaultValue("234"), DescriptionAttribute("PAN (Personal Area Network) ID. Valid range is 0 - 0x3FFF.  Alternatively, set ID=0xFFFF for router to attempt to join any Pan ID.")]
        public string PanID
        {
            get { return mPanID; }
            set { mPanID = value; }
        }
        

        [CategoryAttribute("Parameters"), DefaultValue(""), DescriptionAttribute("Node Identifier string")]
        public string NI
        {
            get { return mNI; }
            set { mNI = value; }
        }

        /// <summary>
        /// ReadOnly only affects editing in a property grid; the setter stays public so the parsers
        /// can fill it.
        /// </summary>
        [CategoryAttribute("Properties"), DefaultValue(""), DescriptionAttribute("Modem firmware version number."), ReadOnly(true)]
        public string FirmwareID
        {
            get { return mFirmwareID; }
            set { mFirmwareID = value; }
        }
        

        [CategoryAttribute("Properties"), DefaultValue(""), DescriptionAttribute("High 32 bits of modems unique IEEE 64-bit Extended Address."), ReadOnlyAttribute(true)]
        public string SH
        {
            get { return mSH; }
            set { mSH = value; }
        }

        [CategoryAttribute("Properties"), DefaultValue(""), DescriptionAttribute("Low 32 bits of modems unique IEEE 64-bit Extended Address."), ReadOnlyAttribute(true)]
        public string SL
        {
            get { return mSL; }
            set { mSL = value; }
        }

        [CategoryAttribute("Parameters"), DefaultValue(""), DescriptionAttribute("The 16 bit Network Address for the modem.  0xFFFF means the device has not joined a PAN.")]
        public string MY
        {
            get { return mMY; }
            set { mMY = value; }
        }

        /// <summary>
        /// Only ParseQueryResultAT sets CH; ParseQueryResultAPI has no case for it.
        /// </summary>
        [CategoryAttribute("Properties"), DefaultValue(""), DescriptionAttribute("Operation Channel.  0 means the device has not joined a PAN."), ReadOnlyAttribute(true)]
        public string CH
        {
            get { return mCH; }
            set { mCH = value; }
        }

        [CategoryAttribute("Parameters"), DefaultValue(""), DescriptionAttribute("Enable API Mode")]
        public string AP
        {
            get { return mAPI; }
            set { mAPI = value; }
        }
        #endregion
    }
}
