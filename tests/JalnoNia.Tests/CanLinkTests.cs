/*
 * Drives the whole program through ProgramHost against a card played on a loopback UDP socket.
 * Every 100 ms the Card thread sends one data frame for each node it has been given, to CardPort +
 * 1, where the panel's end of the bus is bound, and it records every datagram that comes back. The
 * tests then check the screen, the whiteboard, the connection status label and the frames the
 * panel sent. Each test creates the Card before starting the host, because the Card constructor
 * sets the environment variable the bus reads when it starts.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// The CAN link (Ini.xml ComPort CAN1): the real Com and CANCOM_wrapper over the stand-in
    /// libutilities.so, with the test playing the card on its own UDP socket.
    /// </summary>
    public class CanLinkTests
    {
        /// <summary>
        /// The card listens on this loopback port; the panel's end is one port above.
        /// </summary>
        const int CardPort = 47180;

        // Window 1: a ValueText on node 3 port 2, and a B_CLICK button that sends 7 on node 5 port 1.
        const string Layout = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Project>
  <Startsida>1</Startsida>
  <Window>
    <WinID>1</WinID>
    <WinName>Can</WinName>
    <ValueText><VTNr>1</VTNr><Text1>Node 3</Text1><BitMin>0</BitMin><BitMax>255</BitMax><ValueMin>0</ValueMin><ValueMax>255</ValueMax>
      <IndataID>3</IndataID><IndataPort>2</IndataPort><Enabled>-1</Enabled><X>10</X><Y>80</Y><Width>200</Width><Height>30</Height></ValueText>
    <Btn><BtnNr>1</BtnNr><BtnName>Send</BtnName><Type>B_CLICK</Type><Text>Send</Text><VisaText>-1</VisaText>
      <NedtrycktID>5</NedtrycktID><NedtrycktPort>1</NedtrycktPort><NedtrycktValue>7</NedtrycktValue>
      <X>10</X><Y>130</Y><Width>100</Width><Height>40</Height></Btn>
  </Window>
</Project>";

        static string Ini(string priority)
        {
            // Gives the Ini.xml text for ComPort CAN1 with the given priority, "CAN" or "BT".
            return ProgramHost.Ini("CAN1", priority: priority);
        }

        /// <summary>The card end of the bus: sends node frames on request, keeps what the panel sends.</summary>
        sealed class Card : IDisposable
        {
            readonly UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, CardPort));
            readonly IPEndPoint panel = new IPEndPoint(IPAddress.Loopback, CardPort + 1);
            /// <summary>
            /// Holds, per node, the eight values the card repeats. Send replaces a node's entry and
            /// Silent empties the table, both under the lock, since the card thread reads it.
            /// </summary>
            readonly Dictionary<int, byte[]> sending = new Dictionary<int, byte[]>();
            public readonly List<byte[]> Received = new List<byte[]>();
            readonly Thread thread;
            volatile bool running = true;

            public Card()
            {
                // The library reads the port when the bus starts.
                Environment.SetEnvironmentVariable("JALNONIA_CAN_PORT", CardPort.ToString());
                // The 50 ms timeout bounds each receive so the loop can check running and its send
                // schedule. A timeout surfaces as a SocketException and is ignored.
                udp.Client.ReceiveTimeout = 50;
                thread = new Thread(Run) { IsBackground = true };
                thread.Start();
            }

            public void Send(int node, params byte[] values)
            {
                lock (sending) sending[node] = values;
            }

            public void Silent()
            {
                lock (sending) sending.Clear();
            }

            /// <summary>
            /// Searches newest first and matches on byte 2, the frame's node id; it returns null if
            /// the panel has sent nothing for that node.
            /// </summary>
            public byte[] LastFrom(int node)
            {
                lock (Received)
                    for (int i = Received.Count - 1; i >= 0; i--)
                        if (Received[i][2] == node) return Received[i];
                return null;
            }

            public int Count { get { lock (Received) return Received.Count; } }

            void Run()
            {
                DateTime next = DateTime.MinValue;
                while (running)
                {
                    if (DateTime.Now >= next)
                    {
                        lock (sending)
                            foreach (KeyValuePair<int, byte[]> n in sending)
                            {
                                byte[] f = new byte[12];
                                f[0] = 0x02; f[1] = (byte)'D'; f[2] = (byte)n.Key;
                                Array.Copy(n.Value, 0, f, 3, 8);
                                int sum = 0;
                                for (int i = 0; i < 11; i++) sum += f[i];
                                // The cast keeps the low 8 bits of -sum, so all twelve bytes add
                                // to 0 mod 256. For node 3 with 1, 42, 3..8, the first eleven
                                // bytes sum to 149, so this byte is 107.
                                f[11] = (byte)(-sum);
                                udp.Send(f, 12, panel);
                            }
                        // The next send is scheduled from now, so frames go out about every 100 ms
                        // plus up to one receive wait.
                        next = DateTime.Now.AddMilliseconds(100);
                    }
                    try
                    {
                        IPEndPoint from = null;
                        // Each datagram is kept whole, whatever its sender or length.
                        byte[] d = udp.Receive(ref from);
                        lock (Received) Received.Add(d);
                    }
                    catch (SocketException) { }
                }
            }

            public void Dispose()
            {
                running = false;
                // Waits up to a second for the loop to see running go false before the socket is
                // closed under it.
                thread.Join(1000);
                udp.Close();
            }
        }

        static string Shown(ProgramHost host)
        {
            // Reads, on the GUI thread, the text that ValueText 1 of window 1 shows through its
            // private cText2 label.
            return host.Invoke(() => ((Label)ProgramHost.Field(host.WB.P.getWindow(1).getValueText(1), "cText2")).Text);
        }

        static string Status(ProgramHost host)
        {
            // Reads the connection screen's status label on the GUI thread; the tests compare it
            // with CONNECTED, TIME OUT and NO CONNECTION.
            return host.Invoke(() => host.WB.TimeoutForm.label1.Text);
        }

        [Fact]
        public void NodeValuesOnTheBusReachTheScreenAndTheLinkConnects()
        {
            using (Card card = new Card())
            {
                // Node 3 port 2 carries 42, which ValueText 1 shows unchanged because its 0..255
                // bit range maps onto a 0..255 value range.
                card.Send(3, 1, 42, 3, 4, 5, 6, 7, 8);
                using (ProgramHost host = ProgramHost.Start(Layout, Ini("CAN")))
                {
                    Assert.True(ProgramHost.WaitFor(() => Shown(host) == "42", 10000), "shown: " + Shown(host));
                    Assert.True(ProgramHost.WaitFor(() => Status(host) == "CONNECTED", 5000), Status(host));
                    Assert.Equal(E_ComStatus.E_Online, host.WB.COM.ComStatus);
                    // Port 8 of node 3 holds the last of the eight values sent, 8.
                    Assert.Equal(8, host.WB.getInData(3, 8));
                }
            }
        }

        [Fact]
        public void ValuesSetOnThePanelAreSentForEveryActiveOutNode()
        {
            using (Card card = new Card())
            {
                using (ProgramHost host = ProgramHost.Start(Layout, Ini("CAN")))
                {
                    Buttons btn = host.Invoke(() => host.WB.P.getWindow(1).getBtn(1));
                    // Pressing the B_CLICK button makes node 5 active out with 7 on port 1.
                    host.Invoke(() => btn.MouseDownFunction(1));
                    Assert.True(ProgramHost.WaitFor(() => { byte[] f = card.LastFrom(5); return f != null && f[3] == 7; }, 5000));
                    // The node is sent again on every loop while it is active out.
                    int seen = card.Count;
                    // More than two further frames arriving shows the node keeps being resent
                    // while the button is held.
                    Assert.True(ProgramHost.WaitFor(() => card.Count > seen + 2, 2000));
                    byte[] frame = card.LastFrom(5);
                    // The first eleven bytes are the start byte, 'D', node 5, 7 on port 1 and
                    // zeros on the other ports; byte 11 is the checksum, checked below.
                    Assert.Equal(new byte[] { 0x02, (byte)'D', 5, 7, 0, 0, 0, 0, 0, 0, 0 }, new ArraySegment<byte>(frame, 0, 11));
                    int sum = 0;
                    foreach (byte b in frame) sum += b;
                    Assert.Equal(0, sum & 0xFF);
                    host.Invoke(() => btn.MouseUpFunction());
                    // After release, the panel's latest frame for node 5 carries 0 on port 1.
                    Assert.True(ProgramHost.WaitFor(() => card.LastFrom(5)[3] == 0, 5000));
                }
            }
        }

        [Fact]
        public void SilentNodesReadZeroThenTheWatchdogTimesOutAndStopsTheBus()
        {
            using (Card card = new Card())
            {
                card.Send(3, 1, 42, 3, 4, 5, 6, 7, 8);
                card.Send(5, 9, 9, 9, 9, 9, 9, 9, 9);
                using (ProgramHost host = ProgramHost.Start(Layout, Ini("CAN")))
                {
                    Buttons btn = host.Invoke(() => host.WB.P.getWindow(1).getBtn(1));
                    // Node 5 is now both sent by the card, with 9 on every port, and active out
                    // from the panel, with 7 on port 1.
                    host.Invoke(() => btn.MouseDownFunction(1));
                    // With priority CAN the card's value of a node the panel sends on is read in.
                    Assert.True(ProgramHost.WaitFor(() => host.WB.getInData(5, 1) == 9 && host.WB.getInData(3, 2) == 42, 10000));
                    Assert.True(ProgramHost.WaitFor(() => Status(host) == "CONNECTED", 5000), Status(host));

                    // From here the card sends nothing more.
                    card.Silent();
                    // Quiet for over a second: node 3 reads 0, node 5 reads what the panel sends.
                    Assert.True(ProgramHost.WaitFor(() => host.WB.getInData(3, 2) == 0, 3000));
                    // Once the card is silent, node 5's in-data follows the panel's own out-data,
                    // 7 on port 1 and 0 on port 2, instead of the card's earlier 9s.
                    Assert.True(ProgramHost.WaitFor(() => host.WB.getInData(5, 1) == 7, 1000));
                    Assert.Equal(0, host.WB.getInData(5, 2));
                    // TIME OUT comes first; NO CONNECTION and the Offline status follow later,
                    // with up to 15 s allowed for them.
                    Assert.True(ProgramHost.WaitFor(() => Status(host) == "TIME OUT", 3000), Status(host));
                    Assert.Equal(E_ComStatus.E_Timeout, host.WB.COM.ComStatus);
                    Assert.True(ProgramHost.WaitFor(() => Status(host) == "NO CONNECTION", 15000), Status(host));
                    Assert.Equal(E_ComStatus.E_Offline, host.WB.COM.ComStatus);

                    // The bus is stopped: the panel sends nothing more and its port is free.
                    Thread.Sleep(300);
                    // After a 300 ms settle, no frame may arrive in the next 500 ms.
                    int seen = card.Count;
                    Thread.Sleep(500);
                    Assert.Equal(seen, card.Count);
                    // Binding the panel's port only succeeds once the bus has released it;
                    // otherwise the constructor throws and the test fails.
                    new UdpClient(new IPEndPoint(IPAddress.Loopback, CardPort + 1)).Close();
                }
            }
        }

        [Fact]
        public void WithPriorityBtTheCardDoesNotOverrideNodesThePanelSends()
        {
            using (Card card = new Card())
            {
                card.Send(3, 1, 42, 3, 4, 5, 6, 7, 8);
                card.Send(5, 9, 9, 9, 9, 9, 9, 9, 9);
                using (ProgramHost host = ProgramHost.Start(Layout, Ini("BT")))
                {
                    Buttons btn = host.Invoke(() => host.WB.P.getWindow(1).getBtn(1));
                    host.Invoke(() => btn.MouseDownFunction(1));
                    Assert.True(ProgramHost.WaitFor(() => Shown(host) == "42", 10000), "shown: " + Shown(host));
                    Assert.True(ProgramHost.WaitFor(() => Status(host) == "CONNECTED", 5000), Status(host));
                    Thread.Sleep(1000);
                    // With priority BT, node 5, which the panel sends, keeps the panel's 7 and 0
                    // even after a second of the card's 9s.
                    Assert.Equal(7, host.WB.getInData(5, 1));
                    Assert.Equal(0, host.WB.getInData(5, 2));
                    // The panel is still sending its own value for node 5.
                    Assert.Equal(7, card.LastFrom(5)[3]);
                }
            }
        }

        [Fact]
        public void ABusThatCannotStartStaysOfflineUntilReconnect()
        {
            using (Card card = new Card())
            {
                card.Send(3, 1, 42, 3, 4, 5, 6, 7, 8);
                // Holding the panel's port before the host starts keeps the bus from starting.
                using (UdpClient taken = new UdpClient(new IPEndPoint(IPAddress.Loopback, CardPort + 1)))
                using (ProgramHost host = ProgramHost.Start(Layout, Ini("CAN")))
                {
                    Thread.Sleep(2000);
                    Assert.Equal("NO CONNECTION", Status(host));
                    Assert.Equal(E_ComStatus.E_Offline, host.WB.COM.ComStatus);
                    // Nothing reached the card while the bus was down.
                    Assert.Equal(0, card.Count);

                    taken.Close();
                    // With the port free again, Reconnect on the connection screen is pressed by
                    // reflection on the GUI thread; the bus then starts, connects and shows node
                    // 3's value.
                    host.Invoke(() => ProgramHost.Call(host.WB.TimeoutForm, "ReconnectBtn_Click", null, EventArgs.Empty));
                    Assert.True(ProgramHost.WaitFor(() => Status(host) == "CONNECTED", 5000), Status(host));
                    Assert.True(ProgramHost.WaitFor(() => Shown(host) == "42", 5000), "shown: " + Shown(host));
                }
            }
        }
    }
}
