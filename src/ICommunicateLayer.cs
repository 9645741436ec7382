/*
 * Declares the event signatures, the kinds of link and their states, and the contract for one link
 * to a module: it is opened from LinkData, written to, driven on its DTR, RTS and break lines, and
 * closed, while it reports received data, link status and line status through its three events.
 */
using System;
using System.Text;
using ZigBeeOp.Data;

namespace ZigBeeOp
{
	public delegate void DataReceivedEventHandler(object sender, DataReceivedEventArgs e);
	public delegate void LinkStatusChangedHandler(object sender, LinkStatusChangeEventArgs e);
	public delegate void LineStatusChangeHandler(object sender, LineStatusChangeEventArgs e);
	public delegate void SendingStatusChangedHandler(object sender, EventArgs e);
	public delegate void DataSentEventHandler(object sender, DataSentEventArgs e);
	public delegate void ExecptionHandler(object sender, ExceptionEventArgs e);

	public enum LinkType
	{
		ComPort,
		TCPClient,
		TCPServer,
		UDP
	}

	/// <summary>
	/// Disconnected comes first, so a new layer starts in it.
	/// </summary>
	public enum LinkStatus
	{
		Disconnected,
		Connecting,
		Connected,
		Listening
	}

	/// <summary>
	/// One link to a module, driven by CommOpCore and implemented by CommLayerBase.
	/// </summary>
	public interface ICommunicateLayer
	{
		event DataReceivedEventHandler DataReceived;
		event LinkStatusChangedHandler LinkStatusChanged;
		event LineStatusChangeHandler LineStatusChanged;

		Encoding Encoding { get; set; }
		/// <summary>
		/// When HasPacingBetweenBytes is set, the serial link writes one byte at a time and sleeps
		/// PacingBetweenBytes milliseconds after each byte.
		/// </summary>
		bool HasPacingBetweenBytes { get; set; }
		int PacingBetweenBytes { get; set; }
		LinkStatus LinkStatus { get; }
		bool IsConnected { get; }

		/// <summary>
		/// The serial implementation casts the LinkData to PortData and opens the port at once.
		/// </summary>
		void OpenWithPara(LinkData data);
		void Close();
		void Write(Byte[] buffer, int offset, int count);
		void SetDtr(Boolean dtr);
		void SetRts(Boolean rts);
		void SetBreakStatus(Boolean breakStatus);
		String GetStatusString();
	}
}
