// Stand-in for DirectShowNETCF.Camera.AMCamera (the Windows CE camera library CVideoCE uses).
// No camera exists on this machine: it offers no media type, init reports NO_DEVICE and run
// returns false, so CVideoCE stays stopped; the members are those CVideoCE calls.
using System;
using System.Collections.Generic;

namespace DirectShowNETCF.Camera.AMCamera
{
    public enum AMResult
    {
        OK,
        NO_DEVICE
    }

    public class AMCamera
    {
        public List<string> getMediaTypes()
        {
            return new List<string>();
        }

        public void setMediaType(int index)
        {
        }

        public AMResult init()
        {
            return AMResult.NO_DEVICE;
        }

        public bool run(IntPtr window)
        {
            return false;
        }

        public void stop()
        {
        }

        public void release()
        {
        }
    }
}
