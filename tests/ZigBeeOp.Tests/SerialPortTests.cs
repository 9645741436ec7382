/*
 * Connects a CommOpCore to one end of a socat pseudo-terminal pair, while a SerialPort on the
 * other end plays the module. It checks bytes received, bytes sent, and the line status reported
 * when DTR changes. The finally block closes core, the peer port and socat even when an assertion
 * fails. The IsClosed check after it runs only when the try block succeeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using Xunit;
using ZigBeeOp.Data;

namespace ZigBeeOp.Tests
{
    /// <summary>
    /// Runs the serial link on a socat pseudo-terminal pair; the modem-line stand-in in stubs/
    /// must be loaded with LD_PRELOAD, as README's test command does.
    /// </summary>
    public class SerialPortTests
    {
        [Fact]
        public void SerialLinkCarriesDataBothWaysAndSetsDtr()
        {
            string dir = TestUtil.TempDir();
            string portName = Path.Combine(dir, "ttyA");
            string peerName = Path.Combine(dir, "ttyB");
            // socat creates two linked pseudo-terminals with symlinks at the given paths. Raw mode
            // with echo=0 passes bytes unchanged and does not echo them back.
            Process socat = Process.Start("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", portName, peerName));
            CommOpCore core = new CommOpCore();
            SerialPort peer = new SerialPort(peerName);
            try
            {
                // socat creates the links some time after it starts, so nothing is opened until
                // both exist.
                Assert.True(TestUtil.WaitFor(() => File.Exists(portName) && File.Exists(peerName)));
                List<byte> received = new List<byte>();
                List<string> lineStatus = new List<string>();
                // DataReceived may fire on a reading thread, so the list is locked both here and
                // where the test counts it.
                core.DataReceived += (s, e) => { lock (received) received.AddRange(e.Data); };
                core.LineStatusChanged += (s, e) => lineStatus.Add(e.Info);
                core.Open(new PortData(portName));
                Assert.True(core.IsConnected);
                peer.ReadTimeout = 5000;
                peer.Open();

                peer.Write(new byte[] { 0x7E, 0x01, 0x02 }, 0, 3);
                Assert.True(TestUtil.WaitFor(() => { lock (received) return received.Count == 3; }));
                Assert.Equal(new byte[] { 0x7E, 0x01, 0x02 }, received.ToArray());

                CommonData data = new CommonData();
                data.Format = emViewFormat.Hex;
                data.Content = new byte[] { 0x41, 0x42 };
                core.SendData(data);
                byte[] buffer = new byte[2];
                int count = 0;
                // Read can return fewer bytes than requested, so the loop keeps reading until both
                // bytes are in. The 5000 ms ReadTimeout makes a stalled read throw instead of
                // hanging.
                while (count < 2)
                {
                    count += peer.Read(buffer, count, 2 - count);
                }
                Assert.Equal(data.Content, buffer);

                CommonData dtr = new CommonData();
                dtr.Format = emViewFormat.ComStatus;
                dtr.DTREnable = CheckState.Checked;
                core.SendData(dtr);
                // A ComStatus item sends no bytes. It sets DTR and raises LineStatusChanged
                // exactly once, with this exact text, including two trailing spaces.
                Assert.Equal(new[] { "DTR Enabled = True  " }, lineStatus);
            }
            finally
            {
                core.Close();
                peer.Close();
                socat.Kill();
            }
            Assert.True(core.IsClosed);
        }
    }
}
