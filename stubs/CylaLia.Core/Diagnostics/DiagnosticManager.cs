// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The diagnostic sessions, one per token: a session is active from AddsDebugSession until
// RemovesDebugSession.

using System.Collections.Concurrent;

namespace CylaLia.Core.Diagnostics
{
    public static partial class DiagnosticManager
    {
        private static readonly ConcurrentDictionary<string, DebugSession> sessions = new ConcurrentDictionary<string, DebugSession>();

        public static void AddsDebugSession(string token, DebugSession session)
        {
            sessions[token ?? string.Empty] = session;
        }

        /// <summary>The session of the token, or null when none is active.</summary>
        public static DebugSession GetDebugSession(string token)
        {
            DebugSession session;
            return sessions.TryGetValue(token ?? string.Empty, out session) ? session : null;
        }

        public static void RemovesDebugSession(string token)
        {
            DebugSession session;
            sessions.TryRemove(token ?? string.Empty, out session);
        }

        public static bool IsDebugSessionActive(string token = "")
        {
            return sessions.ContainsKey(token ?? string.Empty);
        }
    }
}
