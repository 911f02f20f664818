/*
 * Holds one dashboard entry, one string per element that DashboardConfigLoader writes and reads
 * for each DashboardConfiguration.
 */
using CylaLia.Core;

namespace CylaLia.ProcessForce.Tools.Dashboards
{
    public class DashboardConfig
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string PFObject { get; set; }
        public string SapForm { get; set; }
        public string SapLinkField { get; set; }
        public string PFObjectProperty { get; set; }
    }
}
