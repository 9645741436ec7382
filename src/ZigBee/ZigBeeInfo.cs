/*
 * Holds the attributes of one ZigBee node as strings, each empty by default, with short and long
 * text forms and a validity test.
 */
namespace ZigBeeOp.ZigBee
{
    using System;

    public class ZigBeeInfo
    {
        public string ManufacturerID = string.Empty;
        public string MY = string.Empty;
        public string NI = string.Empty;
        public string ParentNetworkAddress = string.Empty;
        public string DeviceType = string.Empty;
        public string ProfileID = string.Empty;
        public string SH = string.Empty;
        public string SL = string.Empty;
        public string Status = string.Empty;

        public override string ToString()
        {
            string s = string.Format("SH:{0} SL:{1} NI {2} MY {3}", new object[] { this.SH, this.SL, this.NI, this.MY });
            return s;
        }

        /// <summary>
        /// "L" gives the long form with all eight fields; "S", null and any other code give the
        /// short form from ToString().
        /// </summary>
        public string ToString(string str)
        {
            string s = this.ToString();
            try
            {
                if (!(str == "S"))
                {
                    if (str != "L")
                    {
                        return s;
                    }
                    return string.Format("MY {0} SH {1} SL {2} NI {3} Parent Network Address {4} Device Type {5} Profile ID {6} Manufacture ID {7}", new object[] { this.MY, this.SH, this.SL, this.NI, this.ParentNetworkAddress, this.DeviceType, this.ProfileID, this.ManufacturerID });
                }
            }
            catch
            {
            }
            return s;
        }

        public bool IsValid()
        {
            bool valid = true;
            // Only SH and SL are checked, the pair that ZigBeeDeviceInfo_DB turns into the source
            // address.
            if ((this.SH == string.Empty) || (this.SL == string.Empty))
            {
                valid = false;
            }
            return valid;
        }
    }
}
