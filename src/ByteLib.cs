/*
 * Computes checksums over a byte array by one of five methods: an 8-bit sum, 0xFF or 0x100 minus
 * that sum, the XOR of all bytes, or a two-byte Fletcher-style pair. CheckSum picks the method
 * from the enum. Each method only reads its input and returns a new array of one byte, or two for
 * Fletcher.
 */
using System;

namespace ZigBeeOp
{
    public class ByteLib
    {
        public enum emCheckSumMethod
        {
            CS_A_B,
            CS_FF_A_B,
            CS_100_A_B,
            FLETCHER,
            XOR
        }

        /// <summary>
        /// Dispatches on the method; any value outside the five enum members throws
        /// NotImplementedException, so the result is never returned as null.
        /// </summary>
        public static byte[] CheckSum(byte[] data, emCheckSumMethod method)
        {
            byte[] result = null;

            switch (method)
            {
                case emCheckSumMethod.CS_A_B:
                    result = CheckSum_A_B(data);
                    break;

                case emCheckSumMethod.CS_FF_A_B:
                    result = CheckSum_FF_A_B(data);
                    break;

                case emCheckSumMethod.CS_100_A_B:
                    result = CheckSum_100_A_B(data);
                    break;

                case emCheckSumMethod.FLETCHER:
                    result = Checksum_Fletcher(data);
                    break;

                case emCheckSumMethod.XOR:
                    result = CheckSum_XOR(data);
                    break;

                default:
                    throw (new NotImplementedException("Check Sum method error"));
            }

            return result;
        }

        #region  Checksum_Fletcher
        /// <summary>
        /// Runs two wrapping 8-bit running sums over the data followed by two zero bytes, then
        /// derives the check pair from them. For data {0x01}, c0 stays 1 and c1 goes 1, 2, 3,
        /// giving c0-c1 = 0xFE and c1-2*c0 = 0x01.
        /// </summary>
        public static byte[] Checksum_Fletcher(byte[] data)
        {
            int nLen = data.Length + 2;
            byte[] fletcherData = new byte[nLen];
            Array.Copy(data, fletcherData, (nLen-2));

            fletcherData[nLen - 2] = 0;
            fletcherData[nLen - 1] = 0;

            byte c0 = 0;
            byte c1 = 0;

            for (int i = 0; i < nLen; i++)
            {
                c0 += fletcherData[i];
                c1 += c0;
            }

            fletcherData[nLen - 2] = (byte)(c0 - c1);
            fletcherData[nLen - 1] = (byte)(c1 - (2 * c0));

            byte[] result = new byte[]{fletcherData[nLen - 2], fletcherData[nLen - 1]};

            return result;
        }
        #endregion

        //	CS: [0xFF - (LSB of sum of all bytes)] 
        public static byte[] CheckSum_FF_A_B(byte[] data)
        {
            int Sum = 0;

            for (int i = 0; i < data.Length; i++)
            {
                Sum += data[i];
            }

		    // Keeps only the low byte of the sum before inverting; for {0x10, 0x20} the sum 0x30
		    // gives 0xCF.
		    Sum %= 256;

            Sum = 255 - Sum;

            byte[] result = new byte[] {(byte)Sum};

            return result;
        }

        //	CS: [0x100 - (LSB of sum of all bytes)] 
        public static byte[] CheckSum_100_A_B(byte[] data)
        {
            int Sum = 0;

            for (int i = 0; i < data.Length; i++)
            {
                Sum += data[i];
            }

            Sum %= 256;

            // When the low byte is 0 this yields 256, which the byte cast turns into 0; a sum of
            // 0x30 gives 0xD0.
            Sum = 256 - Sum;

            byte[] result = new byte[] { (byte)Sum };

            return result;
        }

        public static byte[] CheckSum_XOR(byte[] data)
        {
            int Sum = 0;

            for (int i = 0; i < data.Length; i++)
            {
                // XOR never exceeds 0xFF, so no reduction is needed; empty input gives 0.
                Sum ^= data[i];
            }

            byte[] result = new byte[] { (byte)Sum };

            return result;
        }

        public static byte[] CheckSum_A_B(byte[] data)
        {
            int Sum = 0;

            for (int i = 0; i < data.Length; i++)
            {
                Sum += data[i];
            }

            // Low byte of the plain sum; empty input gives 0.
            Sum %= 256;

            byte[] result = new byte[] { (byte)Sum };

            return result;
        }
    }
}
