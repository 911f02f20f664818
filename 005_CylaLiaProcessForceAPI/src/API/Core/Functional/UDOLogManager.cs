using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Core.Functional
{
    /// <summary>
    /// The log instances of a UDO's records: the header row's LogInst numbers its latest change.
    /// </summary>
    public static class UDOLogManager
    {
        /// <summary>The latest log instance of the object's record with the key given (0: none).</summary>
        public static int GetLastLogEntry(UDOBean udo, string key)
        {
            return QueryManager.ExecuteSimpleQuery<int>(udo.Token, "@" + udo.TableName, "LogInst", udo.KeyName, key);
        }
    }
}
