// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// What a diagnostic session holds: the actions recorded while it runs (each with its time, kind and
// parameter, which a debug form replays), its folder of collected files, the logging settings it
// was started with, and whether a recorded action is being replayed. Stop packs the folder
// (with the recorded actions, actions.xml) into a zip file; a session made from such a file reads
// its actions back.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.Core.Diagnostics
{
    public abstract partial class DebugSession
    {
        private const string ActionsFile = "actions.xml";

        private string debugFolder;

        public List<DebugAction> Actions { get; } = new List<DebugAction>();

        /// <summary>The folder the session collects its files in (made on first use).</summary>
        public string DebugFolder
        {
            get
            {
                if (debugFolder == null)
                {
                    debugFolder = Path.Combine(Path.GetTempPath(), "DiagnosticSession_" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(debugFolder);
                }
                return debugFolder;
            }
        }

        /// <summary>The logging settings file the session was last given.</summary>
        public string LastLoadedPostsharpSettingsFilePath { get; protected set; }

        /// <summary>True while a recorded action is replayed.</summary>
        public bool IsRunningMode { get; private set; }

        public void StartRunningMode()
        {
            IsRunningMode = true;
        }

        public void StopRuningMode()
        {
            IsRunningMode = false;
        }

        /// <summary>The machine and program the session runs on, one item a line.</summary>
        public virtual string GetSystemInformation()
        {
            var lines = new List<string>
            {
                "Machine: " + Environment.MachineName,
                "Operating system: " + Environment.OSVersion,
                "Runtime: " + Environment.Version + (Type.GetType("Mono.Runtime") != null ? " (Mono)" : string.Empty),
                "Process: " + (Environment.Is64BitProcess ? "64-bit" : "32-bit"),
                "Session source: " + (string.IsNullOrEmpty(DebugSource) ? "this session" : DebugSource),
                "Recorded actions: " + Actions.Count.ToString(CultureInfo.InvariantCulture),
            };
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>Packs the session's folder with its recorded actions into a zip file; its path.</summary>
        public string Stop()
        {
            PreparePackage();
            new XDocument(new XElement("Actions", Actions.Select(a => new XElement("Action",
                new XAttribute("Type", a.ActionType ?? string.Empty),
                new XAttribute("When", a.When.ToString("o", CultureInfo.InvariantCulture)),
                new XElement("Parameter", Convert.ToString(a.Parameter, CultureInfo.InvariantCulture) ?? string.Empty))))).Save(Path.Combine(DebugFolder, ActionsFile));
            string package = Path.Combine(Path.GetTempPath(), "DiagnosticSession_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".zip");
            if (File.Exists(package))
                File.Delete(package);
            ZipFile.CreateFromDirectory(DebugFolder, package);
            return package;
        }

        /// <summary>Reads a package that Stop made: its files into the session's folder, its actions into Actions.</summary>
        protected void LoadPackage(string packageFile)
        {
            ZipFile.ExtractToDirectory(packageFile, DebugFolder);
            string actions = Path.Combine(DebugFolder, ActionsFile);
            if (!File.Exists(actions))
                return;
            foreach (XElement a in XDocument.Load(actions).Root.Elements("Action"))
            {
                Actions.Add(new DebugAction
                {
                    ActionType = (string)a.Attribute("Type"),
                    When = DateTime.Parse((string)a.Attribute("When"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                    Parameter = (string)a.Element("Parameter"),
                });
            }
        }
    }

    /// <summary>An action recorded in a diagnostic session: its kind, when it happened and its parameter (text).</summary>
    public partial class DebugAction
    {
        public string ActionType { get; set; }

        public DateTime When { get; set; }

        public object Parameter { get; set; }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// A diagnostic session: the token that names it and the source it debugs; each kind of session
// (the Gantt part's) says what it adds to the package the session prepares.
namespace CylaLia.Core.Diagnostics
{
    public abstract partial class DebugSession
    {
        protected DebugSession(string token) : this(token, string.Empty)
        {
        }

        protected DebugSession(string token, string debugSource)
        {
            Token = token;
            DebugSource = debugSource;
        }

        /// <summary>The token under which the session is registered.</summary>
        public string Token { get; }

        /// <summary>What the session debugs.</summary>
        public string DebugSource { get; }

        /// <summary>Adds the session kind's own files to the package before it is packed.</summary>
        protected abstract void PreparePackage();
    }
}
