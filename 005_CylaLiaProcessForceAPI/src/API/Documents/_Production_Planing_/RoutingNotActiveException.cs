// Written from its callers in this repo, under the namespace they name: the bill of materials screen's copy to a
// manufacturing order catches it and shows its message (no file of the repo throws it).

namespace CylaLia.ProcessForce.API.Documents._Production_Planing_._Manufacturing_Order_.ManufacturingOrder.Exception
{
    /// <summary>The routing of a manufacturing order is not active; the screen shows the message.</summary>
    public class RoutingNotActiveException : System.Exception
    {
    }
}
