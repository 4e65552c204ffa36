// Stand-in for DirectShowNETCF.Camera.AMCamera (the Windows CE camera library CVideoCE uses).
// A plain camera that exists and shows no video: it lists its media types in the "WIDTHXHEIGHT"
// form CVideoCE matches its panel's size against, keeps the one chosen, inits, runs on the
// window it is given until stopped, and says on stderr when it runs, stops and is released.
// The members are those CVideoCE calls.
using System;
using System.Collections.Generic;

namespace DirectShowNETCF.Camera.AMCamera
{
    public enum AMResult
    {
        OK
    }

    public class AMCamera
    {
        // The frame sizes the camera delivers, in its own order.
        private static readonly string[] mediaTypes = { "160X120", "176X144", "320X240", "640X480" };

        public string MediaType;
        public bool Initialised;
        public bool Running;
        public IntPtr Window = IntPtr.Zero;

        public List<string> getMediaTypes()
        {
            return new List<string>(mediaTypes);
        }

        public void setMediaType(int index)
        {
            MediaType = mediaTypes[index];
        }

        public AMResult init()
        {
            Initialised = true;
            return AMResult.OK;
        }

        public bool run(IntPtr window)
        {
            // A camera that was not initialised (or was released) does not run.
            if (!Initialised)
                return false;
            Window = window;
            Running = true;
            Console.Error.WriteLine("AMCamera stand-in: running " + MediaType + " on window 0x" + window.ToString("x"));
            return true;
        }

        public void stop()
        {
            if (Running)
                Console.Error.WriteLine("AMCamera stand-in: stopped");
            Running = false;
        }

        public void release()
        {
            Initialised = false;
            Window = IntPtr.Zero;
            Console.Error.WriteLine("AMCamera stand-in: released");
        }
    }
}
