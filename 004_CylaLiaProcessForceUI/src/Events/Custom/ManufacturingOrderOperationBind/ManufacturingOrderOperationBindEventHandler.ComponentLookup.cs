/*
 * Maps component type codes to component categories, and reads a component's item code or result
 * quantity from a manufacturing order by line number. The two lookup methods accept either the
 * two-letter code or the full type name. They pick the matching collection (items, coproducts,
 * scraps or phantoms) and find the row whose U_LineNum equals the given line. When no row matches,
 * they return an empty string or zero instead of throwing, so callers must treat those values as
 * "not found".
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Tools;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using System.Linq;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.Core.UI.Forms.MasterData;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Data;
using Application = SAPbouiCOM.Framework.Application;
using Item = SAPbouiCOM.Item;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    partial class ManufacturingOrderOperationBindEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Returns true only for the four known codes. Any other input, including null, returns
        /// false and still sets the out value to Item, so callers must check the return value
        /// before trusting the out value.
        /// </summary>
        public static bool GetManufacturingComponentType(string itemType,
            out ManufacturingComponentType manufacturingComponentType)
        {
            switch (itemType)
            {
                case "IT":
                    manufacturingComponentType = ManufacturingComponentType.Item;
                    return true;
                case "CP":
                    manufacturingComponentType = ManufacturingComponentType.Cooproduct;
                    return true;
                case "SC":
                    manufacturingComponentType = ManufacturingComponentType.Scrap;
                    return true;
                case "PH":
                    manufacturingComponentType = ManufacturingComponentType.Phantom;
                    return true;
                default:
                    manufacturingComponentType = ManufacturingComponentType.Item;
                    return false;
            }
        }

        /// <summary>
        /// The type is an object, so each case matches only a boxed string equal to the constant.
        /// For example, "CP" with baseLine 3 returns the U_ItemCode of the coproduct row whose
        /// U_LineNum is 3.
        /// </summary>
        public static string GetItemCodeOfMOComponent(IManufacturingOrder udo, object itemType, int baseLine)
        {
            switch (itemType)
            {
                case "IT":
                case "Item":
                    // If several rows share a line number, the first one in collection order wins.
                    if (udo.Items.Any(x => x.U_LineNum == baseLine))
                        return udo.Items.First(x => x.U_LineNum == baseLine).U_ItemCode;
                    break;
                case "CP":
                case "Cooproduct":
                    if (udo.Coproducts.Any(x => x.U_LineNum == baseLine))
                        return udo.Coproducts.First(x => x.U_LineNum == baseLine).U_ItemCode;
                    break;
                case "SC":
                case "Scrap":
                    if (udo.Scraps.Any(x => x.U_LineNum == baseLine))
                        return udo.Scraps.First(x => x.U_LineNum == baseLine).U_ItemCode;
                    break;
                case "PH":
                case "Phantom":
                    if (udo.Phantoms.Any(x => x.U_LineNum == baseLine))
                        return udo.Phantoms.First(x => x.U_LineNum == baseLine).U_ItemCode;
                    break;
            }

            // Also reached when the type is known but no row has that line number, so the two
            // cases cannot be told apart.
            return "";
        }
        /// <summary>
        /// Uses the same lookup as the item code method but returns U_Result. The type here is a
        /// string, so a null type falls through to the zero result.
        /// </summary>
        public static double GetFullQuantityOfMOComponent(IManufacturingOrder udo, string itemType, int baseLine)
        {
            switch (itemType)
            {
                case "IT":
                case "Item":
                    if (udo.Items.Any(x => x.U_LineNum == baseLine))
                        return udo.Items.First(x => x.U_LineNum == baseLine).U_Result;
                    break;
                case "CP":
                case "Cooproduct":
                    if (udo.Coproducts.Any(x => x.U_LineNum == baseLine))
                        return udo.Coproducts.First(x => x.U_LineNum == baseLine).U_Result;
                    break;
                case "SC":
                case "Scrap":
                    if (udo.Scraps.Any(x => x.U_LineNum == baseLine))
                        return udo.Scraps.First(x => x.U_LineNum == baseLine).U_Result;
                    break;
                case "PH":
                case "Phantom":
                    if (udo.Phantoms.Any(x => x.U_LineNum == baseLine))
                        return udo.Phantoms.First(x => x.U_LineNum == baseLine).U_Result;
                    break;
            }

            // Zero here cannot be told apart from a row whose U_Result is itself zero.
            return 0;
        }
    }
}
