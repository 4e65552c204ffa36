namespace JalnoNia
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Threading;

    /// <summary>
    /// The serial link to the CanCom card, run by Com on its ComThread. Every pass it reads the
    /// card's node frames into the whiteboard, sends every active-out node, then the pending
    /// value-text settings requests, and sleeps 60 ms as the CAN thread does.
    /// Frames are 12 bytes: 0x02, command, id, eight data bytes and a checksum that makes the sum
    /// of all twelve bytes 0 mod 256.
    /// </summary>
    public class ComFunc
    {
        public const byte STX = 0x02;
        public const int FrameLength = 12;
        public const byte CMD_DATA = (byte)'D';
        public const byte CMD_PASSKEY = (byte)'P';
        public const byte CMD_READ_SETTINGS = (byte)'R';
        public const byte CMD_SETTINGS = (byte)'S';

        public DuplexMode Duplex;
        public TransferMode Transfer;
        public PRIORITY Priority;
        public string PortName;
        public int BaudRate;

        private WhiteBoard WB;
        private Com COM;
        private volatile bool Running = false;
        private SerialPort Port;
        private List<byte> Received = new List<byte>();
        private object settingsLock = new object();
        private bool PasskeySent;
        private Dictionary<byte, sbyte[]> SettingsToSend = new Dictionary<byte, sbyte[]>();
        private List<byte> SettingsToAsk = new List<byte>();
        private Dictionary<byte, CValueTextImgSettings> AskedSettings = new Dictionary<byte, CValueTextImgSettings>();

        public ComFunc(WhiteBoard whiteboard, Com com, string portName, TransferMode transfer, PRIORITY priority, int baudRate)
        {
            this.WB = whiteboard;
            this.COM = com;
            this.PortName = portName;
            this.Transfer = transfer;
            this.Priority = priority;
            this.BaudRate = baudRate;
        }

        /// <summary>
        /// Set on the GUI thread: the block id and Value1..8 of this settings page are copied here
        /// and written to the card on the next pass (a later copy of the same block replaces it).
        /// </summary>
        public CValueTextImgSettings SendValueTextSettingDataToCard
        {
            set
            {
                if (value == null) return;
                sbyte[] values = new sbyte[] { value.Value1, value.Value2, value.Value3, value.Value4,
                                               value.Value5, value.Value6, value.Value7, value.Value8 };
                lock (settingsLock)
                {
                    SettingsToSend[(byte)(value.NedtrycktID + 100)] = values;
                }
            }
        }

        /// <summary>
        /// Set on the GUI thread: the card is asked for the block of this settings page on the next
        /// pass; its answer goes to the page's UpdateValues.
        /// </summary>
        public CValueTextImgSettings TriggaUppdateringAvValueTextSettingData
        {
            set
            {
                if (value == null) return;
                byte id = (byte)(value.NedtrycktID + 100);
                lock (settingsLock)
                {
                    AskedSettings[id] = value;
                    if (!SettingsToAsk.Contains(id)) SettingsToAsk.Add(id);
                }
            }
        }

        /// <summary>
        /// Only clears the flag; RunCom leaves its loop, closes the port and reports Offline.
        /// </summary>
        public void StopCom()
        {
            Running = false;
        }

        public void RunCom()
        {
            Running = true;
            try
            {
                // Com.Start runs before the forms have handles; the status report must wait for
                // the connection screen, or it could not be passed to the GUI thread.
                while (Running && (WB.TimeoutForm == null || !WB.TimeoutForm.IsHandleCreated))
                    Thread.Sleep(50);
                TiggEventInMainThread(E_ComStatus.E_Connecting);
                Received.Clear();
                Port = new SerialPort(PortName, BaudRate);
                // A finite timeout, so a read never blocks past a stop or an abort.
                Port.ReadTimeout = 50;
                Port.WriteTimeout = 500;
                Port.Open();
                PasskeySent = false;
                while (Running)
                {
                    COM.WatchDog.COM_IS_ALIVE();
                    ReadFrames();
                    // With StopSendWhenChargerDisconneced nothing is sent while the charger is out;
                    // the passkey goes with the first pass that may send.
                    bool maySend = !(COM.StopSendWhenChargerDisconneced && !COM.isChargerConnected);
                    if (Running && maySend)
                    {
                        if (!PasskeySent)
                            SendFrame(CMD_PASSKEY, 0, new byte[] { (byte)(WB.OutPasskey & 0xFF), (byte)(WB.OutPasskey >> 8), 0, 0, 0, 0, 0, 0 });
                        PasskeySent = true;
                        for (byte i = 1; i <= 25; i++)
                            if (WB.getAktivaUt(i))
                            {
                                byte[] data = new byte[8];
                                for (byte p = 1; p <= 8; p++)
                                    data[p - 1] = WB.getUtData(i, p);
                                SendFrame(CMD_DATA, i, data);
                            }
                        SendPendingSettings();
                    }
                    if (Running) Thread.Sleep(60);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("ComFunc.RunCom", ex.Message);
            }
            finally
            {
                try
                {
                    if (Port != null && Port.IsOpen) Port.Close();
                }
                catch (Exception)
                {
                }
                Port = null;
                TiggEventInMainThread(E_ComStatus.E_Offline);
            }
        }

        /// <summary>
        /// Reads what has arrived and handles every whole frame. A byte that does not start a
        /// frame with a right checksum is dropped and the rest scanned again.
        /// </summary>
        private void ReadFrames()
        {
            byte[] buffer = new byte[256];
            try
            {
                int n = Port.Read(buffer, 0, buffer.Length);
                for (int i = 0; i < n; i++) Received.Add(buffer[i]);
            }
            catch (TimeoutException)
            {
            }
            while (Received.Count > 0)
            {
                if (Received[0] != STX)
                {
                    Received.RemoveAt(0);
                    continue;
                }
                if (Received.Count < FrameLength) break;
                byte[] frame = Received.GetRange(0, FrameLength).ToArray();
                if (!ChecksumOK(frame))
                {
                    Received.RemoveAt(0);
                    continue;
                }
                Received.RemoveRange(0, FrameLength);
                HandleFrame(frame);
            }
        }

        private void HandleFrame(byte[] frame)
        {
            byte id = frame[2];
            switch (frame[1])
            {
                case CMD_DATA:
                    if (id < 1 || id > 25) break;
                    // With priority CAN the card's values win; with BT a node the panel sends keeps
                    // the panel's own values.
                    for (byte p = 1; p <= 8; p++)
                    {
                        if (!WB.getAktivaUt(id) || Priority == PRIORITY.CAN)
                            WB.setInData(id, p, frame[2 + p]);
                        else
                            WB.setInData(id, p, WB.getUtData(id, p));
                    }
                    COM.nyIndataID[id - 1] = true;
                    COM.NyIndataFinns = true;
                    COM.WatchDog.Indata_IS_ALIVE();
                    break;
                case CMD_PASSKEY:
                    WB.InPasskey = (ushort)(frame[3] | (frame[4] << 8));
                    break;
                case CMD_SETTINGS:
                    CValueTextImgSettings page = null;
                    lock (settingsLock)
                    {
                        if (AskedSettings.TryGetValue(id, out page)) AskedSettings.Remove(id);
                    }
                    if (page != null)
                        page.UpdateValues((sbyte)frame[3], (sbyte)frame[4], (sbyte)frame[5], (sbyte)frame[6],
                                          (sbyte)frame[7], (sbyte)frame[8], (sbyte)frame[9], (sbyte)frame[10]);
                    break;
            }
        }

        private void SendPendingSettings()
        {
            KeyValuePair<byte, sbyte[]>[] toSend;
            byte[] toAsk;
            lock (settingsLock)
            {
                toSend = new List<KeyValuePair<byte, sbyte[]>>(SettingsToSend).ToArray();
                SettingsToSend.Clear();
                toAsk = SettingsToAsk.ToArray();
                SettingsToAsk.Clear();
            }
            foreach (KeyValuePair<byte, sbyte[]> block in toSend)
            {
                byte[] data = new byte[8];
                for (int i = 0; i < 8; i++) data[i] = (byte)block.Value[i];
                SendFrame(CMD_SETTINGS, block.Key, data);
            }
            foreach (byte id in toAsk)
                SendFrame(CMD_READ_SETTINGS, id, new byte[8]);
        }

        public static byte[] MakeFrame(byte command, byte id, byte[] data)
        {
            byte[] frame = new byte[FrameLength];
            frame[0] = STX;
            frame[1] = command;
            frame[2] = id;
            Array.Copy(data, 0, frame, 3, 8);
            int sum = 0;
            for (int i = 0; i < FrameLength - 1; i++) sum += frame[i];
            frame[FrameLength - 1] = (byte)(0x100 - (sum & 0xFF));
            return frame;
        }

        public static bool ChecksumOK(byte[] frame)
        {
            int sum = 0;
            for (int i = 0; i < FrameLength; i++) sum += frame[i];
            return (sum & 0xFF) == 0;
        }

        private void SendFrame(byte command, byte id, byte[] data)
        {
            byte[] frame = MakeFrame(command, id, data);
            Port.Write(frame, 0, frame.Length);
        }

        /// <summary>
        /// Failures here are swallowed so a status report can never end the link thread.
        /// </summary>
        private void TiggEventInMainThread(E_ComStatus Event)
        {
            try
            {
                WB.TimeoutForm.CatchTimeoutFromComThread(Event);
            }
            catch (Exception)
            {
            }
        }
    }
}
