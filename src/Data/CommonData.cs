using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ZigBeeOp.Data
{
    public enum emViewFormat
    {
        Text,
        Hex,
        Dec,
        File,
        ComStatus,
        WaitPeriod,
        WaitTime
    }

    /// <summary>
    /// One item of data, to send or as received. Content holds the bytes of Text, Hex and Dec
    /// items; a File item names its file, a wait item holds its WaitInfo and a ComStatus item the
    /// line states, where Indeterminate leaves a line as it is.
    /// </summary>
    public class CommonData : BaseData
    {
        public string Name;
        public string Comments;
        public emViewFormat Format;
        public byte[] Content = new byte[0];
        public string Filename;
        public WaitInfo WaitInfo = new WaitInfo();
        public CheckState DTREnable = CheckState.Indeterminate;
        public CheckState RTSEnable = CheckState.Indeterminate;
        public CheckState BreakStatus = CheckState.Indeterminate;

        /// <summary>
        /// The bytes the item sends: the file's length for a File item (0 while it does not
        /// exist), else the length of Content.
        /// </summary>
        public int Length
        {
            get
            {
                if (Format == emViewFormat.File)
                {
                    return File.Exists(Filename) ? (int)new FileInfo(Filename).Length : 0;
                }
                return Content == null ? 0 : Content.Length;
            }
        }

        /// <summary>
        /// A Hex or Dec line is split on the separators CheckInput uses, one byte a token. Any
        /// other format is taken as text.
        /// </summary>
        public static byte[] GetBytes(string str, emViewFormat format)
        {
            switch (format)
            {
                case emViewFormat.Hex:
                    return GetBytesFromHexString(str);
                case emViewFormat.Dec:
                    return GetBytesFromNumberString(str, 10);
                default:
                    return GetBytesFromTextString(str, "\r");
            }
        }

        public static byte[] GetBytesFromHexString(string str)
        {
            return GetBytesFromNumberString(str, 16);
        }

        public static byte[] GetBytesFromTextString(string text, string cr)
        {
            return HelpFunction.ConvertStringToBytes(text, cr);
        }

        private static byte[] GetBytesFromNumberString(string str, int nBase)
        {
            string[] tokens = HelpFunction.SplitString(str, new char[] { ' ', ',', '\r', '\n', '\t' });
            byte[] bytes = new byte[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
            {
                bytes[i] = Convert.ToByte(tokens[i], nBase);
            }
            return bytes;
        }

        /// <summary>
        /// Hex as two-digit upper-case values and Dec as decimal values, split by spaces, so a
        /// shown value can be typed back. Any other format shows the bytes as text.
        /// </summary>
        public static string GetViewString(byte[] bytes, emViewFormat format)
        {
            if (format != emViewFormat.Hex && format != emViewFormat.Dec)
            {
                return HelpFunction.ConvertBytesToString(bytes);
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; bytes != null && i < bytes.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(format == emViewFormat.Hex ? bytes[i].ToString("X2") : bytes[i].ToString());
            }
            return sb.ToString();
        }

        /// <summary>
        /// Content in the item's own format; a File item shows its file name.
        /// </summary>
        public string GetViewString()
        {
            if (Format == emViewFormat.File)
            {
                return Filename;
            }
            return GetViewString(Content, Format);
        }

        public string GetHexString()
        {
            return GetViewString(Content, emViewFormat.Hex);
        }

        public string GetTextString()
        {
            return GetViewString(Content, emViewFormat.Text);
        }

        public string GetDecString()
        {
            return GetViewString(Content, emViewFormat.Dec);
        }

        public override BaseData Copy()
        {
            CommonData data = (CommonData)MemberwiseClone();
            data.Content = Content == null ? null : (byte[])Content.Clone();
            data.WaitInfo = new WaitInfo(WaitInfo);
            return data;
        }

        public override string[] GetItemStrings()
        {
            return new string[4] { Name, Format.ToString(), GetViewString(), Comments };
        }
    }
}
