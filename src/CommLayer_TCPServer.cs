/*
 * Runs a TCP listener for the comm layer that accepts a client, passes each chunk it receives to
 * the data-received handler, and sends written bytes to every connected client. OpenWithPara
 * stores the port and calls Open, which calls Connect to bind on all IPv4 addresses and start an
 * asynchronous accept. OnClientConnect takes the accepted socket, records it in mWorkerSocketList
 * under a 1-based client number, starts the receive loop and closes the listener. WaitForData and
 * OnDataReceived re-arm each other for every chunk. When the client leaves, its slot is set to
 * null and Connect listens again, while the link status moves between Listening, Connected and
 * Disconnected.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

using ZigBeeOp;
using ZigBeeOp.Data;

namespace ZigBeeOp
{
	internal class CommLayer_TCPServer : CommLayerBase
	{
		/// <summary>
		/// Per-receive state handed to BeginReceive as AsyncState, so OnDataReceived knows which
		/// socket and client number the filled 1024-byte buffer belongs to.
		/// </summary>
		public class SocketPacket
		{
			public Socket m_currentSocket;
			public int m_clientNumber;
			public byte[] dataBuffer = new byte[1024];

			public SocketPacket(Socket socket, int clientNumber)
			{
				this.m_currentSocket = socket;
				this.m_clientNumber = clientNumber;
			}
		}

		private Socket mMainSocket;
		public AsyncCallback mWorkerCallBack;
		
		//Arraylist that will contain all the worker sockets     
		private ArrayList mWorkerSocketList =
			ArrayList.Synchronized(new ArrayList());

		private int mClientCount;

		//Port on which the listner is listening    
		int mPort;

		private bool Connect()
		{
			bool success = false;
			try
			{
				//We are using TCP sockets    
				mMainSocket = new Socket(AddressFamily.InterNetwork,
									   SocketType.Stream,
									   ProtocolType.Tcp);

				// Intialize the IPEndPoint for the server    
				IPEndPoint listeningEndPoint = new
						IPEndPoint(IPAddress.Any, mPort);

				//Associate the local endpoint with the Listning socket    
				mMainSocket.Bind(listeningEndPoint);

				//Start listening with the main socket    
				mMainSocket.Listen(4);
				// The accept completes on a thread-pool thread in OnClientConnect. If binding or
				// listening fails, the message box is shown and false is returned.
				mMainSocket.BeginAccept(new AsyncCallback(OnClientConnect), null);
				success = true;
				this.ChangeLinkStatus(LinkStatus.Listening);
			}
			catch (SocketException se)
			{
				MessageBox.Show(se.Message);
				success = false;
			}
			return success;
		}


		public override bool IsConnected
		{
			get
			{
				return (LinkStatus == LinkStatus.Connected);
			}
		}

		public void OnClientConnect(IAsyncResult asyn)
		{
			try
			{
				Socket workerSocket = mMainSocket.EndAccept(asyn);

				Interlocked.Increment(ref mClientCount);
				mWorkerSocketList.Add(workerSocket);

				WaitForData(workerSocket, mClientCount);
				this.ChangeLinkStatus(LinkStatus.Connected);

				// Closing the listener after the first accept means only this one client is served
				// until OnDataReceived sees it leave and calls Connect again.
				this.mMainSocket.Close();
			}
			catch (ObjectDisposedException ode)
			{
				System.Diagnostics.Debugger.Log(0, "1", "\n OnClientConnection: Socket has been closed\n" + ode.Message);
			}
			catch (SocketException se)
			{
				MessageBox.Show(se.Message);
			}
		}

		public void WaitForData(Socket soc, int clientNumber)
		{
			try
			{
				if (mWorkerCallBack == null)
				{
					// Created once and reused for every later BeginReceive.
					mWorkerCallBack = new AsyncCallback(OnDataReceived);
				}
				SocketPacket socketPacket = new SocketPacket(soc, clientNumber);
				soc.BeginReceive(socketPacket.dataBuffer, 0,
					socketPacket.dataBuffer.Length,
					SocketFlags.None,
					mWorkerCallBack,
					socketPacket);
			}
			catch (SocketException se)
			{
				MessageBox.Show(se.Message);
			}
		}



		public void OnDataReceived(IAsyncResult asyn)
		{
			SocketPacket theSockId = (SocketPacket)asyn.AsyncState;
			try
			{
				int iRx = theSockId.m_currentSocket.EndReceive(asyn);
				if (iRx > 0)
				{
					// A fresh array of exactly iRx bytes, so the handler never sees leftover bytes
					// from the 1024-byte buffer; for example, 5 bytes received gives a 5-byte
					// mData.
					mData = new byte[iRx];
					Array.Copy(theSockId.dataBuffer, mData, iRx);

					MyDataReceived(this, new DataReceivedEventArgs(mData));

					// The receive is re-armed only after the handler returns, so chunks from one
					// client are handed on in order.
					WaitForData(theSockId.m_currentSocket, theSockId.m_clientNumber);
				}
				else
				{
					//** iRx = 0 means client close the connection.
					//** We throw a exception, so following code can react correctly.
					throw (new SocketException((int)SocketError.ConnectionReset));
				}
			}
			catch (ObjectDisposedException ode)
			{
				System.Diagnostics.Debugger.Log(0, "1", "\nOnDataReceived: Socket has been closed\n" + ode.Message);
			}
			catch (SocketException se)
			{
				if (se.ErrorCode == (int)SocketError.ConnectionReset) //10054.  A TCP client's exit.
				{
					theSockId.m_currentSocket.Close();
					// The slot is set to null rather than removed, so later client numbers still
					// index the right entries; Connect then opens a fresh listener for the next
					// client.
					this.mWorkerSocketList[theSockId.m_clientNumber - 1] = null;

					this.Connect();
				}
				else
				{
					MessageBox.Show(se.Message);
				}
			}
		}

		public override void Open()
		{
			if (mMainSocket != null)
			{
				Close();
			}
			try
			{
				if (this.Connect())
				{
					ChangeLinkStatus(LinkStatus.Listening);
				}
			}
			catch (SocketException se)
			{
				MessageBox.Show(se.Message);
			}
		}

		public override void OpenWithPara(LinkData data)
		{
			mLinkData = data;
			TcpServerData tcpData = (TcpServerData)mLinkData;
			mPort = tcpData.Port;
			Open();
		}

		void CloseSockets()
		{
			if (mMainSocket != null)
			{
				mMainSocket.Close();
			}
			Socket workerSocket = null;
			for (int i = 0; i < mWorkerSocketList.Count; i++)
			{
				workerSocket = (Socket)mWorkerSocketList[i];
				if (workerSocket != null)
				{
					workerSocket.Close();
				}
			}
			mWorkerSocketList.Clear();
			// Client numbers index mWorkerSocketList, so they start again with the list.
			mClientCount = 0;
			ChangeLinkStatus(LinkStatus.Disconnected);
		}

		public override void Close()
		{
			CloseSockets();
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			try
			{
				Byte[] dataForSent = new Byte[count];
				// The requested range is copied once, and the same bytes go to every connected
				// socket in the list.
				Array.Copy(buffer, offset, dataForSent, 0, count);
				Socket workerSocket = null;
				for (int i = 0; i < mWorkerSocketList.Count; i++)
				{
					workerSocket = (Socket)mWorkerSocketList[i];
					if (workerSocket != null)
					{
						if (workerSocket.Connected)
						{
							//** Supporting pacing between characters
							if (this.HasPacingBetweenBytes)
							{
								Byte[] Onebyte = new Byte[1];
								for (int byteIdx = 0; byteIdx < count; ++byteIdx)
								{
									Onebyte[0] = dataForSent[byteIdx];
									workerSocket.Send(Onebyte);
									System.Threading.Thread.Sleep(this.PacingBetweenBytes);
								}
							}
							else
							{
								workerSocket.Send(dataForSent);
							}
							this.mDataSentInfo.AddData(count);
						}
					}
				}
			}
			catch (SocketException se)
			{
				MessageBox.Show(se.Message);
			}
		}
	}
}
