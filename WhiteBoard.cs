/*
 * Holds shared application state behind a lazily created singleton: 25×8 byte tables of incoming
 * and outgoing port values addressed by 1-based ID and port, per-ID output flags, ten chamber
 * product names, and references to COM, the main form and other forms. SetDataToSend writes
 * outgoing values and raises COM's NyIndataFinns and nyIndataID flags. The get methods return 0 or
 * false for out-of-range addresses instead of throwing. Two control events are relayed with the
 * board as sender. The helpers cover a 100 ms bounded file check, sound playback on short-lived
 * threads sharing one player, ampersand escaping and an alarm-window scan.
 */
namespace JalnoNia
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Media;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;

    public class WhiteBoard
    {
        /// <summary>
        /// The constructor stores this value in all ten ChamberN_Product fields.
        /// </summary>
        public string Empty = "Empty";
        public bool AnvändTangentlås = true;
        public int New_window = 2;
        public int Language = 2;
        private const bool verbose = false;
        public Project P;
        public string Product_Chosen_A = "";
        public string Product_Chosen_B = "";
        public Com COM;
        public CVictron Victron;
        public LockedForm lockedForm;
        public Analys Analys_fonster;
        public TimeOutForm TimeoutForm;
        public Settings Setting;
        public SetDateTime SetTimeForm;
        public ushort OutPasskey;
        public ushort InPasskey;
        public float ScaleFactor = 1f;
        public List<tidsdata> tidmeddelande = new List<tidsdata>();
        private JalnoNia Form1;
        private static volatile WhiteBoard instance = null;
        private static readonly object WhiteBoardLock = new object();
        /// <summary>
        /// This counts GetInstance calls. The constructor resets it to 0 before the first call
        /// increments it, so it reads 1 after that call.
        /// </summary>
        private static int numOfReference;
        public string Chamber1_Product;
        public string Chamber2_Product;
        public string Chamber3_Product;
        public string Chamber4_Product;
        public string Chamber5_Product;
        public string Chamber6_Product;
        public string Chamber7_Product;
        public string Chamber8_Product;
        public string Chamber9_Product;
        public string Chamber10_Product;

        /// <summary>
        /// Indexed [ID - 1, Port - 1], with 0x19 = 25 IDs by 8 ports. Every accessor checks ID
        /// 1..25 and Port 1..8 first.
        /// </summary>
        private volatile byte[,] inData = new byte[0x19, 8];
        private volatile byte[,] utData = new byte[0x19, 8];
        /// <summary>
        /// One flag per ID, set true by SetDataToSend whenever it writes a value for that ID.
        /// </summary>
        private volatile bool[] AktivaUt = new bool[0x19];
        private object inDataLock = new object();
        private object utDataLock = new object();
        private object lockThis = new object();

        private CIndexComboBoxChanged indexComboBoxChanged;
        private CProductChamberChanged productChamberChanged;

        /// <summary>
        /// Private, so instances come only from GetInstance. Com receives this board before the
        /// chamber fields are filled.
        /// </summary>
        private WhiteBoard()
        {
            numOfReference = 0;
            this.COM = new Com(this);
            this.Chamber1_Product = this.Empty;
            this.Chamber2_Product = this.Empty;
            this.Chamber3_Product = this.Empty;
            this.Chamber4_Product = this.Empty;
            this.Chamber5_Product = this.Empty;
            this.Chamber6_Product = this.Empty;
            this.Chamber7_Product = this.Empty;
            this.Chamber8_Product = this.Empty;
            this.Chamber9_Product = this.Empty;
            this.Chamber10_Product = this.Empty;
        }

        /// <summary>
        /// Synchronized locks on this instance while a handler is combined or removed. Removing the
        /// last handler leaves the field null, which the On methods check.
        /// </summary>
        public event CIndexComboBoxChanged IndexComboBoxChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.indexComboBoxChanged = (CIndexComboBoxChanged)Delegate.Combine(this.indexComboBoxChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.indexComboBoxChanged = (CIndexComboBoxChanged)Delegate.Remove(this.indexComboBoxChanged, value);
            }
        }

        public event CProductChamberChanged ProductChamberChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.productChamberChanged = (CProductChamberChanged)Delegate.Combine(this.productChamberChanged, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.productChamberChanged = (CProductChamberChanged)Delegate.Remove(this.productChamberChanged, value);
            }
        }

        public static WhiteBoard GetInstance()
        {
            if (instance == null)
                instance = new WhiteBoard();
            numOfReference++;
            return instance;
        }

        /// <summary>
        /// ID 1..25 maps to AktivaUt[0..24], and 0x1a = 26 is the first rejected value. For
        /// example, ID 0 or 26 gives false.
        /// </summary>
        public bool getAktivaUt(byte ID)
        {
            try
            {
                if ((ID > 0) && (ID < 0x1a))
                {
                    return this.AktivaUt[ID - 1];
                }
                else
                    return false;
            }
            catch (Exception exception)
            {
                this.NotifyAboutError("WB.getAktivaUt", exception.Message);
                return false;
            }
        }

        public void setAktivaUt(byte ID, bool b)
        {
            try
            {
                if ((ID > 0) && (ID < 0x1a))
                {
                    this.AktivaUt[ID - 1] = b;
                }
            }
            catch (Exception exception)
            {
                this.NotifyAboutError("WB.setAktivaUt", exception.Message);
            }
        }

        /// <summary>
        /// An out-of-range address returns 0, the same as a stored 0. For example, (25, 8) reads
        /// utData[24, 7], while (25, 9) returns 0.
        /// </summary>
        public byte getUtData(byte ID, byte Port)
        {
            try
            {
                if (((ID > 0) && (ID < 0x1a)) && (Port > 0) &&
                    (Port < 9))
                {
                    return this.utData[ID - 1, Port - 1];
                }
                else
                    return 0;
            }
            catch (Exception exception)
            {
                this.NotifyAboutError("WB.getUtData", exception.Message);
                return 0;
            }
        }

        /// <summary>
        /// The two ifs together allow ports 1..8. The value is copied into inData only when it
        /// differs, so getInData shows it at once, and only then are COM's flags set. Example: with
        /// inData[2, 0] = 5, SetDataToSend(3, 1, 7) stores 7 in both tables and flags ID 3;
        /// repeating the call sets no flags.
        /// </summary>
        public void SetDataToSend(byte ID, byte Port, byte value)
        {
            try
            {
                if (((ID > 0) && (ID < 0x1a)) && (Port > 0))
                {
                    if (Port < 9)
                    {
                        this.AktivaUt[ID - 1] = true;
                        this.utData[ID - 1, Port - 1] = value;
                        if (this.inData[ID - 1, Port - 1] != value)
                        {
                            this.inData[ID - 1, Port - 1] = value;
                            this.COM.NyIndataFinns = true;
                            this.COM.nyIndataID[ID - 1] = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.NotifyAboutError("WB.SetDataToSend", exception.Message);
            }
        }

        public byte getInData(byte ID, byte Port)
        {
            try
            {
                if (((ID > 0) && (ID < 0x1a)) && (Port > 0) &&
                    (Port < 9))
                {
                    return this.inData[ID - 1, Port - 1];
                }
                else
                    return 0;
            }
            catch (Exception exception)
            {
                this.NotifyAboutError("WB.getInData", exception.Message);
                return 0;
            }
        }

        /// <summary>
        /// Unlike SetDataToSend, this touches neither AktivaUt nor COM's flags.
        /// </summary>
        public void setInData(byte ID, byte Port, byte V)
        {
            try
            {
                if (((ID > 0) && (ID < 0x1a)) && (Port > 0) &&
                    (Port < 9))
                {
                    this.inData[ID - 1, Port - 1] = V;
                }
            }
            catch (Exception exception)
            {
                this.NotifyAboutError("WB.setInData", exception.Message);
            }
        }
        /// <summary>
        /// TimeOutForm shows and maximizes this form on every status change.
        /// </summary>
        public JalnoNia GrundForm
        {
            get => this.Form1;
            set => this.Form1 = value;
        }

        public void SaveConnectionStatusToFile(string message)
        {
        }

        /// <summary>
        /// Priorities are visited from 255 down to 0 and windows in slot order within each, so
        /// alarming windows come to front by LarmPrioritet and the lowest value ends on top.
        /// P.W.Length is read
        /// before the null check on P, so a null P is caught by the handler, not skipped.
        /// </summary>
        private void CheckForAlamsAndShowAlarmWindow()
        {
            try
            {
                // This makes 256 full passes over P.W, so the cost is 256 × W.Length.
                for (int j = 0xff; j >= 0; j--)
                {
                    for (int i = 0; i < this.P.W.Length; i++)
                    {
                        // Windows with LarmID 0 are never alarms. For an out-of-range LarmID or
                        // LarmPort, getInData gives 0, and that 0 is what gets compared. Example:
                        // GREATER_THEN with LarmValue 10 and a reading of 12 shows the window; an
                        // ETriggVal value without a case shows nothing.
                        if (((this.P != null) && (this.P.W[i] != null)) && ((this.P.W[i].LarmID > 0) && (this.P.W[i].LarmPrioritet == j)))
                        {
                            switch (this.P.W[i].LarmVillkor)
                            {
                                case ETriggVal.EQUALS:
                                    if (this.getInData(this.P.W[i].LarmID, this.P.W[i].LarmPort) ==
                                        this.P.W[i].LarmValue)
                                    {
                                        this.P.W[i].Show();
                                        this.P.W[i].BringToFront();
                                    }
                                    break;

                                case ETriggVal.GREATER_THEN:
                                    if (this.getInData(this.P.W[i].LarmID, this.P.W[i].LarmPort) >
                                        this.P.W[i].LarmValue)
                                    {
                                        this.P.W[i].Show();
                                        this.P.W[i].BringToFront();
                                    }
                                    break;

                                case ETriggVal.LESS_THEN:
                                    if (this.getInData(this.P.W[i].LarmID, this.P.W[i].LarmPort) <
                                        this.P.W[i].LarmValue)
                                    {
                                        this.P.W[i].Show();
                                        this.P.W[i].BringToFront();
                                    }
                                    break;

                                case ETriggVal.NOT_EQUAL_TO:
                                    if (this.getInData(this.P.W[i].LarmID, this.P.W[i].LarmPort) !=
                                        this.P.W[i].LarmValue)
                                    {
                                        this.P.W[i].Show();
                                        this.P.W[i].BringToFront();
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.NotifyAboutError("WB.CheckForAlamsAndShowAlarmWindow", exception.Message);
            }
        }

        public void NotifyAboutError(string method, string error)
        {
        }

        public void WriteTimerMsgToFile(string method, string time)
        {
        }

        public void WriteMsgToFile()
        {
        }

        /// <summary>
        /// Skipped while COM has no WatchDog; otherwise calls GUI_IS_ALIVE.
        /// </summary>
        public void updateWatchdog()
        {
            if (this.COM.WatchDog != null)
                this.COM.WatchDog.GUI_IS_ALIVE();
        }

        /// <summary>
        /// Relays only for a CComboBox sender, passing the board as sender. A handler that throws
        /// stops the remaining handlers of the multicast call, and the exception is swallowed
        /// unreported.
        /// </summary>
        public virtual void OnIndexComboBoxChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender is CComboBox)
                {
                    if (this.indexComboBoxChanged != null)
                        this.indexComboBoxChanged(this, e);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The same relay for CChamber senders.
        /// </summary>
        public virtual void OnProductChamberChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender is CChamber)
                {
                    if (this.productChamberChanged != null)
                        this.productChamberChanged(this, e);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// File.Exists runs on a highest-priority thread, and the caller waits at most 100 ms for
        /// it. If that thread has not finished, the result is forced to false and the thread is
        /// aborted, so a check slower than 100 ms reports false even when the file exists.
        /// </summary>
        public bool FileExists(string path)
        {
            FileCheck t = new FileCheck();
            t.path = path;
            t.exists = true;
            Thread thread = new Thread(new ThreadStart(t.Run));
            thread.Priority = ThreadPriority.Highest;
            thread.Start();
            if (!thread.Join(100))
            {
                t.exists = false;
                thread.Abort();
            }
            return t.exists;
        }

        /// <summary>
        /// Turns each "&amp;amp;" into "&amp;&amp;". skipNext skips the character after a
        /// replacement so the inserted '&amp;' is not scanned again. Example: "A&amp;amp;B" becomes
        /// "A&amp;&amp;B".
        /// </summary>
        public string StringCompensate_SingelANDToDoubleAND(string s)
        {
            bool skipNext = false;
            // s.Length is re-read on each pass because every replacement shortens s by 3.
            for (int i = 0; i < s.Length; i++)
            {
                if (!skipNext)
                {
                    if (((i + 4 < s.Length) && (((((s[i] == '&') && (s[i + 1] == 'a')) &&
                              (s[i + 2] == 'm')) && (s[i + 3] == 'p')) &&
                            (s[i + 4] == ';'))))
                    {
                        s = s.Remove(i + 1, 4);
                        s = s.Insert(i + 1, "&");
                        skipNext = true;
                    }
                }
                else
                    skipNext = false;
            }
            return s;
        }

        /// <summary>
        /// Removes the second '&amp;' of each adjacent pair, and i then steps past the kept
        /// '&amp;'. So "A&amp;&amp;B" gives "A&amp;B", and "&amp;&amp;&amp;&amp;" gives
        /// "&amp;&amp;", not "&amp;amp;".
        /// </summary>
        public string StringCompensate_DoubleANDToSingelAND(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if ((i + 1 < s.Length) && (s[i] == '&') && (s[i + 1] == '&'))
                    s = s.Remove(i + 1, 1);
            }
            return s;
        }

        /// <summary>
        /// Returns at once; a new thread per call plays the primary file or falls back to the
        /// secondary one.
        /// </summary>
        public void PlaySound(string filenamePrimary, string filenameSecondary)
        {
            SoundPairJob job = new SoundPairJob
            {
                filenamePrimary = filenamePrimary,
                filenameSecondary = filenameSecondary
            };
            Thread thread = new Thread(new ThreadStart(job.Run));
            thread.Start();
        }

        public void PlaySound(string filename)
        {
            SoundJob job = new SoundJob
            {
                filename = filename
            };
            Thread thread = new Thread(new ThreadStart(job.Run));
            thread.Start();
        }

        public void StopSound()
        {
            WhiteBoard.Sound.Stop();
        }

        /// <summary>
        /// All playback shares one static SoundPlayer and one stopped flag, so a new Play replaces
        /// any sound still playing.
        /// </summary>
        public class Sound
        {
            private static bool stopped;
            private static SoundPlayer SndPlayer;

            static Sound()
            {
                stopped = false;
                SndPlayer = new SoundPlayer();
            }

            /// <summary>
            /// Play(filenamePrimary) resets stopped on entry, so only a Stop made during the
            /// primary attempt prevents the secondary.
            /// </summary>
            public static void Play(string filenamePrimary, string filenameSecondary)
            {
                if (!Play(filenamePrimary) && !stopped)
                {
                    Play(filenameSecondary);
                }
            }

            /// <summary>
            /// Returns true once playback has started, not finished, since SoundPlayer.Play is
            /// asynchronous. The check uses the singleton's FileExists, so a file that takes over
            /// 100 ms to check counts as missing. Any exception, including one from a missing
            /// WhiteBoard instance, gives false.
            /// </summary>
            public static bool Play(string strFileName)
            {
                bool played = false;
                stopped = false;
                try
                {
                    if (WhiteBoard.instance.FileExists(strFileName) && !stopped)
                    {
                        SndPlayer.SoundLocation = strFileName;
                        SndPlayer.Play();
                        played = true;
                    }
                }
                catch
                {
                }
                return played;
            }

            /// <summary>
            /// stopped is set before the player stops, so a Play that has not yet passed its check
            /// will not start.
            /// </summary>
            public static void Stop()
            {
                stopped = true;
                try
                {
                    SndPlayer.Stop();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Holds the path and the result shared between FileExists and its worker thread.
        /// </summary>
        private sealed class FileCheck
        {
            public string path;
            public bool exists;

            public void Run()
            {
                this.exists = File.Exists(this.path);
            }
        }

        /// <summary>
        /// These job classes carry PlaySound's arguments into a parameterless ThreadStart method.
        /// </summary>
        private sealed class SoundPairJob
        {
            public string filenamePrimary;
            public string filenameSecondary;

            public void Run()
            {
                Sound.Play(this.filenamePrimary, this.filenameSecondary);
            }
        }

        private sealed class SoundJob
        {
            public string filename;

            public void Run()
            {
                Sound.Play(this.filename);
            }
        }
    }
}
