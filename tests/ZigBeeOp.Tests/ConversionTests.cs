/*
 * Fixes the conversion helpers by worked values: each checksum method, the position of the first
 * bad token in typed input, parsing a saved line into CommonData, line-end replacement, relative
 * paths, the CR string option, and the items of an ASCII table row.
 */
using System;
using System.Text;
using Xunit;
using ZigBeeOp.Data;

namespace ZigBeeOp.Tests
{
    /// <summary>
    /// Checksums, typed input, text and path conversions, and the ASCII table row.
    /// </summary>
    public class ConversionTests
    {
        [Fact]
        public void ChecksumsOfEachMethod()
        {
            byte[] data = { 0x01, 0x02, 0xFF };
            // 01+02+FF = 0x102, and its low byte is 02.
            Assert.Equal(new byte[] { 0x02 }, ByteLib.CheckSum(data, ByteLib.emCheckSumMethod.CS_A_B));
            // 0xFF - 0x02 = 0xFD.
            Assert.Equal(new byte[] { 0xFD }, ByteLib.CheckSum(data, ByteLib.emCheckSumMethod.CS_FF_A_B));
            // 0x100 - 0x02 = 0xFE.
            Assert.Equal(new byte[] { 0xFE }, ByteLib.CheckSum(data, ByteLib.emCheckSumMethod.CS_100_A_B));
            // 80+80 = 0x100 with low byte 00, and 0x100-0x00 wraps to 00 in one byte.
            Assert.Equal(new byte[] { 0x00 }, ByteLib.CheckSum(new byte[] { 0x80, 0x80 }, ByteLib.emCheckSumMethod.CS_100_A_B));
            // 01^02 = 03, and 03^FF = FC.
            Assert.Equal(new byte[] { 0xFC }, ByteLib.CheckSum(data, ByteLib.emCheckSumMethod.XOR));
            // A value outside the enum throws instead of returning a checksum.
            Assert.Throws<NotImplementedException>(() => ByteLib.CheckSum(data, (ByteLib.emCheckSumMethod)99));

            // Fletcher's two bytes bring both running sums of the whole frame back to zero.
            byte[] check = ByteLib.CheckSum(data, ByteLib.emCheckSumMethod.FLETCHER);
            Assert.Equal(2, check.Length);
            byte c0 = 0, c1 = 0;
            foreach (byte b in new byte[] { 0x01, 0x02, 0xFF, check[0], check[1] })
            {
                c0 += b;
                c1 += c0;
            }
            Assert.Equal(0, c0);
            Assert.Equal(0, c1);
        }

        [Fact]
        public void CheckInputFindsTheFirstBadToken()
        {
            // "0G" is not hex: it starts at index 3 and is two characters long.
            HelpFunction.ValidateResult result = HelpFunction.CheckInput("01 0G,02", emViewFormat.Hex);
            Assert.False(result.IsValid);
            Assert.Equal(3, result.StartPosition);
            Assert.Equal(2, result.Length);
            // 256 starts at index 7 and does not fit in a byte.
            Assert.Equal(7, HelpFunction.CheckInput("255\t12 256", emViewFormat.Dec).StartPosition);
            Assert.True(HelpFunction.CheckInput("any text, even 0G", emViewFormat.Text).IsValid);
            // CR and LF are separators in Hex input, not bad tokens.
            Assert.True(HelpFunction.CheckInput("FF\r\n00", emViewFormat.Hex).IsValid);
        }

        [Fact]
        public void StringsBecomeDataAndBytes()
        {
            // The format name comes first, then the quoted content. A parsed item is given the
            // default name "Send Data", while an empty line leaves Name null.
            CommonData data = HelpFunction.ConvertStringToCommonData("Hex,\"01 0A\"");
            Assert.Equal(emViewFormat.Hex, data.Format);
            Assert.Equal(new byte[] { 0x01, 0x0A }, data.Content);
            Assert.Equal("Send Data", data.Name);
            Assert.Null(HelpFunction.ConvertStringToCommonData("").Name);

            // Both "\r\n" and a bare "\n" become the given line end.
            Assert.Equal(Encoding.ASCII.GetBytes("a\nb\nc"), HelpFunction.ConvertStringToBytes("a\r\nb\nc", "\n"));
            // A bare "\r" is also replaced, here by "\r\n".
            Assert.Equal(Encoding.ASCII.GetBytes("a\r\nb"), HelpFunction.ConvertStringToBytes("a\rb", "\r\n"));
        }

        [Fact]
        public void RelativePathsCompareWholeFolders()
        {
            Assert.Equal(@"..\c\f.txt", HelpFunction.GetRelativePath(@"C:\a\b", @"C:\a\c\f.txt"));
            // A trailing backslash is ignored, and "ab" does not count as inside folder "a", so
            // the path climbs two levels.
            Assert.Equal(@"..\..\ab\f.txt", HelpFunction.GetRelativePath(@"C:\a\b\", @"C:\ab\f.txt"));
            // Drive and folder names are compared without regard to case.
            Assert.Equal(@"f.txt", HelpFunction.GetRelativePath(@"c:\A", @"C:\a\f.txt"));
            // On another drive, no relative path exists and the full path comes back.
            Assert.Equal(@"D:\a\f.txt", HelpFunction.GetRelativePath(@"C:\a", @"D:\a\f.txt"));
        }

        [Fact]
        public void CarriageReturnStringFromHexCodes()
        {
            Options options = new Options();
            // Hex codes are split on commas and spaces, and empty tokens are skipped: 0A, 0D and
            // 41 give "\n\rA".
            options.CRstring = "0A,,0D 41";
            Assert.Equal("\n\rA", options.GetCRString());
            options.CRstring = "0X";
            Assert.Throws<FormatException>(() => options.GetCRString());
        }

        [Fact]
        public void AsciiRowShowsItsSymbolOnlyWhenUsed()
        {
            // Columns: decimal code, hex code, the character itself, then the symbol. The symbol
            // is shown only when UseSymbol is set and ShowNothing is not.
            ST_Symbol symbol = new ST_Symbol();
            symbol.Symbol = "LF";
            Assert.Equal(new[] { "10", "0A", "\n", "" }, new AsciiData(10, symbol).GetItemStrings());
            symbol.UseSymbol = true;
            Assert.Equal(new[] { "10", "0A", "\n", "LF" }, new AsciiData(10, symbol).GetItemStrings());
            symbol.ShowNothing = true;
            Assert.Equal("", new AsciiData(10, symbol).GetItemStrings()[3]);
        }
    }
}
