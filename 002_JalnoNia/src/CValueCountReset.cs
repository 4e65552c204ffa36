/*
 * A panel counter made of a value label and a caption, plus an optional reset picture on the
 * right. Each time the input from WB.getInData(IndataID, IndataPort) rises to TriggValue or above,
 * it adds Step, and the input must drop below TriggValue before it counts again. On the reset
 * picture, a short tap subtracts 1 and holding for two seconds sets the count to ResetValue.
 * Locked blocks both and opens a LockedForm instead. Every change of Antal runs the alarm check,
 * which shows window Larmsida when the count reaches TriggvalueLarmSida and, when recurring, shows
 * it again on LarmTimer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace JalnoNia
{
  public class CValueCountReset : Panel
  {
    private bool cLocked;
    /// <summary>
    /// cText2 shows the count and cText the caption; both are recreated each time CanReset is set.
    /// </summary>
    private Label cText2;
    private Label cText;
    private Panel P_left, P_right;
    private string cImgStr;
    private PictureBox cResetImg;
    private bool cCanReset;
    private long cAntal, cResetValue;
    private uint cStep;
    private Timer ResetTimer = new Timer();
    /// <summary>
    /// True after a count until the input falls below TriggValue again, so one rising edge gives
    /// exactly one increment.
    /// </summary>
    private bool WaitForNull;
    private WhiteBoard WB;
    private byte cIndataID, cIndataPort, cTriggValue;
    /// <summary>
    /// Set by ResetTimer_Tick so that the following mouse up skips its tap decrement.
    /// </summary>
    private bool ResetToZero;
    private Int64 cTriggvalueLarmSida;
    private bool cReuccuringLarm;
    private Int32 cLarmIntervall;
    private Int32 cLarmsida;
    /// <summary>
    /// Remembers that the alarm window was already shown for the current crossing of
    /// TriggvalueLarmSida.
    /// </summary>
    private bool isTriggerd;
    private Timer LarmTimer;


    public CValueCountReset(bool reset)
    {
      try
      {
        WB = WhiteBoard.GetInstance();

        InitializeComponent();

        this.Locked = false;
        // CanReset creates the labels and panels, so it must run before any property that touches
        // cText or cText2.
        this.CanReset = reset;
        this.Resize += new EventHandler(ValueCountReset_Resize);
        

        // Holding the reset picture for 2000 ms lets this timer fire once and reset the count.
        ResetTimer.Interval = 2000;
        ResetTimer.Enabled = false;
        ResetTimer.Tick += new EventHandler(ResetTimer_Tick);

        LarmTimer = new Timer();
        LarmTimer.Tick += new EventHandler(LarmTimer_Tick);
      }
      catch (System.Exception exc)
      {
        MessageBox.Show("VCR.VCR", exc.Message);
        WB.NotifyAboutError("VCR.VCR", exc.Message);
      }
    }

    /// <summary>
    /// Edge detection: with TriggValue 100 and inputs 50, 120, 130, 80, 110, the 120 counts, the
    /// 130 is ignored while waiting, the 80 re-arms, and the 110 counts again, giving two
    /// increments.
    /// </summary>
    private void WB_InChanged(bool[] nyIndataID)
    {
      try
      {
        StopWatch P = new StopWatch("VCR");

        P.Start();

        byte Value;
        Value = WB.getInData(cIndataID, cIndataPort);
        // Låt ramp falla tillbaks till noll
        if (WaitForNull)
        {
          if (Value < cTriggValue)
            WaitForNull = false;
        }
        // Öka då inmatningen stigit
        if (!WaitForNull)
        {
          if (Value >= cTriggValue)
          {
            this.Inc();
            WaitForNull = true;
          }
        }

        P.Stop();

        P = null;
      }
      catch (System.Exception exc)
      {
        WB.NotifyAboutError("VCR.WB_InChanged", exc.Message);
      }
    }

    public bool Locked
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

    /// <summary>
    /// Adds Step through the Antal setter, which also updates the label and runs the alarm check.
    /// </summary>
    public void Inc()
    {
      try
      {
        Antal = Antal + cStep;
        cText2.Text = Convert.ToString(Antal);
      }
      catch (System.Exception exc)
      {
        WB.NotifyAboutError("VCR.Inc",exc.Message);
      }
    }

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
        try
        {
          // The counter subscribes to input changes only here, so it reacts to the input only
          // after TriggValue has been set.
          cTriggValue = value;
          // Any earlier subscription is removed first, so setting TriggValue again keeps a single
          // handler.
          WB.COM.InDataChanged -= new EventInDataChanged(WB_InChanged);
          WB.COM.InDataChanged += new EventInDataChanged(WB_InChanged);
        }
        catch (System.Exception exc)
        {
          WB.NotifyAboutError("VCR.TriggValue", exc.Message);
        }
      }
    }

    public long ResetValue
    {
      get
      {
        return cResetValue;
      }
      set
      {
        try
        {
          cResetValue = value;
          // Shows ResetValue in the count label without changing Antal, so the label differs from
          // Antal until Antal next changes.
          cText2.Text = Convert.ToString(cResetValue);
        }
        catch (System.Exception exc)
        {
          WB.NotifyAboutError("VCR.ResetValue",exc.Message);
        }
      }
    }

    public long Antal
    {
      get
      {
        return cAntal;
      }
      set
      {
        try
        {
          this.cAntal = value;
          cText2.Text = Convert.ToString(cAntal);
          
          // Every path that changes the count, including the tap decrement and the hold reset,
          // goes through this check.
          this.ChechIfLarmPageShouldTrigger();
        }
        catch (System.Exception exc)
        {
          WB.NotifyAboutError("VCR.Antal",exc.Message);
        }
      }
    }

    public uint Step
    {
      get
      {
        return cStep;
      }
      set
      {
        cStep = value;
      }
    }

    /// <summary>
    /// Disposes any existing labels, panels and reset picture, then rebuilds them. In reset mode
    /// the labels sit in P_left and a centred PictureBox sits in P_right; otherwise the labels sit
    /// directly on this panel. Text and fonts set earlier on the old labels are not carried over,
    /// so set them afterwards.
    /// </summary>
    public bool CanReset
    {
      get
      {
        return cCanReset;
      }
      set
      {
        try
        {

          if (cText2 != null)
            cText2.Dispose();
          if (cText != null)
            cText.Dispose();
          if (P_left != null)
            P_left.Dispose();
          if (P_right != null)
            P_right.Dispose();
          if (cResetImg != null)
            cResetImg.Dispose();


          cCanReset = value;
          cText2 = new Label();
          cText = new Label();

          if (cCanReset)
          {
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
            cResetImg.Parent = P_right;
            cResetImg.SizeMode = PictureBoxSizeMode.CenterImage;
          }
          else
          {
            this.Controls.Add(cText2);
            this.Controls.Add(cText);
            cText2.Parent = this;
            cText.Parent = this;
          }
          ValueCountReset_Resize(this, EventArgs.Empty);
        }
        catch (System.Exception exc)
        {
          WB.NotifyAboutError("VCR.CanReset", exc.Message);
        }
      }
    }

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

          // The side panels are only in use in reset mode; otherwise only the labels are
          // recoloured.
          if (this.CanReset == true)
          {
            P_left.BackColor = value;
            P_right.BackColor = value;
          }
          cText2.BackColor = value;
          cText.BackColor = value;
          this.Invalidate();
        }
        catch (System.Exception exc)
        {
          WB.NotifyAboutError("VCR.BackColor",exc.Message);
        }
      }
    }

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

          if (this.CanReset == true)
          {
            P_left.ForeColor = value;
            P_right.ForeColor = value;
          }
          cText2.ForeColor = value;
          cText.ForeColor = value;
          this.Invalidate();
        }
        catch (System.Exception exc)
        {
          WB.NotifyAboutError("VCR.ForeColor",exc.Message);
        }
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
          // Kolla upp var programmets .exe fil existerar
          string AppPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
          // Loads the image from the executable's directory into the reset PictureBox and attaches
          // the press handlers to it, so the reset picture reacts only after ImgStr has been set
          // in reset mode.
          if (WB.FileExists(AppPath + "\\" + value))
          {
            cImgStr = value;
            cResetImg.Image = new Bitmap(AppPath + "\\" + value);
            cResetImg.MouseDown += new MouseEventHandler(cResetImg_MouseDown);
            cResetImg.MouseUp += new MouseEventHandler(cResetImg_MouseUp);
            ValueCountReset_Resize(this, EventArgs.Empty);
          }
          else
          {
            MessageBox.Show("Can not find the image: " + value);
          }
        }
        catch (System.Exception exc)
        {
          WB.NotifyAboutError("VCR.ImgStr",exc.Message);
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
        catch (System.Exception exc)
        {
          WB.NotifyAboutError("VCR.ResetImg",exc.Message);
        }
      }
    }

    public Font FontSettings
    {
      get
      {
        return cText.Font;
      }
      set
      {
        try
        {
          // Each label gets its own Font built from the given name, size and style; the getter
          // returns the caption's font.
          cText2.Font = new Font(value.Name, value.Size, value.Style);
          cText.Font = new Font(value.Name, value.Size, value.Style);
          this.Invalidate();
        }
        catch (System.Exception exc)
        {
          WB.NotifyAboutError("VCR.Font",exc.Message);
        }
      }
    }

    /// <summary>
    /// Count at which the alarm fires; ChechIfLarmPageShouldTrigger ignores it when it is 0 or
    /// less.
    /// </summary>
    public Int64 TriggvalueLarmSida
    {
      get
      {
        return cTriggvalueLarmSida;
      }
      set
      {
        cTriggvalueLarmSida = value;
      }
    }

    public bool ReuccuringLarm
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

    public int LarmIntervall
    {
      get
      {
        return cLarmIntervall;
      }
      set
      {
        // Given in seconds and stored in milliseconds, so 5 becomes 5000 and the getter then
        // returns 5000. Zero or negative values are ignored and the previous interval is kept.
        if(value > 0)
        {
          cLarmIntervall = value * 1000;
          LarmTimer.Interval = value * 1000;
        }
      }
    }

    /// <summary>
    /// Window number to show; a negative value disables both alarm checks.
    /// </summary>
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


    private void InitializeComponent()
    {
    }

    /// <summary>
    /// Lays out the children. In reset mode P_right takes the reset picture's width (60 when there
    /// is no picture box) and P_left takes the rest, split 40/60 between count and caption;
    /// otherwise the split is 30/70 over the whole panel.
    /// </summary>
    private void ValueCountReset_Resize(object sender, EventArgs e)
    {
      try
      {
        if (cCanReset)
        {
          if (cResetImg != null)
          {
            P_right.Left = Convert.ToInt32(this.Width - cResetImg.Width);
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

          cText2.Left = 0;
          cText2.Width = Convert.ToInt32(P_left.Width * 0.4);
          // Top is a third of the height left after the font size scaled by 1/ScaleFactor; for
          // height 60, size 12 and ScaleFactor 1, it gives (60 - 12) / 3 = 16 and a label height
          // of 44.
          cText2.Top = Convert.ToInt32((P_left.Height -
            Convert.ToInt32(cText2.Font.Size * (1 / WB.ScaleFactor))) / 3);
          cText2.Height = this.Height - cText2.Top;
          cText2.TextAlign = ContentAlignment.TopCenter;

          cText.Left = Convert.ToInt32(P_left.Width * 0.4);
          cText.Width = Convert.ToInt32(P_left.Width * 0.6);
          cText.Top = Convert.ToInt32((P_left.Height -
            Convert.ToInt32(cText.Font.Size * (1 / WB.ScaleFactor))) / 3);
          cText.Height = this.Height - cText.Top;
          cText.TextAlign = ContentAlignment.TopRight;

          if (cResetImg.Image != null)
          {
            cResetImg.Width = cResetImg.Image.Width;
            cResetImg.Height = P_right.Height;
          }

        }
        else
        {
          cText2.Left = 0;
          cText2.Width = Convert.ToInt32(this.Width * 0.3);
          cText2.Top = Convert.ToInt32((this.Height -
            Convert.ToInt32(cText2.Font.Size * (1 / WB.ScaleFactor))) / 3);
          cText2.Height = this.Height - cText2.Top;
          cText2.TextAlign = ContentAlignment.TopCenter;

          cText.Left = Convert.ToInt32(this.Width * 0.3);
          cText.Height = this.Height;
          cText.Width = Convert.ToInt32(this.Width * 0.7);
          cText.Top = Convert.ToInt32((this.Height -
            Convert.ToInt32(cText.Font.Size * (1 / WB.ScaleFactor))) / 3);
          cText.Height = this.Height - cText.Top;
          cText.TextAlign = ContentAlignment.TopRight;
        }

      }
      catch (System.Exception exc)
      {
        WB.NotifyAboutError("VCR.ValueCountReset_Resize",exc.Message);
      }
    }

    /// <summary>
    /// When unlocked, a press starts the two-second ResetTimer; when locked, it opens a new
    /// LockedForm and stores it in WB.lockedForm.
    /// </summary>
    private void cResetImg_MouseDown(object sender, MouseEventArgs e)
    {
      try
      {
        WB.updateWatchdog();
        if (this.Locked == false)
        {
          ResetTimer.Enabled = true;
        }
        else
        {
          WB.lockedForm = new LockedForm();
          WB.lockedForm.Show();
        }
      }
      catch (System.Exception exc)
      {
        WB.NotifyAboutError("VCR.cResetImg_MouseDown",exc.Message);
      }
    }

    private void cResetImg_MouseUp(object sender, MouseEventArgs e)
    {
      try
      {
        WB.updateWatchdog();
        ResetTimer.Enabled = false;
        // A release before the timer fired counts as a tap and subtracts 1, so 7 becomes 6. After
        // a hold reset, ResetToZero is true and the count stays at ResetValue.
        if (ResetToZero == false && this.Locked == false)
        {
          this.Antal = this.Antal - 1;
          cText2.Text = Convert.ToString(Antal);
        }
        ResetToZero = false;
      }
      catch (System.Exception exc)
      {
        WB.NotifyAboutError("VCR.cResetImg_MouseUp",exc.Message);
      }
    }

    private void ResetTimer_Tick(object sender, EventArgs e)
    {
      try
      {
        if (this.Locked == false)
        {
          Antal = ResetValue;
          cText2.Text = Convert.ToString(Antal);
          // Disabling itself makes the timer fire only once per press.
          ResetTimer.Enabled = false;
          ResetToZero = true;
        }
      }
      catch (System.Exception exc)
      {
        WB.NotifyAboutError("VCR.ResetTimer_Tick",exc.Message);
      }
    }

    /// <summary>
    /// Shows the alarm window only on the first check at or above the threshold. For threshold 10,
    /// counts 9, 10, 11 show it once at 10, and a drop below clears isTriggerd and stops LarmTimer
    /// so that the next rise shows it again. LarmTimer starts only when ReuccuringLarm is set and
    /// the interval is positive.
    /// </summary>
    public void ChechIfLarmPageShouldTrigger()
    {
      try
      {
        if (this.Larmsida >= 0)
        {
          if (this.Antal >= this.TriggvalueLarmSida && this.TriggvalueLarmSida > 0)
          {
            if (Larmsida >= 0 && WB.P.getWindow(Larmsida) != null)
            {
              if (!isTriggerd)
                WB.P.ShowWindow(Larmsida);
            }
            if (this.ReuccuringLarm == true && this.LarmIntervall > 0)
            {
              if (!LarmTimer.Enabled)
                LarmTimer.Enabled = true;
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
      catch (System.Exception exc)
      {
        MessageBox.Show("VCR.ChechIfLarmPageShouldTrigger", exc.Message);
        WB.NotifyAboutError("VCR.ChechIfLarmPageShouldTrigger",exc.Message);
      }
    }

    /// <summary>
    /// Called by LarmTimer. It shows the window on every call while the count is at or above the
    /// threshold, without the isTriggerd or positive-threshold conditions of the check above.
    /// </summary>
    public void ChechIfLarmPageShouldTrigger_ShowDirect()
    {
      try
      {
        if (this.Larmsida >= 0)
        {
          if (this.Antal >= this.TriggvalueLarmSida)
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
      catch (System.Exception exc)
      {
        WB.NotifyAboutError("VCR.ChechIfLarmPageShouldTrigger_ShowDirect", exc.Message);
      }
    }

    private void LarmTimer_Tick(object sender, EventArgs e)
    {
      try
      {
        this.ChechIfLarmPageShouldTrigger_ShowDirect();
      }
      catch (System.Exception exc)
      {
        WB.NotifyAboutError("VCR.LarmTimer_Tick", exc.Message);
      }
    }
  }
}
