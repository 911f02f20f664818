using System;

namespace CylaLia.ProcessForce.UI.Startup
{
    /// <summary>
    /// The add-on's entry point: the ERP client starts this exe.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            return 0;
        }
    }
}
