/*
 * Wraps API payload bytes in a serial frame and hands it out as hex CommonData: delimiter 0x7E,
 * the payload length as two big-endian bytes, the payload, then one checksum byte of 0xFF minus
 * the low byte of the payload sum.
 */
using System;
using ZigBeeOp.Data;

namespace ZigBeeOp.ZigBee
{
    class ApiFrame
    {
        public byte Delimiter { get { return 0x7e; } }
        public int Length   //Not include checksum
        { 
            get 
            {
                if (ApiData == null)
                {
                    return 0;
                }
                else
                {
                    return ApiData.Length;
                }
            }
        }
        public byte MSB { get { return (byte)((Length) / 256); } }
        public byte LSB { get { return (byte)((Length) % 256); } }
        public byte[] ApiData;

        public CommonData CommonData
        {
            get
            {
                byte[] Frame; 
                // The four extra bytes are delimiter, two length bytes and checksum; payload
                // {0x10, 0x20} gives 7E 00 02 10 20 CF, and a null payload leaves a 4-byte frame
                // with a zero checksum byte.
                Frame = new byte[(Length) + 4];
                Frame[0] = Delimiter;
                Frame[1] = MSB;
                Frame[2] = LSB;

                if (ApiData != null)
                {
                    Array.Copy(ApiData, 0, Frame, 3, (ApiData.Length));
                    byte[] sum = ByteLib.CheckSum_FF_A_B(ApiData);
                    Frame[Frame.Length - 1] = sum[0];
                }

                CommonData result = new CommonData();
                result.Format = emViewFormat.Hex;
                result.Content = Frame;
                result.Comments = "ZigBee data";
                return result;
            }
        }
    }
}
