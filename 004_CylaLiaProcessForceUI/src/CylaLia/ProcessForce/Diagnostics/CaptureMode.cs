/*
 * Capture target, either the screen or a window; Screen is the zero default.
 */
namespace CylaLia.ProcessForce.Diagnostics
{
    public enum CaptureMode
    {
        Screen,
        Window
    }
}
