namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasonGroup
{
    partial class ReworkReasonGroupEventHandler
    {
        /// <summary>The rework reason group dictionary's UDO code, as the database install registers it (its form carries it as form type).</summary>
        private const string UdoCode = "DORBEFEN_RWReaonGroup";
    }
}
