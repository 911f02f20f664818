namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReasonGroup
{
    partial class ScrapReasonGroupEventHandler
    {
        /// <summary>The scrap reason groups' user object (as the database part registers it), the form type this handler takes.</summary>
        private const string UdoCode = "DORBEFEN_SCReaonGroup";
    }
}
