namespace CylaLia.ProcessForce.UI.Interop
{
    /// <summary>Windows (user32) values the add-on names.</summary>
    internal static class User32
    {
        /// <summary>Windows virtual-key codes.</summary>
        internal enum VirtualKeys
        {
            VK_SHIFT = 0x10,
            VK_CONTROL = 0x11,
        }
    }
}
