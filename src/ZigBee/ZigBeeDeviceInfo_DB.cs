/*
 * Stores one known ZigBee device for a device list: a name, source and destination addresses, and
 * text fields for NI, type, baud rate, firmware and comments. Two entries count as the same device
 * when their source addresses give equal 64-bit display strings. Update uses that test to merge
 * newer data into a matching entry and reports whether it matched. One constructor builds an entry
 * from a ZigBeeInfo scan result, taking SH and SL as the source address. The copy constructor,
 * which Copy uses, passes both addresses through Clone.
 */
namespace ZigBeeOp.ZigBee
{
    using System;
    using ZigBeeOp.Data;

    public class ZigBeeDeviceInfo_DB : BaseData
    {
        /// <summary>
        /// The baud rate is kept as text, with "9600" as the default.
        /// </summary>
        private string mBaudrate = "9600";
        private string mComments = string.Empty;
        private ZigBeeAddress mDestinationAddress = new ZigBeeAddress();
        private string mFirmware = string.Empty;
        private string mName = "Device";
        private string mNI = string.Empty;
        private ZigBeeAddress mSourceAddress = new ZigBeeAddress();
        private string mType = string.Empty;

        public override BaseData Copy()
        {
            ZigBeeDeviceInfo_DB copy = new ZigBeeDeviceInfo_DB(this);
            return copy;
        }

        public ZigBeeDeviceInfo_DB() { }

        public ZigBeeDeviceInfo_DB(ZigBeeDeviceInfo_DB info)
        {
            this.mName = info.mName;
            // Addresses go through ZigBeeAddress.Clone; the string fields are assigned directly,
            // since strings are immutable.
            this.mSourceAddress = info.mSourceAddress.Clone();
            this.mDestinationAddress = info.mDestinationAddress.Clone();
            this.mNI = info.mNI;
            this.mType = info.mType;
            this.mBaudrate = info.mBaudrate;
            this.mFirmware = info.mFirmware;
            this.mComments = info.mComments;
        }

        /// <summary>
        /// Only the source address, NI and type come from the scan; the name is reset to "Device",
        /// and the other fields keep their defaults.
        /// </summary>
        public ZigBeeDeviceInfo_DB(ZigBeeInfo info)
        {
            this.mName = "Device";
            this.mSourceAddress = new ZigBeeAddress(info.SH, info.SL);
            this.mNI = info.NI;
            this.mType = info.DeviceType;
        }

        public bool IsSame(ZigBeeInfo info)
        {
            ZigBeeAddress address = new ZigBeeAddress(info.SH, info.SL);
            // The comparison uses only the 64-bit display form of the source address; the
            // destination address and every other field are ignored.
            return (this.mSourceAddress.Get64BitsAddressShowString() == address.Get64BitsAddressShowString());
        }

        public bool IsSame(ZigBeeDeviceInfo_DB info)
        {
            return (this.mSourceAddress.Get64BitsAddressShowString() == info.mSourceAddress.Get64BitsAddressShowString());
        }

        public bool Update(ZigBeeInfo info)
        {
            bool same = false;
            // A match refreshes only NI and type, so the user's name, baud rate, firmware and
            // comments are kept.
            if (this.IsSame(info))
            {
                this.mNI = info.NI;
                this.mType = info.DeviceType;
                same = true;
            }
            return same;
        }

        public bool Update(ZigBeeDeviceInfo_DB info)
        {
            bool same = false;
            if (this.IsSame(info))
            {
                this.mName = info.mName;
                // A matching entry takes every field from the other entry, including the name and
                // comments.
                this.mSourceAddress = info.mSourceAddress.Clone();
                this.mDestinationAddress = info.mDestinationAddress.Clone();
                this.mNI = info.mNI;
                this.mType = info.mType;
                this.mBaudrate = info.mBaudrate;
                this.mFirmware = info.mFirmware;
                this.mComments = info.mComments;
                same = true;
            }
            return same;
        }

        public override string[] GetItemStrings()
        {
            // The column order matches GetHeaderStrings index for index.
            string[] s = new string[8];
            s[0] = this.Name;
            s[1] = this.mSourceAddress.GetShowString();
            s[2] = this.mDestinationAddress.GetShowString();
            s[3] = this.mNI;
            s[4] = this.mType;
            s[5] = this.mBaudrate;
            s[6] = this.mFirmware;
            s[7] = this.mComments;
            return s;
        }

        public static string[] GetHeaderStrings()
        {
            string[] e = new string[8];
            e[0] = "Name";
            e[1] = "Source Address";
            e[2] = "Destination Address";
            e[3] = "NI";
            e[4] = "Type";
            e[5] = "Baudrate";
            e[6] = "Firmware";
            e[7] = "Comments";
            return e;
        }

        public string Name
        {
            get
            {
                return this.mName;
            }
            set
            {
                this.mName = value;
            }
        }

        public ZigBeeAddress SourceAddress
        {
            get
            {
                return this.mSourceAddress;
            }
            set
            {
                // The setter stores the given object itself, so later changes made through that
                // reference show here.
                this.mSourceAddress = value;
            }
        }

        public ZigBeeAddress DestinationAddress
        {
            get
            {
                return this.mDestinationAddress;
            }
            set
            {
                this.mDestinationAddress = value;
            }
        }

        public string NI
        {
            get
            {
                return this.mNI;
            }
            set
            {
                this.mNI = value;
            }
        }

        public string Type
        {
            get
            {
                return this.mType;
            }
            set
            {
                this.mType = value;
            }
        }

        public string Baudrate
        {
            get
            {
                return this.mBaudrate;
            }
            set
            {
                this.mBaudrate = value;
            }
        }

        public string Firmware
        {
            get
            {
                return this.mFirmware;
            }
            set
            {
                this.mFirmware = value;
            }
        }

        public string Comments
        {
            get
            {
                return this.mComments;
            }
            set
            {
                this.mComments = value;
            }
        }
    }
}
