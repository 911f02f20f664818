namespace CylaLia.ProcessForce.UI.Forms.Custom.AboutScreen
{
    partial class PFAboutScreenForm
    {
        // The high bit of a key state (GetKeyState): set while the key is held.
        private const int KEY_PRESSED = 0x8000;
    }
}
