/*
 * A CommonData row for a received-data list; the static methods give that list three column
 * headers and their default widths, matched by index.
 */
namespace ZigBeeOp.Data
{
    public class ReceivedData : CommonData
    {
        public ReceivedData()
        { }

        public static string[] GetHeaderStrings()
        {
            string[] s = new string[3];
            s[0] = "Time";
            s[1] = "Format";
            s[2] = "Content";
            return s;
        }

        static public int[] GetDefaultColumnWidths()
        {
            int[] c = new int[3];
            c[0] = 100;
            c[1] = 100;
            c[2] = 400;
            return c;
        }
    }
}
