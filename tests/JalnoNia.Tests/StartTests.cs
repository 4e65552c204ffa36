using System;
using System.IO;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

namespace JalnoNia.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensStartPageWithConnectionOverlay()
        {
            using (ProgramHost host = ProgramHost.Start())
            {
                host.Invoke(() =>
                {
                    Assert.Equal(1, host.WB.P.Startsida);
                    Assert.True(host.WB.P.getWindow(1).Visible);
                    // The start page lies over every other window; only the overlay is above it.
                    Assert.Equal(1, host.Form.Controls.GetChildIndex(host.WB.P.getWindow(1)));
                    Assert.True(host.Form.Controls.GetChildIndex(host.WB.P.getWindow(2)) > 1);
                    Assert.NotNull(host.WB.TimeoutForm);
                    Assert.Same(host.Form, host.WB.TimeoutForm.Parent);
                    Assert.Equal(0, host.Form.Controls.GetChildIndex(host.WB.TimeoutForm));
                });
                // Ini.xml is created when missing.
                Assert.True(File.Exists(Path.Combine(ProgramHost.ExeDir, "Ini.xml")));
            }
        }
    }
}
