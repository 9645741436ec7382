using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZigBeeOp.Data;

namespace ZigBeeOp.Tests
{
    /// <summary>
    /// Waiting, free ports and temporary folders for the tests.
    /// </summary>
    static class TestUtil
    {
        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(10);
            }
            return true;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Opens core as a TCP client to a listener on this machine and returns the listener's end,
        /// which plays the module. Close core before the module, as the program would.
        /// </summary>
        public static Socket OpenToModule(CommOpCore core)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            TcpClientData link = new TcpClientData();
            link.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            core.Open(link);
            Socket module = listener.AcceptSocket();
            listener.Stop();
            Assert.True(WaitFor(() => core.IsConnected));
            module.ReceiveTimeout = 5000;
            return module;
        }

        /// <summary>
        /// Reads count bytes; a read that waits past the receive timeout throws.
        /// </summary>
        public static byte[] Receive(Socket module, int count)
        {
            byte[] buffer = new byte[count];
            int received = 0;
            while (received < count)
            {
                received += module.Receive(buffer, received, count - received, SocketFlags.None);
            }
            return buffer;
        }

        public static CommonData Hex(string hex)
        {
            CommonData data = new CommonData();
            data.Format = emViewFormat.Hex;
            data.Content = CommonData.GetBytesFromHexString(hex);
            return data;
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zbop-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
