using System.IO;
using System.Linq;
using CylaLia.Core.Diagnostics;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.Diagnostics
{
    /// <summary>
    /// The add-on's diagnostic session: started from the diagnostic session screen with a logging
    /// profile, it collects the actions recorded while it runs and the errors the add-on registers
    /// (errors.txt) into its package; made from a package file, it holds that package's actions for
    /// the debug session screen to replay.
    /// </summary>
    public class PFUIDebugSession : DebugSession
    {
        private int firstError = -1;

        public PFUIDebugSession(string token) : base(token)
        {
        }

        public PFUIDebugSession(string token, string packageFile) : base(token, packageFile)
        {
            LoadPackage(packageFile);
        }

        /// <summary>Takes the logging profile (a settings file) into the session.</summary>
        public void AddSettings(string settingsFile)
        {
            string copy = Path.Combine(DebugFolder, Path.GetFileName(settingsFile));
            File.Copy(settingsFile, copy, true);
            LastLoadedPostsharpSettingsFilePath = copy;
        }

        /// <summary>Starts collecting: the errors registered from now on go into the package.</summary>
        public void StartCollectingAll()
        {
            firstError = ExceptionHandler.Errors.Count;
        }

        protected override void PreparePackage()
        {
            if (firstError < 0)
                return;
            File.WriteAllLines(Path.Combine(DebugFolder, "errors.txt"), ExceptionHandler.Errors.Skip(firstError).ToArray());
        }
    }
}
