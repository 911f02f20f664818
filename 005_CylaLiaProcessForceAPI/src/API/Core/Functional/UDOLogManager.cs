using System.Runtime.CompilerServices;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Core.Functional
{
    /// <summary>
    /// The log instances of a UDO's records: the header row's LogInst numbers its latest change.
    /// </summary>
    public static class UDOLogManager
    {
        // the log instance each object's record had when GetLastLogEntry last read it for that object
        private static readonly ConditionalWeakTable<UDOBean, string[]> noted = new ConditionalWeakTable<UDOBean, string[]>();

        /// <summary>
        /// The latest log instance of the object's record with the key given (0: none); the object
        /// keeps it, so that IsOverwrited can tell a later change of the record.
        /// </summary>
        public static int GetLastLogEntry(UDOBean udo, string key)
        {
            int entry = QueryManager.ExecuteSimpleQuery<int>(udo.Token, "@" + udo.TableName, "LogInst", udo.KeyName, key);
            noted.Remove(udo);
            noted.Add(udo, new[] { key, entry.ToString() });
            return entry;
        }

        /// <summary>
        /// Whether the object's record was saved again since GetLastLogEntry read its log instance
        /// for the object (an object never read so counts as not overwritten).
        /// </summary>
        public static bool IsOverwrited(UDOBean udo)
        {
            string[] entry;
            if (udo == null || !noted.TryGetValue(udo, out entry))
            {
                return false;
            }
            int now = QueryManager.ExecuteSimpleQuery<int>(udo.Token, "@" + udo.TableName, "LogInst", udo.KeyName, entry[0]);
            return now.ToString() != entry[1];
        }
    }
}
