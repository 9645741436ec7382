/*
 * Tests pair CommOpCore instances, or a bare CommLayer_TCPServer, over loopback ports from
 * TestUtil.FreePort, then poll with TestUtil.WaitFor until the link status or the received bytes
 * match. Collect gathers incoming bytes through DataReceived, and Holds compares the whole
 * gathered buffer as ASCII text. Each test opens both ends before sending data and closes them at
 * the end.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using Xunit;
using ZigBeeOp.Data;

namespace ZigBeeOp.Tests
{
    /// <summary>
    /// The TCP and UDP links between two CommOpCore instances on this machine.
    /// </summary>
    public class LinkTests
    {
        /// <summary>
        /// Returns the list the handler appends to; the caller keeps this reference and reads it
        /// only through Holds, which takes the same lock, so appending and reading never overlap.
        /// </summary>
        static List<byte> Collect(CommOpCore core)
        {
            List<byte> received = new List<byte>();
            core.DataReceived += (s, e) => { lock (received) received.AddRange(e.Data); };
            return received;
        }

        static bool Holds(List<byte> received, string text)
        {
            lock (received)
            {
                // This is exact equality on everything received so far. For example, after two
                // datagrams the buffer holds "udpudp", which does not yet match "udpudpudp".
                return Encoding.ASCII.GetString(received.ToArray()) == text;
            }
        }

        [Fact]
        public void TcpServerAndClientCarryDataBothWaysAndServerListensAgain()
        {
            int port = TestUtil.FreePort();
            CommOpCore server = new CommOpCore();
            CommOpCore client = new CommOpCore();
            List<byte> atServer = Collect(server);
            List<byte> atClient = Collect(client);
            TcpServerData serverLink = new TcpServerData();
            serverLink.Port = port;
            server.Open(serverLink);
            Assert.Equal(LinkStatus.Listening, server.LinkStatus);
            TcpClientData clientLink = new TcpClientData();
            clientLink.Port = port;
            client.Open(clientLink);
            Assert.True(TestUtil.WaitFor(() => server.IsConnected && client.IsConnected));

            client.SendData(TestUtil.Hex("61 62"));
            Assert.True(TestUtil.WaitFor(() => Holds(atServer, "ab")));
            server.SendData(TestUtil.Hex("63 64 65"));
            Assert.True(TestUtil.WaitFor(() => Holds(atClient, "cde")));
            // The 2 and 3 are the byte lengths of the payloads "ab" and "cde" that the server
            // received and sent.
            Assert.EndsWith("| Recv:2/1 | Send: 3/1", server.GetStatusString());
            Assert.StartsWith("Connected | ", server.GetStatusString());

            client.Close();
            Assert.True(TestUtil.WaitFor(() => server.LinkStatus == LinkStatus.Listening));
            // The same TcpClientData is reused by a fresh core, so connecting proves the server
            // accepts a new client after returning to Listening.
            CommOpCore second = new CommOpCore();
            second.Open(clientLink);
            Assert.True(TestUtil.WaitFor(() => server.IsConnected && second.IsConnected));
            second.Close();
            // The server listens again once it has seen the client leave; closing it before then
            // races with that.
            Assert.True(TestUtil.WaitFor(() => server.LinkStatus == LinkStatus.Listening));
            server.Close();
            Assert.True(server.IsClosed);
        }

        [Fact]
        public void ReopenedTcpServerListensAgainAfterItsClientLeaves()
        {
            CommLayer_TCPServer layer = new CommLayer_TCPServer();
            layer.DataReceived += (s, e) => { };
            TcpServerData link = new TcpServerData();
            link.Port = TestUtil.FreePort();
            layer.OpenWithPara(link);
            // The first round uses the port given to OpenWithPara. The second round calls only
            // Open, and the client still connects to link.Port, which shows the reopened layer
            // listens on that same port.
            for (int i = 0; i < 2; i++)
            {
                if (i > 0)
                {
                    layer.Open();
                }
                TcpClient client = new TcpClient("127.0.0.1", link.Port);
                Assert.True(TestUtil.WaitFor(() => layer.IsConnected));
                client.Close();
                Assert.True(TestUtil.WaitFor(() => layer.LinkStatus == LinkStatus.Listening));
            }
            layer.Close();
        }

        [Fact]
        public void TcpClientRefusedEndsDisconnected()
        {
            CommOpCore client = new CommOpCore();
            TcpClientData link = new TcpClientData();
            // Nothing is listening on this port, so the connect attempt fails and the core must
            // settle in Disconnected rather than stay connecting.
            link.Port = TestUtil.FreePort();
            client.Open(link);
            Assert.True(TestUtil.WaitFor(() => client.LinkStatus == LinkStatus.Disconnected));
        }

        [Fact]
        public void UdpSendsToOutPortAndReceivesOnInPort()
        {
            int portA = TestUtil.FreePort();
            int portB = TestUtil.FreePort();
            CommOpCore a = new CommOpCore();
            CommOpCore b = new CommOpCore();
            List<byte> atB = Collect(b);
            // The ports are crossed, so each side's OutPort is the other side's InPort. A sends to
            // portB, where B listens.
            UdpData linkA = new UdpData();
            linkA.InPort = portA;
            linkA.OutPort = portB;
            UdpData linkB = new UdpData();
            linkB.InPort = portB;
            linkB.OutPort = portA;
            a.Open(linkA);
            b.Open(linkB);
            a.SendData(TestUtil.Hex("75 64 70"));
            Assert.True(TestUtil.WaitFor(() => Holds(atB, "udp")));
            // A handler that throws ends neither the receive loop nor the link.
            b.DataReceived += (s, e) => { throw new InvalidOperationException(); };
            // atB's collecting handler was attached before the throwing one, so it still records
            // both datagrams, bringing the total to three "udp".
            a.SendData(TestUtil.Hex("75 64 70"));
            a.SendData(TestUtil.Hex("75 64 70"));
            Assert.True(TestUtil.WaitFor(() => Holds(atB, "udpudpudp")));
            a.Close();
            b.Close();
        }
    }
}
