// Stand-in for PostSharp (no weaving). The about screen calls the logged key-state query that
// PostSharp's weaving puts in place of the Windows GetKeyState call. Here it answers for the
// modifier keys (Shift, Ctrl, Alt) from WinForms' view of the keyboard, with GetKeyState's high bit
// (0x8000) set while the key is held; any other key reads as not held.
using System.Windows.Forms;

namespace PostSharp.ImplementationDetails.Logging
{
    public static partial class KeyStateQueries
    {
        // Windows virtual-key codes of the modifier keys.
        private const int VkShift = 0x10;
        private const int VkControl = 0x11;
        private const int VkMenu = 0x12;

        public static short GetKeyStateLogged(int virtualKey)
        {
            Keys modifier;
            switch (virtualKey)
            {
                case VkShift: modifier = Keys.Shift; break;
                case VkControl: modifier = Keys.Control; break;
                case VkMenu: modifier = Keys.Alt; break;
                default: return 0;
            }
            return (Control.ModifierKeys & modifier) == modifier ? unchecked((short)0x8000) : (short)0;
        }
    }
}
