/*
 * Holds two-letter string codes for manufacturing order statuses as shared constants.
 */
namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    class ManufacturingOrderStatusString
    {
        public const string Scheduled = "SC";
        
        public const string Released = "RL";

        public const string Started = "ST";


    }
}
