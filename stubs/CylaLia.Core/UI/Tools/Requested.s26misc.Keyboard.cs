// Replacement of the maker's framework (CylaLia.Core), written from its callers: whether a key is held
// down now (the callers ask for the left Ctrl key while a cell is double-clicked); the modifier keys
// are read from WinForms, any other key counts as not held.
using System.Windows.Forms;
using System.Windows.Input;

namespace CylaLia.Core.UI.Tools
{
    public static class Keyboard
    {
        public static bool isKeyPressed(Key key)
        {
            switch (key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                    return (Control.ModifierKeys & Keys.Control) != 0;
                case Key.LeftShift:
                case Key.RightShift:
                    return (Control.ModifierKeys & Keys.Shift) != 0;
                case Key.LeftAlt:
                case Key.RightAlt:
                    return (Control.ModifierKeys & Keys.Alt) != 0;
                default:
                    return false;
            }
        }
    }
}
