/*
 * Describes one row of an ASCII table: a character code shown as a decimal number, as two or more
 * hex digits and as a character, plus an optional symbol label. The static methods give the four
 * column headers and default widths that match GetItemStrings by index.
 */
using System;

namespace ZigBeeOp.Data
{
    public class AsciiData : BaseData
    {
        public int id;
        public ST_Symbol Symbol;
        
        public AsciiData()
        {
            Symbol = new ST_Symbol();
        }
        
        public AsciiData(int index, ST_Symbol sym)
        {
            id = index;
            Symbol = sym;
        }
        
        public static string[] GetHeaderStrings()
        {
            string[] s = new string[4];
            s[0] = "No.";
            s[1] = "Hex";
            s[2] = "ASCII";
            s[3] = "Symbol";
            
            return s;
        }
        
        public override BaseData Copy()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        
        static public int[] GetDefaultColumnWidths()
        {
            int[] c = new int[4];
            c[0] = 60;
            c[1] = 100;
            c[2] = 100;
            c[3] = 400;
            return c;
        }
        
        public override string[] GetItemStrings()
        {
            string[] s = new string[4];
            s[0] = id.ToString();
            // Hex is upper case and padded to two digits below 0x10: id 10 gives "0A", id 255
            // gives "FF".
            string tmp = Convert.ToString(id, 16).ToUpper();
            tmp = id < 0x10 ? ("0" + tmp) : tmp;
            s[1] = tmp;
            // Convert.ToChar throws OverflowException for an id below 0 or above 65535.
            s[2] = Convert.ToChar(id).ToString();
            if (Symbol.UseSymbol && !Symbol.ShowNothing)
                s[3] = Symbol.Symbol;
            else
                s[3] = "";
            
            return s;
        }
    }
}
