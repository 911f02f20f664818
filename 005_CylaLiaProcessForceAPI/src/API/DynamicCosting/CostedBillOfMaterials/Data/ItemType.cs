using System.Linq;

namespace CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data
{
    /// <summary>
    /// The kind of a row of the costed bill of materials tree. Its text (ToString) is what the screen's data
    /// table keeps in its Type column, and a text read back from there converts to the kind (null when it
    /// names none).
    /// </summary>
    public sealed class ItemType
    {
        public static readonly ItemType FinalGood = new ItemType("FinalGood");
        public static readonly ItemType SemiGood = new ItemType("SemiGood");
        public static readonly ItemType RawMaterial = new ItemType("RawMaterial");
        public static readonly ItemType Coproduct = new ItemType("Coproduct");
        public static readonly ItemType Scrap = new ItemType("Scrap");
        public static readonly ItemType Routing = new ItemType("Routing");
        public static readonly ItemType Operation = new ItemType("Operation");
        public static readonly ItemType Resource = new ItemType("Resource");
        public static readonly ItemType ResourceDetails = new ItemType("ResourceDetails");

        private static readonly ItemType[] All = { FinalGood, SemiGood, RawMaterial, Coproduct, Scrap, Routing, Operation, Resource, ResourceDetails };

        private readonly string name;

        private ItemType(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }

        public static explicit operator ItemType(string value)
        {
            return All.FirstOrDefault(type => type.name == value);
        }
    }
}
