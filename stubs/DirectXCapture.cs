// Stand-in for DirectX.Capture (the DirectShow capture library VideoPanel uses).
// No camera exists on this machine: Filters lists no video device, so VideoPanel
// shows only "None" and never builds a Capture; the members are those VideoPanel calls.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DirectX.Capture
{
    public class Filter
    {
        public string Name;

        public Filter(string name)
        {
            Name = name;
        }
    }

    public class FilterCollection
    {
        private readonly List<Filter> items = new List<Filter>();

        public int Count { get { return items.Count; } }

        public Filter this[int index] { get { return items[index]; } }
    }

    public class Filters
    {
        public FilterCollection VideoInputDevices = new FilterCollection();
    }

    public class Capture : IDisposable
    {
        public Filter VideoDevice;
        public Filter AudioDevice;
        public Control PreviewWindow;

        public Capture(Filter videoDevice, Filter audioDevice)
        {
            VideoDevice = videoDevice;
            AudioDevice = audioDevice;
        }

        public void Stop()
        {
            PreviewWindow = null;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
