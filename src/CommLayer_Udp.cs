/*
 * Carries bytes over UDP. Open binds a UdpClient to the configured local in-port on all
 * interfaces, marks the link connected and starts an asynchronous receive loop that passes each
 * non-empty datagram to MyDataReceived. Write sends to the configured IP and out-port, either as
 * one datagram or one byte per datagram with a pause after each, then adds the byte count to
 * mDataSentInfo. OpenWithPara swaps in new settings before opening, and Close disposes the client
 * before the link is marked disconnected.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;

using ZigBeeOp.Data;

namespace ZigBeeOp
{
    class CommLayer_UDP:CommLayerBase
    {
        UdpClient mUdpClient;
        UdpData mUdpData;
        public CommLayer_UDP()
        {
            // Default settings, so Open can be called without OpenWithPara.
            mUdpData = new UdpData();
        }
        public override void Open()
        {
            IPEndPoint ep = new IPEndPoint(IPAddress.Any, mUdpData.InPort);
            mUdpClient = new UdpClient(ep);
            ChangeLinkStatus(LinkStatus.Connected);
            mUdpClient.BeginReceive(ReceiveCallback, mUdpClient);
        }
        /// <summary>
        /// Each completed receive starts the next one. Empty datagrams raise no event. Only Close,
        /// which disposes the client, ends the receive loop.
        /// </summary>
        private void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                // EndReceive overwrites this endpoint with the sender's address, which is not used
                // afterwards.
                IPEndPoint ip = new IPEndPoint(IPAddress.Any, mUdpData.InPort);
                byte[] buf;
                buf = mUdpClient.EndReceive(ar, ref ip);
                if (buf.Length > 0)
                {
                    MyDataReceived(this, new DataReceivedEventArgs(buf));
                }
                mUdpClient.BeginReceive(ReceiveCallback, mUdpClient);
            }
            catch (ObjectDisposedException)
            { }
            catch (Exception)
            {
                // A failed receive re-arms the loop, so one bad datagram does not stop reception;
                // an exception thrown by this BeginReceive leaves the callback.
                mUdpClient.BeginReceive(ReceiveCallback, mUdpClient);
            }
        }
        public override void OpenWithPara(LinkData data)
        {
            mLinkData = data;
            // The settings must be a UdpData; any other LinkData throws InvalidCastException here,
            // before anything is opened.
            mUdpData = (UdpData)mLinkData;
            Open();
        }
        public override void Close()
        {
            try
            {
                // Any error from closing is swallowed, including a client that was never opened,
                // so the status still changes to disconnected.
                mUdpClient.Close();
            }
            catch
            { }
            ChangeLinkStatus(LinkStatus.Disconnected);
        }
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Copies only the requested slice, so offset and count select part of the caller's
            // buffer.
            byte[] dataWrite = new byte[count];
            Array.Copy(buffer, offset, dataWrite, 0, count);
            if (HasPacingBetweenBytes)
            {
                byte[] writeByte = new byte[1];
                // With pacing on, each byte is its own datagram; for example 3 bytes with a 10 ms
                // pacing send three 1-byte datagrams over at least 30 ms.
                for (int i = 0; i < count; i++)
                {
                    writeByte[0] = dataWrite[i];
                    mUdpClient.Send(writeByte, 1, mUdpData.Ip, mUdpData.OutPort);
                    Thread.Sleep(PacingBetweenBytes);
                }
            }
            else
            {
                mUdpClient.Send(dataWrite, count, mUdpData.Ip, mUdpData.OutPort);
            }
            // Counts bytes, not datagrams, so both branches add the same amount.
            mDataSentInfo.AddData(count);

        }


    }

}
