/*
 * Runs a background worker that connects the WhiteBoard to a sign on serial port COM1. The
 * WhiteBoard's input-changed event stores a requested state (1 to 12) in SkyltUt. The worker loop
 * reads the port and decodes runs of five equal bytes into SkyltIn, then publishes SkyltIn to the
 * WhiteBoard. It writes the five-byte frame for SkyltUt until the decoded state matches the
 * request. SkyltUt and SkyltIn are shared between the event handler's thread and the worker, and
 * STOP ends the loop, after which the worker closes the port.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CEvnetor
    {
        private WhiteBoard WB;
        /// <summary>
        /// Requested sign state, assigned only in WB_InChanged and only with non-zero values; the
        /// worker reads it to choose the frame it writes.
        /// </summary>
        private byte SkyltUt;
        /// <summary>
        /// Last state decoded from incoming bytes, 1 to 12, or 0 until a pattern has been seen; it
        /// is never reset once set.
        /// </summary>
        private byte SkyltIn;

        /// <summary>
        /// Volatile so the worker loop sees STOP's write without caching the flag; Start sets it,
        /// STOP clears it.
        /// </summary>
        public volatile bool run;
        ThreadStart EvnetorDelegate;
        Thread EvnetorThread;

        #region Konstruktor
        public CEvnetor()
        {
            WB = WhiteBoard.GetInstance();	// hämtar reff i konstruktorn

            // Enables WhiteBoard output entries 2 and 3; the worker later publishes SkyltIn
            // through SetDataToSend(2, 2, ...).
            WB.setAktivaUt(2, true);
            WB.setAktivaUt(3, true);

            // lagt till event
            WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);

            EvnetorDelegate = new ThreadStart(SerialPortThread);
            EvnetorThread = null;
            EvnetorThread = new Thread(EvnetorDelegate);
            EvnetorThread.Name = "EvnetorThread";
            EvnetorThread.Priority = System.Threading.ThreadPriority.Normal;
            // Background thread, so it does not keep the process alive if STOP is never called.
            EvnetorThread.IsBackground = true;
            // Called last, after the event is hooked and the thread is fully configured.
            Start();
        }
        #endregion

        #region SerialPortThread
        public void SerialPortThread()
        {
            byte inState = 0;
                      
            int Antal;
            int QueCount = 0;

            Queue<byte> InData = new Queue<byte>();	
            Queue<byte> StringArray = new Queue<byte>();
            byte[] Konverta = new byte[5];
            byte[] SkyltData;
            byte byteData = 0;
            int i;
            
            SerialPort SerialSkyltPort = new SerialPort("COM1");
            SerialSkyltPort.Parity = Parity.None;
            SerialSkyltPort.StopBits = StopBits.One;
            SerialSkyltPort.DataBits = 8;
            SerialSkyltPort.BaudRate = 2400;
            SerialSkyltPort.Handshake = Handshake.XOnXOff;
            SerialSkyltPort.ReadBufferSize = 4096;
            SerialSkyltPort.WriteBufferSize = 4096;

            // Opened once before the loop, outside its try blocks, and closed only after run turns
            // false.
            if (!SerialSkyltPort.IsOpen)
                SerialSkyltPort.Open();

            while (run)
            {
                try
                {
                    // Reads exactly the bytes counted now; bytes arriving later wait for the next
                    // pass.
                    QueCount = SerialSkyltPort.BytesToRead;
                    if (QueCount > 0)
                    {
                        for (i = 0; i < QueCount; i++)
                        {
                            byteData = Convert.ToByte(SerialSkyltPort.ReadByte());
                            InData.Enqueue(byteData);
                            StringArray.Enqueue(byteData);
                        }

                        // The array snapshot lets the scan index freely while the queue is
                        // dequeued below.
                        SkyltData = InData.ToArray();
                        Antal = InData.Count;

                        // Fewer than five bytes cannot hold a pattern, so they stay queued and
                        // accumulate across passes.
                        if (Antal > 4)
                        {
                            // Each start position scanned dequeues one byte, so Antal - 4 bytes
                            // are removed and the last four stay queued; a run split across reads,
                            // two bytes now and three next pass, is still found. With Antal = 7,
                            // positions 0 to 2 are checked and four bytes remain.
                            for (i = 0; i < Antal - 4; i++)
                            {
                                // When several runs are present the last one scanned wins, because
                                // each match overwrites SkyltIn.
                                if (SkyltData[i] == 127 && SkyltData[i + 1] == 127 && SkyltData[i + 2] == 127 && SkyltData[i + 3] == 127 && SkyltData[i + 4] == 127)
                                    SkyltIn = 1;

                                if (SkyltData[i] == 63 && SkyltData[i + 1] == 63 && SkyltData[i + 2] == 63 && SkyltData[i + 3] == 63 && SkyltData[i + 4] == 63)
                                    SkyltIn = 2;

                                if (SkyltData[i] == 126 && SkyltData[i + 1] == 126 && SkyltData[i + 2] == 126 && SkyltData[i + 3] == 126 && SkyltData[i + 4] == 126)
                                    SkyltIn = 3;

                                if (SkyltData[i] == 31 && SkyltData[i + 1] == 31 && SkyltData[i + 2] == 31 && SkyltData[i + 3] == 31 && SkyltData[i + 4] == 31)
                                    SkyltIn = 4;

                                if (SkyltData[i] == 125 && SkyltData[i + 1] == 125 && SkyltData[i + 2] == 125 && SkyltData[i + 3] == 125 && SkyltData[i + 4] == 125)
                                    SkyltIn = 5;

                                if (SkyltData[i] == 62 && SkyltData[i + 1] == 62 && SkyltData[i + 2] == 62 && SkyltData[i + 3] == 62 && SkyltData[i + 4] == 62)
                                    SkyltIn = 6;

                                if (SkyltData[i] == 124 && SkyltData[i + 1] == 124 && SkyltData[i + 2] == 124 && SkyltData[i + 3] == 124 && SkyltData[i + 4] == 124)
                                    SkyltIn = 7;

                                if (SkyltData[i] == 15 && SkyltData[i + 1] == 15 && SkyltData[i + 2] == 15 && SkyltData[i + 3] == 15 && SkyltData[i + 4] == 15)
                                    SkyltIn = 8;

                                if (SkyltData[i] == 123 && SkyltData[i + 1] == 123 && SkyltData[i + 2] == 123 && SkyltData[i + 3] == 123 && SkyltData[i + 4] == 123)
                                    SkyltIn = 9;

                                if (SkyltData[i] == 61 && SkyltData[i + 1] == 61 && SkyltData[i + 2] == 61 && SkyltData[i + 3] == 61 && SkyltData[i + 4] == 61)
                                    SkyltIn = 10;

                                if (SkyltData[i] == 122 && SkyltData[i + 1] == 122 && SkyltData[i + 2] == 122 && SkyltData[i + 3] == 122 && SkyltData[i + 4] == 122)
                                    SkyltIn = 11;

                                if (SkyltData[i] == 30 && SkyltData[i + 1] == 30 && SkyltData[i + 2] == 30 && SkyltData[i + 3] == 30 && SkyltData[i + 4] == 30)
                                    SkyltIn = 12;

                                InData.Dequeue();
                            }
                        }
                    }
                    // Publishes SkyltIn on every pass, including passes with no new bytes, so the
                    // WhiteBoard keeps the last decoded state; a read error thrown earlier in the
                    // try skips this for that pass.
                    WB.SetDataToSend(2, 2, SkyltIn);
                }
                catch (Exception)
                {
                }

                #region SkyltUta
                try
                {
                    // SkyltUt 1 to 12 selects a frame; any other value leaves Konverta as it was.
                    if (SkyltUt == 1)
                    {
                        Konverta[0] = 127;
                        Konverta[1] = 127;
                        Konverta[2] = 127;
                        Konverta[3] = 127;
                        Konverta[4] = 127;
                    }

                    // For even states the first four bytes differ from the fifth (191, then 63
                    // here), and only the fifth equals the run the decoder maps to state 2. Odd
                    // states send five copies of their decoded value.
                    if (SkyltUt == 2)
                    {
                        Konverta[0] = 191;
                        Konverta[1] = 191;
                        Konverta[2] = 191;
                        Konverta[3] = 191;
                        Konverta[4] = 63;
                    }

                    if (SkyltUt == 3)
                    {
                        Konverta[0] = 126;
                        Konverta[1] = 126;
                        Konverta[2] = 126;
                        Konverta[3] = 126;
                        Konverta[4] = 126;
                    }

                    if (SkyltUt == 4)
                    {
                        Konverta[0] = 223;
                        Konverta[1] = 223;
                        Konverta[2] = 223;
                        Konverta[3] = 223;
                        Konverta[4] = 31;
                    }

                    if (SkyltUt == 5)
                    {
                        Konverta[0] = 125;
                        Konverta[1] = 125;
                        Konverta[2] = 125;
                        Konverta[3] = 125;
                        Konverta[4] = 125;
                    }

                    if (SkyltUt == 6)
                    {
                        Konverta[0] = 190;
                        Konverta[1] = 190;
                        Konverta[2] = 190;
                        Konverta[3] = 190;
                        Konverta[4] = 62;
                    }

                    if (SkyltUt == 7)
                    {
                        Konverta[0] = 124;
                        Konverta[1] = 124;
                        Konverta[2] = 124;
                        Konverta[3] = 124;
                        Konverta[4] = 124;
                    }

                    if (SkyltUt == 8)
                    {
                        Konverta[0] = 239;
                        Konverta[1] = 239;
                        Konverta[2] = 239;
                        Konverta[3] = 239;
                        Konverta[4] = 15;
                    }

                    if (SkyltUt == 9)
                    {
                        Konverta[0] = 123;
                        Konverta[1] = 123;
                        Konverta[2] = 123;
                        Konverta[3] = 123;
                        Konverta[4] = 123;
                    }

                    if (SkyltUt == 10)
                    {
                        Konverta[0] = 189;
                        Konverta[1] = 189;
                        Konverta[2] = 189;
                        Konverta[3] = 189;
                        Konverta[4] = 61;
                    }

                    if (SkyltUt == 11)
                    {
                        Konverta[0] = 122;
                        Konverta[1] = 122;
                        Konverta[2] = 122;
                        Konverta[3] = 122;
                        Konverta[4] = 122;
                    }

                    if (SkyltUt == 12)
                    {
                        Konverta[0] = 222;
                        Konverta[1] = 222;
                        Konverta[2] = 222;
                        Konverta[3] = 222;
                        Konverta[4] = 30;
                    }
                    // Keeps sending while the decoded state differs from the request, and also
                    // while both are still 0.
                    if (SkyltIn != SkyltUt || (SkyltIn == 0 && SkyltUt == 0))
                    {
                        // A new request, one that differs from inState (the last state written),
                        // gets five writes spaced 10, 50, 100 and 200 ms apart. A repeat of the
                        // same request gets three back-to-back writes and a 700 ms pause, which
                        // throttles retries until SkyltIn catches up.
                        if (SkyltUt != inState)
                        {
                            // Updated before the writes, so if a write throws, the next pass
                            // treats the same request as a repeat.
                            inState = SkyltUt;
                            SerialSkyltPort.Write(Konverta, 0, 5);
                            System.Threading.Thread.Sleep(10);
                            SerialSkyltPort.Write(Konverta, 0, 5);
                            System.Threading.Thread.Sleep(50);
                            SerialSkyltPort.Write(Konverta, 0, 5);
                            System.Threading.Thread.Sleep(100);
                            SerialSkyltPort.Write(Konverta, 0, 5);
                            System.Threading.Thread.Sleep(200);
                            SerialSkyltPort.Write(Konverta, 0, 5);
                            
                        }
                        else
                        {
                            SerialSkyltPort.Write(Konverta, 0, 5);
                            SerialSkyltPort.Write(Konverta, 0, 5);
                            SerialSkyltPort.Write(Konverta, 0, 5);
                            System.Threading.Thread.Sleep(700);
                        }
                    }
                }
                catch (Exception)
                {
                }
                #endregion
                // STOP is only checked at the top of the loop, so it takes effect after the
                // current pass and all its sleeps finish.
                System.Threading.Thread.Sleep(50);
            }
            // Reached only after STOP; the port is closed on the worker thread.
            SerialSkyltPort.Close();
        }
        #endregion

        #region start
        private void Start()
        {
            // Set before Thread.Start; otherwise the worker could test run while it is still false
            // and exit at once.
            run = true;
            EvnetorThread.Start();
        }
        #endregion

        #region STOP
        public void STOP()
        {
            // Does not wait for the thread; the port closes when the worker finishes its current
            // pass.
            run = false;
        }
        #endregion

        private void WB_InChanged(bool[] nyIndataID)
        {
            try
            {
                // Runs on whichever thread raises InDataChanged; a zero is ignored, so SkyltUt
                // keeps the last non-zero request.
                byte utData = WB.getUtData(2, 1);
                if (utData > 0)
                {
                    SkyltUt = utData;
                }
            }
            catch (Exception e)
            {
                // Errors are shown in a message box instead of propagating back to the event
                // source.
                MessageBox.Show("Evnetor auto FEL: " + e.Message);
            }

        }

        private delegate void TextDelegate(string s);

    }

}
