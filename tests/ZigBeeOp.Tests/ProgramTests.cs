/*
 * Starts the built program as a separate mono process, passing a configuration file. A loopback
 * TCP listener plays the module, so the test can check both what the module receives and what the
 * program prints. The first run types hex lines and feeds back a response frame. The second run
 * reuses the configuration the program saved, switched to file format, so each typed line is a
 * file path whose contents are sent.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZigBeeOp.Data;

namespace ZigBeeOp.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Runs the program on the configuration file with the given input against a listener that
        /// plays the module: sends it toModule once connected, closes the input once output holds
        /// waitFor (at once when it is null), and returns the program's output and what the module
        /// received.
        /// </summary>
        static string Run(string cfgFile, int port, string[] lines, byte[] toModule, string waitFor, out byte[] atModule)
        {
            // The listener must be listening before the process starts, because the program
            // connects to the quick link as it starts up.
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\" \"" + cfgFile + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            StringBuilder output = new StringBuilder();
            Process process = Process.Start(info);
            // Output lines arrive on a process thread, so the builder is locked here and again
            // wherever the test reads it.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();

            TcpClient module = listener.AcceptTcpClient();
            MemoryStream received = new MemoryStream();
            // CopyTo returns only when the program closes its end of the connection. This is why
            // reader.Join is checked after the process exits, not before.
            Thread reader = new Thread(() => module.GetStream().CopyTo(received));
            reader.Start();
            module.GetStream().Write(toModule, 0, toModule.Length);
            foreach (string line in lines)
            {
                process.StandardInput.WriteLine(line);
            }
            // Closing standard input ends the program. When waitFor is given, the test first waits
            // until that text appears, so the program has handled the incoming frame before it is
            // told to stop.
            if (waitFor != null)
            {
                Assert.True(TestUtil.WaitFor(() => { lock (output) return output.ToString().Contains(waitFor); }), output.ToString());
            }
            process.StandardInput.Close();
            // A program that hangs or fails fails the test here. It gets 20 seconds to exit, and
            // its exit code must be 0.
            Assert.True(process.WaitForExit(20000));
            Assert.Equal(0, process.ExitCode);
            Assert.True(reader.Join(5000));
            module.Close();
            listener.Stop();
            atModule = received.ToArray();
            return output.ToString();
        }

        [Fact]
        public void StartSendsTypedLinesAndFilesAndShowsFrames()
        {
            string dir = TestUtil.TempDir();
            string cfgFile = Path.Combine(dir, "test.cfg");
            int port = TestUtil.FreePort();
            Configuration cfg = new Configuration();
            TcpClientData link = new TcpClientData();
            link.Port = port;
            cfg.QuickLink = link;
            cfg.ViewStatus.ViewFormat = emViewFormat.Hex;
            Assert.True(cfg.Save(cfgFile));

            byte[] atModule;
            // The listener sends this complete API frame once connected. The run waits for the
            // "Command: NI" line that the program prints when it decodes it.
            byte[] response = CommonData.GetBytesFromHexString("7E 00 08 88 01 4E 49 00 5A 42 31 12");
            // The second line holds the invalid token GG at position 3. The program reports it and
            // sends nothing for that line, so only 41 42 43 reach the module.
            string output = Run(cfgFile, port, new string[] { "41 42 43", "41 GG 42" }, response, "Command: NI", out atModule);
            Assert.Equal(new byte[] { 0x41, 0x42, 0x43 }, atModule);
            Assert.Contains("Invalid input at 3: GG", output);
            Assert.Contains("AT Command Response", output);

            // The program saved the configuration with its link in the recent links.
            Assert.True(cfg.Load(cfgFile));
            // The first run saved its link into the recent-links list, and it appears there
            // exactly once.
            Assert.Single(cfg.QuickLinkListData.LinkListData);
            // In File view format, each typed line is taken as a path and the file's bytes are
            // sent.
            cfg.ViewStatus.ViewFormat = emViewFormat.File;
            Assert.True(cfg.Save(cfgFile));
            // The first file goes through the worker thread; the input ends right after the second.
            string bigFile = Path.Combine(dir, "big.bin");
            byte[] big = new byte[2500];
            new Random(9).NextBytes(big);
            File.WriteAllBytes(bigFile, big);
            string smallFile = Path.Combine(dir, "small.bin");
            byte[] small = new byte[] { 1, 2, 3, 4 };
            File.WriteAllBytes(smallFile, small);
            // With waitFor null, input closes right after the two paths are written. The module
            // must still get all 2500 bytes of the big file followed by the small file, in order,
            // before the program exits.
            output = Run(cfgFile, port, new string[] { bigFile, smallFile }, new byte[0], null, out atModule);
            byte[] expected = new byte[big.Length + small.Length];
            big.CopyTo(expected, 0);
            small.CopyTo(expected, big.Length);
            Assert.Equal(expected, atModule);
        }
    }
}
