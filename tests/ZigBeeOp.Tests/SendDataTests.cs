/*
 * Opens a CommOpCore as a TCP client to a loopback socket through TestUtil.OpenToModule, then
 * checks which thread SendData uses for each kind of item and which bytes reach the socket. Typed
 * text, hex and decimal items are sent at once on the caller's thread. File items and wait periods
 * run on a worker thread. While the worker runs, IsSending is true and any other send throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZigBeeOp.Data;

namespace ZigBeeOp.Tests
{
    /// <summary>
    /// CommOpCore.SendData with each kind of item, over a TCP link to a module played by a socket.
    /// </summary>
    public class SendDataTests
    {
        [Fact]
        public void TypedItemsAreSentOnTheCallersThread()
        {
            CommOpCore core = new CommOpCore();
            Socket module = TestUtil.OpenToModule(core);
            List<int> sentOn = new List<int>();
            // Records the id of the thread that raises DataSent for each of the three sends.
            core.DataSent += (s, e) => sentOn.Add(Thread.CurrentThread.ManagedThreadId);
            foreach (emViewFormat format in new[] { emViewFormat.Text, emViewFormat.Hex, emViewFormat.Dec })
            {
                CommonData data = new CommonData();
                data.Format = format;
                // Text "OK", hex "4F 4B" and decimal "79 75" all describe the same two bytes. This
                // lets the expected stream be written once: 4F 4B, 4F 4B, 79 75.
                data.Content = CommonData.GetBytes(format == emViewFormat.Hex ? "4F 4B" : format == emViewFormat.Dec ? "79 75" : "OK", format);
                core.SendData(data);
            }
            // Each id is mapped to 1 if it is the test's own thread. Three ones therefore mean
            // every DataSent fired synchronously inside SendData.
            Assert.Equal(new[] { 1, 1, 1 }, sentOn.ConvertAll(id => id == Thread.CurrentThread.ManagedThreadId ? 1 : 0));
            Assert.Equal(new byte[] { 0x4F, 0x4B, 0x4F, 0x4B, 79, 75 }, TestUtil.Receive(module, 6));
            core.Close();
            module.Close();
        }

        [Fact]
        public void LongFileIsSentInBlocksOnTheWorkerThread()
        {
            CommOpCore core = new CommOpCore();
            Socket module = TestUtil.OpenToModule(core);
            List<int> blocks = new List<int>();
            core.DataSent += (s, e) => { lock (blocks) blocks.Add(e.Data.Length); };
            // The 2500-byte file goes out in 1024-byte blocks, 1024 + 1024 + 452 = 2500, and each
            // block raises its own DataSent.
            byte[] content = new byte[2500];
            new Random(7).NextBytes(content);
            CommonData data = new CommonData();
            data.Format = emViewFormat.File;
            data.Filename = Path.Combine(TestUtil.TempDir(), "long.bin");
            File.WriteAllBytes(data.Filename, content);

            core.SendData(data);
            Assert.Equal(content, TestUtil.Receive(module, 2500));
            // DataSent fires on the worker thread and can lag behind the bytes arriving at the
            // socket. So the list is locked, and the test waits for the third block.
            Assert.True(TestUtil.WaitFor(() => { lock (blocks) return blocks.Count == 3; }));
            Assert.Equal(new[] { 1024, 1024, 452 }, blocks);
            core.Close();
            module.Close();
        }

        [Fact]
        public void WaitPeriodRunsOnTheWorkerAndRefusesOtherSends()
        {
            CommOpCore core = new CommOpCore();
            CommonData wait = new CommonData();
            wait.Format = emViewFormat.WaitPeriod;
            wait.WaitInfo.WaitPeriod = 400;
            wait.WaitInfo.WaitPeriodUnit = WaitInfo.enumPeriodUnit.MilliSecond;
            DateTime start = DateTime.Now;
            core.SendData(wait);
            // SendData returns before the 400 ms wait has passed. IsSending turns true once the
            // worker has taken the item, and no open link is needed for a wait.
            Assert.True(TestUtil.WaitFor(() => core.IsSending, 1000));
            // Any send made while the worker is busy throws, even a plain hex item.
            Assert.Throws<Exception>(() => core.SendData(TestUtil.Hex("01")));
            Assert.True(TestUtil.WaitFor(() => !core.IsSending));
            // The worker must hold IsSending for at least the full 400 ms, measured from just
            // before SendData.
            Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(400));
        }
    }
}
