/*
 * Win32 mouse message identifiers using the standard WM_ values; the members are not in numeric
 * order, since WM_MOUSEMOVE has the lowest value.
 */
namespace CylaLia.ProcessForce.Diagnostics
{
    internal enum MouseMessages
    {
        WM_LBUTTONDOWN = 513, // 0x00000201
        WM_LBUTTONUP = 514, // 0x00000202
        WM_MOUSEMOVE = 512, // 0x00000200
        WM_MOUSEWHEEL = 522, // 0x0000020A
        WM_RBUTTONDOWN = 516, // 0x00000204
        WM_RBUTTONUP = 517, // 0x00000205
    }
}
