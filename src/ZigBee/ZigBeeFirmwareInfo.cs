/*
 * Maps a firmware version string to a device role letter using its second character: digits 0 and
 * 1 give "C", 2 to 4 and 6 to 7 give "R", and 5, 8 and 9 give "E". A null string, a string shorter
 * than two characters, or a second character that int.Parse rejects makes it throw an Exception
 * with the message "Wrong version" instead of returning.
 */
namespace ZigBeeOp.ZigBee
{
    using System;

    public static class ZigBeeFirmwareInfo
    {
        public static string GetDeviceTypeByFirmwareVersion(string ver)
        {
            string type = "U";
            try
            {
                // For example, "1247" yields "2", so the result is "R".
                string strRouterOrEnd1st = ver.Substring(1, 1);
                int iRouterOrEnd1st = int.Parse(strRouterOrEnd1st);
                switch (iRouterOrEnd1st)
                {
                    case 0:
                        type = "C";
                        break;
                    case 1:
                        type = "C";
                        break;
                    case 2:
                        type = "R";
                        break;
                    case 3:
                        type = "R";
                        break;
                    case 4:
                        type = "R";
                        break;
                    case 5:
                        type = "E";
                        break;
                    case 6:
                        type = "R";
                        break;
                    case 7:
                        type = "R";
                        break;
                    case 8:
                        type = "E";
                        break;
                    case 9:
                        type = "E";
                        break;
                    default:
                        type = "U";
                        break;
                }
            }
            catch
            {
                throw new Exception("Wrong version");
            }
            return type;
        }
    }
}
