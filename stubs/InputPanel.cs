// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the soft keyboard of Windows CE.
// This machine has no soft keyboard; CIntervalLog only creates one.
namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
    }
}
