using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Tools
{
    public static class UdoTools
    {
        /// <summary>Whether the item revisions table (DORBEFEN_IDT1) is registered as a UDO of its own.</summary>
        public static bool ItemRevisionsObjectExists()
        {
            return !string.IsNullOrEmpty(QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OUDO", "Code", "TableName", "DORBEFEN_IDT1"));
        }
    }
}
