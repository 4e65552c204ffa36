/*
 * A panel that shows live camera video from an AMCamera in its own window, started and stopped by
 * clicking it. Start creates the camera if needed, picks a media type that matches the panel's
 * width and height, initialises the camera and runs it into this.Handle. Stop stops, releases and
 * discards the camera, so the next Start builds a fresh one. The running flag blocks a second
 * start and decides what a click does. Start does nothing until handleExits is set, which happens
 * when the handle is created or on a click.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DirectShowNETCF.Camera.AMCamera;

namespace JalnoNia
{
  public class CVideoCE : Panel
  {
    #region Attributes

    private WhiteBoard WB;
    private AMCamera cam_;
    private bool running;
    public bool handleExits;
    public String name;
    #endregion

    public CVideoCE()
    {
      WB = WhiteBoard.GetInstance();
      this.Visible = true;
      this.Click += new EventHandler(CVideoCE_Click);
      this.HandleCreated += new EventHandler(CVideoCE_HandleCreated);
    }

    private void CVideoCE_HandleCreated(object sender, EventArgs e)
    {
      handleExits = true;
    }

    void debugPrintMessage(string str)
    {
    }

    private void CVideoCE_Click(object sender, EventArgs e)
    {
      handleExits = true;
      if (running == true)
      {
        Stop();
      }
      else
      {
        Start();
      }

    }

    /// <summary>
    /// Builds a key such as "320X240" from the size and looks for it in the camera's media type
    /// list. The position of the first match is the index passed to setMediaType: with types
    /// ["176X144", "320X240"] and a size of 320 by 240, id ends at 1. Returns false if the camera
    /// can't be created or listed, or if no entry matches.
    /// </summary>
    public Boolean setVideoResolution(int Width, int Height)
    {
      debugPrintMessage(name + " setVideoResolution");
      List<string> resolutions = new List<string>();
      string res = "";
      try
      {
        if (cam_ == null)
        {
          cam_ = new AMCamera();
        }
        res = Width.ToString() + "X" + Height.ToString();
        if (resolutions == null)
        {
          debugPrintMessage("resolutions == null");
        }
        if (cam_ == null)
        {
          debugPrintMessage("cam_ == null");
        }
        resolutions = cam_.getMediaTypes();
      }
      catch (Exception ex)
      {
        debugPrintMessage("3 setVideoResolution Error: " + ex.Message + "\n" + ex.InnerException);
        return false;
      }
      int id = 0;
      try
      {
        foreach (string r in resolutions)
        {
          //Settlå upplösningen
          if (res == r && cam_ != null)
          {
            cam_.setMediaType(id);
            return true;
          }
          id = id + 1;
        }
        debugPrintMessage("Resolution not supported");
        return false;
      }
      catch (Exception ex)
      {
        debugPrintMessage("4 setVideoResolution Error: " + ex.Message + '\n' + ex.InnerException);
        return false;
      }
    }

    public void Start()
    {
      debugPrintMessage(name + " START");
      try
      {
        if (running == true)
        {
          return;
        }
        if (handleExits == false)
        {
          return;
        }
        if (cam_ == null)
        {
          cam_ = new AMCamera();
        }
        // The panel's current size is the requested resolution; up to three attempts are made
        // before Start returns without running the camera.
        if (setVideoResolution(this.Width, this.Height) == false)
        {
          if (setVideoResolution(this.Width, this.Height) == false)
          {
            if (setVideoResolution(this.Width, this.Height) == false)
            {
              return;
            }
          }
        }

        AMResult initres = cam_.init();
        if (initres != AMResult.S_OK)
        {
          debugPrintMessage("Video could not init." + initres.ToString());
        }
      }
      catch (Exception ex)
      {
        debugPrintMessage("1 Start Error: " + ex.Message);
      }

      try
      {
        // run draws into this panel's window, which is why Start waits for handleExits; running
        // turns true only when run reports success.
        if (cam_.run(this.Handle) == false)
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
          // Sleep(0) gives up the rest of the time slice between stopping and releasing the
          // camera.
          System.Threading.Thread.Sleep(0);
          cam_.release();
        }
        // Clearing cam_ makes the next Start or setVideoResolution create a new AMCamera.
        cam_ = null;
        running = false;
      }
      catch (Exception ex)
      {
        debugPrintMessage("Stop Error: " + ex.Message);
      }
    }

    public Boolean isCameraRunning()
    {
      return running;
    }

  }
}
