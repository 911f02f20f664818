namespace CylaLia.ProcessForce.UI.Events.Custom.DashboardConfiguration
{
    partial class DashboardConfigurationFormEventHandler
    {
        // The 1-based matrix row waiting for a data selector choice (-1: none), and which column the
        // choice fills: the link field or the object property.
        private int rowId;
        private bool showLinkFields;
        private bool showPfProperties;
    }
}
