/*
 * A panel that shows a clock counting up or down next to a text label, optionally with a clickable
 * reset picture, and copies the time to an output port. SekundTimer drives the count: each tick
 * adds or subtracts the real time elapsed since StartaKlockanTicks, then redraws, checks the alarm
 * page and sends the time to ClockOutID/ClockOutPort, clamped to a byte in seconds or minutes.
 * Events from WB.COM start the clock while the input at IndataID/IndataPort is at least
 * TriggValue, and stop it when the input is lower or the link times out. A reset input above
 * ResetValue, or a click on the picture when not Locked, sets the time to StartTidMinuter and
 * StartTidSekunder. The alarm page opens once when the time reaches the trigger, and LarmTimer
 * reopens it every LarmIntervall while the condition still holds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.IO;

namespace JalnoNia
{
  /// <summary>
  /// Den här objektet är en kombinerad textvisare och en klocka.
  /// Starttiden för Klockan som kan nollställas är satt till 0 i klockan och 0 timmar och 0 minuter 
  /// när klockan nollställas.
  /// </summary>
  public class CValueTextTimePortReset : Panel
  {
    #region Attributes

    /// <summary>
    /// Output destination for the clock value; it is sent only when the ID is 1 to 25 and the port
    /// is 1 to 8.
    /// </summary>
    private byte cClockOutID;
    private byte cClockOutPort;
    /// <summary>
    /// Chooses whether seconds or minutes are sent to the output port, and which limit the tick
    /// handler checks.
    /// </summary>
    private E_Tidienhet cTidsenhetUt;

    private byte cResetID;
    private byte cResetPort;
    /// <summary>
    /// A reset is taken when the reset input is strictly greater than this value; with the default
    /// of 255 no byte input can exceed it, so port reset stays off until a lower value is set.
    /// </summary>
    private byte cResetValue = 255;

    private bool cLocked;
    private Label cText2;
    private Label cText;
    private Panel P_left;
    private Panel P_right;

    private PictureBox cResetImg;
    private bool cCanReset;
    /// <summary>
    /// Backs StartTid; it is read and written only through that property.
    /// </summary>
    private long cResetTid;
    /// <summary>
    /// DateTime ticks (100 ns units) of the last count step. Each tick measures its elapsed time
    /// from here, so a late timer tick still adds the full real time.
    /// </summary>
    private long StartaKlockanTicks;
    /// <summary>
    /// The shown clock value; in count-down mode it can go below zero.
    /// </summary>
    private TimeSpan TotalTid;
    private byte cStartTidSekunder;
    private byte cStartTidMinuter;

    private bool cIncCount;
    private System.Windows.Forms.Timer SekundTimer;
    private string cImgStr;

    private byte cIndataID;
    private byte cIndataPort;
    private byte cTriggValue;

    private long cTriggvalueTimmar;
    private long cTriggvalueMinuter;
    private long cTriggvalueSekunder;
    private bool cReuccuringLarm;
    private int cLarmIntervall;
    private int cLarmsida;
    /// <summary>
    /// Set once the alarm condition holds, so the alarm page is shown once per crossing; cleared
    /// when the condition stops holding.
    /// </summary>
    private bool isTriggerd;
    private System.Windows.Forms.Timer LarmTimer;
    private WhiteBoard WB;

    #endregion

    /// <summary>
    /// Konstruktorn för CValueTextTimePortReset som instantierar klockan och sätter den 
    /// till start värdet 0H 0Min 0Sek.
    /// </summary>
    /// <param name="reset"> Bool
    /// Reset = true  Indikerar att klockan skall innehålla en nollställningsknapp
    /// Reset = false Indikerar att klockan ej skall innehålla en nollställningsknapp
    /// </param>
    public CValueTextTimePortReset(Boolean reset)
    {
      InitializeComponent();
      WB = WhiteBoard.GetInstance();
      try
      {
        // CanReset builds the labels, so it must run before IncCount, whose setter calls PrintTime
        // and writes into cText2.
        CanReset = reset;
        IncCount = true;
        StartTid = 0;             // Tiden som klockan räknar ner från satt till 0
        TotalTid = new TimeSpan(0);
        StartaKlockanTicks = 0;

        this.Resize += new EventHandler(ValueCountReset_Resize);

        SekundTimer = new System.Windows.Forms.Timer();
        SekundTimer.Tick += new EventHandler(SekundTimer_Tick);
        SekundTimer.Interval = 1000;    // Sätt timer intervallet till 1000 ms 

        LarmTimer = new System.Windows.Forms.Timer();
        // Its interval is set only by the LarmIntervall setter, and the alarm check is what
        // enables it.
        LarmTimer.Tick += new EventHandler(LarmTimer_Tick);

        // These three events start and stop the clock from the hardware inputs, and their handlers
        // also apply the port reset.
        WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
        WB.COM.TimeOut += new EventTimeOut(WB_TimeOut);
        WB.COM.Online += new EventOnline(WB_Online);
      }
      catch (Exception ex)
      {
        WB.NotifyAboutError("VTTPortReset.ValueCountReset", ex.Message);
      }
    }

    public byte ClockOutID
    {
      get
      {
        return cClockOutID;
      }
      set
      {
        cClockOutID = value;
      }
    }
    public byte ClockOutPort
    {
      get
      {
        return cClockOutPort;
      }
      set
      {
        cClockOutPort = value;
      }
    }
    public E_Tidienhet TidsenhetUt
    {
      get
      {
        return cTidsenhetUt;
      }
      set
      {
        cTidsenhetUt = value;
        // Changing the unit sends the current value straight away in the new unit.
        CalculateAndSendCurrentTimeToPort();
      }
    }

    public byte ResetID
    {
      get
      {
        return cResetID;
      }
      set
      {
        cResetID = value;
      }
    }
    public byte ResetPort
    {
      get
      {
        return cResetPort;
      }
      set
      {
        cResetPort = value;
      }
    }
    public byte ResetValue
    {
      get
      {
        return cResetValue;
      }
      set
      {
        cResetValue = value;
      }
    }

    public byte StartTidSekunder
    {
      get
      {
        return cStartTidSekunder;
      }
      set
      {
        cStartTidSekunder = value;
      }
    }
    public byte StartTidMinuter
    {
      get
      {
        return cStartTidMinuter;
      }
      set
      {
        cStartTidMinuter = value;
      }
    }

    private void CalculateAndSendCurrentTimeToPort()
    {
      try
      {
        byte TidattSända;
        // Each value is clamped to 0..255 before conversion, and Convert.ToByte rounds to the
        // nearest whole number. For example, 300.4 seconds gives 255 for seconds and 5 for
        // minutes, and a negative time gives 0 for both.
        if (TotalTid.TotalSeconds < 0)
        {
          TidattSända = 0;
        }
        else if (TotalTid.TotalSeconds < (double)byte.MaxValue)
        {
          TidattSända = Convert.ToByte(TotalTid.TotalSeconds);
        }
        else
        {
          TidattSända = byte.MaxValue;
        }
        byte TidattSändaMin;
        if (TotalTid.TotalMinutes < 0)
        {
          TidattSändaMin = 0;
        }
        else if (TotalTid.TotalMinutes < (double)byte.MaxValue)
        {
          TidattSändaMin = Convert.ToByte(TotalTid.TotalMinutes);
        }
        else
        {
          TidattSändaMin = byte.MaxValue;
        }

        // Nothing is sent outside these ranges, or when TidsenhetUt is neither seconds nor
        // minutes.
        if (ClockOutID > 0 && ClockOutID < 26 && ClockOutPort > 0 && ClockOutPort < 9)
        {
          if (cTidsenhetUt == E_Tidienhet.E_SEKUNDER)
          {
            WB.SetDataToSend(ClockOutID, ClockOutPort, TidattSända);
          }
          if (cTidsenhetUt == E_Tidienhet.E_MINUTER)
          {
            WB.SetDataToSend(ClockOutID, ClockOutPort, TidattSändaMin);
          }
        }
      }
      catch (Exception ex)
      {
        WB.NotifyAboutError("VTTPortReset.CalculateAndSendCurrentTimeToPort", ex.Message);
      }
    }

    private void WB_Online(object sender, EventArgs e)
    {
      try
      {
        // On reconnect the trigger input is read again, so the clock resumes or stays stopped to
        // match it.
        byte Indata = WB.getInData(IndataID, IndataPort);
        if (Indata >= TriggValue)
        {
          // The timestamp is reset only when the clock was stopped, so time spent stopped is not
          // added on the next tick; a running clock keeps its timestamp.
          if (SekundTimer.Enabled == false)
          {
            StartaKlockanTicks = DateTime.Now.Ticks;
          }
          Start();
        }
        else
        {
          Stop();
        }
      }
      catch (Exception ex)
      {
        WB.NotifyAboutError("VTTPortReset.WB_Connected", ex.Message);
      }
    }

    void WB_TimeOut(object sender, EventArgs e)
    {
      try
      {
        Stop();
      }
      catch (Exception ex)
      {
        WB.NotifyAboutError("VTTPortReset.WB_TimeOut", ex.Message);
      }
    }

    private void WB_InChanged(Boolean[] nyIndataID)
    {
      try
      {
        StopWatch SW = new StopWatch("ValueTimeTextPortReset");
        SW.Start();
        byte TriggaTid = WB.getInData(IndataID, IndataPort);
        if (TriggaTid >= TriggValue)
        {
          // Only a stopped clock is restarted, with a fresh timestamp; a running clock is left
          // alone, so repeated input events don't disturb the count.
          if (SekundTimer.Enabled == false)
          {
            StartaKlockanTicks = DateTime.Now.Ticks;
            Start();
          }
        }
        else
        {
          Stop();
        }
        // The reset input is checked on every input change, so while it stays above ResetValue
        // each further change resets the time again.
        byte Reset = WB.getInData(ResetID, ResetPort);
        if (Reset > ResetValue)
        {
          // Hours are always 0 here; StartTidMinuter 2 and StartTidSekunder 30 give 150 seconds,
          // which is redrawn and sent at once.
          TotalTid = new TimeSpan(0, StartTidMinuter, StartTidSekunder);
          PrintTime();
          CalculateAndSendCurrentTimeToPort();
        }
      }
      catch (Exception ex)
      {
        WB.NotifyAboutError("VTTPortReset.WB_InChanged", ex.Message);
      }
    }

    /// <summary>
    /// Property för hämtning av status om handhavande av panelen är låst.
    /// </summary>
    public Boolean Locked
    {
      get
      {
        return cLocked;
      }
      set
      {
        cLocked = value;
      }
    }

    public byte IndataID
    {
      get
      {
        return cIndataID;
      }
      set
      {
        cIndataID = value;
      }
    }
    public byte IndataPort
    {
      get
      {
        return cIndataPort;
      }
      set
      {
        cIndataPort = value;
      }
    }
    public byte TriggValue
    {
      get
      {
        return cTriggValue;
      }
      set
      {
        cTriggValue = value;
      }
    }

    /// <summary>
    /// Property som avgör text på objektet.
    /// </summary>
    public override string Text
    {
      get
      {
        return cText.Text;
      }
      set
      {
        cText.Text = value;
      }
    }
    /// <summary>
    /// Property för tiden som klockan räknar neråt.
    /// </summary>
    public long StartTid
    {
      get
      {
        return cResetTid;
      }
      set
      {
        cResetTid = value;
      }
    }
    /// <summary>
    /// Property som avgõr riktng på klockan, dvs uppåt eller nedåt.
    /// Property = true innebär att klockan räknar uppåt.
    /// Property = false innebär att klockan räknar neråt.
    /// </summary>
    public Boolean IncCount
    {
      get
      {
        return cIncCount;
      }
      set
      {
        try
        {
          cIncCount = value;
          // Redraws so a change of direction shows at once, since count-down formats large and
          // negative times differently.
          PrintTime();
        }
        catch (Exception ex)
        {
          WB.NotifyAboutError("VTTPortReset.IncCount", ex.Message);
        }
      }
    }
    /// <summary>
    /// Property som anger om klockan kan nollställas eller ej.
    /// Property = true innebär att klockan kan nollställas.
    /// Property = false innebär att klockan ej kan nollställas.
    /// </summary>
    public Boolean CanReset
    {
      get
      {
        return cCanReset;
      }
      set
      {
        try
        {
          // Every child control is disposed and rebuilt, and the new labels start empty. Text,
          // font and colours take effect only if they are set after CanReset.
          if (cText2 != null)
          {
            cText2.Dispose();
          }
          if (cText != null)
          {
            cText.Dispose();
          }
          if (P_left != null)
          {
            P_left.Dispose();
          }
          if (P_right != null)
          {
            P_right.Dispose();
          }
          if (cResetImg != null)
          {
            cResetImg.Dispose();
          }

          cCanReset = value;

          cText2 = new Label();
          cText = new Label();

          // Bestäm om klockan skall vara kapabel att nollställas
          if (cCanReset)
          {
            // With reset, the labels go into P_left and the picture box into P_right; without it,
            // the labels sit directly on this panel and the two panels and picture box are not
            // rebuilt.
            P_left = new Panel();
            P_right = new Panel();
            P_left.Parent = this;
            P_right.Parent = this;
            this.Controls.Add(P_left);
            this.Controls.Add(P_right);
            cText2.Parent = P_left;
            cText.Parent = P_left;
            P_left.Controls.Add(cText2);
            P_left.Controls.Add(cText);

            cResetImg = new PictureBox();
            P_right.Controls.Add(cResetImg);
            cResetImg.SizeMode = PictureBoxSizeMode.CenterImage;
            cResetImg.Click += new System.EventHandler(cResetImg_Click);
          }
          else
          {
            this.Controls.Add(cText2);
            this.Controls.Add(cText);
            cText2.Parent = this;
            cText.Parent = this;
          }
          // Lays out the new controls at once instead of waiting for the next resize.
          ValueCountReset_Resize(this, EventArgs.Empty);
        }
        catch (Exception ex)
        {
          WB.NotifyAboutError("VTTPortReset.CanReset", ex.Message);
        }
      }
    }
    /// <summary>
    /// Property som ärver bakgrundsfärg på panelen från den underliggande Control och mofifierar den till
    /// att inkludera text och ikoner.
    /// </summary>
    public override Color BackColor
    {
      get
      {
        return base.BackColor;
      }
      set
      {
        try
        {
          base.BackColor = value;
          // P_left and P_right are built only in reset mode, hence the check.
          if (CanReset)
          {
            P_left.BackColor = value;
            P_right.BackColor = value;
          }
          cText2.BackColor = value;
          cText.BackColor = value;
          this.Invalidate();
        }
        catch (Exception ex)
        {
          WB.NotifyAboutError("VTTPortReset.BackColor", ex.Message);
        }
      }
    }
    /// <summary>
    /// Property som ärver fontfärg på panelen från den underliggande Control och mofifierar den till
    /// att inkludera text och ikoner.
    /// </summary>
    public override Color ForeColor
    {
      get
      {
        return base.ForeColor;
      }
      set
      {
        try
        {
          base.ForeColor = value;
          if (CanReset)
          {
            P_left.ForeColor = value;
            P_right.ForeColor = value;
          }
          cText2.ForeColor = value;
          cText.ForeColor = value;
          this.Invalidate();
        }
        catch (Exception ex)
        {
          WB.NotifyAboutError("VTTPortReset.ForeColor", ex.Message);
        }
      }
    }
    /// <summary>
    /// Startar klockan.
    /// </summary>
    /// <returns> Ingen retur </returns>
    public void Start()
    {
      // Start and Stop only switch the timer and leave StartaKlockanTicks alone. A caller that
      // starts a stopped clock should set the timestamp first, or the first tick adds all the time
      // since the stored one.
      SekundTimer.Enabled = true;
    }
    /// <summary>
    /// Stoppar klockan.
    /// </summary>
    /// <returns> Ingen retur </returns>
    public void Stop()
    {
      SekundTimer.Enabled = false;
    }

    /// <summary>
    /// Property för antal timmar som triggas för start av panelen
    /// </summary>
    public long TriggvalueTimmar
    {
      get
      {
        return cTriggvalueTimmar;
      }
      set
      {
        cTriggvalueTimmar = value;
      }
    }
    /// <summary>
    /// Property för antal minuter som triggas för start av panelen
    /// </summary>
    public long TriggvalueMinuter
    {
      get
      {
        return cTriggvalueMinuter;
      }
      set
      {
        cTriggvalueMinuter = value;
      }
    }
    /// <summary>
    /// Property för antal sekunder som triggas för start av panelen
    /// </summary>
    public long TriggvalueSekunder
    {
      get
      {
        return cTriggvalueSekunder;
      }
      set
      {
        cTriggvalueSekunder = value;
      }
    }
    /// <summary>
    /// Property som avgör om panelen skall trigga ett återkommande Lärm eller ej.
    /// </summary>
    public Boolean ReuccuringLarm
    {
      get
      {
        return cReuccuringLarm;
      }
      set
      {
        cReuccuringLarm = value;
      }
    }
    /// <summary>
    /// Property för hur tiden mellan larmen skall vara i sekunder.
    /// </summary>
    public int LarmIntervall
    {
      get
      {
        return cLarmIntervall / 1000;
      }
      set
      {
        // The value is stored in milliseconds but read back in seconds: setting 5 stores 5000 and
        // sets LarmTimer to 5000 ms. Zero and negative values are ignored.
        if (value > 0)
        {
          cLarmIntervall = value * 1000;  // sekunder till millisekunder
          LarmTimer.Interval = value * 1000;
        }
      }
    }
    public int Larmsida
    {
      get
      {
        return cLarmsida;
      }
      set
      {
        cLarmsida = value;
      }
    }
    public long TotalTidTicks
    {
      get
      {
        return TotalTid.Ticks;
      }
      set
      {
        try
        {
          // Lets the clock value be saved and restored as raw TimeSpan ticks; setting it redraws
          // and sends the new value.
          TotalTid = new TimeSpan(value);
          PrintTime();
          CalculateAndSendCurrentTimeToPort();
        }
        catch (Exception ex)
        {
          WB.NotifyAboutError("VTTPortReset.TotalTidTicks", ex.Message);
        }
      }
    }

    /// <summary>
    /// Shows the time as hours:minutes:seconds without zero padding, so 1 h 5 min 3 s appears as
    /// 1:5:3.
    /// </summary>
    public void PrintTime()
    {
      try
      {
        if (IncCount)
        {
          if (TotalTid.Hours > 100 || TotalTid.Hours < -100)
          {
            cText2.Text = TotalTid.Hours + "H";
          }

          cText2.Text = TotalTid.Hours.ToString() + ":" + TotalTid.Minutes.ToString() +
            ":" + TotalTid.Seconds.ToString();
        }
        else
        {
          // In count-down mode, beyond 100 hours in either direction only the hour count is shown,
          // such as 120H.
          if (TotalTid.Hours > 100 || TotalTid.Hours < -100)
          {
            cText2.Text = TotalTid.Hours.ToString() + "H";
          }
          else
          {
            // TimeSpan components share the sign of the whole span, so a negative time prints as a
            // minus sign followed by the absolute parts: -90 seconds has Minutes -1 and Seconds
            // -30 and shows as -0:1:30.
            if (TotalTid.Hours >= 0 && TotalTid.Minutes >= 0 && TotalTid.Seconds >= 0)
            {
              cText2.Text = TotalTid.Hours.ToString() + ":" + TotalTid.Minutes.ToString() +
              ":" + TotalTid.Seconds.ToString();
            }
            else
            {
              cText2.Text = "-" + Math.Abs(TotalTid.Hours).ToString() + ":" + Math.Abs(TotalTid.Minutes).ToString() +
              ":" + Math.Abs(TotalTid.Seconds).ToString();
            }
          }
        }
        // Update repaints the invalidated area right away instead of waiting for a later paint
        // message.
        this.Update();
      }
      catch (Exception ex)
      {
        WB.NotifyAboutError("VTTPortReset.PrintTime", ex.Message);
      }
    }

    public string ImgStr
    {
      get
      {
        return cImgStr;
      }
      set
      {
        try
        {
          // The image name is taken relative to the folder of the running assembly; if the file is
          // missing, only a message is shown and the old image stays.
          string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
          if (WB.FileExists(path + "\\" + value))
          {
            cImgStr = value;
            // cResetImg exists only once CanReset has been true; otherwise this access throws and
            // the error goes to NotifyAboutError.
            cResetImg.Image = new Bitmap(path + "\\" + value);
            ValueCountReset_Resize(this, EventArgs.Empty);
          }
          else
          {
            MessageBox.Show("Can not find the image: " + value);
          }
        }
        catch (Exception ex)
        {
          WB.NotifyAboutError("VTTPortReset.ImgStr", ex.Message);
        }
      }
    }
    private Image ResetImg
    {
      get
      {
        return cResetImg.Image;
      }
      set
      {
        try
        {
          cResetImg.Image = value;
        }
        catch (Exception ex)
        {
          WB.NotifyAboutError("VTTPortReset.ResetImg", ex.Message);
        }
      }
    }

    public System.Drawing.Font FontSettings
    {
      get
      {
        return cText.Font;
      }
      set
      {
        try
        {
          // Each label gets its own Font built from the given name, size and style, while the
          // getter returns the text label's font.
          cText2.Font = new System.Drawing.Font(value.Name, value.Size, value.Style);
          cText.Font = new System.Drawing.Font(value.Name, value.Size, value.Style);
          this.Invalidate();
        }
        catch (Exception ex)
        {
          WB.NotifyAboutError("VTTPortReset.Font", ex.Message);
        }
      }
    }

    protected void cResetImg_Click(object sender, System.EventArgs e)
    {
      try
      {
        // A click counts as watchdog activity even when the panel is locked.
        WB.updateWatchdog();
        if (!Locked)
        {
          // The same reset as the port reset: the clock is set to the configured start minutes and
          // seconds, then redrawn and sent.
          TotalTid = new TimeSpan(0, StartTidMinuter, StartTidSekunder);
          PrintTime();
          CalculateAndSendCurrentTimeToPort();
        }
        else
        {
          // When the panel is locked, the reset is refused and a LockedForm is shown instead.
          WB.lockedForm = new LockedForm();
          WB.lockedForm.Show();
        }
      }
      catch (Exception ex)
      {
        WB.NotifyAboutError("VTTPortReset.cResetImg_Click", ex.Message);
      }
    }
    private void InitializeComponent()
    {
    }

    private void ValueCountReset_Resize(object sender, EventArgs e)
    {
      try
      {
        if (cCanReset)
        {
          // The right panel is as wide as the reset image, or 60 pixels when there is none, and
          // the left panel takes the rest. With a width of 300 and no image, P_right starts at 240
          // and P_left is 240 wide.
          if (ResetImg != null)
          {
            P_right.Left = Convert.ToInt32(this.Width - ResetImg.Width);
            P_right.Width = cResetImg.Width;
          }
          else
          {
            P_right.Left = Convert.ToInt32(this.Width - 60);
            P_right.Width = 60;
          }
          P_right.Height = this.Height;
          P_left.Left = 0;
          P_left.Width = Convert.ToInt32(this.Width - P_right.Width);
          P_left.Height = this.Height;
          // 
          // cText2
          // 
          cText2.Left = 0;
          // The clock label takes the left 40% and the text label the other 60%; for a P_left 240
          // wide, that is 96 and 144.
          cText2.Width = Convert.ToInt32(P_left.Width * 0.4);
          // Top is a third of the height left over after the font size divided by WB.ScaleFactor:
          // a height of 60, size 12 and factor 1 give a top of 16.
          cText2.Top = Convert.ToInt32((P_left.Height - Convert.ToInt32(cText2.Font.Size * (1.0f / WB.ScaleFactor))) / 3);
          cText2.Height = this.Height - cText2.Top;
          cText2.TextAlign = System.Drawing.ContentAlignment.TopCenter;

          // 
          // cText
          // 
          cText.Left = Convert.ToInt32(P_left.Width * 0.4);
          cText.Width = Convert.ToInt32(P_left.Width * 0.6);
          cText.Top = Convert.ToInt32((P_left.Height - Convert.ToInt32(cText.Font.Size * (1.0f / WB.ScaleFactor))) / 3);
          cText.Height = this.Height - cText.Top;
          cText.TextAlign = System.Drawing.ContentAlignment.TopRight;

          if (cResetImg.Image != null)
          {
            cResetImg.Width = cResetImg.Image.Width;
            cResetImg.Height = P_right.Height;
          }
        }
        else
        {
          // 
          // cText2
          // 
          cText2.Left = 0;
          // Without a reset picture the whole panel is split 30% clock and 70% text.
          cText2.Width = Convert.ToInt32(this.Width * 0.3);
          cText2.Top = Convert.ToInt32((this.Height - Convert.ToInt32(cText2.Font.Size * (1.0f / WB.ScaleFactor))) / 3);
          cText2.Height = this.Height - cText2.Top;
          cText2.TextAlign = System.Drawing.ContentAlignment.TopCenter;

          // 
          // cText
          // 
          cText.Left = Convert.ToInt32(this.Width * 0.3);
          cText.Width = Convert.ToInt32(this.Width * 0.7);
          cText.Top = Convert.ToInt32((this.Height - Convert.ToInt32(cText.Font.Size * (1.0f / WB.ScaleFactor))) / 3);
          cText.Height = this.Height - cText.Top;
          cText.TextAlign = System.Drawing.ContentAlignment.TopRight;
        }
      }
      catch (Exception ex)
      {
        WB.NotifyAboutError("VTTPortReset.ValueCountReset_Resize", ex.Message);
      }
    }
    /// <summary>
    /// Eventmetod som räknar upp eller ner tiden vid varje tick i sekundtimern.
    /// </summary>
    /// <returns> Ingen retur </returns>
    public void SekundTimer_Tick(Object sender, EventArgs e)
    {
      try
      {
        WB.updateWatchdog();      // Skall köras en gång per sekund
        // Elapsed time is measured from the wall clock instead of assuming the 1000 ms interval,
        // and the timestamp moves forward so each span is counted only once.
        long NuvarandeTid = DateTime.Now.Ticks;
        long DeltaTid = NuvarandeTid - StartaKlockanTicks;
        StartaKlockanTicks = NuvarandeTid;

        TimeSpan DeltaSpan = new TimeSpan(DeltaTid);
        TimeSpan nyTotalTid = new TimeSpan();

        if (IncCount)
        {
          nyTotalTid = TotalTid + DeltaSpan;
          // TimeSpan.Seconds and Minutes are component parts within -59..59, so these limits
          // always hold and the time changes whenever TidsenhetUt is seconds or minutes. For any
          // other unit the clock stays still.
          switch (TidsenhetUt)
          {
            case (E_Tidienhet.E_SEKUNDER):
              if (nyTotalTid.Seconds < 255)
              {
                TotalTid += DeltaSpan;
              }
              break;
            case (E_Tidienhet.E_MINUTER):
              if (nyTotalTid.Minutes < 255)
              {
                TotalTid += DeltaSpan;
              }
              break;
          }
        }
        else
        {
          nyTotalTid = TotalTid - DeltaSpan;
          switch (TidsenhetUt)
          {
            case (E_Tidienhet.E_SEKUNDER):
              if (nyTotalTid.Seconds < 255)
              {
                TotalTid = nyTotalTid;
              }
              break;
            case (E_Tidienhet.E_MINUTER):
              if (nyTotalTid.Minutes < 255)
              {
                TotalTid = nyTotalTid;
              }
              break;
          }
        }

        // The new time is shown first, the alarm check then uses it, and finally it is sent to the
        // port.
        PrintTime();
        ChechIfLarmPageShouldTrigger();
        CalculateAndSendCurrentTimeToPort();
      }
      catch (Exception ex)
      {
        WB.NotifyAboutError("VTTReset.SekundTimer_Tick", ex.Message);
      }
    }

    private long TriggSekunder()
    {
      // Trigger time in seconds; 1 h, 2 min and 3 s give 3723.
      return TriggvalueTimmar * 3600 + TriggvalueMinuter * 60 + TriggvalueSekunder;
    }

    /// <summary>
    /// Opens the alarm page once when the time passes the trigger (up) or falls to it (down), and
    /// starts the repeat timer if one is configured. Both compare the total time with the trigger
    /// taken as one time.
    /// </summary>
    public void ChechIfLarmPageShouldTrigger()
    {
      try
      {
        // Nothing happens unless Larmsida names an existing window.
        if (Larmsida >= 0 && WB.P.getWindow(Larmsida) != null)
        {
          if (IncCount)
          {
            if (TotalTid.TotalSeconds >= TriggSekunder())
            {
              if (Larmsida >= 0 && WB.P.getWindow(Larmsida) != null)
              {
                if (isTriggerd == false)
                {
                  WB.P.ShowWindow(Larmsida);
                }
              }
              if (ReuccuringLarm == true && LarmIntervall > 0)
              {
                if (LarmTimer.Enabled == false)
                {
                  // Repeats only when ReuccuringLarm is set and LarmIntervall is positive; a
                  // repeat timer that is already running is left as it is, so its period keeps
                  // going.
                  LarmTimer.Enabled = true;
                }
              }
              isTriggerd = true;
            }
            else
            {
              // Leaving the condition clears the flag and stops the repeat timer, so the next
              // crossing opens the page again.
              isTriggerd = false;
              LarmTimer.Enabled = false;
            }
          }
          if (!IncCount)
          {
            // Count-down compares against whole seconds of TotalTid: with a trigger of 60, a time
            // of 60.7 s truncates to 60 and already fires.
            if (TriggSekunder() >= (long)TotalTid.TotalSeconds)
            {
              if (Larmsida >= 0 && WB.P.getWindow(Larmsida) != null)
              {
                if (isTriggerd == false)
                {
                  WB.P.ShowWindow(Larmsida);
                }
              }
              if (ReuccuringLarm == true && LarmIntervall > 0)
              {
                if (LarmTimer.Enabled == false)
                {
                  LarmTimer.Enabled = true;
                }
              }
              isTriggerd = true;
            }
            else
            {
              isTriggerd = false;
              LarmTimer.Enabled = false;
            }
          }
        }
      }
      catch (Exception ex)
      {
        WB.NotifyAboutError("VTTPortReset.ChechIfLarmPageShouldTrigger", ex.Message);
      }
    }

    /// <summary>
    /// Reopens the alarm page every LarmIntervall while the condition holds, in both count-up and
    /// count-down mode.
    /// </summary>
    private void LarmTimer_Tick(Object sender, EventArgs e)
    {
      try
      {
        // Unlike the per-second check, this shows the page on every tick regardless of isTriggerd,
        // and turns itself off once the condition no longer holds.
        if (Larmsida >= 0)
        {
          if (IncCount)
          {
            if (TotalTid.TotalSeconds >= TriggSekunder())
            {
              if (Larmsida >= 0 && WB.P.getWindow(Larmsida) != null)
              {
                WB.P.ShowWindow(Larmsida);
              }
              isTriggerd = true;
            }
            else
            {
              isTriggerd = false;
              LarmTimer.Enabled = false;
            }
          }
          if (!IncCount)
          {
            if (TriggSekunder() >= (long)TotalTid.TotalSeconds)
            {
              if (Larmsida >= 0 && WB.P.getWindow(Larmsida) != null)
              {
                WB.P.ShowWindow(Larmsida);
              }
              isTriggerd = true;
            }
            else
            {
              isTriggerd = false;
              LarmTimer.Enabled = false;
            }
          }
        }
      }
      catch (Exception ex)
      {
        WB.NotifyAboutError("VTTPortReset.ChechIfLarmPageShouldTrigger", ex.Message);
      }
    }
  }
}
