namespace JalnoNia {
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// This class plays and stops sound files. Failures are reported to the WhiteBoard and never
    /// thrown to the caller.
    /// </summary>
    public class Sound {
        WhiteBoard WB = WhiteBoard.GetInstance();
        public void Play(string strFileName) {
            try {
                if (WB.FileExists(strFileName)) {
                    // SND_ASYNC returns at once, so Stop can cut the sound short. SND_NODEFAULT
                    // keeps a missing or bad file silent instead of playing the system default,
                    // and SND_NOWAIT skips playback when the driver is busy.
                    Helpers.PlaySound(strFileName, IntPtr.Zero, Helpers.PlaySoundFlags.SND_ASYNC | Helpers.PlaySoundFlags.SND_NODEFAULT | Helpers.PlaySoundFlags.SND_NOWAIT | Helpers.PlaySoundFlags.SND_FILENAME);
                }
            }
            catch (Exception exc) {
                WB.NotifyAboutError("Play (PDA)", exc.Message);
            }
        }

        public void Stop() {
            try {
                // A null name stops whatever sound is currently playing asynchronously.
                Helpers.PlaySound(null, IntPtr.Zero, Helpers.PlaySoundFlags.SND_ASYNC | Helpers.PlaySoundFlags.SND_FILENAME);
            }
            catch (Exception exc) {
                WB.NotifyAboutError("Stop (PDA)", exc.Message);
            }
        }
    }

    class Helpers {
        [DllImport("coredll", CharSet = CharSet.Unicode)]
        public static extern bool PlaySound(string szSound, IntPtr hMod, PlaySoundFlags flags);

        [Flags]
        public enum PlaySoundFlags : int {
            SND_SYNC = 0x0000, /* play synchronously (default) */
            SND_ASYNC = 0x0001, /* play asynchronously */
            SND_NODEFAULT = 0x0002, /* silence (!default) if sound not found */
            SND_MEMORY = 0x0004, /* pszSound points to a memory file */
            SND_LOOP = 0x0008, /* loop the sound until next sndPlaySound */
            SND_NOSTOP = 0x0010, /* don't stop any currently playing sound */
            SND_NOWAIT = 0x00002000, /* don't wait if the driver is busy */
            SND_ALIAS = 0x00010000, /* name is a registry alias */
            SND_ALIAS_ID = 0x00110000, /* alias is a predefined ID */
            SND_FILENAME = 0x00020000, /* name is file name */
            SND_RESOURCE = 0x00040004, /* name is resource name or atom */
        }
    }
}
