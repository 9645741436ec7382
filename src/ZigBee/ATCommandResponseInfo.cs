/*
 * Decodes a received AT command response frame into a frame ID, a two-character command, a status
 * and parameter bytes, and renders them as multi-line text for display.
 */
using System;
using System.Text;

namespace ZigBeeOp.ZigBee
{
    /// <summary>
    /// Represents a ZigBee module's AT Response packet.
    /// </summary>
    public class ATCommandResponseInfo
    {
        public byte FrameID;
        public string Command;
        public byte Status;
        public byte[] Parameters;
        public ATCommandResponseInfo()
        {

        }
        /// <summary>
        /// Expects byte 0 to be the frame type, followed by the frame ID, two command characters,
        /// the status and then the parameters. Any other frame type returns false and leaves the
        /// fields untouched. A 7-byte frame leaves 2 parameter bytes, a 5-byte frame leaves none,
        /// and fewer than 5 bytes throws.
        /// </summary>
        public bool Init(byte[] data)
        {
            if (data[0] != (byte)ZigBeeDataPacketFrameType.AT_Command_Response)
                return false;

            FrameID = data[1];
            Command= string.Format("{0}{1}", Convert.ToChar(data[2]), Convert.ToChar(data[3]));
            Status = data[4];

            Parameters = new byte[data.Length - 5];
            Array.Copy(data, 5, Parameters, 0, data.Length - 5);
            return true;
        }

        public override string ToString()
        {
            StringBuilder response = new StringBuilder();
            response.AppendLine("AT Command Response");
            response.AppendLine(string.Format("Frame ID: {0}", FrameID));
            response.AppendLine(string.Format("Command: {0}", Command));
            // Status values above 4 fall outside this table and throw IndexOutOfRangeException.
            // ToString also needs a successful Init first, because Parameters is null until then.
            string[] statuslist = new string[5] { "0 = OK", "1 = ERROR", "2 = Invalid Command", "3 = Invalid Parameter", "4 = No Response" };
            response.AppendLine(string.Format("Status: {0}", statuslist[Status]));
            ZigBeeOp.Data.CommonData cd = new ZigBeeOp.Data.CommonData();
            cd.Content = new byte[Parameters.Length];
            Array.Copy(Parameters, 0, cd.Content, 0, Parameters.Length);
            response.AppendLine(string.Format("Para: {0} ", cd.GetHexString()));

            return response.ToString();
        }
    }
}
