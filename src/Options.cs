/*
 * Settings object saved inside Configuration and CopFile; its public fields and the
 * AutoSendInterval property become XML elements. GetCRString turns CRstring, a list of hex codes
 * separated by spaces or commas, into the characters those codes give.
 */
using System;
using System.Text;
using static ZigBeeOp.ByteLib;

namespace ZigBeeOp
{
    public class Options
    {
        public Options()
        {
        }

        public string CRstring = "0D";
        public string CustomizedCRString = "0A 0D";
        public string TimeFormat = "HH:mm:ss";
		public bool IsClearContent;
        public bool IsAddCR;
        public bool IsCheckSum;
        public bool IsAddToList;
        public int SendListInterval = 1;
        public int SendListIntervalUnit = 1;
        public bool IsSendListLoop = true;
        public int QuickSendRepeatRate = 10;
        public int SendListRepeatRate = 10;
        public emProfile CurrentProfile;
        public emCheckSumMethod CheckSumMethod = emCheckSumMethod.CS_FF_A_B;
        public bool HasPacingBetweenBytes = false;
        /// <summary>
        /// Copied to the current layer by CommOpCore.SetCommunicationOptions, together with
        /// HasPacingBetweenBytes.
        /// </summary>
        public int PacingBetweenBytes = 1;
        public int AutoSendInterval
        {
            get { return mAutoSendInterval; }
            set { mAutoSendInterval = value; }
        }
        /// <summary>
        /// Milliseconds between auto-send ticks. The private field is saved through the public
        /// property.
        /// </summary>
        private int mAutoSendInterval = 10;
        public string GetCRString()
        {
            StringBuilder sb = new StringBuilder();
            string s = CRstring;
            // Empty pieces from separators next to each other are skipped: "41, 42" splits into
            // "41", "" and "42" and gives "AB". A piece that is not hex makes Convert.ToInt32
            // throw FormatException.
            string[] tmpStrings = s.Split(new char[] {' ', ','});
            for (int i = 0; i < tmpStrings.Length; i++)
            {
                if (tmpStrings[i] != string.Empty)
                {                    
                    int crnumber = Convert.ToInt32(tmpStrings[i], 16);
                    sb.Append(Convert.ToChar(crnumber));
                }
            }
            return sb.ToString();
        }
    }
}
