using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalnoNia.Tests
{
    /// <summary>
    /// Starts the real program the way Main does (a JalnoNia form run by Application.Run on its
    /// own thread) in the exe folder of the test run, on an XMLToPDA.xml and Ini.xml the test
    /// writes. The singletons are cleared first so every start is a fresh program.
    /// </summary>
    public sealed class ProgramHost : IDisposable
    {
        public static readonly string ExeDir = Path.GetDirectoryName(typeof(WhiteBoard).Assembly.Location);
        public static readonly string ShippedXml = Path.Combine(ExeDir, "XMLToPDA.shipped.xml");

        public static readonly Type SaverType = typeof(WhiteBoard).Assembly.GetType("JalnoNia.SettingsSaver");

        public global::JalnoNia.JalnoNia Form;
        public WhiteBoard WB;
        private Thread uiThread;
        private readonly ManualResetEvent ready = new ManualResetEvent(false);
        private Exception startError;

        /// <param name="xml">Layout to run; null runs the shipped XMLToPDA.xml.</param>
        /// <param name="ini">Ini.xml to write; null removes it, so the program makes a new one.</param>
        public static ProgramHost Start(string xml = null, string ini = null, bool keepValues = false)
        {
            // The shipped layout opens the Victron port COM5: the inverter stand-in must be on it.
            if (xml == null || xml.Contains("<VictronComPort>")) Inverter.Ensure();
            WriteFiles(xml, ini, keepValues);
            ProgramHost host = new ProgramHost();
            host.Run();
            return host;
        }

        /// <summary>A whole Ini.xml with these link settings (the rest as the program's defaults).</summary>
        public static string Ini(string comPort = "COM1", string passkey = "0", string priority = "CAN", string stopSend = "False")
        {
            return "<?xml version=\"1.0\"?><Settings><ComPort>" + comPort + "</ComPort><Baud>38400</Baud><Duplex>FULL</Duplex>" +
                   "<Kabel>CABLE</Kabel><LongTimeout>10</LongTimeout><Passkey>" + passkey + "</Passkey><KeyLock>False</KeyLock>" +
                   "<Priority>" + priority + "</Priority><StopSendWhenChargerDisconneced>" + stopSend +
                   "</StopSendWhenChargerDisconneced></Settings>";
        }

        public static void WriteFiles(string xml, string ini, bool keepValues)
        {
            string layout = Path.Combine(ExeDir, "XMLToPDA.xml");
            if (xml == null) File.Copy(ShippedXml, layout, true);
            else File.WriteAllText(layout, xml);
            string iniPath = Path.Combine(ExeDir, "Ini.xml");
            if (ini == null) { if (File.Exists(iniPath)) File.Delete(iniPath); }
            else File.WriteAllText(iniPath, ini);
            if (!keepValues)
                foreach (string f in new[] { "Values.xml", "Values_temp.xml", "Values_Backup.xml" })
                    if (File.Exists(Path.Combine(ExeDir, f))) File.Delete(Path.Combine(ExeDir, f));
        }

        public static void ResetSingletons()
        {
            typeof(WhiteBoard).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            SaverType.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        private void Run()
        {
            uiThread = new Thread(() =>
            {
                try
                {
                    // The whiteboard (and the link's GUI timers) is made here on the new UI thread,
                    // so no thread left from an earlier start can make it on its own. DoEvents first
                    // gives the thread its message queue: Mono starts a Windows Forms timer only on a
                    // thread that has one, so in every start after the first the GUI timer never ticked.
                    ResetSingletons();
                    Application.DoEvents();
                    WhiteBoard.GetInstance();
                    Form = new global::JalnoNia.JalnoNia();
                    WB = WhiteBoard.GetInstance();
                    ready.Set();
                    Application.Run(Form);
                }
                catch (Exception ex)
                {
                    startError = ex;
                    ready.Set();
                }
            });
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.IsBackground = true;
            uiThread.Start();
            Assert.True(ready.WaitOne(60000), "the program did not show its form");
            if (startError != null) throw new Exception("start failed", startError);
            // Let the Activated handler open the start page.
            Assert.True(WaitFor(() => Form.IsHandleCreated && Invoke(() => !(bool)Field(Form, "ActivatedForTheFirstTime")), 30000),
                        "the form was not activated");
        }

        public T Invoke<T>(Func<T> f)
        {
            return (T)Form.Invoke(f);
        }

        public void Invoke(Action a)
        {
            Form.Invoke(a);
        }

        public static object Field(object o, string name)
        {
            Type t = o.GetType();
            while (t != null)
            {
                FieldInfo fi = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (fi != null) return fi.GetValue(o);
                t = t.BaseType;
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        public static object Call(object o, string name, params object[] args)
        {
            Type t = o.GetType();
            while (t != null)
            {
                MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (mi != null) return mi.Invoke(o, args);
                t = t.BaseType;
            }
            throw new MissingMethodException(o.GetType().Name, name);
        }

        /// <summary>Polls cond (off the UI thread) until it holds or the time is out.</summary>
        public static bool WaitFor(Func<bool> cond, int ms)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                try { if (cond()) return true; } catch (Exception) { }
                Thread.Sleep(50);
            }
            return cond();
        }

        public bool Exited { get { return !uiThread.IsAlive; } }

        public void Dispose()
        {
            if (uiThread.IsAlive)
            {
                try { Invoke(() => Form.Close()); } catch (Exception) { }
                uiThread.Join(20000);
            }
            try { if (WB != null) WB.COM.Stop(); } catch (Exception) { }
            // Only Exit program stops the charger poll; a closed program's poll must not outlive it
            // in the shared test process.
            try { Call(Form, "StopChargeDetecting"); } catch (Exception) { }
            try { object saver = SaverType.GetMethod("GetInstance").Invoke(null, null); Call(saver, "StopSettingsSaverThread"); } catch (Exception) { }
        }
    }
}
