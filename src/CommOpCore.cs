/*
 * Drives one communication layer: it opens the layer from link data, passes on its receive, link
 * and line events with this core as sender, and sends content, files, waits or line-control
 * changes either on the caller's thread or on a worker thread. Auto send uses two threads.
 * AutoSendProc builds one message per tick from queued control actions and received data, and
 * queues timed send data for each valid rule that matches. SendDataThread() collects that data and
 * hands each item whose time has passed to SendData. After a send or wait error the layer is
 * closed and set to null, so later sends fail until Open creates a new one.
 */
using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Management;
using System.Runtime.CompilerServices;
using ZigBeeOp.Data;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using ZigBeeOp;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace ZigBeeOp
{
    /// <summary>
    /// Time stamps of the auto-send run and of its latest send and receive; each Valid flag says
    /// whether its time has been set since Start. PrepareMessage copies the whole struct into every
    /// message, so a rule works on a snapshot taken at that tick.
    /// </summary>
    public struct TimeInfo
    {
        public DateTime StartTime;

        public DateTime LastSendBegin;
        public bool LastSendBeginValid;
        public DateTime LastSendEnd;
        public bool LastSendEndValid;

        public DateTime LastRecBegin;
        public bool LastRecBeginValid;
        public DateTime LastRecEnd;
        public bool LastRecEndValid;

        /// <summary>
        /// Only StartTime gets a new value; the other times keep their old values and are marked
        /// invalid, so readers must check the flags before using them.
        /// </summary>
        public void Start()
        {
            StartTime = System.DateTime.Now;
            LastSendBeginValid = false;
            LastSendEndValid = false;
            LastRecBeginValid = false;
            LastRecEndValid = false;
        }
    }
    public class CommOpCore
    {
        /// <summary>
        /// Largest chunk passed to the layer's Write in one call, and the limit for sends on the
        /// caller's thread. A 2500-byte payload goes out as 1024, 1024 and 452 bytes.
        /// </summary>
        public const int BLOCK_SIZE = 1024;

        /// <summary>
        /// Null before Open and after any send or wait error; while it is null, the status
        /// properties report disconnected values and GetStatusString returns an empty string.
        /// </summary>
        private ICommunicateLayer mCommLayer = null;

        /// <summary>
        /// Raised by SetSendingStatus, which also runs on the send worker thread, so handlers that
        /// update forms may be called off the UI thread.
        /// </summary>
        public event SendingStatusChangedHandler SendingStatusChanged;
        /// <summary>
        /// Raised from OnDataReceived on the layer's thread, after the data has been queued for
        /// auto send.
        /// </summary>
        public event DataReceivedEventHandler DataReceived;
        // When all the data send into the BaseStream, the data sent event occurs
        public event DataSentEventHandler DataSent;   
        /// <summary>
        /// Passed on from the layer with this core as sender.
        /// </summary>
        public event LinkStatusChangedHandler LinkStatusChanged;
        /// <summary>
        /// Raised for the layer's own line changes and also by SendDtrRtsSync with text describing
        /// the lines it set.
        /// </summary>
        public event LineStatusChangeHandler LineStatusChanged;
        /// <summary>
        /// Raised by OnCommunicationError after the layer has been closed and set to null, on the
        /// thread that hit the error.
        /// </summary>
        public event ExecptionHandler ExceptionRaised;
        public LinkStatus LinkStatus
        {
            get
            {
                LinkStatus ret = LinkStatus.Disconnected;
                if (mCommLayer != null)
                {
                    ret = mCommLayer.LinkStatus;
                }
                return ret;
            }
        }
        /// <summary>
        /// True when there is no layer; with a layer, any status other than Disconnected counts as
        /// open.
        /// </summary>
        public bool IsClosed
        {
            get
            {
                bool res = true;
                if (mCommLayer != null)
                {
                    res = mCommLayer.LinkStatus == LinkStatus.Disconnected;
                }
                return res;
            }
        }
        /// <summary>
        /// Uses the layer's own IsConnected, which is read separately from LinkStatus.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                bool ret = false;
                if (mCommLayer != null)
                {
                    ret = mCommLayer.IsConnected;
                }
                return ret;
            }
        }
        /// <summary>
        /// Set by SendData before it starts a worker-thread send and cleared by SendDataThread(object)
        /// when that send ends. Sends done on the caller's thread never set it.
        /// </summary>
        private bool mIsSending = false;
        public bool IsSending
        {
            get
            { return mIsSending; }
        }

        private bool mIsWaiting = false;
        public bool IsWaiting
        {
            get { return mIsWaiting; }
        }
        /// <summary>
        /// Stores the flag before raising the event, so handlers that read IsSending see the new
        /// value.
        /// </summary>
        private void SetSendingStatus(bool sending)
        {
            mIsSending = sending;
            if (SendingStatusChanged != null)
                SendingStatusChanged(this, new EventArgs());
        }

        private void SetWaitingStatus(bool waiting)
        {
            mIsWaiting = waiting;
        }
        #region Auto Send
        /// <summary>
        /// Rules read by AutoSendProc at each tick; every item must be a BaseRule, because each one
        /// is cast to that type.
        /// </summary>
        public Data.BaseList RuleDataList = new Data.BaseList();
        /// <summary>
        /// Shared by the UI, the auto-send thread and the send-scheduling thread; both loops run
        /// until it becomes stop, and OnDataReceived queues data only while it is running.
        /// </summary>
        private emPlayStatus mAutoSendStatus = emPlayStatus.stop;
        public emPlayStatus AutoSendStatus
        {
            get { return mAutoSendStatus; }
            set { mAutoSendStatus = value; }
        }
        // Each queue is filled on one thread and emptied on another.
        Queue mAutoSendDataQueue = Queue.Synchronized(new Queue());
        /// <summary>
        /// Holds raw received byte arrays queued by OnDataReceived; PrepareMessage takes at most
        /// one of them per tick.
        /// </summary>
        Queue mAutoSendRecvQueue = Queue.Synchronized(new Queue());
        /// <summary>
        /// Holds control actions from StartAutoSend, PauseAutoSend and StopAutoSend; PrepareMessage
        /// takes them before received data, so a tick that carries an action carries no data.
        /// </summary>
        Queue mActionQueue = Queue.Synchronized(new Queue());
        /// <summary>
        /// Milliseconds AutoSendProc sleeps between ticks; it is read again on every tick, so a
        /// change made by SetCommunicationOptions applies at once.
        /// </summary>
        private int mAutoSendInterval = 10;
        #endregion

        public CommOpCore()
        {
            mCommLayer = null;
        }

        /// <summary>
        /// Close runs first, which stops the auto-send threads and closes the old layer before a
        /// new one is built from data.Type. Handlers are attached before OpenWithPara, so events
        /// raised while opening are passed on. An open failure is shown in a message box instead of
        /// being thrown; the new layer stays assigned, so callers see the failure only through
        /// LinkStatus or IsConnected.
        /// </summary>
        public void Open(LinkData data)
        {            
            Close();

            mCommLayer = CommLayerBase.CreateCommunicateObject(data.Type);
            mCommLayer.DataReceived += new DataReceivedEventHandler(OnDataReceived);
            mCommLayer.LinkStatusChanged += new LinkStatusChangedHandler(OnLinkStatusChanged);
            mCommLayer.LineStatusChanged += new LineStatusChangeHandler(OnLineStatusChanged);
            try
            {
                if (mCommLayer != null)
                {
                    mCommLayer.OpenWithPara(data);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + ". Open Connection Error!", "Comm Operator", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// The pacing settings go only to the current layer, so a layer created by a later Open
        /// does not get them from here. The interval is stored on the core and stays in effect
        /// across Open calls.
        /// </summary>
        public void SetCommunicationOptions(Options options ) 
        {
            if (mCommLayer != null)
            {
             mCommLayer.HasPacingBetweenBytes = options.HasPacingBetweenBytes;
             mCommLayer.PacingBetweenBytes = options.PacingBetweenBytes;
            }
            this.mAutoSendInterval = options.AutoSendInterval;
        }

        /// <summary>
        /// Abort then Join, so both threads have ended before the layer closes. Auto send is left
        /// stopped, so StartAutoSend starts it again.
        /// </summary>
        public void Close()
        {
            // Setting stop first also lets AutoSendProc and SendDataThread() leave their loops.
            AutoSendStatus = emPlayStatus.stop;
            if (mSendDataThread != null)
            {
                mSendDataThread.Abort();
                mSendDataThread.Join();
            }
            if (mAutoSendThread != null)
            {
                mAutoSendThread.Abort();
                mAutoSendThread.Join();
            }
            if (mCommLayer != null)
            {
                mCommLayer.Close();
            }
        }

        /// <summary>
        /// Runs on the thread the layer raises DataReceived on, so it can overlap with the
        /// auto-send and send threads.
        /// </summary>
        public void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (AutoSendStatus == emPlayStatus.running)
            {
                mTimeInfo.LastRecBegin = DateTime.Now;
                mTimeInfo.LastRecBeginValid = true;
            }
            if (AutoSendStatus == emPlayStatus.running)
            {
                mTimeInfo.LastRecEnd = DateTime.Now;
                mTimeInfo.LastRecEndValid = true;
            }
            if (AutoSendStatus == emPlayStatus.running)
            {
                // Data is queued only while running, so bytes that arrive during pause or stop
                // never reach the rules.
                mAutoSendRecvQueue.Enqueue(e.Data);
            }
            if (DataReceived != null)
                DataReceived(this, e);
        }

        public void OnLinkStatusChanged(object sender, LinkStatusChangeEventArgs e)
        {
            if (LinkStatusChanged != null)
                LinkStatusChanged(this, e);
        }

        public void OnLineStatusChanged(object sender, LineStatusChangeEventArgs e)
        {
            if (LineStatusChanged != null)
                LineStatusChanged(this, e);
        }

        #region Send Data

        /// <summary>
        /// WaitPeriod spins with Sleep(0) until more than WaitPeriodInMilliSeconds have passed, so
        /// 500 ms from 23:59:59.800 ends just after 00:00:00.300. WaitTime polls every 100 ms
        /// until the time of day passes that of WaitToTime; its date is ignored.
        /// </summary>
        public void SendTimeSync(CommonData data)
        {
            try
            {
                if (data.Format == emViewFormat.WaitPeriod)
                {
                    bool loop = true;
                    DateTime StartTime = DateTime.Now;
                    // Read once at the start, so the wait length is fixed for this call.
                    double mills = data.WaitInfo.WaitPeriodInMilliSeconds;
                    while (loop)
                    {
                        TimeSpan interval = DateTime.Now - StartTime;
                        if (interval.TotalMilliseconds > mills)
                            loop = false;
                        // Sleep(0) gives up only the rest of the time slice and the loop polls
                        // again at once, so the thread stays busy for the whole wait.
                        Thread.Sleep(0);
                    }
                }
                else if (data.Format == emViewFormat.WaitTime)
                {
                    bool loop = true;
                    while (loop)
                    {
                        // Compares only the time of day: with a target of 08:00, a call made at
                        // 09:00 ends after the first 100 ms sleep, and a call made at 07:59:59.950
                        // ends at the first poll after 08:00, up to about 100 ms late.
                        if (DateTime.Now.TimeOfDay > data.WaitInfo.WaitToTime.TimeOfDay)
                            loop = false;
                        Thread.Sleep(100);
                    }
                }
            }
            catch (Exception e)
            {
                OnCommunicationError(e);
            }
        }
        /// <summary>
        /// Indeterminate leaves that line unchanged. Each line that is set is also described in the
        /// text sent to LineStatusChanged, which is raised only when at least one line was set.
        /// Example: DTR Checked, RTS Indeterminate and Break Unchecked gives "DTR Enabled = True
        /// Break Status = False".
        /// </summary>
        public void SendDtrRtsSync(CommonData data)
        {
            try
            {
                if (data.Format == emViewFormat.ComStatus)
                {
                    StringBuilder sb = new StringBuilder();
                    if (data.DTREnable != CheckState.Indeterminate)
                    {
                        mCommLayer.SetDtr(data.DTREnable == CheckState.Checked);
                        sb.AppendFormat("DTR Enabled = {0}  ", data.DTREnable == CheckState.Checked);
                    }
                    if (data.RTSEnable != CheckState.Indeterminate)
                    {
                        mCommLayer.SetRts(data.RTSEnable == CheckState.Checked);
                        sb.AppendFormat("RTS Enabled = {0}  ", data.RTSEnable == CheckState.Checked);
                    }
                    if (data.BreakStatus != CheckState.Indeterminate)
                    {
                        mCommLayer.SetBreakStatus(data.BreakStatus == CheckState.Checked);
                        sb.AppendFormat("Break Status = {0}", data.BreakStatus == CheckState.Checked);
                    }
                    string str = sb.ToString();
                    if (LineStatusChanged != null && str != String.Empty)
                        LineStatusChanged(this, new LineStatusChangeEventArgs(str));
                }
            }
            catch (Exception e)
            {
                OnCommunicationError(e);
            }
        }

        /// <summary>
        /// Reads the file in chunks of up to BLOCK_SIZE bytes and writes each chunk to the layer.
        /// For a 2500-byte file, left stays 1024 for i = 0 and 1024, is cut to 452 at i = 2048,
        /// then becomes 0 at i = 2500, which ends the loop. An empty file writes nothing but still
        /// records both send times.
        /// </summary>
        public void SendFileSync(CommonData data)
        {
            FileStream fs = null;
            try
            {
                fs = new FileStream(data.Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The stream length is cast to int, so the loop works on an int byte count.
                int nLength = (int)fs.Length;
                DateTime dt = DateTime.Now;
                mTimeInfo.LastSendBegin = dt;
                mTimeInfo.LastSendBeginValid = true;

                byte[] bytes = new byte[BLOCK_SIZE];
                int i = 0;
                int left = CommOpCore.BLOCK_SIZE;
                while (left > 0)
                {
                    if (i + left > nLength)
                        left = nLength - i;
                    if (left > 0)
                    {
                        // Each read goes into the start of the reused buffer and the stream
                        // position moves on, so chunks follow each other in order. DataSent gets a
                        // copy of just the written bytes, because the buffer is overwritten by the
                        // next read.
                        fs.Read(bytes, 0, left);
                        mCommLayer.Write(bytes, 0, left);
                        if (DataSent != null)
                        {
                            byte[] tmpBytes = new byte[left];
                            Array.Copy(bytes, tmpBytes, left);
                            DataSent(this, new DataSentEventArgs(tmpBytes));
                        }
                        i += left;
                    }
                }
                fs.Close();
                dt = DateTime.Now;
                mTimeInfo.LastSendEnd = dt;
                mTimeInfo.LastSendEndValid = true;
            }
            catch (Exception e)
            {
                // Closes the stream before tearing down the layer, so the file is released even
                // when the write fails.
                if (fs != null)
                    fs.Close();
                OnCommunicationError(e);
            }
        }

        /// <summary>
        /// Same chunking as SendFileSync, but it writes straight from Content at offset i, with no
        /// buffer. Any exception in the loop, a null Content included, goes to OnCommunicationError
        /// and closes the layer.
        /// </summary>
        public void SendDataSync(CommonData data)
        {
            byte[] bytes = data.Content;
            DateTime dt = DateTime.Now;
            try
            {
                mTimeInfo.LastSendBegin = dt;
                mTimeInfo.LastSendBeginValid = true;
                int i = 0;
                int left = CommOpCore.BLOCK_SIZE;
                while (left > 0)
                {
                    if (i + left > bytes.Length)
                        left = bytes.Length - i;
                    if (left > 0)
                    {
                        mCommLayer.Write(bytes, i, left);
                        if (DataSent != null)
                        {
                            byte[] tmpBytes = new byte[left];
                            // Copies only this chunk's slice, starting at i, so each DataSent call
                            // reports exactly what was written.
                            Array.Copy(bytes, i, tmpBytes, 0, left);
                            DataSent(this, new DataSentEventArgs(tmpBytes));
                        }
                        i += left;
                    }
                }
                dt = DateTime.Now;
                mTimeInfo.LastSendEnd = dt;
                mTimeInfo.LastSendEndValid = true;
            }
            catch (Exception e)
            {
                OnCommunicationError(e);
            }
        }

        /// <summary>
        /// Errors from Close are swallowed, so the layer is always set to null and ExceptionRaised
        /// is always raised. Because the reference is cleared, later sends fail until Open is
        /// called.
        /// </summary>
        private void OnCommunicationError(Exception ex)
        {
            try
            {
                mCommLayer.Close();
            }
            catch {}

            mCommLayer = null;
            if( ExceptionRaised != null)
                ExceptionRaised(this, new ExceptionEventArgs(ex));
        }

        /// <summary>
        /// Throws while a worker-thread send runs. ComStatus applies at once. Text, Hex, Dec and
        /// File with Length 1 to BLOCK_SIZE - 1 run on the caller's thread. Everything else starts
        /// a thread and returns before it finishes, with IsSending already true.
        /// </summary>
        public void SendData(CommonData data)
        {
            // Only worker-thread sends set IsSending, so sends made on the caller's thread do not
            // block each other through this check.
            if( IsSending )
                throw new Exception("Can not send data when there are data transfering");
            if (data.Format == emViewFormat.ComStatus)
            {
                SendDtrRtsSync(data);
                return;
            }
            // A Text send with Length 100 goes out here on the caller's thread; Length 0 or 1024
            // sends, and every WaitPeriod or WaitTime, go to a worker thread.
            if (data.Length > 0 && data.Length < BLOCK_SIZE)
            {
                if (data.Format == emViewFormat.Dec || data.Format == emViewFormat.Hex || data.Format == emViewFormat.Text)
                {
                    SendDataSync(data);
                    return;
                }
                else if (data.Format == emViewFormat.File)
                {
                    SendFileSync(data);
                    return;
                }
            }
            // The flag is set before the thread starts, so a second call that comes in at once
            // already sees IsSending and throws.
            SetSendingStatus(true);
            Thread thread = new Thread(new ParameterizedThreadStart(SendDataThread));
            thread.Start(data);            
        }

        /// <summary>
        /// Worker body for one send. The flag is cleared after whichever case ran, and also after a
        /// failure, because the send methods handle their own exceptions. A format with no case
        /// here only clears the flag.
        /// </summary>
        private void SendDataThread(object obj)
        {
            CommonData data = (CommonData)obj;
            switch (data.Format)
            {
                case emViewFormat.Text:
                case emViewFormat.Hex:
                case emViewFormat.Dec:
                    SendDataSync(data);
                    break;
                case emViewFormat.File:
                    SendFileSync(data);
                    break;
                case emViewFormat.WaitPeriod:
                case emViewFormat.WaitTime:
                    SendTimeSync(data);
                    break;
                case emViewFormat.ComStatus:
                    SendDtrRtsSync(data);
                    break;
            }
            SetSendingStatus(false);
        }

        #endregion
		#region Auto Send
        /// <summary>
        /// From pause, it queues Resume and sets running, and the existing threads carry on. From
        /// stop, it clears leftover actions, queues Begin so the first message delivers it to the
        /// rules, resets the time info, and starts a new AutoSendProc thread.
        /// </summary>
        public void StartAutoSend()
        {
            if (AutoSendStatus == emPlayStatus.running)
                return;
            else if (AutoSendStatus == emPlayStatus.pause)
            {
                mActionQueue.Enqueue(emActionEventType.ActionResume);
                AutoSendStatus = emPlayStatus.running;
                return;
            }

            mActionQueue.Clear();
            AutoSendStatus = emPlayStatus.running;
            mActionQueue.Enqueue(emActionEventType.ActionBegin);
            // Runs before the thread starts, so the first message already carries this run's
            // StartTime and cleared flags.
            mTimeInfo.Start();
            // create an auto send thread
            mAutoSendThread = new Thread(AutoSendProc);
            mAutoSendThread.Start();
        }

        /// <summary>
        /// Runs on the auto-send thread. It starts the scheduling thread, resets every rule, then
        /// loops once per interval until stop: it builds one message and lets each valid rule that
        /// matches queue its send data. When the loop ends, it aborts the scheduler and waits for
        /// it to finish.
        /// </summary>
        public void AutoSendProc()
        {
            // Drops send data queued by an earlier run before the new scheduler starts reading the
            // queue.
            mAutoSendDataQueue.Clear();
            mSendDataThread = new Thread(new ThreadStart(SendDataThread));
            // A background thread does not keep the process alive if the application exits while
            // auto send runs.
            mSendDataThread.IsBackground = true;
            mSendDataThread.Start();
            
            BaseList ruleList = RuleDataList;
            // The count is read once, so rules added to the list after the run starts are not
            // checked in this run.
            int nCount = ruleList.GetItemCount();

            for (int i = 0; i < nCount; i++)
            {
                BaseRule rule = (BaseRule)ruleList.GetItem(i);
                rule.Reset();
            }

            while (AutoSendStatus != emPlayStatus.stop )
            {
                AutoSendMessage msg = new AutoSendMessage();
                PrepareMessage(ref msg);
                for (int i = 0; i < nCount; i++)
                {
                    BaseRule rule = (BaseRule)ruleList.GetItem(i);
                    // Every rule sees the same message, so several rules can match in one tick and
                    // each queues its own send data.
                    if (rule.IsRuleValid && rule.Match(msg))
                    {
                        ST_SendData sendTime = rule.GetSendData();
                        mAutoSendDataQueue.Enqueue(sendTime);

                        StringBuilder sb = new StringBuilder();
                        // The trace line carries the run's start time, not the time of the match.
                        sb.Append(msg.TimeInfo.StartTime.ToShortTimeString()).Append(" ").Append(rule.GetShowString());
                        Trace.WriteLine(sb.ToString());
                    }
                }
                Thread.Sleep( mAutoSendInterval );
            }
            if (mSendDataThread != null)
            {
                mSendDataThread.Abort();
                mSendDataThread.Join();
            }
        }

        /* prepare the automation message */
        private void PrepareMessage(ref AutoSendMessage msg)
        {
            msg.Current = DateTime.Now;
            msg.TimeInfo = mTimeInfo;
            /* give the action event the high priority */
            if (mActionQueue.Count != 0)
            {
                msg.Action = (emActionEventType)mActionQueue.Dequeue();
                return;
            }
            /* no action event */
            msg.Action = emActionEventType.ActionNone;
            msg.IsPaused = (AutoSendStatus == emPlayStatus.pause);
            if (mAutoSendRecvQueue.Count == 0)
            {
                msg.HasReceiveData = false;
                return;
            }
            /* deal with receive paused status */
            msg.HasReceiveData = !msg.IsPaused;
            msg.data = new CommonData();
            msg.data.Content = (byte[])mAutoSendRecvQueue.Dequeue();
        }

        /// <summary>
        /// Every 10 ms it moves at most one queued item into a local list. It then sends each item
        /// whose time is earlier than this pass's time and removes those items, so items not yet
        /// due stay for later passes.
        /// </summary>
        private void SendDataThread()
        {
            ArrayList sendDataTimes = new ArrayList();
            while (AutoSendStatus != emPlayStatus.stop)
            {
                Thread.Sleep(10);
                
                /* get the times that should be sent in the sorted list by time */
                if (mAutoSendDataQueue.Count != 0)
                {
                    ST_SendData SendTime = (ST_SendData)mAutoSendDataQueue.Dequeue();
                    sendDataTimes.Add(SendTime);
                }
                DateTime currentTime = DateTime.Now;
                // Snapshot of the count, so the removal pass below goes over the same items the
                // send pass saw.
                int totalItemNum = sendDataTimes.Count;

                /* send the match data */
                for (int i = 0; i < totalItemNum; i++)
                {
                    // Strict less-than: an item whose time equals currentTime waits until the next
                    // pass.
                    if (((ST_SendData)sendDataTimes[i]).time < currentTime)
                    {
                        // SendData throws while a worker send is running, so each due item waits
                        // until that send has finished.
                        while (IsSending)
                            Thread.Sleep(0);
                          SendData(((ST_SendData)sendDataTimes[i]).data);
                    }
                }
                // remove the invalid data
                for (int i = 0; i < totalItemNum; i++)
                {
                    // Scanning from the end, each due item, sent above, is removed at its own
                    // index, so items not yet due stay and the indexes still to visit keep their
                    // place.
                    int j = totalItemNum - 1 - i;
                    if (sendDataTimes.Count - 1 < j)
                        break;
                    if (((ST_SendData)sendDataTimes[j]).time < currentTime)
                    {
                        sendDataTimes.RemoveAt(j);
                    }
                }
            }
        }

        /// <summary>
        /// Both threads are aborted and joined, so the method returns only after auto send has
        /// fully ended.
        /// </summary>
        public void StopAutoSend()
        {
            AutoSendStatus = emPlayStatus.stop;
            mActionQueue.Enqueue(emActionEventType.ActionStop);
            if (mSendDataThread != null)
            {
                mSendDataThread.Abort();
                mSendDataThread.Join();
            }
            mAutoSendThread.Abort();
            mAutoSendThread.Join();
        }
        /// <summary>
        /// Only a running session can pause; the threads keep looping, the rules get the Pause
        /// action, and later messages have IsPaused set.
        /// </summary>
        public void PauseAutoSend()
        {
            if (AutoSendStatus == emPlayStatus.running)
            {
                AutoSendStatus = emPlayStatus.pause;
                mActionQueue.Enqueue(emActionEventType.ActionPause);
            }
        }

        /// <summary>
        /// Written by the send methods, OnDataReceived and StartAutoSend on different threads, and
        /// copied as a whole into each message by PrepareMessage.
        /// </summary>
        TimeInfo mTimeInfo;
        Thread mAutoSendThread;
        /// <summary>
        /// The auto-send scheduling thread; the worker threads started by SendData are not kept
        /// anywhere.
        /// </summary>
        Thread mSendDataThread;
        #endregion

        public string GetStatusString()
        {
            string ret = string.Empty;
            if( mCommLayer != null)
                ret = mCommLayer.GetStatusString();
            return ret;
        }
    }
}
