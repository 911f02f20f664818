/*
 * Pairs a price list's integer Id with its Name; the constructor sets both.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    class PriceList
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public PriceList(int id, string name)
        {
            Id = id;
            Name = name;
        }
    }
}
