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
