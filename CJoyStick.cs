/*
 * Turns drags on a two-axis touch panel into a pair of bytes sent through the shared WhiteBoard. A
 * docked background PictureBox and a marker PictureBox on top both take mouse input. A left-button
 * drag moves the marker and maps its position onto the X and Y limits, optionally inverted. The
 * X_Value and Y_Value setters clamp each result and pass it to WB.SetDataToSend with that axis's
 * ID and port, and on release with ReturnToCenter both axes go back to their midpoints.
 * setNewXYValues maps a position the same way for outside callers and then raises DataUpdated.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace JalnoNia
{
    public class CJoyStick : Panel
    {
        /// <summary>
        /// When true, drags leave the values unchanged and open the shared LockedForm instead.
        /// </summary>
        private bool cLocked;
        public bool isPressed = false;
        /// <summary>
        /// Each axis sends to its own ID and port pair, and setting an ID also calls WB.setAktivaUt
        /// for it.
        /// </summary>
        private byte cX_NedtrycktID;
        private byte cX_NedtrycktPort;

        private byte cY_NedtrycktID;
        private byte cY_NedtrycktPort;

        /// <summary>
        /// Inclusive axis limits. Values go out through a byte cast, which keeps only the low eight
        /// bits of an int.
        /// </summary>
        private int cX_BitMin;
        private int cX_BitMax;
        /// <summary>
        /// Holds the number last given to X_Value, unclamped; only the sent byte is clamped.
        /// </summary>
        private int cX_Value;
        private int cY_BitMin;
        private int cY_BitMax;
        private int cY_Value;

        private string cImgMarkerStr;
        private PictureBox cMarker;
        /// <summary>
        /// Created with a 50 ms interval but not enabled here, and each drag switches it off.
        /// </summary>
        private Timer ReturnToCenterTimer;
        private SolidBrush redBrush;

        private string cImgBackgroundStr;
        private PictureBox cBackground;
        public Image cTmp;
        
        private WhiteBoard WB;

        /// <summary>
        /// Raised by setNewXYValues after both axes are set. The mouse handlers do not raise it.
        /// </summary>
        public event ChangedEventHandler DataUpdated;

        /// <summary>
        /// Public and virtual, so a subclass can override how the event is raised. The null check
        /// skips raising when nobody subscribes.
        /// </summary>
        public virtual void OnDataUpdated(EventArgs e)
        {

            if (DataUpdated != null)
                DataUpdated(this, e);
        }

        private bool cReturnToCenter;
        /// <summary>
        /// FreeClick lets drags on the background move the marker. Drags that start on the marker
        /// itself work whether or not it is set.
        /// </summary>
        private bool cFreeClick;

        /// <summary>
        /// InvertX makes the left edge give X_BitMax. InvertY makes the top edge give Y_BitMin.
        /// Only the mouse handlers apply them; setNewXYValues does not.
        /// </summary>
        public bool InvertX;
        public bool InvertY;
        /// <summary>
        /// Builds the two picture boxes and wires their mouse events. Any failure is reported
        /// through the WhiteBoard, and the control is registered with TouchPad either way.
        /// </summary>
        public CJoyStick()
        {
            InitializeComponent();
            WB = WhiteBoard.GetInstance();
            try
            {
                cBackground = new PictureBox();
                cBackground.SizeMode = PictureBoxSizeMode.StretchImage;
                // Docked to fill the panel, so its mouse coordinates are already panel
                // coordinates.
                cBackground.Dock = DockStyle.Fill;
                this.Controls.Add(cBackground);
                cBackground.MouseUp += new MouseEventHandler(cBackground_MouseUp);
                cBackground.MouseMove += new MouseEventHandler(cBackground_MouseMove);
                cBackground.MouseDown += new MouseEventHandler(cBackground_MouseDown);



                cMarker = new PictureBox();
                this.Controls.Add(cMarker);
                // Added after the background and brought to the front, so it draws over it and
                // receives presses on top of it.
                cMarker.BringToFront();
                cMarker.SizeMode = PictureBoxSizeMode.CenterImage;
                cMarker.MouseUp += new MouseEventHandler(Marker_MouseUp);

                cMarker.MouseMove += new MouseEventHandler(cMarker_MouseMove);
                cMarker.MouseDown += new MouseEventHandler(cMarker_MouseDown);

                ReturnToCenterTimer = new Timer();
                ReturnToCenterTimer.Interval = 50;
                ReturnToCenterTimer.Tick += new EventHandler(ReturnToCenterTimer_Tick);

                redBrush = new SolidBrush(Color.Red);
                JoyStick_Resize(this, EventArgs.Empty);
                this.Resize += new EventHandler(JoyStick_Resize);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("JoyStick.JoyStick", ex.Message);
            }

            TouchPad.RegisterControls(this);
        }

        #region Propertys
        public bool Locked
        {
            get { return cLocked; }
            set
            {
                cLocked = value;
            }
        }


        public byte X_NedtrycktID
        {
            get { return this.cX_NedtrycktID; }
            set
            {
                try
                {
                    this.cX_NedtrycktID = value;
                    // The output with this ID is marked active in the WhiteBoard as soon as the ID
                    // is assigned.
                    WB.setAktivaUt(cX_NedtrycktID, true);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("JoyStick.X_NedtrycktID", ex.Message);
                }
            }
        }

        public byte X_NedtrycktPort
        {
            get { return this.cX_NedtrycktPort; }
            set { this.cX_NedtrycktPort = value; }
        }

        public int X_BitMin
        {
            get { return this.cX_BitMin; }
            set { this.cX_BitMin = value; }
        }

        public int X_BitMax
        {
            get { return this.cX_BitMax; }
            set { this.cX_BitMax = value; }
        }
        public int X_Value
        {
            get { return this.cX_Value; }
            set
            {
                try
                {
                    this.cX_Value = value;
                    // Example with limits 10..200: 5 sends 10, 250 sends 200 and 120 sends 120.
                    // cX_Value keeps the given number in each case.
                    if (value < X_BitMin)
                        WB.SetDataToSend(cX_NedtrycktID, cX_NedtrycktPort, (byte)X_BitMin);
                    if (value > X_BitMax)
                        WB.SetDataToSend(cX_NedtrycktID, cX_NedtrycktPort, (byte)X_BitMax);
                    if (value >= X_BitMin && value <= X_BitMax)
                        WB.SetDataToSend(cX_NedtrycktID, cX_NedtrycktPort, (byte)cX_Value);
                    
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("JoyStick.X_Value", ex.Message);
                }
            }
        }

        public byte Y_NedtrycktID
        {
            get { return this.cY_NedtrycktID; }
            set
            {
                try
                {
                    this.cY_NedtrycktID = value;
                    this.WB.setAktivaUt(cY_NedtrycktID, true);

                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("JoyStick.Y_NedtrycktID", ex.Message);
                }
            }
        }

        public byte Y_NedtrycktPort
        {
            get { return this.cY_NedtrycktPort; }
            set { this.cY_NedtrycktPort = value; }
        }
        public int Y_BitMin
        {
            get { return this.cY_BitMin; }
            set { this.cY_BitMin = value; }
        }

        public int Y_BitMax
        {
            get { return this.cY_BitMax; }
            set { this.cY_BitMax = value; }
        }

        public int Y_Value
        {
            get { return this.cY_Value; }
            set
            {
                try
                {
                    this.cY_Value = value;

                    // Same clamping as X_Value, using the Y ID and port.
                    if (value < Y_BitMin)
                        WB.SetDataToSend(cY_NedtrycktID, cY_NedtrycktPort, (byte)Y_BitMin);
                    if (value > Y_BitMax)
                        WB.SetDataToSend(cY_NedtrycktID, cY_NedtrycktPort, (byte)Y_BitMax);
                    if (value >= Y_BitMin && value <= Y_BitMax)
                        WB.SetDataToSend(cY_NedtrycktID, cY_NedtrycktPort, (byte)cY_Value);
                    
            
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("JoyStick.Y_Value", ex.Message);
                }
            }
        }

        /// <summary>
        /// Maps a position in control coordinates to axis values. X grows from left to right. Y is
        /// flipped so that the bottom gives the lower limit and the top gives the upper limit. Positions outside
        /// the panel snap to the limits.
        /// </summary>
        public void setNewXYValues(int screenPosX, int screenPosY)
        {
            try
            {
                // These are only defaults for the branches that assign nothing. The division is an
                // integer one, so for a span of 0..255 this gives 127 + 0.5, rounded to the even 128.
                int tmpBitX = Convert.ToInt32((X_BitMax - X_BitMin) / 2 + 0.5);
                int tmpBitY = Convert.ToInt32((Y_BitMax - Y_BitMin) / 2 + 0.5);

                int tmpScreenXPos, tmpScreenYPos;
                // Example with Width 200 and limits 0..255: x 50 gives a relation of 0.25, and
                // 63.75 + 0.5 truncates to 64. When BitMax is not above BitMin, the axis stays at
                // BitMax.
                if (screenPosX >= 0 && screenPosX <= Width)
                {
                    tmpScreenXPos = screenPosX;

                    float relationX = (float)tmpScreenXPos / (float)Width;
                    if (X_BitMax > X_BitMin)
                        tmpBitX = X_BitMin + (int)((relationX) * (X_BitMax - X_BitMin) + 0.5);
                    else
                        tmpBitX = X_BitMax;

                }
                else if (screenPosX < 0)
                    tmpBitX = X_BitMin;
                else if (screenPosX > Width)
                    tmpBitX = X_BitMax;

                // Screen y grows downward, so it is measured up from the bottom. With Height 100,
                // y 25 becomes 75, a relation of 0.75, and 191 for limits 0..255.
                if (screenPosY >= 0 && screenPosY <= Height)
                {
                    tmpScreenYPos = Height - screenPosY;

                    float relationY = (float)tmpScreenYPos / (float)Height;
                    if (Y_BitMax > Y_BitMin)
                        tmpBitY = Y_BitMin + (int)((relationY) * (Y_BitMax - Y_BitMin) + 0.5);
                    else
                        tmpBitY = Y_BitMax;

                }
                else if (screenPosY < 0)
                    tmpBitY = Y_BitMax;
                else if (screenPosY > Height)
                    tmpBitY = Y_BitMin;

                // Going through the properties rather than the fields clamps and sends both bytes
                // before subscribers hear of the change.
                X_Value = tmpBitX;
                Y_Value = tmpBitY;

                OnDataUpdated(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("JoyStick.setNewXYValues", ex.Message);
            }

        }

        public bool FreeClick
        {
            get { return cFreeClick; }
            set
            {
                cFreeClick = value;
            }
        }

        public bool ReturnToCenter
        {
            get { return cReturnToCenter; }
            set
            {
                cReturnToCenter = value;
            }
        }


        public string ImgBackgroundStr
        {
            get { return cImgBackgroundStr; }
            set
            {
                try
                {
                    string AppPath = System.IO.Path.GetDirectoryName(
                       System.Reflection.Assembly.GetExecutingAssembly().
                       GetModules()[0].FullyQualifiedName);
                    // A missing file only shows a message box and leaves the previous image in
                    // place.
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        this.cImgBackgroundStr = value;
                        this.cBackground.Image = new Bitmap(AppPath + "\\" + value);
                        // Both image setters recentre the marker using its current size, so its
                        // position is right whichever is set last, as long as the panel size is
                        // final. Example: Height 200 and a 30-pixel marker give Top 85.
                        cMarker.Top = Convert.ToInt32(Height / 2 - cMarker.Height / 2);
                        cMarker.Left = Convert.ToInt32(Width / 2 - cMarker.Width / 2);
                    }
                    else
                        MessageBox.Show("Joystick - Can not find the image: " + value);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("JoyStick.ImgBackgroundStr", ex.Message);
                }
            }
        }

        public string ImgMarkerStr
        {
            get { return cImgMarkerStr; }
            set
            {
                try
                {
                    string AppPath = System.IO.Path.GetDirectoryName(
                        System.Reflection.Assembly.GetExecutingAssembly().
                        GetModules()[0].FullyQualifiedName);
                    if (WB.FileExists(AppPath + "\\" + value))
                    {
                        this.cImgMarkerStr = value;

                        cMarker.Image = new Bitmap(AppPath + "\\" + value);

                        // The marker box takes the image's own size, and the centring below
                        // depends on it.
                        cMarker.Width = cMarker.Image.Width;
                        cMarker.Height = cMarker.Image.Height;
                        cMarker.Top = Convert.ToInt32(Height / 2 - cMarker.Height / 2);
                        cMarker.Left = Convert.ToInt32(Width / 2 - cMarker.Width / 2);

                    }
                    else
                        MessageBox.Show("Joystick - Can not find the image: " + value);
                }
                catch (Exception ex)
                {
                    WB.NotifyAboutError("JoyStick.ImgMarkerStr", ex.Message);
                }
            }
        }
    #endregion

        private void InitializeComponent()
        {

        }
        private void JoyStick_Resize(object sender, EventArgs e)
        {
        }

        #region Events

        private void cBackground_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Reports the GUI as alive on every move, even when no button is pressed.
                if (WB.COM.WatchDog != null)
                    WB.COM.WatchDog.GUI_IS_ALIVE();
                if (e.Button == MouseButtons.Left)
                {
                    if (Locked)
                    {
                        // A move while locked shows a LockedForm, creating a new one only when
                        // none is open in WB.lockedForm.
                        if (WB.lockedForm == null || WB.lockedForm.IsDisposed)
                        {
                            WB.lockedForm = new LockedForm();
                            WB.lockedForm.Show();
                        }
                    }
                    else
                        if (FreeClick)
                        {
                            // Keeps the return timer off while dragging.
                            ReturnToCenterTimer.Enabled = false;

                            // The marker centre is clamped to 0..Width and 0..Height, so a pointer
                            // past an edge leaves the marker centred on that edge.
                            if (e.X < 0)
                                cMarker.Left = Convert.ToInt32(-(cMarker.Width / 2));
                            else
                                cMarker.Left = Convert.ToInt32(Math.Min(e.X, this.Width) - cMarker.Width / 2);
                            
                            if (e.Y < 0)
                                cMarker.Top = Convert.ToInt32(-(cMarker.Height / 2));
                            else
                                cMarker.Top = Convert.ToInt32(Math.Min(e.Y, this.Height) - cMarker.Height / 2);
                            
                            // The value uses the raw pointer position, not the clamped marker. A
                            // pointer past the right or bottom edge therefore gives a number
                            // beyond the limit, which the setters clamp when sending.
                            int MarkerPosX = e.X;
                            int MarkerPosY = e.Y;

                            // Units per pixel. It stays 0 for a zero-size panel, which pins each
                            // axis to the limit at its starting edge.
                            float TmpValX = 0f;
                            if (Width > 0)
                                TmpValX = (float)(X_BitMax - X_BitMin) / (float)(Width);
                            float TmpValY = 0f;
                            if (Height > 0)
                                TmpValY = (float)(Y_BitMax - Y_BitMin) / (float)(Height);

                            // Example with limits 0..255 and Width 200: 1.275 units per pixel, so
                            // x 100 gives 127.5, which Convert.ToInt32 rounds to the even 128.
                            // InvertX computes 255 − 127.5 and also gets 128.
                            if (InvertX)
                            {
                                if (MarkerPosX < 0)
                                X_Value = X_BitMax; 
                                else
                                    X_Value = Convert.ToInt32(X_BitMax - (TmpValX * MarkerPosX));
                                     
                            }
                            else
                            {
                                if (MarkerPosX < 0)
                                    X_Value = X_BitMin; 
                                else
                                    X_Value = Convert.ToInt32(X_BitMin + (TmpValX * MarkerPosX));
                                     
                            }
                            if (InvertY)
                            {
                                if (MarkerPosY < 0)
                                    Y_Value = Y_BitMin; 
                                else
                                    Y_Value = Convert.ToInt32(Y_BitMin + (TmpValY * MarkerPosY));
                                
                                    
                            }
                            else
                            {
                                // Without InvertY, the top edge gives Y_BitMax and the bottom
                                // gives Y_BitMin, as in setNewXYValues.
                                if (MarkerPosY < 0)
                                    Y_Value = Y_BitMax;
                                else
                                    Y_Value = Convert.ToInt32(Y_BitMax - (TmpValY * MarkerPosY));
                                    
                            }
                            this.Refresh();
                            if (WB.COM.WatchDog != null)
                                WB.COM.WatchDog.GUI_IS_ALIVE();
                            // Holds the UI thread 30 ms after each handled move, after the
                            // watchdog report.
                            System.Threading.Thread.Sleep(30);
                        }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("JoyStick.cBackground_MouseMove", ex.Message);
            }

        }

        private void cBackground_MouseDown(object sender, MouseEventArgs e)
        {
            // A press is handled as a move, so a tap alone sets the values.
            cBackground_MouseMove(sender, e);
        }

        private void cBackground_MouseUp(object sender, MouseEventArgs e)
        {
            if (ReturnToCenter)
            {
                // Recentres the marker and sends each axis's midpoint by integer division, so
                // limits 0..255 give 127.
                cMarker.Top = Convert.ToInt32(Height / 2 - cMarker.Height / 2);
                cMarker.Left = Convert.ToInt32(Width / 2 - cMarker.Width / 2);

                int MarkerPosX = Convert.ToInt32(cMarker.Left + cMarker.Width / 2);
                int MarkerPosY = Convert.ToInt32(cMarker.Top + cMarker.Height / 2);

                X_Value = (X_BitMax + X_BitMin) / 2;
                Y_Value = (Y_BitMax + Y_BitMin) / 2;
                
                this.Refresh();
            }
        }

        private void Marker_MouseUp(object sender, MouseEventArgs e)
        {
            // Same handling as cBackground_MouseUp, for a release over the marker.
            if (ReturnToCenter)
            {
                cMarker.Top = Convert.ToInt32(Height / 2 - cMarker.Height / 2);
                cMarker.Left = Convert.ToInt32(Width / 2 - cMarker.Width / 2);

                int MarkerPosX = Convert.ToInt32(cMarker.Left + cMarker.Width / 2);
                int MarkerPosY = Convert.ToInt32(cMarker.Top + cMarker.Height / 2);

                X_Value = (X_BitMax + X_BitMin) / 2;
                Y_Value = (Y_BitMax + Y_BitMin) / 2;

                this.Refresh();
            }
        }

        private void cMarker_MouseDown(object sender, MouseEventArgs e)
        {
            // A press on the marker is handled as a move, as on the background.
            cMarker_MouseMove(sender, e);
        }

        private void cMarker_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (WB.COM.WatchDog != null)
                    WB.COM.WatchDog.GUI_IS_ALIVE();
                if (e.Button == MouseButtons.Left)
                {
                    if (Locked)
                    {
                        // Uses the same shared LockedForm handling as the background handler.
                        if (WB.lockedForm == null || WB.lockedForm.IsDisposed)
                        {
                            WB.lockedForm = new LockedForm();
                            WB.lockedForm.Show();
                        }
                    }
                    else
                    {
                        ReturnToCenterTimer.Enabled = false;
                        // Coordinates here are relative to the marker, so adding its Left and Top
                        // converts them to panel coordinates. tmpTop holds the panel X and tmpLeft
                        // the panel Y.
                        int tmpTop = e.X + cMarker.Left;
                        int tmpLeft = e.Y + cMarker.Top;

                        
                        // Clamped as in the background handler, so the marker centre stays inside
                        // the panel.
                        if (tmpTop < 0)
                            cMarker.Left = Convert.ToInt32(-(cMarker.Width / 2));
                        else
                            cMarker.Left = Convert.ToInt32(Math.Min(tmpTop, this.Width) - cMarker.Width / 2);

                        if (tmpLeft < 0)
                                cMarker.Top = Convert.ToInt32(-(cMarker.Height / 2));
                        else
                            cMarker.Top = Convert.ToInt32(Math.Min(tmpLeft, this.Height) - cMarker.Height / 2);

                        
                       

                        // Unlike the background handler, values come from the clamped marker
                        // centre, which equals the pointer limited to 0..Width and 0..Height. The
                        // results stay within the limits when BitMax is above BitMin.
                        int MarkerPosX = cMarker.Left + cMarker.Width / 2;
                        int MarkerPosY = cMarker.Top + cMarker.Height / 2;
                        
                        float TmpValX = 0f;
                        if (Width > 0)
                            TmpValX = (float)(X_BitMax - X_BitMin) / (float)(Width);
                        float TmpValY = 0f;
                        if (Height > 0)
                            TmpValY = (float)(Y_BitMax - Y_BitMin) / (float)(Height);
                        
                        // The product is rounded on its own before the limit is added or
                        // subtracted. For example, 1.275 × 101 = 128.775 becomes 129.
                        if (InvertX)
                        {
                            if (MarkerPosX < 0)
                                X_Value = X_BitMax;
                            else
                                X_Value = Convert.ToInt32(X_BitMax - Convert.ToInt32(TmpValX * MarkerPosX));
                            
                        }
                        else
                        {
                            if (MarkerPosX < 0)
                                X_Value = X_BitMin;
                            else
                                X_Value = Convert.ToInt32(X_BitMin + Convert.ToInt32(TmpValX * MarkerPosX));
                            
                        }
                        if (InvertY)
                        {
                            if (MarkerPosY < 0)
                                Y_Value = Y_BitMin;
                            else
                                Y_Value = Convert.ToInt32(Y_BitMin + Convert.ToInt32(TmpValY * MarkerPosY));
                            
                        }
                        else
                        {
                            if (MarkerPosY < 0)
                                Y_Value = Y_BitMax;
                            else
                                Y_Value = Convert.ToInt32(Y_BitMax - Convert.ToInt32(TmpValY * MarkerPosY));
                            
                        }

                        // Repaints the marker and panel at once, so the marker follows the pointer
                        // before the blocking pause below.
                        cMarker.Refresh();
                        this.Refresh();
                        if (WB.COM.WatchDog != null)
                            WB.COM.WatchDog.GUI_IS_ALIVE();
                        System.Threading.Thread.Sleep(30);
                    }
                }
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("JoyStick.cMarker_MouseMove", ex.Message);
            } 
        }
        #endregion

        private void ReturnToCenterTimer_Tick(object sender, EventArgs e)
        {
           
        }

       

    }
}
