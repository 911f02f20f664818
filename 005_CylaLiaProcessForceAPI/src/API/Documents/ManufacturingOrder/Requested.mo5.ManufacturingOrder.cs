using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        /// <summary>
        /// The full (result) quantity of the component line with U_LineNum = baseLine, the type
        /// given by its code ("IT", "CP", "SC", "PH") or its name; 0 when there is no such line.
        /// </summary>
        double GetFullQuantityOfMOComponent(string itemType, int baseLine);
    }

    public partial class ManufacturingOrder
    {
        public double GetFullQuantityOfMOComponent(string itemType, int baseLine)
        {
            ManufacturingComponentType type;
            ManufacturingComponentTypeConverter.Convert(itemType, out type);
            IEnumerable<IManufacturingOrderComponent> lines;
            switch (type)
            {
                case ManufacturingComponentType.Item: lines = Items; break;
                case ManufacturingComponentType.CoProduct: lines = Coproducts; break;
                case ManufacturingComponentType.Scrap: lines = Scraps; break;
                case ManufacturingComponentType.Phantom: lines = Phantoms; break;
                default: return 0;
            }
            var line = lines.FirstOrDefault(x => x.U_LineNum == baseLine);
            return line == null ? 0 : line.U_Result;
        }
    }
}
