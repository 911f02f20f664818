namespace CylaLia.Core.Application.ConstParameters.Forms
{
    /// <summary>
    /// Names of the add-on's user tables as the framework's form constants give them (without the
    /// "@" the client's data sources put before a user table). Only the names callers read.
    /// </summary>
    internal static class UDO_TABLES
    {
        /// <summary>The batch number template header (001's BatchTemplateTable, UDO DORBEFEN_BatchTemplate).</summary>
        public const string PF_OBTM = "DORBEFEN_OBTM";
    }
}
