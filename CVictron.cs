/*
 * Polls a device over a 2400-baud serial port. A 100 ms WinForms timer sends an LED-status request
 * and a set-state command built from state, maxAmp and shoreAmp, then reads the waiting bytes into
 * L and scans them for framed replies. Each frame begins with a length byte counting the bytes
 * before its checksum, and the checksum makes all of the frame's bytes sum to zero modulo 256.
 * Parsed LED states, DC readings and version are stored in fields and announced through
 * VictronDataChanged. Polling starts on Start or when WB.COM reports Online.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
namespace JalnoNia
{
    public class CVictron
    {
        WhiteBoard WB;
        bool running = false;
        /// <summary>
        /// Configured in the constructor but opened only by Start.
        /// </summary>
        private System.IO.Ports.SerialPort serialPort1;
        private string version;
        /// <summary>
        /// Character taken from byte 7 of a version frame.
        /// </summary>
        private char status;
        /// <summary>
        /// Byte 6 of the last DC information frame.
        /// </summary>
        private System.Byte PhaseInfo;
        private System.Decimal DcVolage;
        private System.Decimal DcCurrentUsed;
        private System.Decimal DcCurrentFromCharger;
        /// <summary>
        /// Requested state sent with every poll; only setState changes it.
        /// </summary>
        E_VictronState state = E_VictronState.OFF;
        /// <summary>
        /// maxAmp and shoreAmp produce the current-limit byte, which is shoreAmp divided by maxAmp
        /// and scaled to 0..255.
        /// </summary>
        private Byte maxAmp = 0;
        private Byte shoreAmp = 0;
        /// <summary>
        /// timer1 drives polling every 100 ms, and LedTimeout clears the LEDs after 2000 ms without
        /// an LED frame.
        /// </summary>
        System.Windows.Forms.Timer timer1 = new System.Windows.Forms.Timer();
        System.Windows.Forms.Timer LedTimeout = new System.Windows.Forms.Timer();
        /// <summary>
        /// Receive buffer for one tick. It is parsed and then cleared, so a frame is matched only
        /// when all its bytes arrive within the same tick.
        /// </summary>
        public System.Collections.Generic.List<byte> L = new System.Collections.Generic.List<byte>();
        public event EventVictronDataChanged VictronDataChanged;
        /// <summary>
        /// Eight LED states, indexed by the numeric value of E_LedType; all start off.
        /// </summary>
        E_LED_status[] LED = new E_LED_status[8];


        public CVictron(string PortName)
        {
            serialPort1 = new System.IO.Ports.SerialPort();
            WB = WhiteBoard.GetInstance();
            serialPort1.PortName = PortName;
            serialPort1.BaudRate = 2400;            // 2400;
            serialPort1.DtrEnable = true;
            serialPort1.RtsEnable = true;
            serialPort1.DataBits = 8;
            serialPort1.StopBits = System.IO.Ports.StopBits.One;
            serialPort1.Parity = System.IO.Ports.Parity.None;
            serialPort1.WriteTimeout = 500;
            serialPort1.ReadTimeout = 500;
            for (int i = 0; i < 8; i++)
                LED[i] = E_LED_status.LED_OFF;

            this.timer1.Interval = 100;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            this.LedTimeout.Interval = 2000;
            this.LedTimeout.Tick += new System.EventHandler(this.LedTimeout_Tick);
            // LedTimeout runs from construction, so until LED frames arrive the LEDs are reset and
            // the event is raised every 2 s.
            LedTimeout.Enabled = true;
            WB.COM.Online += new EventOnline(this.COM_Online);
            WB.COM.Offline += new EventOffline(this.COM_Offline);
        }

        /// <summary>
        /// Runs only when no valid LED frame has restarted the timer within 2000 ms, and reports
        /// all LEDs as off.
        /// </summary>
        private void LedTimeout_Tick(object sender, EventArgs e)
        {
            for (int i = 0; i < 8; i++)
                LED[i] = E_LED_status.LED_OFF;
            OnVictronDataChanged();
        }

        private void COM_Offline(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Starts polling on the first Online notification; later ones do nothing while running is
        /// true.
        /// </summary>
        private void COM_Online(object sender, EventArgs e)
        {
            if (!running)
                Start();
        }

        /// <summary>
        /// The event carries no arguments; subscribers read the values through the getters.
        /// </summary>
        public virtual void OnVictronDataChanged()
        {
            if (VictronDataChanged != null)
                VictronDataChanged();
        }

        /// <summary>
        /// Opens the port only if it is closed, waiting 1 s first and then discarding stale
        /// buffered bytes. On failure it shows a message, stops polling and returns false.
        /// </summary>
        public bool Start()
        {
            try
            {
                if (!serialPort1.IsOpen)
                {
                    Thread.Sleep(1000);
                    serialPort1.Open();
                    serialPort1.DiscardInBuffer();
                    serialPort1.DiscardOutBuffer();
                }
                running = true;
                timer1.Enabled = true;
                LedTimeout.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in Victron:" + ex.Message);
                running = false;
                timer1.Enabled = false;
                return false;
            }
            return true;
        }

        public void Stop()
        {
            try
            {
                running = false;
                timer1.Enabled = false;
                // StopMessage sends a final 9-byte frame. The 1 s sleep gives it time to be sent
                // before the output buffer is discarded.
                StopMessage(state, maxAmp, shoreAmp); 
                Thread.Sleep(1000);
                // Removing new delegates works because delegates compare by target and method.
                // Without this, a later Online event would call Start again.
                WB.COM.Online -= new EventOnline(this.COM_Online);
                WB.COM.Offline -= new EventOffline(this.COM_Offline);
                serialPort1.DtrEnable = false;
                serialPort1.DiscardOutBuffer();
                serialPort1.DiscardInBuffer();
                serialPort1.Close();
                serialPort1.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Victron.Stop ERROR:" + ex.Message);
            }
        }

        public void setPortName(string newPortName)
        {
            serialPort1.PortName = newPortName;
        }

        public string getPortName(string newPortName)
        {
            return serialPort1.PortName;
        }

        public decimal getDcVolage()
        {
            return DcVolage;
        }

        public decimal getDcCurrentUsed()
        {
            return DcCurrentUsed;
        }

        public decimal getDcCurrentFromCharger()
        {
            return DcCurrentFromCharger;
        }

        /// <summary>
        /// LedType is converted to its numeric value, and values above 7 report LED_OFF instead of
        /// indexing past the array.
        /// </summary>
        public E_LED_status getLed(E_LedType LedType)
        {
            if (Convert.ToInt32(LedType) > 7)
                return E_LED_status.LED_OFF;
            return LED[Convert.ToInt32(LedType)];
        }

        /// <summary>
        /// Raises the event on every call, while setMaxAmp and setShoreAmp raise it only when the
        /// value changes. The new state goes out on the next poll.
        /// </summary>
        public void setState(E_VictronState newState)
        {
            state = newState;
            OnVictronDataChanged();
        }

        public E_VictronState getState()
        {
            return state;
        }

        public void setMaxAmp(byte newMaxAmp)
        {
            bool changed = false;
            if (newMaxAmp != maxAmp)
                changed = true;
            maxAmp = newMaxAmp;
            if (changed)
                OnVictronDataChanged();
        }

        public Byte getMaxAmp()
        {
            return maxAmp;
        }

        public void setShoreAmp(byte newShoreAmp)
        {
            bool changed = false;
            if (newShoreAmp != shoreAmp)
                changed = true;
            shoreAmp = newShoreAmp;
            if (changed)
                OnVictronDataChanged();
        }

        public Byte getShoreAmp()
        {
            return shoreAmp;
        }

        /// <summary>
        /// The timer is turned off for the length of the tick so that a slow serial write or read
        /// cannot overlap the next tick. It is turned back on only while running, also after a
        /// failed write or read, which lets Stop end polling.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            try
            {
                timer1.Enabled = false;
                // Both requests are written before reading, so only bytes already waiting are read
                // here; replies that arrive later are read on a following tick.
                RequestLedStatus();
                RequestState(state, maxAmp, shoreAmp);
                if (serialPort1.IsOpen)
                {
                    int inBfr = serialPort1.BytesToRead;
                    if (inBfr > 0)
                    {
                        // Reads exactly the count seen at the start, so the loop ends even if more
                        // bytes keep arriving.
                        for (int dataIndx = 0; dataIndx < inBfr; dataIndx++)
                        {
                            L.Add(Convert.ToByte(serialPort1.ReadByte()));
                        }
                        parseIncomingData();
                    }                   
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                if (running)
                    timer1.Enabled = true;
            }
        }

        /// <summary>
        /// Builds a 9-byte frame: length 7, 0xFF, 'S', state, current-limit byte, maxAmp, two fixed
        /// bytes and the checksum.
        /// </summary>
        private void RequestState(E_VictronState newState, Byte newMaxAmp, Byte shoreAmp)
        {
            Byte[] S = new Byte[16];
            Decimal currLimit = 0;
            Byte shoreByte = 0;
            UInt64 sum = 0;
            try
            {
                // Example: a shoreAmp of 16 and a maxAmp of 32 give 0.5, and 0.5 × 255 = 127.5,
                // which Convert rounds half-to-even to 128. A shoreAmp above maxAmp caps at 255,
                // and a maxAmp of 0 leaves the byte at 0.
                if (newMaxAmp > 0)
                {
                    currLimit = Convert.ToDecimal(shoreAmp) / Convert.ToDecimal(newMaxAmp);
                    if (currLimit > 1)
                        currLimit = 1;
                    shoreByte = Convert.ToByte(currLimit * 255);
                }
            }
            catch (Exception z)
            {
                
            }

            try
            {
                S[0] = 7;
                S[1] = 0xFF;
                S[2] = (Byte)'S';           // set State
                S[3] = Convert.ToByte(newState);        // state
                S[4] = shoreByte;                 // 255 = no limit
                S[5] = newMaxAmp;               //maxAmp
                S[6] = 0x01;
                S[7] = 0x01;

                // Sums S[0] through S[7], since the loop bound is the length byte. S[8] then makes
                // the total of all nine bytes a multiple of 256, and a sum already divisible by
                // 256 gives 0 through the outer modulo.
                for (int i = 0; i <= S[0]; i++)
                    sum = sum + S[i];
                S[8] = Convert.ToByte((256 - sum % 256) % 256);
                // A write that fails or exceeds the 500 ms timeout is caught and dropped, and the
                // next tick sends a fresh frame.
                serialPort1.Write(S, 0, 9);
            }
            catch (Exception x)
            {
            }
        }

        /// <summary>
        /// Same layout as RequestState except for the last fixed byte. It has no catch around the
        /// write, so failures reach Stop's handler.
        /// </summary>
        void StopMessage(E_VictronState state, Byte maxAmp, Byte shoreAmp) 
        {
            Byte[] S = new Byte[16];
            Decimal currLimit = 0;
            Byte shoreByte = 0;
            UInt64 sum = 0;
            try
            {
                if (maxAmp > 0)
                {
                    currLimit = Convert.ToDecimal(shoreAmp) / Convert.ToDecimal(maxAmp);
                    if (currLimit > 1)
                        currLimit = 1;
                    shoreByte = Convert.ToByte(currLimit * 255);
                }
            }
            catch (Exception z)
            {

            }

            S[0] = 7;
            S[1] = 0xFF;
            S[2] = (Byte)'S';           // set State
            S[3] = Convert.ToByte(state);        // state  
            S[4] = shoreByte;                 // 255 = no limit
            S[5] = maxAmp;               //maxAmp
            S[6] = 0x01;
            S[7] = 0x16;

            for (int i = 0; i <= S[0]; i++)
                sum = sum + S[i];
            S[8] = Convert.ToByte((256 - sum % 256) % 256);
            serialPort1.Write(S, 0, 9);
        }

        /// <summary>
        /// Fixed frame whose checksum follows the same rule: 0x02 + 0xFF + 0x4C = 333, 333 mod 256
        /// = 77, and 256 − 77 = 179 = 0xB3.
        /// </summary>
        void RequestLedStatus()
        {
            Byte[] b = new Byte[4];
            b[0] = 0x2;
            b[1] = 0xFF;
            b[2] = 0x4C;        // L = Get LED Status
            b[3] = 0xB3;
            serialPort1.Write(b, 0, 4);
        }

        /// <summary>
        /// Same shape with 0x46: 2 + 255 + 70 = 327, 327 mod 256 = 71, and 256 − 71 = 185 = 0xB9.
        /// </summary>
        void RequestMasterMultiLed()
        {
            Byte[] b = new Byte[4];
            b[0] = 0x2;
            b[1] = 0xFF;
            b[2] = 0x46;      // F = 0x46    Request Master Multi-LED state
            b[3] = 0xB9;
            serialPort1.Write(b, 0, 4);
        }
        

        /// <summary>
        /// Combines an LED's on bit and blink bit. On and blinking gives LED_BLINK_FASE, and off
        /// and blinking gives LED_BLINK_OFF_FASE.
        /// </summary>
        E_LED_status getLedStatus(bool on, bool blinking)
        {
            if (on)
            {
                if(blinking)
                    return E_LED_status.LED_BLINK_FASE;
                return E_LED_status.LED_ON;
            }
            else
            {
                if(blinking)
                    return E_LED_status.LED_BLINK_OFF_FASE;
                return E_LED_status.LED_OFF;
            }
        }

        /// <summary>
        /// Each parser scans the whole buffer on its own, so one buffer can update several kinds of
        /// data. The event is raised once if any of the first five parsers matched. The master
        /// multi-LED parser runs after that decision, and L is cleared whatever matched.
        /// </summary>
        void parseIncomingData()
        {
            bool dataReceived = false;
            if (parseLEDProtocols())
                dataReceived = true;
                
            if (parseLEDProtocolsVer2())
                dataReceived = true;

            if (parseLEDProtocolsVer3())
                dataReceived = true;

            if (parseVersionProtocols())
                dataReceived = true;

            if (parseDcInfoProtocols())
                dataReceived = true;

            if (dataReceived)
                OnVictronDataChanged();
            
            if (parseMasterMultiLedProtocols())
                dataReceived = true;

            L.Clear();
 
        }

        /// <summary>
        /// Looks for 7-byte frames of 0x05 0xFF 0x4C, two data bytes and a checksum. Bit n of byte
        /// 3 means LED n is on, and bit n of byte 4 means it is blinking. Example: 05 FF 4C 01 00
        /// sum to 337, 337 mod 256 = 81, so the checksum must be 175.
        /// </summary>
        bool parseLEDProtocols()
        {
            bool dataReceived = false;
            try
            {
                if (L.Count >= 7)
                {
                    // The loop stops six short of the end so that index + 6 stays in range. It
                    // does not break, so a later matching frame overwrites an earlier one.
                    for (int index = 0; index < L.Count - 6; index++)
                    {
                        // The & 0xff turns 256, which comes from a sum divisible by 256, into 0.
                        if ((L[index] == 0x05) && (L[index + 1] == 0xFF) && (L[index + 2] == 0x4c) && (L[index + 6] == Convert.ToByte((256 - Convert.ToByte((L[index] + L[index + 1] + L[index + 2] + L[index + 3] + L[index + 4] + L[index + 5]) % 256)) & 0xff)))
                        {
                            LED[0] = getLedStatus(GetBit(L[index + 3], 0), GetBit(L[index + 4], 0));
                            LED[1] = getLedStatus(GetBit(L[index + 3], 1), GetBit(L[index + 4], 1));
                            LED[2] = getLedStatus(GetBit(L[index + 3], 2), GetBit(L[index + 4], 2));
                            LED[3] = getLedStatus(GetBit(L[index + 3], 3), GetBit(L[index + 4], 3));
                            LED[4] = getLedStatus(GetBit(L[index + 3], 4), GetBit(L[index + 4], 4));
                            LED[5] = getLedStatus(GetBit(L[index + 3], 5), GetBit(L[index + 4], 5));
                            LED[6] = getLedStatus(GetBit(L[index + 3], 6), GetBit(L[index + 4], 6));
                            LED[7] = getLedStatus(GetBit(L[index + 3], 7), GetBit(L[index + 4], 7));
                            dataReceived = true;
                            // Disabling and re-enabling restarts the 2000 ms LED timeout.
                            LedTimeout.Enabled = false;
                            LedTimeout.Enabled = true;
                        }
                    }
                }
                return dataReceived;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
  
        /// <summary>
        /// Six-byte variant with length 0x04, using the same on and blink bytes.
        /// </summary>
        bool parseLEDProtocolsVer2()
        {
            bool dataReceived = false;
            try
            {
                if (L.Count >= 6)
                {
                    for (int index = 0; index < L.Count - 5; index++)
                    {
                        if ((L[index] == 0x04) && (L[index + 1] == 0xFF) && (L[index + 2] == 0x4c) && (L[index + 5] == Convert.ToByte((256 - Convert.ToByte((L[index] + L[index + 1] + L[index + 2] + L[index + 3] + L[index + 4]) % 256)) & 0xff)))
                        {
                            LED[0] = getLedStatus(GetBit(L[index + 3], 0), GetBit(L[index + 4], 0));
                            LED[1] = getLedStatus(GetBit(L[index + 3], 1), GetBit(L[index + 4], 1));
                            LED[2] = getLedStatus(GetBit(L[index + 3], 2), GetBit(L[index + 4], 2));
                            LED[3] = getLedStatus(GetBit(L[index + 3], 3), GetBit(L[index + 4], 3));
                            LED[4] = getLedStatus(GetBit(L[index + 3], 4), GetBit(L[index + 4], 4));
                            LED[5] = getLedStatus(GetBit(L[index + 3], 5), GetBit(L[index + 4], 5));
                            LED[6] = getLedStatus(GetBit(L[index + 3], 6), GetBit(L[index + 4], 6));
                            LED[7] = getLedStatus(GetBit(L[index + 3], 7), GetBit(L[index + 4], 7));
                            dataReceived = true;
                            LedTimeout.Enabled = false;
                            LedTimeout.Enabled = true;
                        }
                    }
                }
                return dataReceived;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Twelve-byte variant with length 0x0a, where blink bits come from byte 7 instead of byte
        /// 4. The loop needs at least 12 bytes to run, even though the guard asks only for 7.
        /// </summary>
        bool parseLEDProtocolsVer3()
        {
            bool dataReceived = false;
            try
            {
                if (L.Count >= 7)
                {
                    for (int index = 0; index < L.Count - 11; index++)
                    {
                        if ((L[index] == 0x0a) && (L[index + 1] == 0xFF) && (L[index + 2] == 0x4c) && (L[index + 11] == Convert.ToByte((256 - Convert.ToByte((L[index] + L[index + 1] + L[index + 2] + L[index + 3] + L[index + 4] + L[index + 5] + L[index + 6] + L[index + 7] + L[index + 8] + L[index + 9] + L[index + 10]) % 256)) & 0xff)))
                        {
                            LED[0] = getLedStatus(GetBit(L[index + 3], 0), GetBit(L[index + 7], 0));
                            LED[1] = getLedStatus(GetBit(L[index + 3], 1), GetBit(L[index + 7], 1));
                            LED[2] = getLedStatus(GetBit(L[index + 3], 2), GetBit(L[index + 7], 2));
                            LED[3] = getLedStatus(GetBit(L[index + 3], 3), GetBit(L[index + 7], 3));
                            LED[4] = getLedStatus(GetBit(L[index + 3], 4), GetBit(L[index + 7], 4));
                            LED[5] = getLedStatus(GetBit(L[index + 3], 5), GetBit(L[index + 7], 5));
                            LED[6] = getLedStatus(GetBit(L[index + 3], 6), GetBit(L[index + 7], 6));
                            LED[7] = getLedStatus(GetBit(L[index + 3], 7), GetBit(L[index + 7], 7));
                            dataReceived = true;
                            LedTimeout.Enabled = false;
                            LedTimeout.Enabled = true;
                        }
                    }
                }
                return dataReceived;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Matches 17-byte frames starting 0x0f 0x20. Fields are little-endian and divided by 100:
        /// voltage from bytes 7–8, used current from bytes 9–11 and charger current from bytes
        /// 12–14. Example: 0x10 0x05 in bytes 7–8 gives 0x0510 = 1296, which is stored as 12.96.
        /// </summary>
        bool parseDcInfoProtocols()
        {
            bool dataReceived = false;
            try
            {
                if (L.Count >= 17)
                {
                    UInt32 currentUsedRaw;
                    UInt16 word;
                    UInt32 dword = 0;
                    for (int index = 0; index < L.Count - 16; index++)
                    {
                        if ((L[index] == 0x0f) && (L[index + 1] == 0x20) && (L[index + 16] == Convert.ToByte((256 - Convert.ToByte((L[index] + L[index + 1] + L[index + 2] + L[index + 3] + L[index + 4] + L[index + 5] + L[index + 6] + L[index + 7] + L[index + 8] + L[index + 9] + L[index + 10] + L[index + 11] + L[index + 12] + L[index + 13] + L[index + 14] + L[index + 15]) % 256)) & 0xff)))
                        {
                            // If byte 6 is 0x80 or more, the shift gives a negative int, which
                            // Convert.ToUInt32 rejects, and the catch makes the method return
                            // false.
                            dword = Convert.ToUInt32(L[index + 6] << 24);
                            dword += Convert.ToUInt32(L[index + 5] << 16);
                            dword += Convert.ToUInt32(L[index + 4] << 8);
                            dword += L[index + 3];

                            PhaseInfo = L[index + 6];

                            word = L[index + 7];
                            word += Convert.ToUInt16(L[index + 8] << 8);
                            DcVolage = Convert.ToDecimal(word) / 100;

                            currentUsedRaw = L[index + 9];
                            currentUsedRaw += Convert.ToUInt32(L[index + 10] << 8);
                            currentUsedRaw += Convert.ToUInt32(L[index + 11] << 16);
                            DcCurrentUsed = Convert.ToDecimal(currentUsedRaw) / 100;

                            dword = L[index + 12];
                            dword += Convert.ToUInt32(L[index + 13] << 8);
                            dword += Convert.ToUInt32(L[index + 14] << 16);
                            DcCurrentFromCharger = Convert.ToDecimal(dword) / 100;
                            dataReceived = true;

                        }
                    }
                }
                return dataReceived;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Matches 9-byte frames of 0x07 0xFF 0x56. Bytes 3–6 form a little-endian number stored as
        /// decimal text in version, and byte 7 becomes status.
        /// </summary>
        bool parseVersionProtocols()
        {
            bool dataReceived = false;
            try
            {
                if (L.Count >= 8)
                {
                    UInt32 dword = 0;                    
                    for (int index = 0; index < L.Count - 8; index++)
                    {
                        if ((L[index] == 0x07) && (L[index + 1] == 0xFF) && (L[index + 2] == 0x56) && (L[index + 8] == Convert.ToByte((256 - Convert.ToByte((L[index] + L[index + 1] + L[index + 2] + L[index + 3] + L[index + 4] + L[index + 5] + L[index + 6] + L[index + 7]) % 256)) & 0xff)))
                        {
                            // As in the DC parser, a byte 6 of 0x80 or more makes this conversion
                            // throw, so the method returns false.
                            dword = Convert.ToUInt32(L[index + 6] << 24);
                            dword += Convert.ToUInt32(L[index + 5] << 16);
                            dword += Convert.ToUInt32(L[index + 4] << 8);
                            dword += L[index + 3];
                            version = dword.ToString();
                            status = Convert.ToChar(L[index + 7]);
                            dataReceived = true;
                        }

                    }
                }
                return dataReceived;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Matches 14-byte frames starting 0x0c 0x41 and reads three big-endian 16-bit values from
        /// bytes 7–12. The return value only reports whether a frame matched.
        /// </summary>
        bool parseMasterMultiLedProtocols()
        {
            bool dataReceived = false;
            try
            {                
                if (L.Count >= 14)
                {
                    Int32 i3,i4,i5;
                    for (int index = 0; index < L.Count - 13; index++)
                    {
                        if ((L[index] == 0x0c) && (L[index + 1] == 0x41) && (L[index + 13] == Convert.ToByte((256 - Convert.ToByte((L[index] + L[index + 1] + L[index + 2] + L[index + 3] + L[index + 4] + L[index + 5] + L[index + 6] + L[index + 7] + L[index + 8] + L[index + 9] + L[index + 10] + L[index + 11] + L[index + 12] ) % 256)) & 0xff)))
                        {
                            i3 = Convert.ToInt32(L[index + 7] << 8);
                            i3 += L[index + 8];
                            i4 = Convert.ToInt32(L[index + 9] << 8);
                            i4 += L[index + 10];                            
                            i5 = Convert.ToInt32(L[index + 11] << 8);
                            i5 += L[index + 12];                            
                            dataReceived = true;
                        }
                    }
                }
                return dataReceived;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// True when bit bitNumber of b is set, counting from 0 as the least significant bit.
        /// </summary>
        private bool GetBit(Byte b, int bitNumber)
        {
            return ((b & (1 << bitNumber)) == 0 ) ? false : true;
        }

    }
}
