/*
 * Holds a pair of bill-of-materials code and item code, both starting as empty strings.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostRollUp
{
    class AllowedItem
    {
        public string BillOfMaterialsCode { get; set; }
        public string ItemCode { get; set; }
        

        public AllowedItem()
        {
            this.BillOfMaterialsCode = "";
            this.ItemCode = "";
        }
    }
}
