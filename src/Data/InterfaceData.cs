/*
 * Holds the settings objects for each link kind (serial port, UDP, TCP client, TCP server), each
 * able to make a field-by-field copy and to render itself as text for lists and status displays.
 * LinkData adds the shared link name and derives the link kind from the runtime class name. Every
 * subclass builds its list row in GetItemStrings as name, kind and GetCommentString, so rows from
 * different kinds share three columns. GetStatusString gives a longer one-line summary.
 */
using System;
namespace ZigBeeOp.Data
{
	/// <summary>
	/// Root of the settings types; Copy returns a new, separate instance and GetItemStrings returns
	/// the text cells for one list row.
	/// </summary>
	public abstract class BaseData
	{
		public abstract String[] GetItemStrings();
		public abstract BaseData Copy();
	}

	public  abstract class LinkData : BaseData
	{
		/// <summary>
		/// Shown as the first cell of every row and copied by every Copy override.
		/// </summary>
		public String LinkName;
		protected const String tagLinkName = "LinkName";
		protected const String tagType = "Type";
		private const String tagComments = "Comments";

		/// <summary>
		/// Chosen by matching the runtime class name, not by a stored field. A TcpServerData
		/// instance gives LinkType.TCPServer, and any class name not in the switch falls back to
		/// LinkType.ComPort.
		/// </summary>
		public LinkType Type
		{
			get
			{
				LinkType type = LinkType.ComPort;
				String ClassName = this.GetType().Name;

				switch (ClassName)
				{
					case "PortData":
						type = LinkType.ComPort;
						break;
					case "UdpData":
						type = LinkType.UDP;
						break;
					case "TcpClientData":
						type = LinkType.TCPClient;
						break;
					case "TcpServerData":
						type = LinkType.TCPServer;
						break;
				}
				return type;
			}
		}

		/// <summary>
		/// Column titles for the list; the tag constants are the names used for the name, kind and
		/// comments columns.
		/// </summary>
		public static String[] GetHeaderStrings()
		{
			String[] headers = new String[4];
			headers[0] = LinkData.tagLinkName;
			headers[1] = LinkData.tagType;
			headers[2] = LinkData.tagComments;
			return headers;
		}

		public abstract String GetCommentString();
		
		public abstract String GetStatusString();
	}

	public class PortData : LinkData
	{
		public String PortName;
		public String Baudrate;
		public Int32 ByteSize;
		public System.IO.Ports.Parity Parity;
		public System.IO.Ports.StopBits StopBits;
		public System.IO.Ports.Handshake DataFlowCtrl;		
		public String InputBuf;
		public String OutputBuf;

		/// <summary>
		/// Defaults to the first name reported by SerialPort.GetPortNames, or an empty name when no
		/// port exists, with 9600 baud, 8 data bits, no parity, one stop bit and no handshake. The
		/// buffer sizes are kept as text.
		/// </summary>
		public PortData()
		{
			String[] availablePortNames = System.IO.Ports.SerialPort.GetPortNames();
			if (availablePortNames.Length > 0)
			{
				this.PortName = availablePortNames[0];
			}
			else
			{
				this.PortName = String.Empty;
			}
			this.Baudrate = "9600";
			this.ByteSize = 8;
			this.Parity = System.IO.Ports.Parity.None;
			this.StopBits = System.IO.Ports.StopBits.One;
			this.DataFlowCtrl = System.IO.Ports.Handshake.None;
			this.InputBuf = "1024";
			this.OutputBuf = "1024";
		}
		/// <summary>
		/// Same defaults as the parameterless constructor, but with the given port name and without
		/// querying the system's ports.
		/// </summary>
		public PortData(String name)
		{
			this.PortName = name;
			this.Baudrate = "9600";
			this.ByteSize = 8;
			this.Parity = System.IO.Ports.Parity.None;
			this.StopBits = System.IO.Ports.StopBits.One;
			this.DataFlowCtrl = System.IO.Ports.Handshake.None;
			this.InputBuf = "1024";
			this.OutputBuf = "1024";

		}

		public override BaseData Copy()
		{
			// Starting from the parameterless constructor queries the system's ports, but every
			// field is then overwritten from this instance, so the copy never keeps that default.
			PortData port = new PortData();
			port.Baudrate = this.Baudrate;
			port.ByteSize = this.ByteSize;
			port.DataFlowCtrl = this.DataFlowCtrl;
			port.InputBuf = this.InputBuf;
			port.LinkName = this.LinkName;
			port.OutputBuf = this.OutputBuf;
			port.Parity = this.Parity;
			port.PortName = this.PortName;
			port.StopBits = this.StopBits;
			return port;
		}

		/// <summary>
		/// Stop bits and buffer sizes are left out here; GetCommentString lists all settings.
		/// </summary>
		public override String GetStatusString()
		{
			String status = String.Empty;
			status = "Port: " + this.PortName;
			status += " | Baud Rate: " + this.Baudrate;
			status += " | Data Bits: " + this.ByteSize;
			status += " | Parity: " + this.Parity.ToString();
			status += " | DTC: " + this.DataFlowCtrl.ToString();
			return status;
		}

		/// <summary>
		/// Gives the fields separated by " | ", for example "COM1 | 9600 | 8 | None | One | None |
		/// 1024 | 1024" for default settings on a system whose first port is COM1.
		/// </summary>
		public override String GetCommentString()
		{
			System.Text.StringBuilder comments = new System.Text.StringBuilder();
			comments.Append(this.PortName).Append(" | ");
			comments.Append(this.Baudrate).Append(" | ");
			comments.Append(this.ByteSize).Append(" | ");
			comments.Append(this.Parity).Append(" | ");
			comments.Append(this.StopBits).Append(" | ");
			comments.Append(this.DataFlowCtrl).Append(" | ");
			comments.Append(this.InputBuf).Append(" | ");
			comments.Append(this.OutputBuf);
			return comments.ToString();
		}

		/// <summary>
		/// Nine widths of 100, one for each entry that GetItemStrings_Old returns.
		/// </summary>
		public static Int32[] GetDefaultColumnWidths()
		{
			Int32[] columnWidths = new Int32[9];
			columnWidths[0]= 100;
			columnWidths[1]= 100;
			columnWidths[2]= 100;
			columnWidths[3]= 100;
			columnWidths[4]= 100;
			columnWidths[5]= 100;
			columnWidths[6]= 100;
			columnWidths[7]= 100;
			columnWidths[8]= 100;
			return columnWidths;
		}

		/// <summary>
		/// One cell per setting, name first; GetItemStrings is the override used for rows.
		/// </summary>
		public String[] GetItemStrings_Old()
		{
			String[] strs = new String[9];
			strs[0] = this.LinkName;
			strs[1] = PortName;
			strs[2] = Baudrate;
			strs[3] = ByteSize.ToString();
			strs[4] = Parity.ToString();
			strs[5] = StopBits.ToString();
			strs[6] = DataFlowCtrl.ToString();
			strs[7] = InputBuf;
			strs[8] = OutputBuf;
			return strs;
		}

		public override String[] GetItemStrings()
		{
			String[] strs = new String[3];
			strs[0] = this.LinkName;
			strs[1] = this.Type.ToString();
			strs[2] = this.GetCommentString();
			return strs;
		}
	}

	public class UdpData : LinkData
	{
		public Int32 InPort;
		public Int32 OutPort;
		public String Ip;
		
		/// <summary>
		/// Defaults to loopback with input port 13000 and output port 13001.
		/// </summary>
		public UdpData()
		{
			this.Ip = "127.0.0.1";
			this.InPort = 13000;
			this.OutPort = 13001;
		}

		public override BaseData Copy()
		{
			UdpData ipData = new UdpData();
			ipData.InPort = this.InPort;
			ipData.Ip = this.Ip;
			ipData.LinkName = this.LinkName;
			ipData.OutPort = this.OutPort;
			return ipData;
		}

		/// <summary>
		/// Unlike the comment string, this includes the link kind and labels the ports In and Out.
		/// </summary>
		public override String GetStatusString()
		{
			System.Text.StringBuilder comments = new System.Text.StringBuilder();
			comments.Append(this.LinkName);
			comments.Append(" | ");
			comments.Append(this.Type);
			comments.Append(" | ");
			comments.Append(this.Ip).Append(" | In: ");
			comments.Append(this.InPort).Append(" | Out:  ");
			comments.Append(this.OutPort);
			return comments.ToString();
		}

		public override String GetCommentString()
		{
			System.Text.StringBuilder comments = new System.Text.StringBuilder();
			comments.Append(this.LinkName).Append(" | ");
			comments.Append(this.Ip).Append(" | ");
			comments.Append(this.InPort).Append(" | ");
			comments.Append(this.OutPort);
			return comments.ToString();
		}

		public override String[] GetItemStrings()
		{
			String[] strs = new String[3];
			strs[0] = this.LinkName;
			strs[1] = this.Type.ToString();
			strs[2] = this.GetCommentString();
			return strs;
		}
	}

	public class TcpClientData : LinkData
	{
		public String Ip;
		public Int32 Port;

		public TcpClientData()
		{
			this.Ip = "127.0.0.1";
			this.Port = 13000;
		}

		public override BaseData Copy()
		{
			TcpClientData tcpClientData = new TcpClientData();
			tcpClientData.Ip = this.Ip;
			tcpClientData.LinkName = this.LinkName;
			tcpClientData.Port = this.Port;
			return tcpClientData;
		}

		public override String GetStatusString()
		{
			System.Text.StringBuilder comments = new System.Text.StringBuilder();
			comments.Append(this.LinkName);
			comments.Append(" | ");
			comments.Append(this.Type);
			comments.Append(" | ");
			// The address is written only when Type is TCPClient, which holds for this class
			// because the switch in Type matches its name.
			if (Type == LinkType.TCPClient)
			{
				comments.Append(this.Ip).Append(" | ");
			}
			comments.Append(this.Port);
			return comments.ToString();
		}

		public override String GetCommentString()
		{
			System.Text.StringBuilder comments = new System.Text.StringBuilder();
			comments.Append(this.LinkName).Append(" | ");
			if (this.Type == LinkType.TCPClient)
			{
				comments.Append(this.Ip).Append(" | ");
			}
			comments.Append(this.Port);
			return comments.ToString();
		}

		public override String[] GetItemStrings()
		{
			String[] strs = new String[3];
			strs[0] = this.LinkName;
			strs[1] = this.Type.ToString();
			strs[2] = this.GetCommentString();
			return strs;
		}
	}

	public class TcpServerData : LinkData
	{
		public Int32 Port;

		/// <summary>
		/// Only the port is kept; the listener binds it on every local IPv4 address.
		/// </summary>
		public TcpServerData()
		{
			this.Port = 13000;
		}

		public override BaseData Copy()
		{
			TcpServerData tcpServerData = new TcpServerData();
			tcpServerData.LinkName = this.LinkName;
			tcpServerData.Port = this.Port;
			return tcpServerData;
		}

		public override String GetStatusString()
		{
			System.Text.StringBuilder comments = new System.Text.StringBuilder();
			comments.Append(this.LinkName);
			comments.Append(" | ");
			comments.Append(this.Type);
			comments.Append(" | ");
			comments.Append(this.Port);
			return comments.ToString();
		}

		/// <summary>
		/// For example, a link named Srv on the default port gives "Srv | 13000".
		/// </summary>
		public override String GetCommentString()
		{
			System.Text.StringBuilder comments = new System.Text.StringBuilder();
			comments.Append(this.LinkName).Append(" | ");
			comments.Append(this.Port);
			return comments.ToString();
		}

		public override String[] GetItemStrings()
		{
			String[] strs = new String[3];
			strs[0] = this.LinkName;
			strs[1] = this.Type.ToString();
			strs[2] = this.GetCommentString();
			return strs;
		}

	}
}
