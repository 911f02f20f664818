// Replacement of the maker's framework (CylaLia.Core), written from its callers: whether a key is held
// down now (the callers ask for the left Ctrl key while a cell is double-clicked); Ctrl is read from
// WinForms, any other key counts as not held.

using System.Windows.Forms;
using System.Windows.Input;

namespace CylaLia.Core.UI.Tools
{
    public static class Keyboard
    {
        public static bool isKeyPressed(Key key)
        {
            return (key == Key.LeftCtrl || key == Key.RightCtrl) && (Control.ModifierKeys & Keys.Control) != 0;
        }
    }
}
