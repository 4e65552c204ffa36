/*
 * Runs the real program through ProgramHost and checks what it keeps in Ini.xml and Values.xml
 * beside the exe. Settings changed through the Settings form reach Ini.xml at Exit and are read
 * back by a second start. Control values set on the GUI thread are written by a saver thread and
 * restored by a start with keepValues. Exit goes through the form's own handler so that the real
 * shutdown path runs, and a broken Values.xml is shown to fall back to its temp copy.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Xml;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// Ini.xml (LoadIni / CreateNewIniFile / SaveIniToXML) and Values.xml (SettingsSaver ->
    /// SaveComponentValues, LoadComponentValues) across two starts of the real program.
    /// </summary>
    public class PersistenceTests
    {
        static readonly string IniPath = Path.Combine(ProgramHost.ExeDir, "Ini.xml");
        static readonly string ValuesPath = Path.Combine(ProgramHost.ExeDir, "Values.xml");
        /// <summary>
        /// The copy read when Values.xml does not parse, as the last test shows.
        /// </summary>
        static readonly string TempPath = Path.Combine(ProgramHost.ExeDir, "Values_temp.xml");

        /// <summary>
        /// Every key a complete Ini.xml holds; the tests check each one after the program has
        /// written the file.
        /// </summary>
        static readonly string[] IniKeys = { "ComPort", "Baud", "Duplex", "Kabel", "LongTimeout", "Passkey", "KeyLock", "Priority", "StopSendWhenChargerDisconneced" };

        // The start window holds the controls whose values Values.xml keeps (the value text in slot
        // 32, the last slot a window has); the product boxes sit on window 2, not shown at start.
        const string Layout = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Project>
  <ProjectName>Persistence</ProjectName>
  <Startsida>1</Startsida>
  <Window>
    <WinID>1</WinID>
    <WinName>Values</WinName>
    <ValueTextImage><VTNr>32</VTNr><Text1>Set</Text1><BitMin>0</BitMin><BitMax>100</BitMax><BitStart>0</BitStart><Step>1</Step>
      <NedtrycktID>3</NedtrycktID><NedtrycktPort>4</NedtrycktPort><X>0</X><Y>0</Y><Width>200</Width><Height>40</Height></ValueTextImage>
    <RemoteValueText><RVTNr>1</RVTNr><BitMin>0</BitMin><BitMax>100</BitMax><BitStart>0</BitStart>
      <NedtrycktID>3</NedtrycktID><NedtrycktPort>5</NedtrycktPort><X>0</X><Y>40</Y><Width>200</Width><Height>40</Height></RemoteValueText>
    <ValueCountReset><VCRNr>1</VCRNr><Text>Count</Text><X>0</X><Y>80</Y><Width>200</Width><Height>40</Height></ValueCountReset>
    <ValueTextTime><VTTNr>1</VTTNr><Text>Run time</Text><X>0</X><Y>120</Y><Width>200</Width><Height>40</Height></ValueTextTime>
    <ValueTextTimePortReset><VTTPortResetNr>1</VTTPortResetNr><X>0</X><Y>160</Y><Width>200</Width><Height>40</Height></ValueTextTimePortReset>
    <IntervalLog><Nr>1</Nr><Interval>1000</Interval><MaxLogTime>60</MaxLogTime><Filename>log1.xls</Filename><X>0</X><Y>200</Y><Width>200</Width><Height>60</Height></IntervalLog>
    <Chamber><Nr>1</Nr><ChamberName>Ch1</ChamberName><ChamberType>TypeA</ChamberType><Type>Chamber2</Type><UtdataID>6</UtdataID><UtdataPort>1</UtdataPort><UtdataValue>1</UtdataValue>
      <Img>persist_off.png</Img><Img2>persist_on.png</Img2><X>210</X><Y>0</Y><Width>20</Width><Height>20</Height></Chamber>
    <ChamberText><Nr>1</Nr><Name>ChText</Name><ChamberType>TypeA</ChamberType><Type>Chamber2</Type><X>210</X><Y>40</Y><Width>30</Width><Height>20</Height></ChamberText>
  </Window>
  <Window>
    <WinID>2</WinID>
    <WinName>Not shown</WinName>
    <ComboBox><Nr>1</Nr><Name>BoxB</Name><Type>TypeB</Type><Maker>Maker2</Maker><UtdataID>5</UtdataID><UtdataPort>1</UtdataPort>
      <Options><O>Q1</O></Options><Messages><M>Other one</M></Messages><X>0</X><Y>260</Y><Width>200</Width><Height>24</Height></ComboBox>
    <ComboBox><Nr>2</Nr><Name>BoxA</Name><Type>TypeA</Type><Maker>Maker1</Maker><UtdataID>5</UtdataID><UtdataPort>2</UtdataPort>
      <Options><O>P1</O><O>P2</O></Options><Messages><M>Prod one</M><M>Prod two</M></Messages><X>0</X><Y>290</Y><Width>200</Width><Height>24</Height></ComboBox>
  </Window>
</Project>";

        static string Ini(string body)
        {
            // Wraps the given key elements in the Settings root of Ini.xml.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><Settings>" + body + "</Settings>";
        }

        static XmlNode IniNode(string key)
        {
            // Loads the file again on each call, so it reads what is on disk now. It returns null
            // for a missing key, because the list indexer gives null past the end, and
            // Assert.NotNull catches that.
            XmlDocument doc = new XmlDocument();
            doc.Load(IniPath);
            return doc.GetElementsByTagName(key)[0];
        }

        static void WriteBlankPng(string name)
        {
            // The chamber images named in the layout; a blank 20x20 PNG is enough for them to
            // load.
            using (Bitmap bmp = new Bitmap(20, 20)) bmp.Save(Path.Combine(ProgramHost.ExeDir, name), ImageFormat.Png);
        }

        /// <summary>Presses Exit the way the user does and waits for the form to go.</summary>
        static object Exit(ProgramHost host)
        {
            // Fetched before exit so that its worker thread can still be checked once the program
            // is gone.
            object saver = ProgramHost.SaverType.GetMethod("GetInstance").Invoke(null, null);
            host.Invoke(() => ProgramHost.Call(host.Form, "ExitBtn_Click", host.Form, EventArgs.Empty));
            // The wait is long because the program saves before it exits.
            Assert.True(ProgramHost.WaitFor(() => host.Exited, 20000), "the program did not exit");
            return saver;
        }

        [Fact]
        public void IniIsCreatedWhenMissing_SettingsChangeIsWrittenAtExit_AndReadBeforeTheLinkStarts()
        {
            // No Ini is passed, so the program creates Ini.xml with its defaults, 38400 baud among
            // them.
            using (ProgramHost host = ProgramHost.Start())
            {
                foreach (string key in IniKeys) Assert.NotNull(IniNode(key));
                Assert.Equal("38400", IniNode("Baud").InnerText);
                host.Invoke(() =>
                {
                    Settings form = new Settings();
                    // Load fills every field from the current settings first, so OK writes the
                    // untouched ones back unchanged.
                    form.Settings_Load(form, EventArgs.Empty);
                    ((System.Windows.Forms.TextBox)ProgramHost.Field(form, "BaudText")).Text = "19200";
                    ((System.Windows.Forms.TextBox)ProgramHost.Field(form, "PasskeyText")).Text = "1234";
                    ((System.Windows.Forms.ComboBox)ProgramHost.Field(form, "PriorityBox")).SelectedItem = "BT";
                    ProgramHost.Call(form, "OkBtn_Click", form, EventArgs.Empty);
                    form.Dispose();
                });
                Exit(host);
            }
            // Checked after the host is gone: the values reached the file by the time the program
            // exited.
            Assert.Equal("19200", IniNode("Baud").InnerText);
            Assert.Equal("1234", IniNode("Passkey").InnerText);
            Assert.Equal("BT", IniNode("Priority").InnerText);

            // Passes the written file back in, so this start must take baud, passkey and priority
            // from it before the link opens.
            using (ProgramHost host = ProgramHost.Start(null, File.ReadAllText(IniPath)))
            {
                Assert.Equal(19200, host.WB.COM.BaudRate);
                Assert.Equal((ushort)1234, host.WB.OutPasskey);
                Assert.Equal(PRIORITY.BT, host.WB.COM.Priority);
                // The link was started with the file's baud rate.
                Assert.Equal(19200, host.WB.COM.comFunc.BaudRate);
            }
        }

        [Fact]
        public void IniWithMissingKeyIsRewrittenInFullKeepingTheValuesItHad()
        {
            // Only four keys are given. The program uses them, and the checks below show it
            // rewrites the file with every key while keeping those four values.
            using (ProgramHost host = ProgramHost.Start(null, Ini("<ComPort>COM7</ComPort><Baud>9600</Baud><Passkey>77</Passkey><Duplex>HALF</Duplex>")))
            {
                Assert.Equal("COM7", host.WB.COM.PortName);
                Assert.Equal(9600, host.WB.COM.BaudRate);
                foreach (string key in IniKeys) Assert.NotNull(IniNode(key));
                Assert.Equal("COM7", IniNode("ComPort").InnerText);
                Assert.Equal("9600", IniNode("Baud").InnerText);
                Assert.Equal("77", IniNode("Passkey").InnerText);
                Assert.Equal("HALF", IniNode("Duplex").InnerText);
            }
        }

        [Fact]
        public void UnreadableBaudKeepsTheDefaultsAndTheProgramStillStarts()
        {
            // Baud is unreadable, and the checks show that the readable Passkey and ComPort are
            // not taken either: all three stay at their defaults, yet the start window still
            // shows.
            using (ProgramHost host = ProgramHost.Start(null, Ini("<Baud>abc</Baud><Passkey>77</Passkey><ComPort>COM7</ComPort>")))
            {
                Assert.Equal(38400, host.WB.COM.BaudRate);
                Assert.Equal((ushort)0, host.WB.OutPasskey);
                Assert.Equal("COM1", host.WB.COM.PortName);
                host.Invoke(() => Assert.True(host.WB.P.getWindow(1).Visible));
            }
        }

        [Fact]
        public void ValuesAreSavedByTheSaverThreadAndRestoredAtTheNextStart()
        {
            WriteBlankPng("persist_off.png");
            WriteBlankPng("persist_on.png");
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                host.Invoke(() =>
                {
                    Windows w = host.WB.P.getWindow(1);
                    // Slot 32 is the value text control that has node 3, port 4 in the layout.
                    w.getValueTextImg(32).BitValue = 42;
                    w.getRemoteValueTextImg(1).BitValue = 17;
                    w.getVCR(1).Antal = 123;
                    w.getVTT(1).TotalTidTicks = TimeSpan.FromMinutes(90).Ticks;
                    w.getVTTPortReset(1).TotalTidTicks = TimeSpan.FromMinutes(5).Ticks;
                    w.getIntervalLog(1).Inteval = 2500;
                    w.getIntervalLog(1).MaxLogTime = 120;
                    w.getIntervalLog(1).Filename = "log2.xls";
                    // Picking index 1 of the TypeA box chooses P2, which the program mirrors in
                    // Product_Chosen_A.
                    host.WB.P.getWindow(2).getComboBox(2).SelectedIndex = 1;
                    w.getChamberText(1).Chamber = Chamber.Chamber3;
                });
                Assert.Equal("P2", host.WB.Product_Chosen_A);
                // The saver writes every 5 s.
                Assert.True(ProgramHost.WaitFor(() => File.Exists(ValuesPath) && File.ReadAllText(ValuesPath).Contains("<Antal>123</Antal>"), 12000),
                            "Values.xml was not written by the saver thread");
                // Exit returns the saver. Its stopped worker shows the thread ended with the
                // program, and the load throws if Values.xml was left malformed.
                object saver = Exit(host);
                Thread worker = (Thread)ProgramHost.Field(saver, "m_WorkerThread");
                Assert.False(worker.IsAlive);
                new XmlDocument().Load(ValuesPath);
            }

            // keepValues leaves the saved Values.xml in place for this start to restore.
            using (ProgramHost host = ProgramHost.Start(Layout, null, keepValues: true))
            {
                host.Invoke(() =>
                {
                    Windows w = host.WB.P.getWindow(1);
                    Assert.Equal(42, w.getValueTextImg(32).BitValue);
                    Assert.Equal(17, w.getRemoteValueTextImg(1).BitValue);
                    Assert.Equal(123, w.getVCR(1).Antal);
                    // A running clock may have added some seconds since it was set.
                    Assert.InRange(w.getVTT(1).TotalTidTicks, TimeSpan.FromMinutes(90).Ticks, TimeSpan.FromMinutes(91).Ticks);
                    // A band of 4 to 6 minutes around the 5 set allows up to a minute of drift
                    // either way in the restored time.
                    Assert.InRange(w.getVTTPortReset(1).TotalTidTicks, TimeSpan.FromMinutes(4).Ticks, TimeSpan.FromMinutes(6).Ticks);
                    Assert.Equal(2500, w.getIntervalLog(1).Inteval);
                    Assert.Equal(120, w.getIntervalLog(1).MaxLogTime);
                    // Only the name is compared, because the restored Filename can carry a
                    // directory.
                    Assert.Equal("log2.xls", Path.GetFileName(w.getIntervalLog(1).Filename));
                    Assert.Equal("P2", host.WB.Product_Chosen_A);
                    // The boxes sit on a window not shown yet, so the text comes from the restore
                    // alone, though the TypeB box before it has no chosen product.
                    Windows w2 = host.WB.P.getWindow(2);
                    Assert.Equal("Prod two", w2.getComboBox(2).Text);
                    // The TypeB box keeps the type and maker from its layout.
                    Assert.Equal(ChamberType.TypeB, w2.getComboBox(1).ChamberType);
                    Assert.Equal(MakerType.Maker2, w2.getComboBox(1).MakerType);
                    // The first code of the TypeA box is still the layout's P1, so the restore
                    // changes the choice but not the options.
                    Assert.Equal("P1", w2.getComboBox(2).getCode_In(0));
                    Assert.Equal("persist_on.png", w.getChamber(1).getImg_aktiv());
                    Assert.Equal(Chamber.Chamber2, w.getChamber(1).Chamber);
                    // The ChamberText keeps the Chamber3 set before exit, while the chamber keeps
                    // the Chamber2 from its layout.
                    Assert.Equal(Chamber.Chamber3, w.getChamberText(1).Chamber);
                    Assert.Equal("ChText", w.getChamberText(1).Name);
                });
                // Restored values are sent to their nodes again.
                Assert.Equal(42, host.WB.getUtData(3, 4));
                // Node 3, ports 4 and 5 are the NedtrycktID and NedtrycktPort of the two value
                // controls, so these show the restored 42 and 17 were sent out at start.
                Assert.Equal(17, host.WB.getUtData(3, 5));
            }
        }

        [Fact]
        public void BrokenValuesFileFallsBackToTheTempCopy()
        {
            // Writes the program's files first, so the broken Values.xml below is the one in place
            // when it starts.
            ProgramHost.WriteFiles(Layout, null, false);
            // Cut off in the middle of a tag, so it cannot parse.
            File.WriteAllText(ValuesPath, "<Root><ValueCountReset><WinID>1</Win");
            // A well-formed copy that gives count 7 to VCR 1 on window 1.
            File.WriteAllText(TempPath, "<Root><ValueCountReset><WinID>1</WinID><ComponentID>1</ComponentID><Antal>7</Antal></ValueCountReset></Root>");
            using (ProgramHost host = ProgramHost.Start(Layout, null, keepValues: true))
            {
                Assert.Equal(7, host.Invoke(() => host.WB.P.getWindow(1).getVCR(1).Antal));
                // The file loads now, so the program rewrote Values.xml after falling back to the
                // copy.
                new XmlDocument().Load(ValuesPath);
            }
        }
    }
}
