namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReasonGroup
{
    partial class DownTimeReasonGroupEventHandler
    {
        /// <summary>The down time reason group dictionary's UDO code, as the database install registers it (its form carries it as form type).</summary>
        private const string UdoCode = "DORBEFEN_DTReaonGroup";
    }
}
