using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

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

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zbop-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
