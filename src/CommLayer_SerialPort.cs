using System;
using System.IO.Ports;
using System.Threading;

using ZigBeeOp.Data;

namespace ZigBeeOp
{
    /// <summary>
    /// Serial port link. It keeps one read pending at a time on the port's BaseStream and raises
    /// each completed read as a data event; SerialPort.DataReceived is not used, since Mono does
    /// not raise it.
    /// </summary>
    class CommLayer_SerialPort : CommLayerBase
    {
        SerialPort mSerialPort;
        PortData mPortData;
        byte[] mReadBuffer = new byte[1024];

        public CommLayer_SerialPort()
        {
            mSerialPort = new SerialPort();
        }

        /// <summary>
        /// Takes the port settings from a PortData, or the cast throws before anything is opened.
        /// </summary>
        public override void OpenWithPara(LinkData data)
        {
            mLinkData = data;
            mPortData = (PortData)mLinkData;
            mSerialPort.PortName = mPortData.PortName;
            mSerialPort.BaudRate = int.Parse(mPortData.Baudrate);
            mSerialPort.DataBits = mPortData.ByteSize;
            mSerialPort.Parity = mPortData.Parity;
            mSerialPort.StopBits = mPortData.StopBits;
            mSerialPort.Handshake = mPortData.DataFlowCtrl;
            mSerialPort.ReadBufferSize = int.Parse(mPortData.InputBuf);
            mSerialPort.WriteBufferSize = int.Parse(mPortData.OutputBuf);
            Open();
        }

        /// <summary>
        /// An open that fails throws to the caller, and the status stays as it was.
        /// </summary>
        public override void Open()
        {
            mSerialPort.Open();
            ChangeLinkStatus(LinkStatus.Connected);
            WaitForData();
        }

        public void WaitForData()
        {
            mSerialPort.BaseStream.BeginRead(mReadBuffer, 0, mReadBuffer.Length, new AsyncCallback(OnDataReceived), null);
        }

        /// <summary>
        /// Raises exactly the bytes read, then posts the next read.
        /// </summary>
        public void OnDataReceived(IAsyncResult asyn)
        {
            try
            {
                int recv = mSerialPort.BaseStream.EndRead(asyn);
                if (recv > 0)
                {
                    mData = new byte[recv];
                    Array.Copy(mReadBuffer, mData, recv);
                    MyDataReceived(this, new DataReceivedEventArgs(mData));
                }
                WaitForData();
            }
            catch (Exception)
            {
                // Close disposes the stream, so the pending read fails and the loop ends here.
            }
        }

        public override void Close()
        {
            mSerialPort.Close();
            ChangeLinkStatus(LinkStatus.Disconnected);
        }

        /// <summary>
        /// With pacing, every byte is its own write followed by a PacingBetweenBytes sleep. The
        /// full count is recorded either way.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (HasPacingBetweenBytes)
            {
                for (int i = 0; i < count; i++)
                {
                    mSerialPort.Write(buffer, offset + i, 1);
                    Thread.Sleep(PacingBetweenBytes);
                }
            }
            else
            {
                mSerialPort.Write(buffer, offset, count);
            }
            mDataSentInfo.AddData(count);
        }

        public override void SetDtr(Boolean dtr)
        {
            mSerialPort.DtrEnable = dtr;
        }

        public override void SetRts(Boolean rts)
        {
            mSerialPort.RtsEnable = rts;
        }

        public override void SetBreakStatus(Boolean breakStatus)
        {
            mSerialPort.BreakState = breakStatus;
        }
    }
}
