// Replacement of the maker's framework (CylaLia.Core), written from its callers: an upgrade action
// that the setup runs after the tables are installed.
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.Core.DI.Setup.Actions
{
    public abstract partial class SetupCustomAction
    {
        /// <summary>The connection token the setup runs under.</summary>
        public string Token { get; set; } = string.Empty;

        public abstract Result Run(ProgressBarManager progressBar = null);
    }
}
