/*
 * Cuts complete API frames out of a receive buffer of boxed bytes and builds AT command frames and
 * hex display strings. GetValidData first resynchronises on the 0x7E delimiter through
 * GetInvalidData, waits until the declared length has arrived, checks the frame with
 * APIDataParser, and on failure drops the delimiter and tries again from the next one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZigBeeOp.ZigBee;
using System.Collections;
using ZigBeeOp.Data;

namespace ZigBeeOp.ZigBee
{
    class ZigBeeHelpFunc
    {
        public static byte[] GetValidData(ArrayList list)
        {
            //solve first data and skip
            GetInvalidData(list);
            // Fewer than three bytes means the length field has not fully arrived.
            if (list.Count < 3)
            {
                return null;
            }

            byte MSB = (byte)list[1];
            byte LSB = (byte)list[2];
            // Length counts only the payload; a length of 4 needs 8 buffered bytes including
            // delimiter, length and checksum.
            int charLength = MSB * 256 + LSB;

            if (list.Count < (charLength + 4))
            {//need more data
                return null;
            }

            byte[] data = (byte[])list.ToArray(typeof(byte));
            byte[] frame = new byte[charLength + 4];
            Array.Copy(data, frame, charLength + 4);

            APIDataParser dataFCS = new APIDataParser(frame);
            if (dataFCS.Valid == true)
            {
                // Only the frame is removed; bytes after it stay in the list for the next call.
                list.RemoveRange(0, charLength + 4);
                return frame;
            }
            else
            {//invalid time archive to skip second data
                // Dropping the false delimiter makes the recursive call search for the next 0x7E;
                // bytes skipped by GetInvalidData are discarded, since its return value is not
                // used.
                list.RemoveAt(0);
                return GetValidData(list);
            }
        }

        /// <summary>
        /// remove and return invalid zigbee api packet byte[] 
        /// in ArrayList, remainning array always starts with value 0x7E
        /// </summary>
        public static byte[] GetInvalidData(ArrayList list)
        {
            byte[] dataInvalid = null;
            byte syncbyte = 0x7E;
            // IndexOf compares boxed values, so only an element stored as the byte 0x7E matches.
            int nIndexOfSyncByte = list.IndexOf(syncbyte);
            if (nIndexOfSyncByte == -1)
            {
                // With no delimiter at all the whole buffer is returned as invalid and cleared.
                dataInvalid = (byte[])list.ToArray(typeof(byte));
                list.Clear();
            }
            else
            {
                if (nIndexOfSyncByte != 0)
                {
                    dataInvalid = new byte[nIndexOfSyncByte];
                    list.CopyTo(0, dataInvalid, 0, nIndexOfSyncByte);
                    list.RemoveRange(0, nIndexOfSyncByte);
                }
            }
            return dataInvalid;
        }

        public static CommonData GetATCommandData(string cmdStr)
        {
            ApiFrame frame = new ApiFrame();
            ATCommandData data = new ATCommandData(cmdStr, string.Empty, 1);
            frame.ApiData = data.ApiData;
            return (frame.CommonData);
        }

        public static CommonData GetATCommandData(string cmdStr, string para)
        {
            ApiFrame frame = new ApiFrame();
            ATCommandData data = new ATCommandData(cmdStr, para, 1);
            frame.ApiData = data.ApiData;
            return frame.CommonData;
        }

        public static string GetFormatedHexString(XBee.emBaudrate baudrate)
        {
            // Two hex digits of the enum index; br_115200 gives 07.
            return string.Format("{0:X2}", (int)baudrate);
        }

        public static string GetASCIICodeString(string str)
        {
            CommonData sendData = new CommonData();
            sendData.Content = CommonData.GetBytesFromTextString(str, "\r");
            return (sendData.GetHexString());
        }

        public static string GetFormatedHexString(string hex)
        {
            byte[] conv = null;
            // Parses the hex as the smallest of 16, 32 or 64 bits that fits its digit count and
            // prints all of that width's bytes, most significant first: 1234 gives 12 34 and ABCDE
            // gives 00 0A BC DE, each followed by a space.
            if (hex.Length <= 4)
            {
                UInt16 result = Convert.ToUInt16(hex, 16);
                conv = BitConverter.GetBytes(result);
            }
            else if (hex.Length <= 8)
            {
                UInt32 result = Convert.ToUInt32(hex, 16);
                conv = BitConverter.GetBytes(result);
            }
            else if (hex.Length <= 16)
            {
                UInt64 result = Convert.ToUInt64(hex, 16);
                conv = BitConverter.GetBytes(result);
            }

            ArrayList arr = new ArrayList(conv);
            // BitConverter emits the machine's byte order; reversing gives big-endian on
            // little-endian machines.
            arr.Reverse();

            System.Text.StringBuilder result2 = new System.Text.StringBuilder();
            for (int i = 0; i < arr.Count; i++)
            {
                result2.AppendFormat("{0:X2} ", arr[i]);
            }
            return result2.ToString();
        }
    }
}
