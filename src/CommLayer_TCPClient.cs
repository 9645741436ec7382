using System;
using System.Net.Sockets;
using System.Net;
using ZigBeeOp.Data;
using System.Windows.Forms;
using System.Threading;

namespace ZigBeeOp
{
    class CommLayer_TCPClient:CommLayerBase
    {
        /// <summary>
        /// Replaced by a new socket on every Connect; Write, Close, IsConnected and the receive
        /// callbacks all act on whichever socket is current.
        /// </summary>
        public System.Net.Sockets.Socket mClientSocket;
        public string Host;
        public int Port;

        public CommLayer_TCPClient()
        {
            Host = "127.0.0.1";
            Port = 13000;
        }
        /// <summary>
        /// Wraps the connected socket in a new NetworkStream on each call. With pacing, each byte
        /// is written on its own and followed by a pause, so count 3 gives three one-byte writes
        /// and three pauses, including one after the last byte.
        /// </summary>
        public  override void Write(Byte[] buffer, int offset, int count)
        {
            NetworkStream myNetworkStream =new NetworkStream(mClientSocket);
            if (HasPacingBetweenBytes)
            {
                for (int i = 0; i < count; i++)
                {
                    myNetworkStream.Write(buffer, offset + i, 1);
                    Thread.Sleep(PacingBetweenBytes);
                }
            }
            else
            {
                myNetworkStream.Write(buffer, offset, count);
            }
            myNetworkStream.Flush();
            // Recorded once per call with the full count, whether or not pacing split the write.
            mDataSentInfo.AddData(count);
        }

        public override void Open()
        {
            Connect(Host, Port);
        }

        public override void OpenWithPara(LinkData data)
        {
            mLinkData = data;
            // Any LinkData other than TcpClientData throws InvalidCastException here, before Host,
            // Port or the connection change.
            TcpClientData tcpData = (TcpClientData)mLinkData;
            Host = tcpData.Ip;
            Port = tcpData.Port;
            Open();
        }
        public override void Close()
        {
            // The socket is null until the first Connect, so a Close before any Open only reports
            // Disconnected.
            if (mClientSocket != null)
            {
                mClientSocket.Close();
            }
            ChangeLinkStatus(LinkStatus.Disconnected);
        }

        /// <summary>
        /// False until a socket exists; after that it mirrors Socket.Connected, which reflects the
        /// last socket operation rather than a live check.
        /// </summary>
        public override Boolean IsConnected
        {
            get
            {
                bool ret = false;
                if (mClientSocket != null)
                {
                    ret = mClientSocket.Connected;
                }

                return ret;
            }
        }
        public AsyncCallback mCallBack;

        public class SocketPacket
        {
            public System.Net.Sockets.Socket thisSocket;
            /// <summary>
            /// Each receive gets a fresh 1024-byte buffer, so one callback delivers at most 1024
            /// bytes and longer data arrives over several callbacks.
            /// </summary>
            public byte[] dataBuffer = new byte[1024];
        }

        /// <summary>
        /// Runs as the BeginConnect callback. A successful connect reports its status and starts
        /// the receive loop; a refused one ends in the catch below with Disconnected.
        /// </summary>
        public void OnConnected(IAsyncResult asyn)
        {
            try
            {
                LinkStatus status=(mClientSocket.Connected? LinkStatus.Connected: LinkStatus.Disconnected);
                mClientSocket.EndConnect(asyn);
                ChangeLinkStatus(status);

                if (mClientSocket.Connected)
                {
                    WaitForData();
                }
            }
            catch (Exception)
            {
                // EndConnect throws when the connection is refused.
                ChangeLinkStatus(LinkStatus.Disconnected);
            }
        }

        /// <summary>
        /// Returns as soon as the connect has started, and the outcome arrives later through
        /// OnConnected. Connecting is reported before BeginConnect so that the callback's status
        /// comes after it.
        /// </summary>
        private bool Connect(string Ip, int Port)
        {
            bool ret = false;
            try
            {
                mClientSocket = new System.Net.Sockets.Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                System.Net.IPAddress ip = System.Net.IPAddress.Parse(Ip);
                System.Net.IPEndPoint ipEnd = new System.Net.IPEndPoint(ip, Port);
                ChangeLinkStatus(LinkStatus.Connecting);
                mClientSocket.BeginConnect(ipEnd, new AsyncCallback(OnConnected), mClientSocket);
            }

            catch (SocketException se)
            {
                string str;
                // Reached when the connect cannot even be started; the user sees a message box,
                // and no status beyond any Connecting already sent is reported.
                str = "\nConnection failed. Please make sure the server is running.\n" + se.Message;
                MessageBox.Show(str);
                ret = false;
            }
           return ret;
        }
        IAsyncResult mResult;

        public void WaitForData()
        {
            try
            {
                // The callback delegate is built once and reused for every receive in the loop.
                if (mCallBack == null)
                {
                    mCallBack = new AsyncCallback(OnDataReceived);
                }
                SocketPacket theSocPkt = new SocketPacket();
                theSocPkt.thisSocket = mClientSocket;

                mResult = mClientSocket.BeginReceive(theSocPkt.dataBuffer, 0, theSocPkt.dataBuffer.Length, SocketFlags.None, mCallBack, theSocPkt);
            }
            catch (SocketException se)
            {
                MessageBox.Show(se.Message);
            }

        }
        /// <summary>
        /// Each chunk is copied into an array of exactly the received size, so 5 received bytes
        /// give a 5-byte array rather than the 1024-byte buffer. The handler runs before the next
        /// receive is posted.
        /// </summary>
        public void OnDataReceived(IAsyncResult asyn)
        {
            try
            {
                SocketPacket theSockId = (SocketPacket)asyn.AsyncState;
                int recv = theSockId.thisSocket.EndReceive(asyn);

                if (recv > 0)
                {
                    mData = new byte[recv];
                    Array.Copy(theSockId.dataBuffer, mData, recv);
                    MyDataReceived(this, new DataReceivedEventArgs(mData));
                    WaitForData();
                }
                else
                {
                    // Zero bytes means the peer closed. The socket is closed and the handler below
                    // reports it as a connection reset.
                    mClientSocket.Close();
                    throw new SocketException((int)SocketError.ConnectionReset);
                }

            }
            catch (ObjectDisposedException)
            {
                // EndReceive on a socket that is already closed, for example by Close, lands here
                // and only reports Disconnected, with no message box.
                ChangeLinkStatus( LinkStatus.Disconnected);
            }
            catch (SocketException se)
            {
                MessageBox.Show(se.Message);
                ChangeLinkStatus(LinkStatus.Disconnected);
            }

        }
    }
}
