/*
 * Asks Windows, through user32, whether a key is physically held down at the moment of the call.
 */
using PostSharp.Patterns.Diagnostics;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.Tools.NativeMethods
{
    internal class NativeMethods
    {
        [DllImport("user32.dll")]
        public static extern short GetAsyncKeyState(Keys vKey);
        public static bool IsKeyPushedDown(Keys vKey)
        {
            // Bit 0x8000 of the returned short is set while the key is down.
            return Convert.ToBoolean(GetAsyncKeyState(vKey) & 0x8000);
        }
    }
}
