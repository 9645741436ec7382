using System;
using System.Collections;
using System.Threading;
using ZigBeeOp.Data;
using ZigBeeOp.ZigBee;

namespace ZigBeeOp
{
    /// <summary>
    /// The console start: opens the configuration's quick link, runs its rules, sends each line
    /// read from standard input and writes what the link reports to standard output.
    /// </summary>
    public class Program
    {
        static Configuration mCfg;
        static ArrayList mReceived = new ArrayList();

        /// <summary>
        /// The first argument names the configuration file; without it the default one is used.
        /// Returns 1 when the evaluation has ended and 2 when no link is configured.
        /// </summary>
        public static int Main(string[] args)
        {
            RegisterCheck.Install();
            if (!RegisterCheck.CheckFullRegistration() && !RegisterCheck.CheckExpiration())
            {
                Console.Error.WriteLine("The evaluation period has ended.");
                return 1;
            }

            string filename = args.Length > 0 ? args[0] : HelpFunction.GetDefaultConfigFilePath();
            mCfg = new Configuration();
            if (!mCfg.Load(filename) || mCfg.QuickLink == null)
            {
                Console.Error.WriteLine("No link is configured in " + filename);
                return 2;
            }

            CommOpCore core = new CommOpCore();
            core.DataReceived += new DataReceivedEventHandler(OnDataReceived);
            core.DataSent += new DataSentEventHandler(OnDataSent);
            core.LinkStatusChanged += delegate(object sender, LinkStatusChangeEventArgs e) { WriteStatus(e.Status.ToString()); };
            core.LineStatusChanged += delegate(object sender, LineStatusChangeEventArgs e) { WriteStatus(e.Info); };
            core.ExceptionRaised += delegate(object sender, ExceptionEventArgs e) { WriteStatus(e.Ex.Message); };

            core.Open(mCfg.QuickLink);
            core.SetCommunicationOptions(mCfg.Options);
            core.RuleDataList = mCfg.RuleDataList;
            bool autoSend = !mCfg.RuleDataList.IsEmpty();
            if (autoSend)
            {
                core.StartAutoSend();
            }
            // A TCP client connects in the background; a line sent before that would drop the link.
            while (core.LinkStatus == LinkStatus.Connecting)
            {
                Thread.Sleep(10);
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                SendLine(core, line);
                // A long send runs on a worker thread: the next line, or Close, waits for it.
                while (core.IsSending)
                {
                    Thread.Sleep(10);
                }
            }

            if (autoSend)
            {
                core.StopAutoSend();
            }
            core.Close();
            mCfg.QuickLinkListData.AddData(mCfg.QuickLink);
            mCfg.Save(filename);
            return 0;
        }

        /// <summary>
        /// Sends one typed line in the view format. A line with a bad token is reported and not
        /// sent; in the File format the line names the file.
        /// </summary>
        static void SendLine(CommOpCore core, string line)
        {
            emViewFormat format = mCfg.ViewStatus.ViewFormat;
            HelpFunction.ValidateResult result = HelpFunction.CheckInput(line, format);
            if (!result.IsValid)
            {
                WriteStatus(string.Format("Invalid input at {0}: {1}", result.StartPosition,
                    line.Substring(result.StartPosition, result.Length)));
                return;
            }

            CommonData data = new CommonData();
            data.Format = format;
            if (format == emViewFormat.File)
            {
                data.Filename = line;
            }
            else
            {
                ArrayList bytes = new ArrayList(CommonData.GetBytes(line, format));
                if (mCfg.Options.IsAddCR)
                {
                    bytes.AddRange(HelpFunction.GetISO8859Encoding().GetBytes(mCfg.Options.GetCRString()));
                }
                if (mCfg.Options.IsCheckSum)
                {
                    bytes.AddRange(ByteLib.CheckSum((byte[])bytes.ToArray(typeof(byte)), mCfg.Options.CheckSumMethod));
                }
                data.Content = (byte[])bytes.ToArray(typeof(byte));
            }

            try
            {
                core.SendData(data);
            }
            catch (Exception e)
            {
                WriteStatus(e.Message);
            }
        }

        #region Output
        static void WriteStatus(string info)
        {
            Console.WriteLine(mCfg.LogWindowOptions.StatusPrompt + info);
        }

        static void OnDataSent(object sender, DataSentEventArgs e)
        {
            if (mCfg.ViewStatus.IsShowSendData)
            {
                Console.WriteLine(mCfg.LogWindowOptions.SentPrompt + CommonData.GetViewString(e.Data, mCfg.ViewStatus.ViewFormat));
            }
        }

        /// <summary>
        /// Writes the block, then the detail of each complete API frame gathered so far.
        /// </summary>
        static void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            emViewFormat format = mCfg.ViewStatus.ViewFormat;
            Console.WriteLine(mCfg.LogWindowOptions.RecPrompt + CommonData.GetViewString(e.Data, format));
            mReceived.AddRange(e.Data);
            byte[] frame;
            while ((frame = ZigBeeHelpFunc.GetValidData(mReceived)) != null)
            {
                Console.WriteLine(new APIDataParser(frame).GetDetailInfo(format));
            }
        }
        #endregion
    }
}
