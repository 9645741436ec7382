/*
 * Holds plain option classes for window layout, log-file handling, the web interface and the log
 * window, each getting its defaults from field initializers or a constructor. The log-window
 * colors are kept out of XML serialization and are instead saved through string properties that
 * convert them to and from HTML color text.
 */
using ZigBeeOp.Data;

namespace ZigBeeOp
{
	public class ViewStatus
	{
		public ZigBeeOp.Data.emViewFormat ViewFormat;
		public bool IsConnected;
		public  System.Windows.Forms.FormWindowState  WindowState;
		public System.Drawing.Size	FormSize;
		public System.Drawing.Point FormPosition ;
		public bool IsShowSendData = true;
		public bool IsShowTime = true;
		public int SendDataListPanelHeight;
		public bool IsSendDataListCollapsed;
		public int QuickSendPanelHeight = 100;
	}

	public class LogFileOptions
	{
		public string LogFolder;
		public string LogFileName;
		public bool LogAutomatically;
		public bool LogToNewFile;
		

		public LogFileOptions()
		{
			LogFolder =  HelpFunction.GetDefaultLogFolder();
			LogFileName = "LogFile";
			LogAutomatically = true;
			LogToNewFile = true;
		}
	}

	public class WebInterfaceOptions
	{
		public int Port = 8080;
	}

	public class LogWindowOptions
	{
		public enum emViewMode
		{
			RawMode =0,
			LineMode =1
		}

		public emViewMode ViewMode = emViewMode.LineMode;
		public bool LineBreakOnCarriageReturn = false;
		public int TimeOutForLineBreak = 3000;
		/// <summary>
		/// A .NET custom format with a 24-hour clock, so 2:05:09 PM shows as 14:05:09.
		/// </summary>
		public string TimeFormat = @"HH:mm:ss";

		public bool LineBreakOnTimeout = true;
		public bool ShowStatusInformation = true;
		public bool ShowVisibleAscIICodeOnly = false;

		/// <summary>
		/// The XML serializer skips these Color fields; SendColorStr, StatusColorStr and
		/// RecColorStr carry their values instead.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public System.Drawing.Color ColorForStatusText = System.Drawing.Color.Black;
		[System.Xml.Serialization.XmlIgnore]
		public System.Drawing.Color ColorForSentText = System.Drawing.Color.Red;
		[System.Xml.Serialization.XmlIgnore]
		public System.Drawing.Color ColorForRecText = System.Drawing.Color.Blue;

		public string SentPrompt= @"Send:";
		public string RecPrompt = @"Rec:";
		public string StatusPrompt = @"Status:";

		public string SendColorStr
		{
			// ToHtml turns Color.Red into "Red", and FromHtml reads back names or hex text such as
			// "#FF0000", so the round trip restores the color.
			get { return System.Drawing.ColorTranslator.ToHtml(this.ColorForSentText); }
			set { this.ColorForSentText = System.Drawing.ColorTranslator.FromHtml(value); }
		}

		public string StatusColorStr
		{
			get { return System.Drawing.ColorTranslator.ToHtml(this.ColorForStatusText); }
			set { this.ColorForStatusText = System.Drawing.ColorTranslator.FromHtml(value); }
		}

		public string RecColorStr
		{
			get { return System.Drawing.ColorTranslator.ToHtml(this.ColorForRecText); }
			set { this.ColorForRecText = System.Drawing.ColorTranslator.FromHtml(value); }
		}
	}
}
