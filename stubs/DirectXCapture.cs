// Stand-in for DirectX.Capture (the DirectShow capture library VideoPanel uses).
// A plain camera that exists and shows no video: Filters lists one video input device, a
// Capture built for a device keeps the window its preview is put on (PreviewWindow, null when
// off) and says on stderr when it is built and when the preview goes on or off.
// The members are those VideoPanel calls.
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

        public FilterCollection(params Filter[] filters)
        {
            items.AddRange(filters);
        }

        public int Count { get { return items.Count; } }

        public Filter this[int index] { get { return items[index]; } }
    }

    public class Filters
    {
        public FilterCollection VideoInputDevices = new FilterCollection(new Filter("Stand-in camera"));
    }

    public class Capture : IDisposable
    {
        public Filter VideoDevice;
        public Filter AudioDevice;
        private Control previewWindow;

        public Capture(Filter videoDevice, Filter audioDevice)
        {
            VideoDevice = videoDevice;
            AudioDevice = audioDevice;
            Console.Error.WriteLine("DirectX.Capture stand-in: capture on " + (videoDevice == null ? "no video device" : videoDevice.Name));
        }

        public Control PreviewWindow
        {
            get { return previewWindow; }
            set
            {
                if (value != previewWindow)
                    Console.Error.WriteLine("DirectX.Capture stand-in: preview " + (value == null ? "off" : "on " + value.Name));
                previewWindow = value;
            }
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
