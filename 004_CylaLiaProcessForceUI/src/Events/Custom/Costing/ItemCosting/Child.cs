/*
 * Item costing child sections with explicit values 0 to 2.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    internal enum Child
    {
        CostingDetails = 0,
        Coproducts = 1,
        Scrap = 2
    }
}
