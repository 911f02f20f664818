namespace CylaLia.ProcessForce.Gantt.Controls.Pert
{
    /// <summary>Window message numbers the WinForms hosts of the diagrams react to.</summary>
    internal static class NativeConstants
    {
        public const int WM_DESTROY = 0x0002;
        public const int WM_SETFOCUS = 0x0007;
        public const int WM_PARENTNOTIFY = 0x0210;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_RBUTTONDOWN = 0x0204;
    }
}
