using System;

namespace ZigBeeOp.Data
{
    /// <summary>
    /// The symbol shown for one character code in the ASCII table.
    /// </summary>
    public struct ST_Symbol
    {
        public bool UseSymbol;
        public bool ShowNothing;
        public string Symbol;
    }
}
