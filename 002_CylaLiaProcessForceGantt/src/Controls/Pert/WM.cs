namespace CylaLia.ProcessForce.Gantt.Controls.Pert
{
    /// <summary>Window message numbers the WinForms hosts of the diagrams react to.</summary>
    internal enum WM
    {
        WM_DESTROY = 0x0002,
        WM_SETFOCUS = 0x0007,
        WM_PARENTNOTIFY = 0x0210,
        WM_LBUTTONDOWN = 0x0201,
        WM_RBUTTONDOWN = 0x0204,
    }
}
