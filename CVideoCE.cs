/*
 * A panel that shows a live camera feed through an AMCamera and starts or stops it on each click.
 * Start looks for a media type that matches the panel's pixel size through setVideoResolution,
 * initialises the camera and runs it into the panel's window handle. Start does nothing until
 * handleExists has been set by HandleCreated or by a click. Stop stops and releases the camera and
 * drops the reference, so the next Start builds a fresh AMCamera. The running flag is the only
 * record of state, and it is set only after run succeeds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DirectShowNETCF.Camera;
using DirectShowNETCF.Camera.AMCamera;

namespace JalnoNia
{
    public class CVideoCE : Panel
    {
        private WhiteBoard WB;

        private AMCamera cam_ = null;
        /// <summary>
        /// Set to true only after cam_.run succeeds and to false in Stop; the click toggle and
        /// isCameraRunning both read it.
        /// </summary>
        private bool running = false;
        /// <summary>
        /// Gates Start: it becomes true once the native window exists, because run needs
        /// this.Handle.
        /// </summary>
        public bool handleExists = false;
        public string name;
        public CVideoCE()
        {
            WB = WhiteBoard.GetInstance();
            this.Visible = true;
            this.Click += new EventHandler(CVideoCE_Click);
            this.HandleCreated += new EventHandler(CVideoCE_HandleCreated);
            
            TouchPad.RegisterControls(this);
        }

        private void CVideoCE_HandleCreated(object sender, EventArgs e)
        {
            handleExists = true;
        }

        private void debugPrintMessage(string str)
        {
        }

        private void CVideoCE_Click(object sender, EventArgs e)
        {
            // A click can only reach the panel once its window exists, so the flag is also set
            // here before Start checks it.
            handleExists = true;

            if (running)
            {
                Stop();
            }
            else
            {
                Start();
            }
        }


        public bool setVideoResolution(int Width, int Height)
        {
            debugPrintMessage(name+" setVideoResolution");
            System.Collections.Generic.List<string> resolutions = new System.Collections.Generic.List<string>();
            string resolution="";
            try
            {
                if (cam_== null)
                    cam_ = new AMCamera();
                
                // For a 320 by 240 panel this gives "320X240", which must equal a getMediaTypes
                // entry exactly, including case.
                resolution = Width.ToString() + "X" + Height.ToString(); 
                
                if (resolutions == null)
                    debugPrintMessage("resolutions == null");

                if (cam_ == null)
                    debugPrintMessage("cam_ == null");

                resolutions = cam_.getMediaTypes();
            
            }
            catch (Exception ex)
            {
                debugPrintMessage("3 setVideoResolution Error: " + ex.Message+"\n"+ex.InnerException);
                
                // We should not continue!
                return false;
            }
            // i tracks the position in the list, so a match at position 1 of ["160X120","320X240"]
            // calls setMediaType(1); the first matching entry wins because the method returns at
            // once.
            int i = 0;
            try
            {
                foreach (string Res in resolutions)
                {
                  if (resolution == Res)
                  {
                    if (cam_ != null)
                    {
                      cam_.setMediaType(i);
                      return true;
                    }
                  }
                  i++;
                }

                // Reached when no entry matches, which includes the case where getMediaTypes
                // returned an empty list.
                debugPrintMessage("Resolution not supported");
                return false;
            }
            catch (Exception ex)
            {
             debugPrintMessage("4 setVideoResolution Error: " + ex.Message + '\n' +ex.InnerException);
                // We should not continue!
             return false;
            }
        }

        public void Start()
        {
            debugPrintMessage(name + " START");
            try
            {
                if (running)
                    return;

                if (handleExists == false)
                    return;

                if (cam_ == null)
                    cam_ = new AMCamera();
                // Makes up to three attempts at the same size; if all three fail, Start returns
                // with running still false, and the camera is neither initialised nor run.
                if (setVideoResolution(this.Width, this.Height) == false)
                    if (setVideoResolution(this.Width, this.Height) == false)
                            if (setVideoResolution(this.Width, this.Height) == false)
                                return;
                
                AMResult retVal = cam_.init();
                if (retVal != AMResult.OK)
                {
                    debugPrintMessage("Video could not init." + retVal.ToString());
                }
            }
            catch (Exception ex)
            {
                debugPrintMessage("1 Start Error: " + ex.Message);
            }
            try
            {
                if (!cam_.run(this.Handle))
                {
                    debugPrintMessage("2 Video could not start");
                }
                else
                {
                    running = true;
                }
            }
            catch (Exception ex)
            {
                debugPrintMessage("Start Error: " + ex.Message);
            }

        }

        public void Stop()
        {
            debugPrintMessage(name + " STOP");
            try
            {
                if (cam_ != null)
                {
                    cam_.stop();
                    // Sleep(0) gives up the rest of the current time slice between stop and
                    // release.
                    System.Threading.Thread.Sleep(0);
                    cam_.release();
                }
                // Clearing cam_ makes Start and setVideoResolution build a new AMCamera the next
                // time they run.
                cam_ = null;
                running = false;
            }
            catch (Exception ex)
            {
                debugPrintMessage("Stop Error: " + ex.Message);
            }
        }
        public bool isCameraRunning()
        {
            return running;
        }


    }
}
