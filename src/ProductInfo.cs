/*
 * Holds product constants and the EventArgs classes that carry sent and received bytes, link and
 * line status, and exceptions to event handlers. DataTransfered counts transfers and bytes. The
 * TCP client in this program raises DataReceivedEventArgs through the single-argument constructor,
 * so NewData is false for its events.
 */
using System;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Management;
using System.Windows.Forms;

namespace ZigBeeOp
{
    public class ProductInfo
    {
        public const string Publisher = "ZigBee Operator"; 
        public const string ApplicationName = "ZigBee Operator";
        public const string VersionForRegister = "0";            
        public const string AppID = "YOUR_APP_ID";
        public const string DefaultBuyUrl = "http://www.regnow.com/softsell/nph-softsell.cgi?item=YOUR_APP_ID";

        public static bool IsCorrect(string code)
        {
            bool ret = false;

            return ret;
        }

        public static void Install()
        {

        }
    }

    #region EventClass
    public class DataSentEventArgs : System.EventArgs
    {
        public byte[] Data;
        public DataSentEventArgs(byte[] data)
        {
            Data = data;
        }
    }

    public class DataReceivedEventArgs : System.EventArgs
    {
        public byte[] Data;
        public bool NewData;
        /// <summary>
        /// NewData is false with this constructor; the two-argument constructor sets it explicitly.
        /// </summary>
        public DataReceivedEventArgs(byte[] data)
        {
            Data = data;
            NewData = false;
        }
        public DataReceivedEventArgs(byte[] data, bool newData)
        {
            Data = data;
            NewData = newData;
        }
    }

    public class LinkStatusChangeEventArgs : System.EventArgs
    {
        public LinkStatus Status;
        public LinkStatusChangeEventArgs(LinkStatus status)
        {
            Status = status;
        }
    }

    public class LineStatusChangeEventArgs : System.EventArgs
    {
        public string Info;
        public LineStatusChangeEventArgs(string info)
        {
            Info = info;
        }
    }

    public class ExceptionEventArgs : System.EventArgs
    {
        public Exception Ex;
        public ExceptionEventArgs(Exception ex)
        {
            Ex = ex;
        }
    }
    #endregion

    /// <summary>
    /// Counts calls and bytes: AddData(5) then AddData(3) gives TotalTimes 2 and TotalBytes 8, and
    /// Reset returns both to zero.
    /// </summary>
    public class DataTransfered
    {
        public DataTransfered()
        {
            Reset();
        }

        public void Reset()
        {
            mTotalBytes = 0;
            mTotalTimes = 0;
        }

        /// <summary>
        /// Each call counts as one transfer whatever its length, including zero.
        /// </summary>
        public void AddData(int length)
        {
            mTotalTimes++;
            mTotalBytes += length;
        }

        public int TotalTimes
        {
            get
            {
                return mTotalTimes;
            }
        }

        public int TotalBytes
        {
            get
            {
                return mTotalBytes;
            }
        }

        private int mTotalTimes;
        private int mTotalBytes;

    }

}
