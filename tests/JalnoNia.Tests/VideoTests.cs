using System;
using System.Drawing;
using System.Windows.Forms;
using DirectShowNETCF.Camera.AMCamera;
using DirectX.Capture;
using JalnoNia;
using JalnoNia.VideoComponent;
using Xunit;

namespace JalnoNia.Tests
{
    /// <summary>
    /// The two video panels, built by LoadWindows from a layout the test writes, on the
    /// camera stand-ins (stubs/AMCamera.cs, stubs/DirectXCapture.cs).
    /// </summary>
    public class VideoTests
    {
        const string Layout = "<?xml version=\"1.0\" encoding=\"utf-8\"?><Project><ProjectName>Video test</ProjectName><Startsida>1</Startsida>" +
            "<Window><WinID>1</WinID><WinName>Start</WinName></Window>" +
            "<Window><WinID>25</WinID><WinName>Video</WinName>" +
            "<VideoPanelCE><Nr>1</Nr><X>10</X><Y>60</Y><Width>320</Width><Height>240</Height></VideoPanelCE>" +
            "<VideoPanel><Nr>1</Nr><DefaultDeviceNr>1</DefaultDeviceNr><X>340</X><Y>60</Y><Width>320</Width><Height>240</Height></VideoPanel>" +
            "</Window></Project>";

        [Fact]
        public void CameraRunsWhileItsWindowIsShownAndATapTogglesIt()
        {
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                host.Invoke(() =>
                {
                    CVideoCE video = host.WB.P.getWindow(25).getVideoCE(1);
                    Assert.False(video.isCameraRunning());

                    host.WB.P.ShowWindow(25);
                    AMCamera cam = (AMCamera)ProgramHost.Field(video, "cam_");
                    Assert.True(video.isCameraRunning());
                    Assert.True(cam.Running);
                    Assert.Equal("320X240", cam.MediaType);
                    Assert.Equal(video.Handle, cam.Window);

                    // A tap stops it (released), the next starts a new camera.
                    ProgramHost.Call(video, "OnClick", EventArgs.Empty);
                    Assert.False(video.isCameraRunning());
                    Assert.False(cam.Running || cam.Initialised);
                    ProgramHost.Call(video, "OnClick", EventArgs.Empty);
                    cam = (AMCamera)ProgramHost.Field(video, "cam_");
                    Assert.True(video.isCameraRunning() && cam.Running);

                    host.WB.P.ShowWindow(1);
                    Assert.False(video.isCameraRunning());
                    Assert.False(cam.Running || cam.Initialised);
                });
            }
        }

        [Fact]
        public void VideoPanelPreviewsTheChosenDevice()
        {
            using (ProgramHost host = ProgramHost.Start(Layout))
            {
                // A click makes the panel fill window 25, the next puts it back at its place from the
                // layout, as the display has it, and so on.
                Windows window = host.Invoke(() => { host.WB.P.ShowWindow(25); return host.WB.P.getWindow(25); });
                VideoPanel p = host.Invoke(() => window.getVideoPanel(1));
                Func<Point> place = () => host.Invoke(() => p.PointToScreen(Point.Empty) - (Size)window.PointToScreen(Point.Empty));
                Action<Point> click = expected =>
                {
                    host.Invoke(() => ProgramHost.Call(p, "OnClick", EventArgs.Empty));
                    Assert.True(ProgramHost.WaitFor(() => place() == expected, 2000), "the panel is at " + place() + ", not " + expected);
                };
                // Also right after load, with the preview from DefaultDeviceNr on.
                click(Point.Empty);
                click(new Point(340, 60));

                host.Invoke(() =>
                {
                    VideoPanel panel = host.WB.P.getWindow(25).getVideoPanel(1);
                    ToolStripMenuItem devices = (ToolStripMenuItem)ProgramHost.Field(panel, "VideoDeviceM");
                    ToolStripMenuItem show = (ToolStripMenuItem)ProgramHost.Field(panel, "ShowVideoM");
                    Assert.Equal(new[] { "None", "Stand-in camera" }, new[] { devices.DropDownItems[0].Text, devices.DropDownItems[1].Text });

                    // DefaultDeviceNr 1 chose the camera at load and put its preview on the panel.
                    Capture capture = (Capture)ProgramHost.Field(panel, "capture");
                    Assert.Equal("Stand-in camera", capture.VideoDevice.Name);
                    Assert.Same(panel, capture.PreviewWindow);
                    Assert.True(show.Checked && ((ToolStripMenuItem)devices.DropDownItems[1]).Checked);

                    // Choosing the camera in the menu builds a new capture, its preview off.
                    devices.DropDownItems[1].PerformClick();
                    Capture chosen = (Capture)ProgramHost.Field(panel, "capture");
                    Assert.NotSame(capture, chosen);
                    Assert.Null(capture.PreviewWindow);
                    Assert.Equal("Stand-in camera", chosen.VideoDevice.Name);
                    Assert.Null(chosen.PreviewWindow);
                    Assert.False(show.Checked);
                    Assert.Equal(1, panel.DeviceNumber);

                    show.PerformClick();
                    Assert.Same(panel, chosen.PreviewWindow);
                    Assert.True(show.Checked);
                    show.PerformClick();
                    Assert.Null(chosen.PreviewWindow);
                });

                // And after the preview was turned on and off again.
                foreach (Point expected in new[] { Point.Empty, new Point(340, 60), Point.Empty, new Point(340, 60) })
                    click(expected);
            }
        }
    }
}
