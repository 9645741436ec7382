/*
 * Provides the shared base for link-specific communication layers: a static factory picks a
 * serial, TCP client, TCP server or UDP subclass from a LinkType and gives it an ISO-8859
 * encoding. The base stores the link status and raises LinkStatusChanged on each change, counts
 * traffic in two DataTransfered objects, and forwards received data and line-status events from
 * subclasses to its own subscribers. Subclasses supply Open, OpenWithPara, Write and Close.
 */
using System;
using System.IO.Ports;
using System.Text;
using ZigBeeOp.Data;

namespace ZigBeeOp
{
	internal abstract class CommLayerBase : ICommunicateLayer
	{
		/// <summary>
		/// Never assigned in this class, yet GetStatusString reads it, so it must be set before
		/// that call.
		/// </summary>
		protected LinkData mLinkData;
		public byte[] mData;

		public event DataReceivedEventHandler DataReceived;
		public event LinkStatusChangedHandler LinkStatusChanged;
		public event LineStatusChangeHandler LineStatusChanged;

		protected DataTransfered mDataSentInfo;
		protected DataTransfered mDataRecInfo;

		public DataTransfered DataSentInfo
		{
			get { return this.mDataSentInfo; }
		}

		public DataTransfered DataRecInfo
		{
			get { return this.mDataRecInfo; }
		}
		
		static public ICommunicateLayer CreateCommunicateObject(LinkType type)
		{
			ICommunicateLayer comm = null;
			switch (type)
			{
				case LinkType.ComPort:
					comm = new CommLayer_SerialPort(); break;
				case LinkType.TCPClient:
					comm = new CommLayer_TCPClient(); break;
				case LinkType.TCPServer:
					comm = new CommLayer_TCPServer(); break;
				case LinkType.UDP:
					comm = new CommLayer_UDP(); break;
				default:
					break;
			}
			// Each layer made here starts with the ISO-8859 encoding, which callers can replace
			// later through Encoding.
			comm.Encoding = HelpFunction.GetISO8859Encoding();
			return comm;
		}

		public Encoding mEncoding;
		protected CommLayerBase()
		{
			this.mDataRecInfo = new DataTransfered();
			this.mDataSentInfo = new DataTransfered();
		}

		LinkStatus mLinkStatus ;

		/// <summary>
		/// Derived from LinkStatus, so a subclass that overrides LinkStatus changes this result
		/// too.
		/// </summary>
		public virtual bool IsConnected
		{
			get
			{
				return (this.LinkStatus == LinkStatus.Connected);
			}
		}

		public virtual LinkStatus LinkStatus
		{
			get
			{
				return mLinkStatus;
			}
		}

		public void ChangeLinkStatus(LinkStatus newStatus)
		{
			// The status is stored before the event fires, so handlers that read LinkStatus or
			// IsConnected already see the new value.
			mLinkStatus = newStatus;
			if (LinkStatusChanged != null)
			{
				LinkStatusChanged(this, new LinkStatusChangeEventArgs(newStatus));
			}
		}

		public void OnLineStatusChanged(Object sender, LineStatusChangeEventArgs e)
		{
			if (LineStatusChanged != null)
			{
				LineStatusChanged(sender, e);
			}
		}

		public void MyDataReceived(Object sender, DataReceivedEventArgs e)
		{
			// Received bytes are counted before subscribers run, so the counters already include
			// the data they are handed.
			mDataRecInfo.AddData(e.Data.Length);
			this.DataReceived(sender, e);
		}

		public virtual Encoding Encoding
		{
			set { this.mEncoding = value; }
			get { return this.mEncoding; }
		}

		public virtual String GetStatusString()
		{
			string status = String.Empty;
			// With status Connected, received TotalBytes 120 and TotalTimes 3, and sent 40 and 2,
			// this gives "Connected | <link text> | Recv:120/3 | Send: 40/2".
			string format = @"{0} | {1} | Recv:{2}/{3} | Send: {4}/{5}";
			status = String.Format(format, this.LinkStatus, this.mLinkData.GetStatusString(),
				this.DataRecInfo.TotalBytes, this.DataRecInfo.TotalTimes,
				this.DataSentInfo.TotalBytes, this.DataSentInfo.TotalTimes);
			return status;
		}
		
		//** Supporting pacing between characters
		protected int mPacingBetweenBytes = 1;
		protected bool mHasPacingBetweenBytes;
		public abstract void Close();
		public abstract void Write(Byte[] buffer, int offset, int count);
		public abstract void Open();

		public abstract void OpenWithPara(LinkData data);
		
		//** For those types do not have DTR and RTS control, just do-nothing.
		virtual public void SetDtr(Boolean dtr)
		{
		}
		virtual public void SetRts(Boolean rts)
		{
		}

		virtual public void SetBreakStatus(Boolean breakStatus)
		{
		}

		/// <summary>
		/// Whether there is pacing between sending two bytes.
		/// </summary>
		public bool HasPacingBetweenBytes
		{
			get { return this.mHasPacingBetweenBytes; }
			set { this.mHasPacingBetweenBytes = value; }
		}


		/// <summary>
		///  Pacing between bytes sending in microsecond
		/// </summary>
		public int PacingBetweenBytes
		{
			get { return this.mPacingBetweenBytes; }
			set { this.mPacingBetweenBytes = value; }
		}
	} //** end of CommLayerBase
}
