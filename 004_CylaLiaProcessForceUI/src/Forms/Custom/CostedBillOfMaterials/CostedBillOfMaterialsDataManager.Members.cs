using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials
{
    public partial class CostedBillOfMaterialsDataManager
    {
        /// <summary>
        /// A row given with the unit and total of each overhead (as AddItems gives them). The grid
        /// shows the overheads as totals (fixOH, varOH), as the other rows give them, so the totals
        /// go there; the overhead unit prices have no column.
        /// </summary>
        public static XElement CreateRecordElement(string parentCode, string itemCode, string itemDescription, string whsName, string type, string revTime, string qtyTime, string uom, string price, string amount, string fixedOHPrice, string fixedOH, string variableOHPrice, string variableOH, string total, string aux)
        {
            return CreateRecordElement(parentCode, itemCode, itemDescription, whsName, type, revTime, qtyTime, uom, price, amount, fixedOH, variableOH, total, aux);
        }
    }
}
